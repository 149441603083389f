/*
 * Declares the callback that receives the printable area and the Graphics to draw a page onto.
 */
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
namespace QUARAREN
{
    public delegate void GraphicsPrintJobPagePrintingHandler(RectangleF printArea, Graphics printTarget);
}
