/*
 * Applies one box-shaped tile operation to an editor level: move, copy+move, fill with a tile
 * type, copy into a shared clipboard, or paste from it. The Go handler turns the From and To spin
 * boxes into a min/max corner pair and runs whichever action is checked. Every action that changes
 * the level then requests a display refresh and save and repopulates the level grid. The clipboard
 * is held in EditorManager rather than in this form, and the size label is refreshed after a copy
 * or a rotation.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ProjectFluid;

namespace ProjectFluidEditor.GUI {
    public partial class TileOperationForm : Form {

        #region Private Members

        private readonly EditorLevel level;

        #endregion

        public TileOperationForm(EditorLevel level) {
            this.level = level;
            InitializeComponent();

            // Upper limits come from the level's Width, LayerCount and Depth, so Y picks a layer;
            // the lower limits stay at the designer default of 0.
            nud_FromX.Maximum = nud_ToX.Maximum = this.level.Width;
            nud_FromY.Maximum = nud_ToY.Maximum = this.level.LayerCount;
            nud_FromZ.Maximum = nud_ToZ.Maximum = this.level.Depth;

            cb_SetTo.Items.Add(TileType.Empty);
            cb_SetTo.Items.Add(TileType.SolidBlock);
            cb_SetTo.Items.Add(TileType.AcceptShot);
            cb_SetTo.Items.Add(TileType.TransparentBlock);
            cb_SetTo.Items.Add(TileType.BouncyBlock);
            cb_SetTo.Items.Add(TileType.FreeBlock);
            cb_SetTo.Items.Add(TileType.HalfBrokenBlock);
            cb_SetTo.Items.Add(TileType.BrokenBlock);
            cb_SetTo.Items.Add(TileType.Gate);

            // Preselecting Empty gives the Set to action a value even if the user never opens the
            // list.
            cb_SetTo.SelectedItem = TileType.Empty;

            this.UpdateClipboardView();
        }

        #region UI Event Handlers

        private void bt_Go_Click(object sender, EventArgs e) {
            try {
                // Taking Min and Max per axis makes the corner order irrelevant: From X 5 and To X
                // 2 give start.X 2 and end.X 5.
                Integer3 start = new Integer3((int)Math.Min(nud_FromX.Value, nud_ToX.Value), (int)Math.Min(nud_FromY.Value, nud_ToY.Value), (int)Math.Min(nud_FromZ.Value, nud_ToZ.Value));
                Integer3 end = new Integer3((int)Math.Max(nud_FromX.Value, nud_ToX.Value), (int)Math.Max(nud_FromY.Value, nud_ToY.Value), (int)Math.Max(nud_FromZ.Value, nud_ToZ.Value));
                if (rb_Move.Checked) {
                    this.level.MoveTiles(start, end, new Integer3((int)nud_MoveX.Value, (int)nud_MoveY.Value, (int)nud_MoveZ.Value));
                    this.level.RequestUpdateLevelDisplayAndSave();
                    EditorManager.RepopulateLevelGrid();
                } else if (rb_MoveCopy.Checked) {
                    this.level.MoveCopyTiles(start, end, new Integer3((int)nud_MoveCopyX.Value, (int)nud_MoveCopyY.Value, (int)nud_MoveCopyZ.Value));
                    this.level.RequestUpdateLevelDisplayAndSave();
                    EditorManager.RepopulateLevelGrid();
                } else if (rb_SetTo.Checked) {
                    TileType setType = TileType.Empty;
                    // With no selection the area is filled with Empty.
                    if (this.cb_SetTo.SelectedItem != null) setType = (TileType)this.cb_SetTo.SelectedItem;
                    this.level.SetTiles(start, end, setType);
                    this.level.RequestUpdateLevelDisplayAndSave();
                    EditorManager.RepopulateLevelGrid();
                } else if (rbToClipbord.Checked) {
                    EditorManager.TileClipboard = this.level.TilesToClipboard(start, end);
                    this.UpdateClipboardView();
                } else if (rbFromClipbord.Checked) {
                    // Paste writes the clipboard array into the current area using the same start
                    // and end corners.
                    this.level.SetTiles(start, end, EditorManager.TileClipboard);
                    this.level.RequestUpdateLevelDisplayAndSave();
                    EditorManager.RepopulateLevelGrid();
                }
            } catch (Exception ex) {
                MessageboxHelper.ShowEditorErrorMessage("Tile operation failed: " + ex.Message, MessageBoxButtons.OK);
            }
        }

        private void bt_Cancel_Click(object sender, EventArgs e) {
            this.Close();
        }

        #endregion

        private void UpdateClipboardView() {
            // Sizes are read in index order 0, 1, 2, so a [3,2,4] array shows 3x2x4; the
            // constructor calls this too, so the clipboard must be non-null when the form opens.
            lbClipboard.Text = ""+EditorManager.TileClipboard.GetLength(0)+"x"
                            + EditorManager.TileClipboard.GetLength(1)+"x"
                            + EditorManager.TileClipboard.GetLength(2);
        }

        /// <summary>
        /// Each handler enables only its own inputs; unchecking a radio also fires, which disables
        /// its panel again.
        /// </summary>
        private void rb_Move_CheckedChanged(object sender, EventArgs e) {
            pl_Move.Enabled = rb_Move.Checked;
        }

        private void rb_MoveCopy_CheckedChanged(object sender, EventArgs e) {
            pl_MoveCopy.Enabled = rb_MoveCopy.Checked;
        }

        private void rb_SetTo_CheckedChanged(object sender, EventArgs e) {
            cb_SetTo.Enabled = rb_SetTo.Checked;
        }

        private void btRotate90Clockwise_Click(object sender, EventArgs e) {
            if (EditorManager.TileClipboard != null) {
                int xl = EditorManager.TileClipboard.GetLength(2);
                int yl = EditorManager.TileClipboard.GetLength(1);
                int zl = EditorManager.TileClipboard.GetLength(0);
                // The new array swaps the lengths of dimensions 0 and 2: a [2,1,3] clipboard gives
                // xl 3, zl 2 and becomes [3,1,2], with newArr[0,0,0] taken from old [0,0,2].
                Tile[,,] newArr = new Tile[xl, yl, zl];
                for (int x = 0; x < xl;x++) {
                    for (int y = 0; y < yl; y++) {
                        for (int z = 0; z < zl; z++) {
                            // Each element moves from [z, y, xl - 1 - x] to [x, y, z]. The middle
                            // index stays where it is.
                            newArr[x, y, z] = EditorManager.TileClipboard[z, y, xl - 1 - x];
                        }
                    }
                }

                EditorManager.TileClipboard = newArr;
                this.UpdateClipboardView();
            }
        }
    }
}
