/*
 * Wraps a tile type as an entry in the editor form's tile palette, filling in its display text and
 * preview tile once, in the constructor, through TileLibrary.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ProjectFluidEditor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid;
using Steamworks;

namespace ProjectFluidEditor.GUI
{
    public partial class EditorForm : Form
    {
        private class TileTypePaletteItem
        {
            public readonly TileType Type;
            public readonly string PaletteText;
            public readonly Tile TilePreview;
            public TileTypePaletteItem(TileType type)
            {
                Type = type;
                PaletteText = TileLibrary.GetReadableTileName( type );
                // The preview is built with zero for all three numeric arguments and
                // QuadrantAttributes.None, so it depends only on the type.
                TilePreview = TileLibrary.Create( type, 0, 0, 0, QuadrantAttributes.None );
            }
        }

    }

}
