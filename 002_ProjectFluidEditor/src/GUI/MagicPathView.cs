using System;
using System.Windows.Forms;
using ProjectFluid;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Lists the tiles of the open level that make up the magic paths, refreshed whenever the
    /// window is activated.
    /// </summary>
    public class MagicPathView : Form
    {
        private ListBox lbTiles;

        public MagicPathView()
        {
            lbTiles = new ListBox();
            lbTiles.Dock = DockStyle.Fill;
            this.Controls.Add(lbTiles);
            this.ClientSize = new System.Drawing.Size(360, 300);
            this.Text = "MagicPath View";
            this.Activated += new EventHandler(MagicPathView_Activated);
        }

        private void MagicPathView_Activated(object sender, EventArgs e)
        {
            lbTiles.Items.Clear();
            if (EditorManager.Level == null)
                return;
            foreach (Tile tile in EditorManager.Level.GetMagicRelatedTiles())
            {
                lbTiles.Items.Add(TileLibrary.GetReadableTileName(tile.Type) + " (" + tile.X + " | " + tile.Y + " | " + tile.Z + ") " + tile.ID);
            }
        }
    }
}
