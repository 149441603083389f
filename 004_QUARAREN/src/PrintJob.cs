using System.Drawing;
using System.Drawing.Printing;

namespace QUARAREN
{
    /// <summary>
    /// Base for print jobs; all borders are kept in millimetres, and GetPrintArea assumes the
    /// Graphics page unit is set to millimetres.
    /// </summary>
    public abstract class PrintJob
    {
        protected float topBorder; // Millimeter
        protected float bottomBorder;
        protected float leftBorder;
        protected float rightBorder;

        /// <summary>
        /// Create new <see cref="PrintJob"/> with minimum borders
        /// </summary>
        public PrintJob()
        {
            // The default constructor uses the 15 mm minimum on every side.
            topBorder = 15f;
            bottomBorder = 15f;
            leftBorder = 15f;
            rightBorder = 15f;
        }

        /// <summary>
        /// Create new <see cref="PrintJob"/> with given borders
        /// </summary>
        /// <param name="topBorder"> Top border in millimeter (Min 15 mm, Max 150 mm) </param>
        /// <param name="bottomBorder"> Bottom border in millimeter (Min 15 mm, Max 150 mm) </param>
        /// <param name="leftBorder"> Left border in millimeter (Min 15 mm, Max 150 mm) </param>
        /// <param name="rightBorder"> Right border in millimeter (Min 15 mm, Max 150 mm) </param>
        public PrintJob(float topBorder, float bottomBorder, float leftBorder, float rightBorder)
        {
            // Each border is clamped to the range 15 to 150 mm; values outside it are replaced by
            // the nearest limit, never rejected.
            if (topBorder < 15)
            {
                this.topBorder = 15;
            }
            else if (topBorder > 150)
            {
                this.topBorder = 150;
            }
            else
            {
                this.topBorder = topBorder;
            }

            if (bottomBorder < 15)
            {
                this.bottomBorder = 15;
            }
            else if (bottomBorder > 150)
            {
                this.bottomBorder = 150;
            }
            else
            {
                this.bottomBorder = bottomBorder;
            }

            if (leftBorder < 15)
            {
                this.leftBorder = 15;
            }
            else if (leftBorder > 150)
            {
                this.leftBorder = 150;
            }
            else
            {
                this.leftBorder = leftBorder;
            }

            if (rightBorder < 15)
            {
                this.rightBorder = 15;
            }
            else if (rightBorder > 150)
            {
                this.rightBorder = 150;
            }
            else
            {
                this.rightBorder = rightBorder;
            }
        }

        /// <summary>
        /// Get the printable area from a <see cref="PrintPageEventArgs"/> in millimeter units
        /// </summary>
        protected RectangleF GetPrintArea(PrintPageEventArgs e)
        {
            // PrintableArea and PageBounds come in hundredths of an inch; 0.254 turns them into
            // millimetres. X and Y are shifted back by the hard margin because the graphics origin
            // starts at the printable area, not the paper edge. Example: left 15 mm, hard margin
            // 25 (6.35 mm) gives X = 8.65 mm.
            return new RectangleF(
                leftBorder - 0.254f * e.PageSettings.PrintableArea.Left,
                topBorder - 0.254f * e.PageSettings.PrintableArea.Top,
                0.254f * e.PageBounds.Width - rightBorder - leftBorder,
                0.254f * e.PageBounds.Height - bottomBorder - topBorder);
        }
    }
}
