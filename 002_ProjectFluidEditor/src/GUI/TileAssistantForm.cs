/*
 * Keeps a tool window in step with the editor's active brush: it shows the brush mode, a painted
 * preview and a property grid bound to the brush's tile, and drives an auto-increment grid. The
 * grid has nine rows (three int, three float, three string). Each row is a name label, a base
 * value, an enable checkbox, a counter and an increment. The rows are grouped into lists once at
 * construction, and per-column lists are built from them by position. When the editor reports a
 * placed tile, each enabled counter steps by its increment, ApplyCounterValues writes base plus
 * counter into the tile's ID and type-specific integer properties, and OnBrushChanged fires. Any
 * edit to a row control re-applies the values at once.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProjectFluid;
using QUARAREN;
using System.Drawing;
using System.IO;

#endregion


namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Tool window that previews the active tile brush, lets its properties
    /// be edited and offers auto-increment helpers for placed tiles.
    /// </summary>
    public partial class TileAssistantForm : Form
    {
        #region Constructor
        /// <summary>
        /// Simple constructor for this form.
        /// </summary>
        public TileAssistantForm(EditorBrush activeBrush)
        {
            // Must run before InitializeAutoincrControls, which puts designer-created controls
            // into lists, and before UpdateEditorBrush, whose reset loops over those lists.
            InitializeComponent();

            InitializeAutoincrControls();

            UpdateEditorBrush(activeBrush);

            // Each tile placement the editor reports reaches DoAutoincrIncrement through
            // OnTileSet.
            EditorManager.OnTileSetEvent += OnTileSet;

            // UpdateEditorBrush may have just shown rows through ResetAutoincrControls, so this
            // hides them all again; the grid stays hidden until the next brush update.
            SetControlsVisible(autoincrControlsAll, false);

        }
        #endregion

        #region Do-Afters
        /// <summary>
        /// Update the assist when the brush changes.
        /// </summary>
        /// <param name="brush"></param>
        public void UpdateEditorBrush(EditorBrush brush)
        {
            // The brush must not be null, because Mode is read from it straight away.
            activeBrush = brush;
            lbEditMode.Text = activeBrush.Mode.ToString();

            // The cast yields null when the brush holds something other than a Tile. That leads to
            // the "None" branch, and every auto-increment row stays hidden.
            activeTile = brush.Brush as Tile;

            // Only TileType mode shows the name, preview and assist panel; every other mode hides
            // all three.
            if (activeBrush.Mode == EditorMode.TileType)
            {
                lbTileName.Visible = true;
                pbTilePreview.Visible = true;
                plAssistControls.Visible = true;

                if (activeTile != null)
                {
                    lbTileName.Text = activeTile.Type.ToString();
                    plAssistControls.Visible = true;

                    // The grid edits the brush's tile object itself, so property changes made here
                    // apply to the next placed tile.
                    pgTileProps.SelectedObject = activeTile;
                }
                else
                {
                    lbTileName.Text = "None";
                    plAssistControls.Visible = false;
                }
            }
            else
            {
                lbTileName.Visible = false;
                pbTilePreview.Visible = false;
                plAssistControls.Visible = false;
            }

            // Runs after activeTile is set, because the reset reads it to pick rows and seed base
            // values; it also zeroes the counters left from the previous brush.
            ResetAutoincrControls();

            this.Refresh();
        }

        public delegate void BrushChangedEvent(EditorBrush brush);

        /// <summary>
        /// Raised when auto-increment changes the brush.
        /// </summary>
        public event BrushChangedEvent OnBrushChanged;


        /// <summary>
        /// Do auto-increments.
        /// </summary>
        /// <param name="setTile"></param>
        public void OnTileSet(Tile setTile)
        {
            // The placed tile is ignored; the brush's own tile is advanced, so the next placement
            // gets the new values.
            DoAutoincrIncrement();
        }

        /// <summary>
        /// Set by UpdateEditorBrush; pbTilePreview_Paint dereferences it, so painting before the
        /// first update would fail.
        /// </summary>
        private EditorBrush activeBrush;
        private Tile activeTile;
        #endregion

        #region Events
        private void pgTileProps_PropertyValueChanged(object s,
            PropertyValueChangedEventArgs e)
        {
            // A property edit can change how the tile draws, so the preview is repainted.
            this.Refresh();
        }

        private void pbTilePreview_Paint(object sender, PaintEventArgs e)
        {
            // Reads the brush on every paint. A brush without a tile draws an EmptyTile at 0,0,0
            // instead, so the box is never left unpainted.
            Tile tile = activeBrush.Brush as Tile;
            if (tile != null)
            {
                TileBitmapItem.DrawTileIconToGraphics(e.Graphics, new Point(0, 0), ((PictureBox)sender).Size, tile, 0, 0, 0);
            }
            else
            {
                TileBitmapItem.DrawTileIconToGraphics(e.Graphics, new Point(0, 0), ((PictureBox)sender).Size, new EmptyTile(0, 0, 0), 0, 0, 0);
            }
        }
        #endregion

        #region Auto-increment
        // AUTO_INCREMENT

        List<Control> autoincrControlsAll = new List<Control>();
        /// <summary>
        /// Each row list holds five controls in a fixed order: name label, base value, enable
        /// checkbox, counter and increment. EnableAutoincrControls relies on index 0, and the
        /// column split relies on indexes 2 to 4.
        /// </summary>
        List<Control> autoincrControlsInt1 = new List<Control>();
        List<Control> autoincrControlsInt2 = new List<Control>();
        List<Control> autoincrControlsInt3 = new List<Control>();
        List<Control> autoincrControlsFloat1 = new List<Control>();
        List<Control> autoincrControlsFloat2 = new List<Control>();
        List<Control> autoincrControlsFloat3 = new List<Control>();
        List<Control> autoincrControlsString1 = new List<Control>();
        List<Control> autoincrControlsString2 = new List<Control>();
        List<Control> autoincrControlsString3 = new List<Control>();
        /// <summary>
        /// Column lists: index i is row i in the order Int1 to Int3, Float1 to Float3, String1 to
        /// String3.
        /// </summary>
        List<CheckBox> autoincrControlsEnable = new List<CheckBox>();
        List<NumericUpDown> autoincrControlsCounter = new List<NumericUpDown>();
        List<NumericUpDown> autoincrControlsIncr = new List<NumericUpDown>();

        private void InitializeAutoincrControls()
        {
            autoincrControlsInt1.Add(lbNameInt1);
            autoincrControlsInt1.Add(nudBaseValInt1);
            autoincrControlsInt1.Add(cbAppendInt1);
            autoincrControlsInt1.Add(nudCtrInt1);
            autoincrControlsInt1.Add(nudIncrInt1);

            autoincrControlsInt2.Add(lbNameInt2);
            autoincrControlsInt2.Add(nudBaseValInt2);
            autoincrControlsInt2.Add(cbAppendInt2);
            autoincrControlsInt2.Add(nudCtrInt2);
            autoincrControlsInt2.Add(nudIncrInt2);

            autoincrControlsInt3.Add(lbNameInt3);
            autoincrControlsInt3.Add(nudBaseValInt3);
            autoincrControlsInt3.Add(cbAppendInt3);
            autoincrControlsInt3.Add(nudCtrInt3);
            autoincrControlsInt3.Add(nudIncrInt3);

            autoincrControlsFloat1.Add(lbNameFloat1);
            autoincrControlsFloat1.Add(nudBaseValFloat1);
            autoincrControlsFloat1.Add(cbAppendFloat1);
            autoincrControlsFloat1.Add(nudCtrFloat1);
            autoincrControlsFloat1.Add(nudIncrFloat1);

            autoincrControlsFloat2.Add(lbNameFloat2);
            autoincrControlsFloat2.Add(nudBaseValFloat2);
            autoincrControlsFloat2.Add(cbAppendFloat2);
            autoincrControlsFloat2.Add(nudCtrFloat2);
            autoincrControlsFloat2.Add(nudIncrFloat2);

            autoincrControlsFloat3.Add(lbNameFloat3);
            autoincrControlsFloat3.Add(nudBaseValFloat3);
            autoincrControlsFloat3.Add(cbAppendFloat3);
            autoincrControlsFloat3.Add(nudCtrFloat3);
            autoincrControlsFloat3.Add(nudIncrFloat3);

            autoincrControlsString1.Add(lbNameString1);
            autoincrControlsString1.Add(tbBaseValString1);
            autoincrControlsString1.Add(cbAppendString1);
            autoincrControlsString1.Add(nudCtrString1);
            autoincrControlsString1.Add(nudIncrString1);

            autoincrControlsString2.Add(lbNameString2);
            autoincrControlsString2.Add(tbBaseValString2);
            autoincrControlsString2.Add(cbAppendString2);
            autoincrControlsString2.Add(nudCtrString2);
            autoincrControlsString2.Add(nudIncrString2);

            autoincrControlsString3.Add(lbNameString3);
            autoincrControlsString3.Add(tbBaseValString3);
            autoincrControlsString3.Add(cbAppendString3);
            autoincrControlsString3.Add(nudCtrString3);
            autoincrControlsString3.Add(nudIncrString3);

            foreach (Control ctrl in autoincrControlsInt1)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsInt2)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsInt3)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsFloat1)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsFloat2)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsFloat3)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsString1)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsString2)
                autoincrControlsAll.Add(ctrl);
            foreach (Control ctrl in autoincrControlsString3)
                autoincrControlsAll.Add(ctrl);

            // Steps through the flattened list five at a time. For 45 controls, i runs 0, 5, up to
            // 40, giving nine entries per column list. A row whose slots 2 to 4 are not CheckBox,
            // NumericUpDown, NumericUpDown would throw InvalidCastException here.
            for (int i = 0; i + 4 < autoincrControlsAll.Count; i += 5)
            {
                autoincrControlsEnable.Add((CheckBox)autoincrControlsAll[i + 2]);
                autoincrControlsCounter.Add((NumericUpDown)autoincrControlsAll[i + 3]);
                autoincrControlsIncr.Add((NumericUpDown)autoincrControlsAll[i + 4]);
            }

            SetControlsVisible(autoincrControlsAll, false);
        }

        /// <summary>
        /// controls[0] must be a Label, so this expects a row list, not a column list.
        /// </summary>
        private void EnableAutoincrControls(List<Control> controls, string incrName)
        {
            ((Label)controls[0]).Text = incrName;
            SetControlsVisible(controls, true);
        }

        private void SetControlsVisible(List<Control> controls, bool vis)
        {
            foreach (Control ctrl in controls)
            {
                ctrl.Visible = vis;
            }
        }

        /// <summary>
        /// Unchecking a box that was checked raises CheckedChanged, and that handler calls back
        /// into this method. The nesting ends because boxes already unchecked raise nothing.
        /// Zeroing values likewise raises ValueChanged, which runs ApplyCounterValues.
        /// </summary>
        public void ResetAutoincrControls()
        {
            SetControlsVisible(autoincrControlsAll, false);

            for (int i = 0; i < autoincrControlsCounter.Count; i++)
            {
                autoincrControlsEnable[i].Checked = false;
                autoincrControlsCounter[i].Value = 0;
                autoincrControlsIncr[i].Value = 0;
            }
            // Base values are seeded from the tile's current properties, so a counter of 0
            // reproduces them. A value outside the controls' range of -1000 to 1000 makes the
            // Value setter throw ArgumentOutOfRangeException.
            if (activeTile != null)
            {
                UpdateVisibleAutoincrControls();

                // Basis initial values from tileprops
                tbBaseValString1.Text = activeTile.ID;

                // These are separate if checks, not else-if, so if a tile matches more than one
                // type, later assignments overwrite earlier ones.
                if (activeTile is MarkerTile)
                {
                    nudBaseValInt1.Value = (activeTile as MarkerTile).MarkerIndex;
                }
                if (activeTile is MagicTile)
                {
                    nudBaseValInt1.Value = (activeTile as MagicTile).Path;
                }
                if (activeTile is MagicHangoutTile)
                {
                    nudBaseValInt1.Value = (activeTile as MagicHangoutTile).Path;
                    nudBaseValInt2.Value = (activeTile as MagicHangoutTile).Index;
                }
                if (activeTile is MagicBuildBlockTile)
                {
                    nudBaseValInt1.Value = (activeTile as MagicBuildBlockTile).BuildBlockIndex;
                }
            }
        }

        private void UpdateVisibleAutoincrControls()
        {
            // The ID row is shown for every tile; integer rows appear only for the tile types
            // listed.
            if (activeTile != null)
            {
                EnableAutoincrControls(autoincrControlsString1, "ID");

                if (activeTile is MarkerTile)
                {
                    EnableAutoincrControls(autoincrControlsInt1, "MarkerIndex");
                }
                if (activeTile is MagicTile)
                {
                    EnableAutoincrControls(autoincrControlsInt1, "Path");
                }
                if (activeTile is MagicHangoutTile)
                {
                    EnableAutoincrControls(autoincrControlsInt1, "Path");
                    EnableAutoincrControls(autoincrControlsInt2, "Index");
                }
                if (activeTile is MagicBuildBlockTile)
                {
                    EnableAutoincrControls(autoincrControlsInt1, "BuildBlockIndex");
                }
            }
        }

        private void DoAutoincrIncrement()
        {
            if (activeTile != null)
            {
                bool incrPerformed = false;
                for (int i = 0; i < autoincrControlsCounter.Count; i++)
                {
                    if (autoincrControlsEnable[i].Checked == true)
                    {
                        // Clamps to the counter's range. Counter 998 with increment 5: min(1000,
                        // 1003) = 1000, then max(-1000, 1000) = 1000. Setting Value also raises
                        // ValueChanged, which already applies the values.
                        autoincrControlsCounter[i].Value = Math.Max(autoincrControlsCounter[i].Minimum, Math.Min(autoincrControlsCounter[i].Maximum, autoincrControlsCounter[i].Value + autoincrControlsIncr[i].Value));
                        incrPerformed = true;
                    }
                }

                if (incrPerformed)
                {
                    // Applies once more after every counter has moved, so the tile reflects all
                    // new counters together.
                    ApplyCounterValues();

                    // Needs at least one subscriber, because invoking an event that has none
                    // throws NullReferenceException.
                    OnBrushChanged(activeBrush);
                    this.Refresh();
                }
            }
        }

        private void ApplyCounterValues()
        {
            if (activeTile != null)
            {
                // The ID becomes the base text with the counter's decimal value appended as text.
                if (cbAppendString1.Checked)
                {
                    activeTile.ID = tbBaseValString1.Text + nudCtrString1.Value;
                }
                // Base 10 with counter 4 gives MarkerIndex 14. The (int) casts truncate, but the
                // int rows show no decimal places.
                if (activeTile is MarkerTile)
                {
                    if (cbAppendInt1.Checked)
                    {
                        (activeTile as MarkerTile).MarkerIndex = (int)nudBaseValInt1.Value
                            + (int)nudCtrInt1.Value;
                    }
                }
                if (activeTile is MagicTile)
                {
                    if (cbAppendInt1.Checked)
                    {
                        (activeTile as MagicTile).Path = (int)nudBaseValInt1.Value
                            + (int)nudCtrInt1.Value;
                    }
                }
                if (activeTile is MagicHangoutTile)
                {
                    if (cbAppendInt1.Checked)
                    {
                        (activeTile as MagicHangoutTile).Path = (int)nudBaseValInt1.Value
                            + (int)nudCtrInt1.Value;
                    }
                    if (cbAppendInt2.Checked)
                    {
                        (activeTile as MagicHangoutTile).Index = (int)nudBaseValInt2.Value
                            + (int)nudCtrInt2.Value;
                    }
                }
                if (activeTile is MagicBuildBlockTile)
                {
                    if (cbAppendInt1.Checked)
                    {
                        (activeTile as MagicBuildBlockTile).BuildBlockIndex = (int)nudBaseValInt1.Value
                            + (int)nudCtrInt1.Value;
                    }
                }

                // Assigning the tile again makes the grid show the values just written.
                pgTileProps.SelectedObject = activeTile;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Runs for each value change, including the programmatic ones made by DoAutoincrIncrement
        /// and ResetAutoincrControls.
        /// </summary>
        private void autoincrControlNud_ValueChanged(object sender, EventArgs e)
        {
            ApplyCounterValues();
            this.Refresh();
        }

        private void autoincrControlTb_ValueChanged(object sender, EventArgs e)
        {
            ApplyCounterValues();
            this.Refresh();
        }

        private void autoincrControlCb_ValueChanged(object sender, EventArgs e)
        {
            ApplyCounterValues();
            // Values are applied first, while this box is already unchecked, so its row is not
            // written. The reset then clears every row and reseeds the base values from the tile,
            // which by now holds the applied values.
            if ((sender as CheckBox).Checked == false)
            {
                ResetAutoincrControls();
            }

            this.Refresh();
        }
        #endregion
    }
}
