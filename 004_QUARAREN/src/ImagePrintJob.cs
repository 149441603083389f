using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace QUARAREN
{
    public class ImagePrintJob : PrintJob
    {
        private List<Image> pages;
        private int progress;
        private bool stretchImages;

        /// <summary>
        /// Create a new <see cref="QUARAREN.PrintJob"/> for the specified <see cref="Image"/>
        /// </summary>
        /// <param name="page">The <see cref="Image"/> for the printed page</param>
        /// <param name="stretchImages">If true the images will be stretched to fit the printable area</param>
        public ImagePrintJob(Image page, bool stretchImages)
        {
            pages = new List<Image>();
            pages.Add(page);
            this.stretchImages = stretchImages;
        }

        /// <summary>
        /// Create a new <see cref="PrintJob"/> for the specified <see cref="Image"/>s
        /// </summary>
        /// <param name="pages"> The <see cref="Image"/>s for the printed pages </param>
        /// <param name="stretchImages"> If true the images will be stretched to fit the printable area </param>
        public ImagePrintJob(List<Image> pages, bool stretchImages)
        {
            // The caller's list is stored, not copied, so later changes to it affect the job.
            this.pages = pages;
            this.stretchImages = stretchImages;
        }

        /// <summary>
        /// Create a new <see cref="PrintJob"/> for the specified <see cref="Image"/>
        /// with the given borders
        /// </summary>
        /// <param name="page"> The <see cref="Image"/> for the printed page </param>
        /// <param name="topBorder"> Top border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="bottomBorder"> Bottom border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="leftBorder"> Left border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="rightBorder"> Right border in millimeter (Min 15 mm, Max 150 mm)</param>
        public ImagePrintJob(Image page, float topBorder, float bottomBorder, float leftBorder, float rightBorder)
            : base(topBorder, bottomBorder, leftBorder, rightBorder)
        {
            pages = new List<Image>();
            pages.Add(page);

            // Constructors that take borders always stretch images to fill the area.
            stretchImages = true;
        }

        /// <summary>
        /// Create a new <see cref="PrintJob"/> for the specified <see cref="Image"/>s
        /// with the given borders</summary>
        /// <param name="pages"> The <see cref="Image"/>s for the printed pages </param>
        /// <param name="topBorder"> Top border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="bottomBorder"> Bottom border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="leftBorder"> Left border in millimeter (Min 15 mm, Max 150 mm)</param>
        /// <param name="rightBorder"> Right border in millimeter (Min 15 mm, Max 150 mm)</param>
        public ImagePrintJob(List<Image> pages, float topBorder, float bottomBorder, float leftBorder, float rightBorder)
            : base(topBorder, bottomBorder, leftBorder, rightBorder)
        {
            this.pages = pages;

            stretchImages = true;
        }

        /// <summary>
        /// Execute the prepared job
        /// </summary>
        /// <param name="documentName"> Name of the printed document </param>
        /// <param name="showPrintDialog"> If true a <see cref="PrintDialog"/> will be shown before printing </param>
        public void ExecuteJob(string documentName, bool showPrintDialog)
        {
            progress = 0;
            // A null or empty page list prints nothing and shows no dialog.
            if (pages != null && pages.Count > 0)
            {
                PrintDocument printDocument = new PrintDocument();
                printDocument.DocumentName = documentName;

                if (showPrintDialog)
                {
                    PrintDialog printDialog = new PrintDialog();
                    printDialog.Document = printDocument;

                    // Cancelling the dialog aborts the job before the handler is attached, so
                    // nothing is printed.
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
            // Progress persists across PrintPage calls; ExecuteJob sets it back to 0.
            if (progress < pages.Count)
            {
                Graphics g = e.Graphics;
                RectangleF rect = GetPrintArea(e);

                if (pages[progress] != null)
                {
                    // The page unit must be millimetres before drawing, because the rectangle from
                    // GetPrintArea is in millimetres.
                    g.PageUnit = GraphicsUnit.Millimeter;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                    if (stretchImages)
                    {
                        g.DrawImage(pages[progress], rect.X, rect.Y, rect.Width, rect.Height);
                    }
                    else
                    {
                        // Without stretching, the image is drawn at its own physical size and may
                        // run past the borders.
                        g.DrawImage(pages[progress], rect.X, rect.Y);
                    }
                }

                // Progress must advance even for a null image so the page count stays in step with
                // the list.
                progress++;

                if (progress < pages.Count)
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
                // Reached only when a print run starts with progress already past the end; it
                // resets the counter and ends the run without drawing a page.
                progress = 0;
                e.HasMorePages = false;
                return;
            }
        }
    }
}
