/*
 * A search filter dialog built in code. Both text boxes start as "*", and Search or Cancel close
 * it through their DialogResult without any checks, so the caller should read the two filter
 * properties only after an OK result.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Asks for the level name and achievement trigger filters of the achievement search; an empty
    /// filter or "*" matches everything.
    /// </summary>
    public class AchievementFinderForm : Form
    {
        /// <summary>
        /// Returns the raw text without trimming, so a filter such as " *" reaches the search
        /// exactly as typed.
        /// </summary>
        public string LevelNameFilter { get { return tbLevelName.Text; } }
        public string AchTriggerFilter { get { return tbAchTrigger.Text; } }

        private TextBox tbLevelName;
        private TextBox tbAchTrigger;

        public AchievementFinderForm()
        {
            tbLevelName = new TextBox();
            tbAchTrigger = new TextBox();
            Button btOk = new Button();
            Button btCancel = new Button();

            string[] labels = { "Level name:", "Achievement:" };
            TextBox[] boxes = { tbLevelName, tbAchTrigger };
            // Each label and box pair sits 28 pixels below the previous one, with the label 3
            // pixels lower than its box so the text lines up. For example, row 1 puts the label at
            // y=43 and the box at y=40.
            for (int i = 0; i < labels.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.Location = new Point(12, 15 + i * 28);
                label.AutoSize = true;
                boxes[i].Location = new Point(96, 12 + i * 28);
                boxes[i].Size = new Size(163, 20);
                boxes[i].Text = "*";
                this.Controls.Add(label);
                this.Controls.Add(boxes[i]);
            }
            btCancel.Location = new Point(96, 73);
            btCancel.Size = new Size(85, 27);
            btCancel.Text = "Cancel";
            btCancel.DialogResult = DialogResult.Cancel;
            btOk.Location = new Point(187, 73);
            btOk.Size = new Size(85, 27);
            btOk.Text = "Search";
            btOk.DialogResult = DialogResult.OK;
            this.Controls.Add(btCancel);
            this.Controls.Add(btOk);
            this.AcceptButton = btOk;
            this.CancelButton = btCancel;
            this.ClientSize = new Size(284, 112);
            this.Text = "Achievement Finder";
        }
    }
}
