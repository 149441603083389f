/*
 * Draws a fixed picture item: it looks up its BitMapList once at construction and, on each draw,
 * asks it for the image of the current state at the target size and scales that image into the
 * given rectangle, while mouse down and click do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUARAREN.GUI
{
    public class PictureZoomBitMapItem : ZoomBitMapItem
    {
        public PictureZoomBitMapItem(String name, Point defaultLocation, Size defaultSize, String bitMapName, BitMapManager bitMapManager) : base(name, defaultLocation, defaultSize) 
        {
            this.bitmaps = bitMapManager.GetBitMapList(bitMapName);
        }

        protected override void OnMouseDown(MouseEventArgs e, BitMapItemZoomPanel sender)
        { }

        protected override void OnMouseClick(MouseEventArgs e, BitMapItemZoomPanel sender)
        { }

        public override void DrawToGraphics(Graphics graphics, Point location, Size size)
        {
            graphics.DrawImage(bitmaps.GetBitMap(state, size), new Rectangle(location, size));
        }
        BitMapList bitmaps;
        protected String state = "Default";
    }
}
