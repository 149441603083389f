/*
 * Collects a new level's parameters in a dialog built in code. The three spinners are bounded by
 * the game's size constants, while the name and music boxes accept free text. Cancel closes
 * directly through its DialogResult, but Create runs a check first. The caller reads the five
 * properties after an OK result, and levelIndex is used only in the title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Asks for the name, size and music of a new level. DialogResult is OK only with a non-empty
    /// name.
    /// </summary>
    public class CreateNewLevelForm : Form
    {
        public string NewLevelName { get { return tbName.Text; } }
        /// <summary>
        /// The value never drops below a minimum that came from a uint, so the cast cannot go
        /// negative; any fraction is dropped.
        /// </summary>
        public uint NewLevelWidth { get { return (uint)nudWidth.Value; } }
        public uint NewLevelLayers { get { return (uint)nudLayers.Value; } }
        public uint NewLevelDepth { get { return (uint)nudDepth.Value; } }
        public string NewLevelMusic { get { return tbMusic.Text; } }

        private TextBox tbName;
        private NumericUpDown nudWidth;
        private NumericUpDown nudLayers;
        private NumericUpDown nudDepth;
        private TextBox tbMusic;
        private Button btCreate;
        private Button btCancel;

        public CreateNewLevelForm(uint levelIndex)
        {
            tbName = new TextBox();
            nudWidth = SizeBox(ProjectFluid.GameConstants.MinLevelWidth, ProjectFluid.GameConstants.MaxLevelWidth);
            nudLayers = SizeBox(ProjectFluid.GameConstants.MinLevelLayerCount, ProjectFluid.GameConstants.MaxLevelLayerCount);
            nudDepth = SizeBox(ProjectFluid.GameConstants.MinLevelDepth, ProjectFluid.GameConstants.MaxLevelDepth);
            tbMusic = new TextBox();
            btCreate = new Button();
            btCancel = new Button();

            string[] labels = { "Name:", "Width:", "Layers:", "Depth:", "Music:" };
            Control[] boxes = { tbName, nudWidth, nudLayers, nudDepth, tbMusic };
            for (int i = 0; i < labels.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.Location = new Point(12, 15 + i * 28);
                label.AutoSize = true;
                // Rows are 28 pixels apart, with each label 3 pixels lower than its control. The
                // fifth row, Music, lands at y=124 for the box and y=127 for the label, just above
                // the buttons at 157.
                boxes[i].Location = new Point(96, 12 + i * 28);
                boxes[i].Size = new Size(163, 20);
                this.Controls.Add(label);
                this.Controls.Add(boxes[i]);
            }
            btCancel.Location = new Point(96, 157);
            btCancel.Size = new Size(85, 27);
            btCancel.Text = "Cancel";
            btCancel.DialogResult = DialogResult.Cancel;
            btCreate.Location = new Point(187, 157);
            btCreate.Size = new Size(85, 27);
            btCreate.Text = "Create!";
            btCreate.Click += new EventHandler(btCreate_Click);
            this.Controls.Add(btCancel);
            this.Controls.Add(btCreate);
            this.AcceptButton = btCreate;
            this.CancelButton = btCancel;
            this.ClientSize = new Size(284, 196);
            this.Text = "Create new Level (" + levelIndex + ")";
        }

        private static NumericUpDown SizeBox(uint min, uint max)
        {
            NumericUpDown box = new NumericUpDown();
            box.Minimum = min;
            // Math.Max keeps Maximum at least equal to Minimum, so the spinner stays valid even if
            // the constants are inverted. For example, min 10 and max 5 give a spinner fixed at
            // 10.
            box.Maximum = Math.Max(min, max);
            // Each spinner starts at its smallest allowed size.
            box.Value = box.Minimum;
            return box;
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            // Only empty text is refused. The name is not trimmed, so a name made only of spaces
            // passes.
            if (tbName.Text.Length == 0)
            {
                MessageboxHelper.ShowEditorMessage("Please enter a level name", MessageBoxButtons.OK);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
