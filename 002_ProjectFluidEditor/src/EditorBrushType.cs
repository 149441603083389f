/*
 * Lists the brush choices the editor offers: five numbered Brush values plus Fill2D.
 */
using ProjectFluid;
using System.Windows.Forms;

namespace ProjectFluidEditor
{
    public enum EditorBrushType
    {
        Brush1,
        Brush3,
        Brush5,
        Brush9,
        Brush15,
        Fill2D,
    }
}
