using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUARAREN.GUI
{
    /// <summary>
    /// Base of the items on a BitMapItemZoomPanel. The panel passes every mouse event to every
    /// item; an item reacts only when the point lies on it.
    /// </summary>
    public abstract class ZoomBitMapItem : IZoomBitMapItem
    {
        private String name;
        private Point defaultLocation;
        private Size defaultSize;
        /// <summary>
        /// True while a drag has passed over the item, so one drag calls OnMouseDrag only once.
        /// </summary>
        private bool dragged = false;

        /// <summary>
        /// Location and size at zoom 1.
        /// </summary>
        public ZoomBitMapItem(String name, Point defaultLocation, Size defaultSize)
        {
            this.name = name;
            this.defaultLocation = defaultLocation;
            this.defaultSize = defaultSize;
        }

        protected virtual void OnMouseDown(MouseEventArgs e, BitMapItemZoomPanel sender)
        { }

        protected virtual void OnMouseClick(MouseEventArgs e, BitMapItemZoomPanel sender)
        { }

        protected virtual void OnMouseDrag(MouseEventArgs e, BitMapItemZoomPanel sender)
        { }

        /// <summary>
        /// False by default: the item is drawn only when the panel redraws everything.
        /// </summary>
        public virtual bool IsRedrawRequiered()
        {
            return false;
        }

        public abstract void DrawToGraphics(Graphics graphics, Point location, Size size);

        public Point GetLocation(float zoomFactor)
        {
            return new Point((int)(defaultLocation.X * zoomFactor), (int)(defaultLocation.Y * zoomFactor));
        }

        public Size GetSize(float zoomFactor)
        {
            return new Size((int)(defaultSize.Width * zoomFactor), (int)(defaultSize.Height * zoomFactor));
        }

        public bool ContainsPoint(float zoomFactor, Point point)
        {
            return new Rectangle(GetLocation(zoomFactor), GetSize(zoomFactor)).Contains(point);
        }

        public void HandleMouseDown(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender)
        {
            if (ContainsPoint(zoomFactor, e.Location))
                OnMouseDown(e, sender);
        }

        public void HandleMouseClick(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender)
        {
            if (ContainsPoint(zoomFactor, e.Location))
                OnMouseClick(e, sender);
        }

        public void HandleMouseDoubleClick(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender)
        { }

        public void HandleMouseDrag(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender)
        {
            if (!dragged && ContainsPoint(zoomFactor, e.Location))
            {
                dragged = true;
                OnMouseDrag(e, sender);
            }
        }

        public void UnDrag()
        {
            dragged = false;
        }
    }
}
