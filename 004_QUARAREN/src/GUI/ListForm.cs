/*
 * Shows the given entries one per line in a resizable multiline box that has only an OK button.
 * Data reads the box back whenever it is asked.
 */
namespace QUARAREN.GUI
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Edits a list as text, one entry per line.
    /// </summary>
    public class ListForm : Form
    {
        private TextBox textBox;
        private Button bTOK;

        public ListForm(List<string> data)
        {
            InitializeComponent();
            // The box holds its own copy of the entries, so edits do not reach the passed list.
            textBox.Lines = data.ToArray();
        }

        private void InitializeComponent()
        {
            textBox = new TextBox();
            bTOK = new Button();
            base.SuspendLayout();
            textBox.Multiline = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.Location = new Point(12, 12);
            textBox.Size = new Size(260, 200);
            textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            bTOK.Location = new Point(172, 222);
            bTOK.Size = new Size(100, 28);
            bTOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            bTOK.Text = "OK";
            bTOK.DialogResult = DialogResult.OK;
            base.ClientSize = new Size(284, 262);
            base.Controls.Add(textBox);
            base.Controls.Add(bTOK);
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            Text = "Liste";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// The entries as they stand now, without empty lines; also after closing without OK.
        /// </summary>
        public List<string> Data
        {
            get
            {
                List<string> data = new List<string>();
                foreach (string line in textBox.Lines)
                {
                    // Each line is trimmed and blank lines are dropped; for example the lines " a
                    // ", "" and "b" give "a" and "b".
                    if (line.Trim().Length > 0)
                        data.Add(line.Trim());
                }
                return data;
            }
        }
    }
}
