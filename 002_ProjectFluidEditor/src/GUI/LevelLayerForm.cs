/*
 * Shows one layer of an EditorLevel as a zoomable grid of tile items. In Select mode the user
 * picks the layer; in Above and Below modes the layer follows the caller's current layer one step
 * up or down. The constructor sets the title and control visibility from the mode, then calls
 * UpdateLevelForm, which resolves selectedLayer and rebuilds the grid through RepopulateLevelGrid.
 * Calling UpdateLevelForm again re-resolves the layer and rebuilds the grid, while
 * RefreshLevelGrid only redraws the existing items. Layers are zero-based internally and one-based
 * in the label and number box.
 */
using QUARAREN.GUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    public class LevelLayerForm : Form
    {
        /// <summary>
        /// Select lets the user choose any layer, while Above and Below derive the layer from
        /// currentMainLayer.
        /// </summary>
        public enum LevelLayerForm_Mode { Select, Above, Below };

        /// <summary>
        /// Fixed for the form's lifetime; every switch on it decides how selectedLayer is derived.
        /// </summary>
        private readonly LevelLayerForm_Mode levelFormMode;
        /// <summary>
        /// Zero-based index of the layer drawn in the grid.
        /// </summary>
        private uint selectedLayer = 0;
        private readonly EditorLevel level;


        #region -- Crap --

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LevelLayerForm));
            this.levelEditorPanel = new QUARAREN.GUI.BitMapItemZoomPanel();
            this.trackBar_Zoom = new System.Windows.Forms.TrackBar();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.nud_SelectLevel = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Zoom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_SelectLevel)).BeginInit();
            this.SuspendLayout();
            // 
            // levelEditorPanel
            // 
            this.levelEditorPanel.ClearColor = System.Drawing.SystemColors.Control;
            this.levelEditorPanel.CursorLocation = new System.Drawing.Point(0, 0);
            this.levelEditorPanel.Description = "";
            this.levelEditorPanel.GridColor = System.Drawing.Color.DarkGray;
            this.levelEditorPanel.Location = new System.Drawing.Point(12, 28);
            this.levelEditorPanel.MouseDragEnabled = true;
            this.levelEditorPanel.Name = "levelEditorPanel";
            this.levelEditorPanel.PopUpWhenDoubleClicked = false;
            this.levelEditorPanel.Size = new System.Drawing.Size(609, 422);
            this.levelEditorPanel.TabIndex = 2;
            this.levelEditorPanel.ZoomFactor = 1F;
            // 
            // trackBar_Zoom
            // 
            this.trackBar_Zoom.Location = new System.Drawing.Point(627, 28);
            this.trackBar_Zoom.Maximum = 19;
            this.trackBar_Zoom.Minimum = 1;
            this.trackBar_Zoom.Name = "trackBar_Zoom";
            this.trackBar_Zoom.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBar_Zoom.Size = new System.Drawing.Size(45, 422);
            this.trackBar_Zoom.TabIndex = 12;
            this.trackBar_Zoom.Value = 10;
            this.trackBar_Zoom.Scroll += new System.EventHandler(this.trackBar_Zoom_Scroll);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 16);
            this.label1.TabIndex = 13;
            this.label1.Text = "Layer 999";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(158, 5);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(99, 16);
            this.label2.TabIndex = 14;
            this.label2.Text = "Select Layer:";
            // 
            // nud_SelectLevel
            // 
            this.nud_SelectLevel.Location = new System.Drawing.Point(263, 5);
            this.nud_SelectLevel.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_SelectLevel.Name = "nud_SelectLevel";
            this.nud_SelectLevel.Size = new System.Drawing.Size(82, 20);
            this.nud_SelectLevel.TabIndex = 15;
            this.nud_SelectLevel.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_SelectLevel.ValueChanged += new System.EventHandler(this.nud_SelectLevel_ValueChanged);
            // 
            // LevelLayerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 462);
            this.Controls.Add(this.nud_SelectLevel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.trackBar_Zoom);
            this.Controls.Add(this.levelEditorPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "LevelLayerForm";
            this.Text = "Show selectable Layer";
            this.SizeChanged += new System.EventHandler(this.LevelLayerForm_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Zoom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_SelectLevel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private QUARAREN.GUI.BitMapItemZoomPanel levelEditorPanel;
        private System.Windows.Forms.TrackBar trackBar_Zoom;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nud_SelectLevel;

        /// <summary>
        /// The designer code adds nothing to this container, so it stays null and Dispose's null
        /// check skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        #endregion

        public LevelLayerForm(EditorLevel level, LevelLayerForm_Mode levelFormMode, uint currentMainLayer)
        {
            this.level = level;
            this.levelFormMode = levelFormMode;
            InitializeComponent();
            switch (levelFormMode)
            {
                case LevelLayerForm_Mode.Select:
                    this.Text = "Show selected Layer";
                    nud_SelectLevel.Visible = true;
                    label2.Visible = true;
                    break;
                case LevelLayerForm_Mode.Above:
                    this.Text = "Show Layer above";
                    nud_SelectLevel.Visible = false;
                    label2.Visible = false;
                    break;
                case LevelLayerForm_Mode.Below:
                    this.Text = "Show Layer below";
                    nud_SelectLevel.Visible = false;
                    label2.Visible = false;
                    break;
            }
            // Maximum is set before Value because NumericUpDown rejects a Value above Maximum. For
            // example, with 150 layers and a current layer of 120, the default Maximum of 100
            // would throw.
            nud_SelectLevel.Maximum = level.LayerCount;
            nud_SelectLevel.Value = currentMainLayer + 1;
            // reset is true here, so the panel starts from a cleared state.
            UpdateLevelForm(currentMainLayer, true);
        }

        private void trackBar_Zoom_Scroll(object sender, EventArgs e)
        {
            // The trackbar range 1–19 maps to a zoom of 0.1–1.9, and the default value 10 gives
            // 1.0.
            levelEditorPanel.ZoomFactor = 0.1f * trackBar_Zoom.Value;
        }

        /// <summary>
        /// Moves and resizes the controls after form has resized
        /// </summary>
        private void LevelLayerForm_SizeChanged(object sender, EventArgs e)
        {
            // At the 700×500 minimum size this gives a 609×422 panel and puts the trackbar at x
            // 627, matching the designer layout.
            levelEditorPanel.Size = new Size(Width - 91, Height - 78);
            trackBar_Zoom.Size = new Size(45, Height - 78);
            trackBar_Zoom.Location = new Point(Width - 73, 28);
        }

        /// <summary>
        /// Redraws the pictures of all levels visible in level selection
        /// </summary>
        /// <param name="redrawAll">Set to true to update the height color.</param>
        public void RefreshLevelGrid(bool redrawAll)
        {
            // Passes the flag straight to the panel, which decides what a full redraw means.
            levelEditorPanel.Refresh(redrawAll);
        }

        public void UpdateLevelForm(uint currentMainLayer, bool reset)
        {
            switch (levelFormMode)
            {
                case LevelLayerForm_Mode.Select:
                    // Maximum is re-read in case LayerCount changed, and the one-based box value
                    // is converted to a zero-based index.
                    nud_SelectLevel.Maximum = level.LayerCount;
                    selectedLayer = Convert.ToUInt32(nud_SelectLevel.Value) - 1;
                    break;
                case LevelLayerForm_Mode.Above:
                    // With 5 layers, main layer 2 gives 3, and the top layer 4 stays at 4.
                    if (currentMainLayer < level.LayerCount - 1)
                    {
                        selectedLayer = currentMainLayer + 1;
                    }
                    else
                    {
                        selectedLayer = level.LayerCount - 1;
                    }
                    break;
                case LevelLayerForm_Mode.Below:
                    // Main layer 3 gives 2. Layers 1 and 0 both fall to 0 through the else branch,
                    // so the unsigned value never goes below zero.
                    if (currentMainLayer > 1)
                    {
                        selectedLayer = currentMainLayer - 1;
                    }
                    else
                    {
                        selectedLayer = 0;
                    }
                    break;
            }
            RepopulateLevelGrid(reset);
        }

        /// <summary>
        /// Replaces all images in the level selection grid with new drawn bitmaps for all levels
        /// </summary>
        private void RepopulateLevelGrid(bool reset)
        {
            label1.Text = "Layer " + (selectedLayer + 1);
            // Clear the current bitmaps
            if (reset)
            {
                // The reset flag picks between the plain and the _KeepState variants for both
                // clearing and adding, so a rebuild with reset false uses the state-keeping calls
                // throughout.
                levelEditorPanel.ClearItems();
            }
            else
            {
                levelEditorPanel.ClearItems_KeepState();
            }

            // draw levels and fill the grid with them
            List<TileBitmapItem> layerItems = new List<TileBitmapItem>();
            // Adds one item per x/z column of the selected layer, x outer and z inner, giving
            // Width × Depth items; for example, a 10×8 level gives 80.
            for (uint x = 0; x < level.Width; x++)
            {
                for (uint z = 0; z < level.Depth; z++)
                {
                    layerItems.Add(new TileBitmapItem(x, selectedLayer, z));
                }
            }
            if (reset)
            {
                levelEditorPanel.AddItems(layerItems);
            }
            else
            {
                levelEditorPanel.AddItems_KeepState(layerItems);
            }
        }

        /// <summary>
        /// The Visible check keeps this handler inert in Above and Below modes, where the box is
        /// hidden. The rebuild uses reset false.
        /// </summary>
        private void nud_SelectLevel_ValueChanged(object sender, EventArgs e)
        {
            if (nud_SelectLevel.Visible)
            {
                selectedLayer = Convert.ToUInt32(nud_SelectLevel.Value) - 1;
                RepopulateLevelGrid(false);
            }
        }
    }
}
