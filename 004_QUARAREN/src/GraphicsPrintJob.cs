using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace QUARAREN
{
    public class GraphicsPrintJob : PrintJob
    {
        private int pageCount;
        private int progress;

        public event GraphicsPrintJobPagePrintingHandler PagePrinting;

        #region Konstruktoren
        /// <summary>
        /// Create an new <see cref="GraphicsPrintJob"/> with minimal borders
        /// </summary>
        public GraphicsPrintJob()
        {

        }

        /// <summary>
        /// Create a new <see cref="GraphicsPrintJob"/> with the given borders
        /// </summary>
        /// <param name="topBorder"> Top border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="bottomBorder"> Bottom border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="leftBorder"> Left border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="rightBorder"> Right border in millimeter (Min 15 mm, Max 150 mm)</param>
        public GraphicsPrintJob(float topBorder, float bottomBorder, float leftBorder, float rightBorder)
            : base(topBorder, bottomBorder, leftBorder, rightBorder)
        {

        }
        #endregion

        #region Job ausführen

        /// <summary>
        /// Execute the prepared print job
        /// </summary>
        /// <param name="documentName"> Name of the printed document</param>
        /// <param name="pageCount"> Count of pages</param>
        /// <param name="showPrintDialog"> If true the user can choose the printer before printing </param>
        public void ExecuteJob(string documentName, int pageCount, bool showPrintDialog)
        {
            // pageCount is stored even when it is zero or negative; then nothing is printed.
            this.pageCount = pageCount;
            progress = 0;

            if (pageCount > 0)
            {
                PrintDocument printDocument = new PrintDocument();
                printDocument.DocumentName = documentName;

                if (showPrintDialog)
                {
                    PrintDialog printDialog = new PrintDialog();
                    printDialog.Document = printDocument;

                    // Cancelling the dialog returns before the handler is attached or printing
                    // starts.
                    if (printDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                }

                printDocument.PrintPage += new PrintPageEventHandler(PrintPage);

                printDocument.Print();
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            if (progress < pageCount)
            {
                // With no subscriber, pages are still counted and emitted, but blank.
                if (PagePrinting != null)
                {
                    Graphics g = e.Graphics;
                    // Handlers receive the print area in millimetres and draw on a Graphics
                    // already switched to millimetre units.
                    g.PageUnit = GraphicsUnit.Millimeter;
                    PagePrinting(GetPrintArea(e), g);
                }

                progress++;

                if (progress < pageCount)
                {
                    e.HasMorePages = true;
                    return;
                }
                else
                {
                    e.HasMorePages = false;
                    return;
                }
            }
            else
            {
                progress = 0;
                e.HasMorePages = false;
                return;
            }
        }
        #endregion
    }
}
