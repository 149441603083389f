/*
 * Immutable value that pairs an editor mode and brush type with an untyped payload whose runtime
 * type depends on the mode: a Tile in TileType mode, a texture name string in TileTexture mode.
 * Both the preview drawing and ToString branch on Mode in the same way and cast the payload to
 * match, so a payload of the wrong type throws InvalidCastException.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ProjectFluid;
using ProjectFluidEditor.GUI;

namespace ProjectFluidEditor
{
    public struct EditorBrush
    {
        public EditorBrush(EditorMode mode, EditorBrushType brushType, object brush)
        {
            this.Mode = mode;
            this.BrushType = brushType;
            this.Brush = brush;
        }

        public readonly EditorMode Mode;
        public readonly EditorBrushType BrushType;
        public readonly object Brush;

        public void DrawBrushPreview(Graphics g, Point point, Size size)
        {
            if (this.Mode == EditorMode.TileType)
            {
                TileBitmapItem.DrawTileIconToGraphics(g, point, size, (Tile)Brush, 0, 0, 0);
            }
            else if (this.Mode == EditorMode.TileTexture)
            {
                // The texture name is turned into a color map index, which selects the thumbnail
                // that is drawn.
                g.DrawImage(TileBitmapItem.TextureThumbnails[BlockTextureLibrary.getColorMapIndex((string)this.Brush)], new Rectangle(point, size));
            }
            else
            {
                // Any other mode gets a plain gray square as its preview.
                g.FillRectangle(new SolidBrush(Color.Gray), new Rectangle(point, size));
            }
        }

        public override string ToString()
        {
            if (this.Mode == EditorMode.TileType)
            {
                return this.BrushType.ToString() + " " + TileLibrary.GetReadableTileName(((Tile)this.Brush).Type);
            }
            else if (this.Mode == EditorMode.TileTexture)
            {
                return this.BrushType.ToString() + " " + this.Brush.ToString();
            }
            else
            {
                return base.ToString();
            }
        }
    }
}
