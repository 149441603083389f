/*
 * Draws and edits one tile cell of a layered level in a zoomable editor grid. Each item stands for
 * the tile at (x, y, z) in EditorManager.Level and is placed on screen by x and z only, so items
 * for different layers share a screen square. A right-button drag either toggles a column marker
 * or paints with the current brush. Painting is either a square of up to 15×15 tiles with extra
 * layers above and below, or a flood fill over connected tiles of the same type or texture; both
 * paths end in ApplyCurrentBrush and then refresh the grid and ask the level to update and save. A
 * mouse click selects the tile, and IsRedrawRequiered compares the tile with the type, texture and
 * accept-shot values cached by the last DrawToGraphics call, which hands the picture to the static
 * DrawTileIconToGraphics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ProjectFluid;
using QUARAREN.GUI;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Grid item for the tile at fixed level coordinates; it keeps no tile reference and looks the
    /// tile up in EditorManager.Level on every event and draw, so tiles the level replaces are
    /// picked up automatically.
    /// </summary>
    public class TileBitmapItem : ZoomBitMapItem
    {
        /// <summary>
        /// Background for empty cells and for the many icon-based tile types; it is also the second
        /// colour of the hatch on empty cells in zone display.
        /// </summary>
        public static readonly Color Tile_Empty_Color = Color.HotPink;
        /// <summary>
        /// Same hue at alpha 160 of 255, laid over cells in texture mode that show no texture
        /// thumbnail, so they stay visible but look dimmed.
        /// </summary>
        public static readonly Color Tile_Empty_Color_Semi = Color.FromArgb(160, Tile_Empty_Color);
        // The label fonts are made once: under Mono, fonts left to the finalizer corrupt
        // libgdiplus's memory while the editor draws.
        private static readonly Font Tile_Label_Font_Bold = new Font("Arial", 8, FontStyle.Bold);
        private static readonly Font Tile_Label_Font_Italic = new Font("Arial", 8, FontStyle.Italic);
        private static readonly Font Tile_Path_Font = new Font("Arial", 9, FontStyle.Bold);
        private static readonly Color Tile_Acid_Color = Color.Yellow;
        private static readonly Color Tile_Water_Color = Color.Blue;
        private static readonly Color Tile_Lava_Color = Color.Red;
        private static readonly Color Tile_Stone_Color = Color.Black;
        private static readonly Color Tile_Player_Color = Color.Cyan;
        private static readonly Color Tile_End_Color = Color.Green;
        private static readonly Color Tile_SolidBlock_Color = Color.Gray;
        private static readonly Color Tile_IntroGiantBlock_Color = Color.BlueViolet;
        private static readonly Color Tile_EndGiantBlock_Color = Color.BlueViolet;
        private static readonly Color Tile_TransparentBlock_Color = Color.Azure;
        private static readonly Color Tile_Current_Open_Color = Color.Yellow;
        private static readonly Color Tile_Current_Insulated_Color = Color.DarkViolet;
        private static readonly Color Tile_IBeam_Color = Color.Brown;
        private static readonly Color Tile_CustomIBeam_Color = Color.Orange;
        private static readonly Color Tile_Grass_Color = Color.Green;
        private static readonly Color AcceptShot_Color = Color.Blue;
        private static readonly Color RejectShot_Color = Color.DarkGray;
        private static readonly Color MoveBlock_Color = Color.OrangeRed;
        private static readonly Color Default_Color = Color.LightGray;
        private static readonly Color Tile_Magic_Color = Color.Pink;
        const int CursorOpacity = 100;
        const int TextureModeOtherTileOpacity = 95;

        private static readonly Color MarkerColor1 = Color.Black;
        private static readonly Color MarkerColor2 = Color.Red;

        /// <summary>
        /// Zone display picks a colour by zone index modulo the array length, so with these 12
        /// entries zone 0 and zone 12 both get red.
        /// </summary>
        private static readonly Color[] ZoneColors = new Color[]
        {
            Color.Red,
            Color.Orange,
            Color.Yellow,
            Color.DarkRed,
            Color.Green,
            Color.GreenYellow,
            Color.LimeGreen,
            Color.Olive,
            Color.Blue,
            Color.BlueViolet,
            Color.CadetBlue,
            Color.Turquoise,
        };

        /// <summary>
        /// Edge length in pixels of each texture thumbnail; the thumbnails are scaled down into the
        /// tile rectangle when drawn.
        /// </summary>
        public static readonly int TileTextureThumbnail_Size = 64;
        /// <summary>
        /// Unzoomed edge length in pixels of one tile square; the constructor multiplies grid
        /// coordinates by it to place the item.
        /// </summary>
        public static readonly int TileSize = 32;
        /// <summary>
        /// Level coordinates of the tile this item shows; only x and z set the screen position,
        /// while y picks the layer for every lookup.
        /// </summary>
        private readonly uint x;
        private readonly uint y;
        private readonly uint z;

        /// <summary>
        /// One thumbnail per texture index 0 to 30; DrawTileIconToGraphics indexes it directly with
        /// a tile's TextureIndex, so a texture index outside that range throws there.
        /// </summary>
        public static readonly Image[] TextureThumbnails = new Image[31];

        /// <summary>
        /// Runs once before the class is first used, so every thumbnail exists before any tile is
        /// drawn.
        /// </summary>
        static TileBitmapItem()
        {
            for (int i = 0; i < TextureThumbnails.Length; i++)
            {
                // The loop index is passed as the texture index, so slot i holds texture i.
                TextureThumbnails[i] = EditorHelper.TextureToBitmap(i, TileTextureThumbnail_Size, TileTextureThumbnail_Size);
            }
        }

        /// <summary>
        /// The item name is "x/y/z", and the position ignores y: for example x = 3, z = 5 gives the
        /// square at (96, 160) on every layer.
        /// </summary>
        public TileBitmapItem(uint x, uint y, uint z) : base(x + "/" + y + "/" + z, new Point((int)(x * TileSize), (int)(z * TileSize)), new Size(TileSize, TileSize))
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Only right-button drags act here; the tile under the pointer is the one whose
        /// OnMouseDrag is called.
        /// </summary>
        protected override void OnMouseDrag(MouseEventArgs e, BitMapItemZoomPanel sender)
        {
            if (e.Button == MouseButtons.Right) // drag
            {
                // Marker mode works on whole columns: markers are keyed by (x, z) only, so the
                // layer of this item does not matter.
                if (EditorManager.IsMarkerSetting)
                {
                    // Each call flips the marker state of this column: it adds a marker if none is
                    // set and removes it otherwise.
                    bool marker = !EditorManager.IsMarked((int)x, (int)z);
                    if (marker)
                    {
                        EditorManager.AddMarker((int)x, (int)z);
                    }
                    else
                    {
                        EditorManager.RemoveMarker((int)x, (int)z);
                    }
                    // The marker path refreshes with true, unlike the brush paths below, which
                    // pass false.
                    EditorManager.RefreshLevelGrid(true);
                    EditorManager.Level.RequestUpdateLevelDisplayAndSave();

                }
                else if (EditorManager.CurrentEditorMode != EditorMode.ZoneDisplay)
                {
                    // The five square brushes share one path; BrushTile reads the brush type again
                    // to get the square size.
                    if (EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush1
                        || EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush3
                        || EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush5
                        || EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush9
                        || EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush15)
                    {
                        // BrushTile works from the looked-up tile's own X, Y and Z, so the square
                        // is centred on this cell on this item's layer.
                        BrushTile(EditorManager.Level.GetTile(x, y, z));
                        Tile thisTile = EditorManager.Level.GetTile(x, y, z);
                        EditorManager.RefreshLevelGrid(false);
                        EditorManager.Level.RequestUpdateLevelDisplayAndSave();
                    }
                    else if (EditorManager.CurrentBrush.BrushType == EditorBrushType.Fill2D)
                    {
                        // A fresh list and visited set are made per drag event, so each fill
                        // starts over and may reach tiles that an earlier fill on the same drag
                        // already painted.
                        FillTile(EditorManager.Level.GetTile(x, y, z), new List<Tile>(), new HashSet<Microsoft.Xna.Framework.Vector3>());
                        EditorManager.RefreshLevelGrid(false);
                        EditorManager.Level.RequestUpdateLevelDisplayAndSave();
                    }
                    // After any brush or fill in this branch the tile selection is cleared; in
                    // zone display mode nothing here runs.
                    EditorManager.SelectTile(null, false);
                }
            }
        }
        /// <summary>
        /// Paints a square of side 2·range+1 around the tile on its layer: Brush15 → range 7
        /// (15×15), Brush9 → 4, Brush5 → 2, Brush3 → 1 and anything else → 0, a single tile.
        /// </summary>
        private static void BrushTile(Tile thisTile)
        {
            // Determine brush range by brush type
            int range = EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush15 ? 7 :
                EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush9 ? 4 :
                EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush5 ? 2 :
                EditorManager.CurrentBrush.BrushType == EditorBrushType.Brush3 ? 1 :
                0;

            // The level, width and depth are read once before the loop; every painted tile comes
            // from this level.
            EditorLevel thisLevel = EditorManager.Level;

            uint thisLevelWidth = thisLevel.Width;
            uint thisLevelDepth = thisLevel.Depth;

            // dx and dz run over the square symmetric about the centre; with range 2 that is 25
            // offsets.
            for (int dx = -range; dx <= range; dx++)
            {
                for (int dz = -range; dz <= range; dz++)
                {
                    int x = (int)thisTile.X + dx;
                    int z = (int)thisTile.Z + dz;

                    // Cells outside the level are skipped, so a square at the edge is clipped: a
                    // Brush5 at X = 0 paints only 3×5 = 15 tiles.
                    if (x >= 0 && x < thisLevelWidth && z >= 0 && z < thisLevelDepth)
                    {
                        // Each in-bounds cell is painted together with the layers above and below
                        // it that OnGettingBrushed adds.
                        OnGettingBrushed(thisLevel.GetTile((uint)x, thisTile.Y, (uint)z));
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first flood fill over the four neighbours on the same layer. Neighbours are
        /// visited before this tile is brushed, so every comparison in TryFillNeighbour is made
        /// against tiles on the recursion path that still hold their old type or texture. Position
        /// goes into the visited set before the recursion, so a tile is never entered twice.
        /// </summary>
        private static void FillTile(Tile thisTile, List<Tile> filledTiles, HashSet<Microsoft.Xna.Framework.Vector3> visitedTiles)
        {
            EditorLevel thisLevel = EditorManager.Level;

            // filledTiles records each tile the fill reaches, in the order the fill enters them.
            filledTiles.Add(thisTile);
            visitedTiles.Add(thisTile.Position);

            // The four bound checks keep the coordinates inside the level; X and Z are unsigned,
            // so X - 1 is only taken when X is above 0.
            if (thisTile.X != 0)
            {
                TryFillNeighbour(thisTile, thisLevel.GetTile(thisTile.X - 1, thisTile.Y, thisTile.Z), filledTiles, visitedTiles);
            }
            if (thisTile.Z != 0)
            {
                Tile neighTile = thisLevel.GetTile(thisTile.X, thisTile.Y, thisTile.Z - 1);
                TryFillNeighbour(thisTile, thisLevel.GetTile(thisTile.X, thisTile.Y, thisTile.Z - 1), filledTiles, visitedTiles);
            }
            // The last valid column is Width - 1, so a neighbour at X + 1 is only taken while X is
            // below it; Z and Depth work the same way below.
            if (thisTile.X < thisLevel.Width - 1)
            {
                TryFillNeighbour(thisTile, thisLevel.GetTile(thisTile.X + 1, thisTile.Y, thisTile.Z), filledTiles, visitedTiles);
            }
            if (thisTile.Z < thisLevel.Depth - 1)
            {
                Tile neighTile = thisLevel.GetTile(thisTile.X, thisTile.Y, thisTile.Z + 1);
                TryFillNeighbour(thisTile, thisLevel.GetTile(thisTile.X, thisTile.Y, thisTile.Z + 1), filledTiles, visitedTiles);
            }

            // Brush the last one
            ApplyCurrentBrush(thisTile);
        }
        /// <summary>
        /// Decides whether the fill spreads into one neighbour, based on the editor mode; modes
        /// other than TileType and TileTexture never spread, so the fill then paints only the start
        /// tile.
        /// </summary>
        private static void TryFillNeighbour(Tile thisTile, Tile neighTile, List<Tile> filledTiles, HashSet<Microsoft.Xna.Framework.Vector3> visitedTiles)
        {
            // Checked first, so the fill never enters a tile it has already visited.
            if (visitedTiles.Contains(neighTile.Position)) return;
            switch (EditorManager.CurrentEditorMode)
            {
                case EditorMode.TileType:
                    // In tile-type mode the fill spreads to any neighbour with the same TileType
                    // as the tile it came from.
                    if (neighTile.Type == thisTile.Type && !visitedTiles.Contains(neighTile.Position))
                    {
                        FillTile(neighTile, filledTiles, visitedTiles);
                    }
                    break;
                case EditorMode.TileTexture:
                    // In texture mode both tiles must be SolidBlockTile with equal TextureIndex; a
                    // neighbour of any other class stops the fill there.
                    SolidBlockTile neighBlock = neighTile as SolidBlockTile;
                    SolidBlockTile thisBlock = thisTile as SolidBlockTile;
                    if (neighBlock != null && thisBlock != null
                        && neighBlock.TextureIndex == thisBlock.TextureIndex
                        && !visitedTiles.Contains(neighTile.Position))
                    {
                        FillTile(neighTile, filledTiles, visitedTiles);
                    }
                    break;

            }
        }
        /// <summary>
        /// Paints one tile plus CurrentBrushHeightUp layers above and CurrentBrushHeightDown layers
        /// below it in the same column, clipped to the level's layers.
        /// </summary>
        private static void OnGettingBrushed(Tile tile)
        {
            ApplyCurrentBrush(tile);

            // Climbs upward and stops at the first layer index that reaches LayerCount. With Y =
            // 3, up = 2 and LayerCount = 5, only layer 4 is painted, because dy = 5 breaks.
            for (uint i = 1; i <= EditorManager.CurrentBrushHeightUp; i++)
            {
                int dy = (int)(tile.Y + i);
                if (dy >= EditorManager.Level.LayerCount) break;
                ApplyCurrentBrush(EditorManager.Level.GetTile(tile.X, (uint)dy, tile.Z));
            }
            // Walks downward until the layer index goes below zero. With Y = 3 and down = 5,
            // layers 2, 1 and 0 are painted.
            for (uint i = 1; i <= EditorManager.CurrentBrushHeightDown; i++)
            {
                // tile.Y - i is unsigned and wraps when i exceeds Y; the unchecked cast to int
                // then gives a negative value, for example 3 - 4 becomes -1, which the next check
                // uses to end the loop.
                int dy = (int)(tile.Y - i);
                if (dy < 0) break;
                ApplyCurrentBrush(EditorManager.Level.GetTile(tile.X, (uint)dy, tile.Z));
            }
        }
        /// <summary>
        /// The single point where brush, square and fill paths change a tile; what changes depends
        /// on the editor mode, and modes other than the two cases do nothing.
        /// </summary>
        private static void ApplyCurrentBrush(Tile tile)
        {
            switch (EditorManager.CurrentEditorMode)
            {
                case EditorMode.TileType:
                    // In tile-type mode the tile returned by ApplyBrush is written back into the
                    // level with SetTile.
                    EditorManager.Level.SetTile(EditorManager.ApplyBrush(tile));
                    break;
                case EditorMode.TileTexture:
                    // Texture mode only touches solid and movable blocks; every other tile type is
                    // left as it is.
                    if (tile.Type == TileType.SolidBlock || tile.Type == TileType.MovableBlock)
                    {
                        // Blocks that accept shots, and blocks that already carry the current
                        // texture brush, are skipped; ApplyBrush's return value is not stored in
                        // this mode.
                        if (!((SolidBlockTile)tile).AcceptShot && ((SolidBlockTile)tile).TextureIndex != EditorManager.CurrentTileTextureBrush)
                        {
                            EditorManager.ApplyBrush(tile);
                        }
                    }
                    break;
            }

        }
        /// <summary>
        /// Any mouse button selects the tile under the pointer; unlike the drag path, this passes
        /// true to SelectTile and does not ask the level to save.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e, BitMapItemZoomPanel sender)
        {
            EditorManager.SelectTile(EditorManager.Level.GetTile(x, y, z), true);
            EditorManager.RefreshLevelGrid(false);
        }
        /// <summary>
        /// Compares the tile with the values cached in the last DrawToGraphics call; a missing tile
        /// never asks for a redraw.
        /// </summary>
        public override bool IsRedrawRequiered()
        {
            Tile thisTile = EditorManager.Level.GetTile(x, y, z);
            if (thisTile == null)
            {
                return false;
            }
            else if (thisTile.EnforceRedraw)
            {
                // A tile flagged with EnforceRedraw always redraws; DrawToGraphics clears the flag
                // after drawing it.
                return true;
            }
            else if (lastTileType != thisTile.Type || thisTile != EditorManager.LastSelectedTile)
            {
                // True when the type differs from the last drawn type, and also for every tile
                // that is not the last selected tile, so the texture check below is only reached
                // for the selected tile.
                return true;
            }
            else if (thisTile is SolidBlockTile)
            {
                // For the selected solid block a change of texture index or of the accept-shot
                // flag since the last draw asks for a redraw.
                return lastTileTexture != ((SolidBlockTile)thisTile).TextureIndex
                    || lastTileAccShot != ((SolidBlockTile)thisTile).AcceptShot;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Cache of the last drawn tile, filled at the end of DrawToGraphics. The type starts at
        /// -1, so the first comparison counts as a change unless some TileType member has that
        /// value; texture and accept-shot are only updated for solid blocks.
        /// </summary>
        private TileType lastTileType = (TileType)(-1);
        private int lastTileTexture = -1;
        private bool lastTileAccShot = false;
        /// <summary>
        /// Draws this item's tile; empty tiles are skipped unless they are flagged for redraw,
        /// marked, or in the same (X, Z) column as the last selected tile on any layer.
        /// </summary>
        public override void DrawToGraphics(System.Drawing.Graphics graphics, System.Drawing.Point location, System.Drawing.Size size)
        {
            Tile thisTile = EditorManager.Level.GetTile(x, y, z);
            if (thisTile == null || ((thisTile is EmptyTile) && !thisTile.EnforceRedraw && !EditorManager.IsMarked((int)x, (int)z)
                && (thisTile == null || EditorManager.LastSelectedTile == null
                || thisTile.X != EditorManager.LastSelectedTile.X || thisTile.Z != EditorManager.LastSelectedTile.Z))) return;
            // The force flag is cleared before drawing, so a single forced draw satisfies it.
            thisTile.EnforceRedraw = false;
            SolidBlockTile solidBlock = thisTile as SolidBlockTile;

            DrawTileIconToGraphics(graphics, location, size, thisTile, x, y, z);

            // The cache is updated after drawing so the next IsRedrawRequiered compares against
            // what is now on screen.
            lastTileType = thisTile.Type;
            if (solidBlock != null)
            {
                lastTileTexture = solidBlock.TextureIndex;
                lastTileAccShot = solidBlock.AcceptShot;
            }
            // Marked columns get a cross through the centre: each arm is a 3-pixel black line with
            // a 1-pixel red line drawn over it, so the red shows with a black outline. At size 32
            // the arms run through x = 16 and y = 16.
            if (EditorManager.IsMarked((int)x, (int)z))
            {
                graphics.DrawLine(new Pen(new SolidBrush(MarkerColor1), 3), new System.Drawing.Point(location.X + size.Width / 2, location.Y), new System.Drawing.Point(location.X + size.Width / 2, location.Y + size.Height));
                graphics.DrawLine(new Pen(new SolidBrush(MarkerColor2), 1), new System.Drawing.Point(location.X + size.Width / 2, location.Y), new System.Drawing.Point(location.X + size.Width / 2, location.Y + size.Height));
                graphics.DrawLine(new Pen(new SolidBrush(MarkerColor1), 3), new System.Drawing.Point(location.X, location.Y + size.Height / 2), new System.Drawing.Point(location.X + size.Width, location.Y + size.Height / 2));
                graphics.DrawLine(new Pen(new SolidBrush(MarkerColor2), 1), new System.Drawing.Point(location.X, location.Y + size.Height / 2), new System.Drawing.Point(location.X + size.Width, location.Y + size.Height / 2));
            }
        }
        /// <summary>
        /// Paints a tile into a rectangle in three stages: a base picture chosen by editor mode and
        /// tile type, then overlays for texture mode, the border and the move mark, then ID labels.
        /// The x, y and z arguments are used only to look up the zone in zone display mode.
        /// </summary>
        public static void DrawTileIconToGraphics(System.Drawing.Graphics graphics, System.Drawing.Point location, System.Drawing.Size size, Tile tile, uint x, uint y, uint z)
        {
            if (tile == null) return;
            SolidBlockTile solidblock = tile as SolidBlockTile;
            // Border width encodes selection: 5 for the selected tile itself, 3 for tiles in the
            // same X and Z column on another layer, and 1 otherwise.
            int rejectShotWidth = tile == EditorManager.LastSelectedTile ? 5 : (EditorManager.LastSelectedTile != null
                    && tile.X == EditorManager.LastSelectedTile.X && tile.Z == EditorManager.LastSelectedTile.Z ? 3 : 1);
            // Tile-type and texture modes share one switch; the texture differences are inside the
            // SolidBlock and MovableBlock cases and in the overlay further down.
            if (EditorManager.CurrentEditorMode == EditorMode.TileType
                || EditorManager.CurrentEditorMode == EditorMode.TileTexture)
            {
                switch (tile.Type)
                {
                    case TileType.SolidBlock:
                        {
                            // In tile-type mode, and for blocks that accept shots in any mode,
                            // solid blocks show a flat or hatched fill. Accept-shot shows a blue
                            // grid on gray, a burning surface shows red speckles on gray, and any
                            // other block is plain gray.
                            if (EditorManager.CurrentEditorMode == EditorMode.TileType || ((SolidBlockTile)tile).AcceptShot)
                            {
                                if (((SolidBlockTile)tile).AcceptShot)
                                {
                                    graphics.FillRectangle(new HatchBrush(HatchStyle.SmallGrid, AcceptShot_Color, Tile_SolidBlock_Color), new Rectangle(location, size));
                                }
                                else
                                {
                                    if (!((SolidBlockTile)tile).BurningSurface)
                                    {
                                        graphics.FillRectangle(new SolidBrush(Tile_SolidBlock_Color), new Rectangle(location, size));
                                    }
                                    else
                                    {
                                        graphics.FillRectangle(new HatchBrush(HatchStyle.Percent10, Color.Red, Tile_SolidBlock_Color), new Rectangle(location, size));
                                    }
                                }
                            }
                            else
                            {
                                // In texture mode a solid block that rejects shots shows its
                                // texture thumbnail, which is also what that mode's brush can
                                // change.
                                graphics.DrawImage(TextureThumbnails[((SolidBlockTile)tile).TextureIndex], new Rectangle(location, size));
                            }
                            break;
                        }
                    case TileType.MovableBlock:
                        {
                            // Movable blocks are plain gray in tile-type mode and show their
                            // texture thumbnail in texture mode.
                            if (EditorManager.CurrentEditorMode == EditorMode.TileType)
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_SolidBlock_Color), new Rectangle(location, size));
                            }
                            else
                            {
                                graphics.DrawImage(TextureThumbnails[((SolidBlockTile)tile).TextureIndex], new Rectangle(location, size));
                            }
                            break;
                        }
                    case TileType.Empty:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            break;
                        }
                    case TileType.Marker:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawString(((MarkerTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 3));
                            break;
                        }
                    // Acid is a blue disc with a yellow disc inside, sized by the mean of
                    // MinAcidness and MaxAcidness: a mean of 1 fills the cell and a mean of 0
                    // shows no yellow.
                    case TileType.Acid:
                        {
                            graphics.FillEllipse(new SolidBrush(Tile_Water_Color), new Rectangle(location, size));
                            float scale = (((AcidFluidTile)tile).MinAcidness + ((AcidFluidTile)tile).MaxAcidness) / 2f;
                            int width = (int)(size.Width * scale);
                            // The offset centres the inner disc and is truncated. For size 32 and
                            // a mean of 0.4, width = 12 and diff = (int)(16 - 6.4) = 9, so the
                            // disc sits at 9..21, slightly off centre.
                            int diff = (int)(size.Width / 2 - size.Width / 2 * scale);
                            graphics.FillEllipse(new SolidBrush(Tile_Acid_Color), new Rectangle(new Point(location.X + diff, location.Y + diff), new Size(width, width)));
                            break;
                        }
                    case TileType.End:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_End_Color), new Rectangle(location, size));
                            break;
                        }
                    // Lava uses the same disc scheme: a black disc with a red disc inside, sized
                    // by the mean of MinHeat and MaxHeat.
                    case TileType.Lava:
                        {
                            graphics.FillEllipse(new SolidBrush(Tile_Stone_Color), new Rectangle(location, size));
                            float scale = (((LavaFluidTile)tile).MinHeat + ((LavaFluidTile)tile).MaxHeat) / 2f;
                            int width = (int)(size.Width * scale);
                            int diff = (int)(size.Width / 2 - size.Width / 2 * scale);
                            graphics.FillEllipse(new SolidBrush(Tile_Lava_Color), new Rectangle(new Point(location.X + diff, location.Y + diff), new Size(width, width)));
                            break;
                        }
                    case TileType.Player:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Player_Color), new Rectangle(location, size));
                            break;
                        }

                    case TileType.MovableBlockTrigger:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_SolidBlock_Color), new Rectangle(location, size));
                            // Orange-red centre square, half the tile's size with a quarter-size
                            // margin; the vertical offset also uses the width, which only matches
                            // on square tiles.
                            graphics.FillRectangle(new SolidBrush(MoveBlock_Color), new Rectangle(location.X + size.Width / 4, location.Y + size.Width / 4, size.Width / 2, size.Height / 2));
                            break;
                        }
                    case TileType.InvisibleTrigger:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_InvTrig, new Rectangle(location, size));
                            break;
                        }
                    case TileType.EntropySpot:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_EntropySpot, new Rectangle(location, size));
                            break;
                        }
                    case TileType.EnergyField:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_EnergyField, new Rectangle(location, size));
                            break;
                        }
                    case TileType.PointLight:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Pointlight, new Rectangle(location, size));
                            break;
                        }
                    case TileType.SpotLight:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Spotlight, new Rectangle(location, size));
                            break;
                        }
                    case TileType.LightAnchor:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Lightanchor, new Rectangle(location, size));
                            break;
                        }
                    case TileType.TransparentBlock:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_TransparentBlock_Color), new Rectangle(location, size));
                            break;
                        }
                    case TileType.ConductiveBlock:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            // Conductive blocks draw a plus sign of bars half the tile wide:
                            // violet when insulated, yellow when open.
                            if (((ConductiveBlockTile)tile).IsInsulated)
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y), new Size(size.Width / 2, size.Height)));
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X, location.Y + size.Width / 4), new Size(size.Width, size.Height / 2)));
                            }
                            else
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Open_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y), new Size(size.Width / 2, size.Height)));
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Open_Color), new Rectangle(new Point(location.X, location.Y + size.Width / 4), new Size(size.Width, size.Height / 2)));
                                // An open conductor gets a narrower violet plus inside the yellow
                                // one, a third of the tile wide: at size 32, bars 10 pixels wide
                                // at offset 10, inside yellow bars 16 wide at offset 8.
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X + size.Width / 3, location.Y), new Size(size.Width / 3, size.Height)));
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X, location.Y + size.Width / 3), new Size(size.Width, size.Height / 3)));
                            }
                            break;
                        }
                    case TileType.CurrentPipe:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            CurrentPipeBlockTile pipe = (CurrentPipeBlockTile)tile;
                            // A steel cage adds a 4-pixel black frame inset by 2 pixels, drawn
                            // before the bar so the bar crosses it.
                            if (pipe.SteelCage) graphics.DrawRectangle(new Pen(Color.Black, 4), new Rectangle(location.X + 2, location.Y + 2, size.Width - 4, size.Height - 4));
                            // UP or DOWN draws a vertical bar, LEFT or RIGHT a horizontal one, and
                            // any other direction a small centred disc; the pipe ID is written on
                            // top.
                            if (pipe.Direction == Direction.DOWN || pipe.Direction == Direction.UP)
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y), new Size(size.Width / 2, size.Height)));
                            }
                            else if (pipe.Direction == Direction.LEFT || pipe.Direction == Direction.RIGHT)
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X, location.Y + size.Width / 4), new Size(size.Width, size.Height / 2)));
                            }
                            else
                            {
                                graphics.FillEllipse(new SolidBrush(Tile_Current_Insulated_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y + size.Width / 4), new Size(size.Width / 2, size.Height / 2)));
                            }
                            graphics.DrawString(((CurrentPipeBlockTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                            break;
                        }
                    case TileType.CurrentSource:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Currentsource, new Rectangle(location, size));
                            break;
                        }
                    case TileType.IBeam:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            IBeamTile iBeam = (IBeamTile)tile;
                            if (iBeam.Direction == Direction.DOWN || iBeam.Direction == Direction.UP)
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_IBeam_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y), new Size(size.Width / 2, size.Height)));
                            }
                            else if (iBeam.Direction == Direction.LEFT || iBeam.Direction == Direction.RIGHT)
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_IBeam_Color), new Rectangle(new Point(location.X, location.Y + size.Width / 4), new Size(size.Width, size.Height / 2)));
                            }
                            else
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_IBeam_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y + size.Width / 4), new Size(size.Width / 2, size.Height / 2)));
                            }
                            break;
                        }
                    case TileType.CustomIBeam:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.FillRectangle(new HatchBrush(HatchStyle.DiagonalCross, Tile_CustomIBeam_Color, Tile_IBeam_Color), new Rectangle(new Point(location.X + size.Width / 4, location.Y), new Size(size.Width / 2, size.Height)));
                            break;
                        }
                    case TileType.Magic:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Magic_Color), new Rectangle(location, size));
                            graphics.DrawEllipse(new Pen(Color.Black), new Rectangle(new Point(location.X + 1, location.Y + 1), new Size(size.Width - 2, size.Height - 2)));
                            graphics.DrawString(((MagicTile)tile).Path.ToString(), Tile_Path_Font, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                            // The lower-right quarter disc marks the magic type: hot pink for
                            // player magic, green for any other type.
                            Color b = ((MagicTile)tile).MagicType == WorkerMagicEntity.MagicFluidType.PlayerMagic ? Color.HotPink : Color.Green;
                            graphics.FillEllipse(new SolidBrush(b), new Rectangle(new Point(location.X + size.Width / 2, location.Y + size.Width / 2), new Size(size.Width / 2, size.Height / 2)));
                            // Start tiles get two vertical black lines at one third and two thirds
                            // of the width, the same mark MagicSpawn uses.
                            if (((MagicTile)tile).IsStartTile)
                            {
                                graphics.DrawLine(new Pen(Color.Black), new Point(location.X + size.Width / 3, location.Y), new Point(location.X + size.Width / 3, location.Y + size.Height));
                                graphics.DrawLine(new Pen(Color.Black), new Point(location.X + size.Width / 3 * 2, location.Y), new Point(location.X + size.Width / 3 * 2, location.Y + size.Height));
                            }
                            break;
                        }
                    case TileType.FluidThrow:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Magic_Color), new Rectangle(location, size));
                            graphics.DrawEllipse(new Pen(Color.Black), new Rectangle(new Point(location.X + 1, location.Y + 1), new Size(size.Width - 2, size.Height - 2)));

                            Color b = Color.Blue;
                            // The inner disc colour follows the throw type and starts as blue, so
                            // a type not listed here also draws blue.
                            switch (((FluidThrowTile)tile).ThrowType)
                            {
                                case FluidThrowEntity.FluidThrowType.Water:
                                    b = Color.Blue;
                                    break;
                                case FluidThrowEntity.FluidThrowType.Acid:
                                    b = Color.Yellow;
                                    break;
                                case FluidThrowEntity.FluidThrowType.Lava:
                                    b = Color.Gray;
                                    break;
                                case FluidThrowEntity.FluidThrowType.Stone:
                                    b = Color.Red;
                                    break;
                            }
                            graphics.FillEllipse(new SolidBrush(b), new Rectangle(new Point(location.X + 3, location.Y + 3), new Size(size.Width - 6, size.Height - 6)));
                            break;
                        }
                    case TileType.MagicSpawn:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Magic_Color), new Rectangle(location, size));
                            // Two lines from the top middle to both bottom corners form a triangle
                            // outline that tells spawns apart from other magic tiles.
                            graphics.DrawLine(new Pen(Color.Black), new Point(location.X + size.Width / 2, location.Y), new Point(location.X, location.Y + size.Height));
                            graphics.DrawLine(new Pen(Color.Black), new Point(location.X + size.Width / 2, location.Y), new Point(location.X + size.Width, location.Y + size.Height));
                            graphics.DrawString(((MagicSpawnTile)tile).Path.ToString(), Tile_Path_Font, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                            if (((MagicSpawnTile)tile).IsStartTile)
                            {
                                graphics.DrawLine(new Pen(Color.Black), new Point(location.X + size.Width / 3, location.Y), new Point(location.X + size.Width / 3, location.Y + size.Height));
                                graphics.DrawLine(new Pen(Color.Black), new Point(location.X + size.Width / 3 * 2, location.Y), new Point(location.X + size.Width / 3 * 2, location.Y + size.Height));
                            }
                            break;
                        }
                    case TileType.MagicHangout:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Magic_Color), new Rectangle(location, size));
                            graphics.DrawRectangle(new Pen(Color.Black), new Rectangle(new Point(location.X + 1, location.Y + 1), new Size(size.Width - 2, size.Height - 2)));
                            graphics.DrawString(((MagicHangoutTile)tile).Path.ToString(), Tile_Path_Font, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                            graphics.DrawString(((MagicHangoutTile)tile).Index.ToString(), Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + size.Width / 2, location.Y + size.Height / 5));
                            graphics.DrawString(((MagicHangoutTile)tile).BuildBlockID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 2));
                            break;
                        }
                    case TileType.MagicBuildBlock:
                        {
                            graphics.FillRectangle(new HatchBrush(HatchStyle.LargeConfetti, Tile_SolidBlock_Color, Tile_Magic_Color), new Rectangle(location, size));
                            graphics.DrawString(((MagicBuildBlockTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 2));
                            break;
                        }
                    case TileType.Grass:
                        {
                            // Burned is checked first, so a burned tile shows black speckles even
                            // if it is also burnable; burnable alone shows red speckles and
                            // anything else plain green.
                            if (((GrassTile)tile).IsBurned)
                            {
                                graphics.FillRectangle(new HatchBrush(HatchStyle.Percent10, Color.Black, Tile_Grass_Color), new Rectangle(location, size));
                            }
                            else if (((GrassTile)tile).IsBurnable)
                            {
                                graphics.FillRectangle(new HatchBrush(HatchStyle.Percent10, Color.Red, Tile_Grass_Color), new Rectangle(location, size));
                            }
                            else
                            {
                                graphics.FillRectangle(new SolidBrush(Tile_Grass_Color), new Rectangle(location, size));
                            }
                            break;
                        }
                    case TileType.GraviTilt:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Tilter, new Rectangle(location, size));
                            break;
                        }
                    case TileType.AciditySensor:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_AcidSensor, new Rectangle(location, size));
                            break;
                        }
                    case TileType.WeightSensor:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_WeightSensor, new Rectangle(location, size));
                            break;
                        }
                    case TileType.TemperatureSensor:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_TempSensor, new Rectangle(location, size));
                            break;
                        }
                    case TileType.AcidityTrigger:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_AcidTrigger, new Rectangle(location, size));
                            break;
                        }
                    case TileType.WeightTrigger:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_WeightTrigger, new Rectangle(location, size));
                            break;
                        }
                    case TileType.TemperatureTrigger:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_TempTrigger, new Rectangle(location, size));
                            break;
                        }
                    case TileType.LevelUp:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_LevelUp, new Rectangle(location, size));
                            break;
                        }
                    case TileType.FluidPool:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_FluidPool, new Rectangle(location, size));
                            break;
                        }
                    case TileType.FixedGraviSpot:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_FixedGravispot, new Rectangle(location, size));
                            break;
                        }
                    case TileType.FogVolume:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_FogVolume, new Rectangle(location, size));
                            break;
                        }
                    case TileType.Graffiti:

                        graphics.FillRectangle(new SolidBrush(Tile_SolidBlock_Color), new Rectangle(location, size));
                        graphics.DrawImage(TileIconResources.TileIcon_Graffiti, new Rectangle(location, size));
                        break;
                    case TileType.Projector:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Projector, new Rectangle(location, size));
                            break;
                        }
                    case TileType.Skybox:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Skybox, new Rectangle(location, size));
                            break;
                        }
                    case TileType.BorderSteelBlock:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_SteelBorderBlock, new Rectangle(location, size));
                            break;
                        }
                    case TileType.IntroGiantBlock:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_IntroGiantBlock_Color), new Rectangle(location, size));
                            break;
                        }
                    case TileType.EndGiantBlock:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_EndGiantBlock_Color), new Rectangle(location, size));
                            break;
                        }
                    case TileType.Centering:
                        {
                            graphics.FillRectangle(new SolidBrush(Tile_Empty_Color), new Rectangle(location, size));
                            graphics.DrawImage(TileIconResources.TileIcon_Centering, new Rectangle(location, size));
                            break;
                        }
                    default:
                        {
                            // Any tile type without its own case is drawn as a flat light gray
                            // square.
                            graphics.FillRectangle(new SolidBrush(Default_Color), new Rectangle(location, size));
                            break;
                        }
                }
            }
            else if (EditorManager.CurrentEditorMode == EditorMode.ZoneDisplay)
            {
                // Zone display colours each tile by the zone the level reports for its cell; -1
                // means no zone and draws black.
                int zoneIndex = EditorManager.Level.GetZoneIndex((int)x, (int)y, (int)z);
                // Zone colours cycle through ZoneColors, so zone 13 uses index 13 % 12 = 1,
                // orange.
                Color c = zoneIndex != -1 ? ZoneColors[zoneIndex % ZoneColors.Length] : Color.Black;
                // Non-empty tiles are filled with the zone colour; empty tiles mix it with the
                // empty colour in a 60% hatch, so zones stay visible over empty space.
                if (tile.Type != TileType.Empty)
                {
                    graphics.FillRectangle(new SolidBrush(c), new Rectangle(location, size));
                }
                else
                {
                    graphics.FillRectangle(new HatchBrush(HatchStyle.Percent60, c, Tile_Empty_Color), new Rectangle(location, size));
                }
                if (zoneIndex != -1)
                {
                    // zoneIndex is used as an index into LevelZones, so it has to be a valid
                    // position there; tiles of the selected zone get a grid drawn over them.
                    if (EditorManager.SelectedLevelZone != null && EditorManager.Level.LevelZones[zoneIndex] == EditorManager.SelectedLevelZone)
                    {
                        // The grid colour is the RGB complement of the zone colour, for example
                        // red (255, 0, 0) becomes cyan (0, 255, 255), and horizontal plus vertical
                        // hatches on a transparent background form the grid.
                        graphics.FillRectangle(new HatchBrush(HatchStyle.LightHorizontal, Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B), Color.Transparent), new Rectangle(location, size));
                        graphics.FillRectangle(new HatchBrush(HatchStyle.LightVertical, Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B), Color.Transparent), new Rectangle(location, size));

                    }
                }
            }
            //Editor mode
            if (EditorManager.CurrentEditorMode == EditorMode.TileTexture)
            {
                // In texture mode every tile that the switch did not draw as a texture thumbnail
                // gets the semi-transparent empty colour on top; only solid blocks that reject
                // shots and movable blocks stay uncovered.
                if (!(tile.Type == TileType.SolidBlock && !((SolidBlockTile)tile).AcceptShot)
                    && tile.Type != TileType.MovableBlock)
                {
                    graphics.FillRectangle(new SolidBrush(Tile_Empty_Color_Semi), new Rectangle(location, size));
                }
            }

            // Reject shot
            if (tile.Type == TileType.SolidBlock)
            {
                // Both branches draw the same gray border, so every tile gets it except empty
                // tiles at width 1; empty cells only get a border when they are in the selected
                // column.
                graphics.DrawRectangle(new Pen(RejectShot_Color, rejectShotWidth), new Rectangle(location, size));
            }
            else if (!(tile.Type == TileType.Empty && rejectShotWidth == 1))
            {
                graphics.DrawRectangle(new Pen(RejectShot_Color, rejectShotWidth), new Rectangle(location, size));
            }
            // Selected tiles and the tiles in their column get an extra 2-pixel black frame over
            // the gray border.
            if (rejectShotWidth > 1)
            {
                graphics.DrawRectangle(new Pen(Color.Black, 2), new Rectangle(location, size));
            }
            // Move mark
            if (EditorManager.CurrentEditorMode != EditorMode.ZoneDisplay
                && (tile.Type == TileType.MovableBlock || tile.Type == TileType.Marker))
            {
                // Movable blocks and markers get quarter-size squares in all four corners, except
                // in zone display. Magic markers use black and every other case orange-red; at
                // size 32 the squares are 8 pixels at 0 and 24.
                Color c = tile.Type == TileType.Marker && ((MarkerTile)tile).IsMagicMarker ? Color.Black : MoveBlock_Color;
                graphics.FillRectangle(new SolidBrush(c), new Rectangle(location, new Size(size.Width / 4, size.Height / 4)));
                graphics.FillRectangle(new SolidBrush(c), new Rectangle(new Point(location.X + size.Width / 4 * 3, location.Y), new Size(size.Width / 4, size.Height / 4)));
                graphics.FillRectangle(new SolidBrush(c), new Rectangle(new Point(location.X, location.Y + size.Height / 4 * 3), new Size(size.Width / 4, size.Height / 4)));
                graphics.FillRectangle(new SolidBrush(c), new Rectangle(new Point(location.X + size.Width / 4 * 3, location.Y + size.Height / 4 * 3), new Size(size.Width / 4, size.Height / 4)));
            }
            // Labels are drawn last so no fill covers them, and they appear in every editor mode,
            // including zone display: the bold line is the tile's own ID and the italic line is
            // the index or target it refers to.
            switch (tile.Type)
            {
                case TileType.MovableBlock:
                    {
                        graphics.DrawString(((MovableBlockTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                        graphics.DrawString(((MovableBlockTile)tile).TargetID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 3));
                        break;
                    }
                case TileType.MovableBlockTrigger:
                    {
                        graphics.DrawString(((MovableBlockTriggerTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                        graphics.DrawString(((MovableBlockTriggerTile)tile).MovableBlockID0, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 3));
                        break;
                    }
                case TileType.AciditySensor:
                    {
                        graphics.DrawString(((AciditySensorTile)tile).TargetID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 4));
                        break;
                    }
                case TileType.WeightSensor:
                    {
                        graphics.DrawString(((WeightSensorTile)tile).TargetID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 4));
                        break;
                    }
                case TileType.TemperatureSensor:
                    {
                        graphics.DrawString(((TemperatureSensorTile)tile).TargetID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 4));
                        break;
                    }
                case TileType.Marker:
                    {
                        graphics.DrawString(((MarkerTile)tile).MarkerIndex.ToString(), Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + size.Width / 4, location.Y + 1));
                        break;
                    }
                case TileType.MagicBuildBlock:
                    {
                        graphics.DrawString(((MagicBuildBlockTile)tile).BuildBlockIndex.ToString(), Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + size.Width / 4, location.Y + 1));
                        break;
                    }

                case TileType.AcidityTrigger:
                    {
                        graphics.DrawString(((AcidityTriggerTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                        graphics.DrawString(((AcidityTriggerTile)tile).TargetPipeID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 4));
                        break;
                    }
                case TileType.WeightTrigger:
                    {
                        graphics.DrawString(((WeightTriggerTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                        graphics.DrawString(((WeightTriggerTile)tile).TargetPipeID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 2));
                        break;
                    }
                case TileType.TemperatureTrigger:
                    {
                        graphics.DrawString(((TemperatureTriggerTile)tile).ID, Tile_Label_Font_Bold, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + 1));
                        graphics.DrawString(((TemperatureTriggerTile)tile).TargetPipeID, Tile_Label_Font_Italic, new SolidBrush(Color.Black), new PointF(location.X + 1, location.Y + size.Height / 2));
                        break;
                    }
            }
        }
    }
}
