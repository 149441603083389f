/*
 * Resizes an EditorLevel along one axis by a signed amount chosen in this dialog. The constructor
 * stores the level before building the controls. On Go, the checked radio button picks the axis
 * and side, and the new size is floored at 4. The three low-side options also clamp to the game
 * maximum and shift every tile through MoveTiles, then request a display refresh and save. Any
 * nonzero amount ends by rebuilding the editor grid; Cancel and a zero amount only close the form.
 */
using System;
using System.Windows.Forms;
using ProjectFluid;

namespace ProjectFluidEditor.GUI
{
    public class SetLevelSizeForm : Form
    {
        private Label label1;
        private NumericUpDown nud_Amnt;
        private RadioButton rb_W_L;
        private RadioButton rb_W_R;
        private RadioButton rb_H_B;
        private RadioButton rb_H_A;
        private RadioButton rb_D_B;
        private RadioButton rb_D_F;
        private Button bt_Cancel;
        private Button bt_Go;
        /// <summary>
        /// The level being resized, fixed for the dialog's lifetime by the constructor.
        /// </summary>
        private readonly EditorLevel level;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetLevelSizeForm));
            this.label1 = new System.Windows.Forms.Label();
            this.nud_Amnt = new System.Windows.Forms.NumericUpDown();
            this.rb_W_L = new System.Windows.Forms.RadioButton();
            this.rb_W_R = new System.Windows.Forms.RadioButton();
            this.rb_H_B = new System.Windows.Forms.RadioButton();
            this.rb_H_A = new System.Windows.Forms.RadioButton();
            this.rb_D_B = new System.Windows.Forms.RadioButton();
            this.rb_D_F = new System.Windows.Forms.RadioButton();
            this.bt_Cancel = new System.Windows.Forms.Button();
            this.bt_Go = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Amnt)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 207);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Amount (+/-)";
            // 
            // nud_Amnt
            // 
            this.nud_Amnt.Location = new System.Drawing.Point(12, 224);
            this.nud_Amnt.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_Amnt.Name = "nud_Amnt";
            this.nud_Amnt.Size = new System.Drawing.Size(56, 20);
            this.nud_Amnt.TabIndex = 7;
            // 
            // rb_W_L
            // 
            this.rb_W_L.AutoSize = true;
            this.rb_W_L.Checked = true;
            this.rb_W_L.Location = new System.Drawing.Point(12, 39);
            this.rb_W_L.Name = "rb_W_L";
            this.rb_W_L.Size = new System.Drawing.Size(118, 17);
            this.rb_W_L.TabIndex = 10;
            this.rb_W_L.TabStop = true;
            this.rb_W_L.Text = "X-Axis (Width - Left)";
            this.rb_W_L.UseVisualStyleBackColor = true;
            // 
            // rb_W_R
            // 
            this.rb_W_R.AutoSize = true;
            this.rb_W_R.Location = new System.Drawing.Point(12, 62);
            this.rb_W_R.Name = "rb_W_R";
            this.rb_W_R.Size = new System.Drawing.Size(125, 17);
            this.rb_W_R.TabIndex = 11;
            this.rb_W_R.Text = "X-Axis (Width - Right)";
            this.rb_W_R.UseVisualStyleBackColor = true;
            // 
            // rb_H_B
            // 
            this.rb_H_B.AutoSize = true;
            this.rb_H_B.Location = new System.Drawing.Point(12, 85);
            this.rb_H_B.Name = "rb_H_B";
            this.rb_H_B.Size = new System.Drawing.Size(132, 17);
            this.rb_H_B.TabIndex = 12;
            this.rb_H_B.Text = "Y-Axis (Height - Below)";
            this.rb_H_B.UseVisualStyleBackColor = true;
            // 
            // rb_H_A
            // 
            this.rb_H_A.AutoSize = true;
            this.rb_H_A.Location = new System.Drawing.Point(12, 108);
            this.rb_H_A.Name = "rb_H_A";
            this.rb_H_A.Size = new System.Drawing.Size(134, 17);
            this.rb_H_A.TabIndex = 13;
            this.rb_H_A.Text = "Y-Axis (Height - Above)";
            this.rb_H_A.UseVisualStyleBackColor = true;
            // 
            // rb_D_B
            // 
            this.rb_D_B.AutoSize = true;
            this.rb_D_B.Location = new System.Drawing.Point(12, 131);
            this.rb_D_B.Name = "rb_D_B";
            this.rb_D_B.Size = new System.Drawing.Size(134, 17);
            this.rb_D_B.TabIndex = 14;
            this.rb_D_B.Text = "Z-Axis (Depth - Behind)";
            this.rb_D_B.UseVisualStyleBackColor = true;
            // 
            // rb_D_F
            // 
            this.rb_D_F.AutoSize = true;
            this.rb_D_F.Location = new System.Drawing.Point(12, 154);
            this.rb_D_F.Name = "rb_D_F";
            this.rb_D_F.Size = new System.Drawing.Size(146, 17);
            this.rb_D_F.TabIndex = 15;
            this.rb_D_F.Text = "Z-Axis (Depth - In front of)";
            this.rb_D_F.UseVisualStyleBackColor = true;
            // 
            // bt_Cancel
            // 
            this.bt_Cancel.Location = new System.Drawing.Point(12, 329);
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.Size = new System.Drawing.Size(260, 23);
            this.bt_Cancel.TabIndex = 17;
            this.bt_Cancel.Text = "Cancel";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            // 
            // bt_Go
            // 
            this.bt_Go.Location = new System.Drawing.Point(12, 293);
            this.bt_Go.Name = "bt_Go";
            this.bt_Go.Size = new System.Drawing.Size(260, 30);
            this.bt_Go.TabIndex = 16;
            this.bt_Go.Text = "Go!";
            this.bt_Go.UseVisualStyleBackColor = true;
            this.bt_Go.Click += new System.EventHandler(this.bt_Go_Click);
            // 
            // SetLevelSizeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(287, 364);
            this.Controls.Add(this.nud_Amnt);
            this.Controls.Add(this.bt_Cancel);
            this.Controls.Add(this.bt_Go);
            this.Controls.Add(this.rb_D_F);
            this.Controls.Add(this.rb_D_B);
            this.Controls.Add(this.rb_H_A);
            this.Controls.Add(this.rb_H_B);
            this.Controls.Add(this.rb_W_R);
            this.Controls.Add(this.rb_W_L);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SetLevelSizeForm";
            this.Text = "Change Level Size";
            ((System.ComponentModel.ISupportInitialize)(this.nud_Amnt)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SetLevelSizeForm(EditorLevel level)
        {
            this.level = level;
            InitializeComponent();
        }

        private void bt_Go_Click(object sender, EventArgs e)
        {
            // The spinner shows whole numbers by default, and the cast to int below drops any
            // fraction.
            if (nud_Amnt.Value != 0)
            {
                int val = (int)nud_Amnt.Value;

                if (rb_W_L.Checked)
                {
                    int newval = (int)level.Width + val;
                    // Every dimension is clamped to at least 4 and to the level maximum. The tile
                    // shift below uses the clamped change.
                    uint newWidth = Math.Min(GameConstants.MaxLevelWidth, (uint)(newval > 4 ? newval : 4));
                    // Example of the floor: Width 5 and -3 gives newval 2, clamped to 4, so delta
                    // is -1 and tiles move one step toward -X before the last column is cut.
                    int delta = (int)newWidth - (int)level.Width;
                    // When growing, the size is set first, so the move range covers the whole new grid;
                    // when shrinking, tiles move before the cut. Example:
                    // Width 10 and +3 gives 13, and tiles move 3 along +X so the new columns open
                    // at X 0 to 2.
                    if (delta > 0)
                        level.Width = newWidth;
                    // The range spans the whole grid at its current size, so after a growth step
                    // it already includes the new cells.
                    level.MoveTiles(new Integer3(0, 0, 0),
                                    new Integer3((int)(level.Width) - 1, (int)(level.LayerCount) - 1, (int)(level.Depth) - 1),
                                    new Integer3(delta, 0, 0));
                    if (delta <= 0)
                        level.Width = newWidth;
                    // Only the branches that shift tiles request this.
                    level.RequestUpdateLevelDisplayAndSave();
                }
                else if (rb_W_R.Checked)
                {
                    int newval = (int)level.Width + val;
                    // Growth or loss on the right side needs no tile shift, because existing tiles
                    // keep their X positions; only the floor of 4 is applied.
                    level.Width = (uint)(newval > 4 ? newval : 4);
                }
                else if (rb_H_B.Checked)
                {
                    int newval = (int)level.LayerCount + val;
                    uint newCount = Math.Min(GameConstants.MaxLevelLayerCount, (uint)(newval > 4 ? newval : 4));
                    // Example: LayerCount 6 and -4 gives newval 2, clamped to 4, so delta is -2
                    // and all tiles move two layers down before the top two are cut.
                    int delta = (int)newCount - (int)level.LayerCount;
                    if (delta > 0)
                        level.LayerCount = newCount;
                    // Shifting along Y puts the added or removed layers at the bottom.
                    level.MoveTiles(new Integer3(0, 0, 0),
                                    new Integer3((int)(level.Width) - 1, (int)(level.LayerCount) - 1, (int)(level.Depth) - 1),
                                    new Integer3(0, delta, 0));
                    if (delta <= 0)
                        level.LayerCount = newCount;
                    level.RequestUpdateLevelDisplayAndSave();
                }
                else if (rb_H_A.Checked)
                {
                    int newval = (int)level.LayerCount + val;
                    // Layers added or removed above leave existing tiles in place, so only the
                    // count changes.
                    level.LayerCount = (uint)(newval > 4 ? newval : 4);
                }
                else if (rb_D_B.Checked)
                {
                    int newval = (int)level.Depth + val;
                    // The behind side needs no tile shift either; only the floor of 4 is applied
                    // to Depth.
                    level.Depth = (uint)(newval > 4 ? newval : 4);
                }
                else if (rb_D_F.Checked)
                {
                    int newval = (int)level.Depth + val;
                    uint newDepth = Math.Min(GameConstants.MaxLevelDepth, (uint)(newval > 4 ? newval : 4));
                    int delta = (int)newDepth - (int)level.Depth;
                    if (delta > 0)
                        level.Depth = newDepth;
                    // Shifting along Z adds or removes depth at the front, the low Z side.
                    level.MoveTiles(new Integer3(0, 0, 0),
                                    new Integer3((int)(level.Width) - 1, (int)(level.LayerCount) - 1, (int)(level.Depth) - 1),
                                    new Integer3(0, 0, delta));
                    if (delta <= 0)
                        level.Depth = newDepth;
                    level.RequestUpdateLevelDisplayAndSave();
                }

                // Runs for every axis once the amount is nonzero, including the branches that only
                // set a size.
                EditorManager.RepopulateLevelGrid();
            }

            // Reached for a zero amount too, so Go with 0 behaves like Cancel.
            Close();
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
