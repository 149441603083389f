/*
 * Shows the given text in a box that fills the form and scrolls both ways, read-only if asked.
 * TextBoxText returns the text, edited or not.
 */
namespace QUARAREN.GUI
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a text in a large box to read or edit it.
    /// </summary>
    public class PopUpTextBoxForm : Form
    {
        private TextBox textBox;

        public PopUpTextBoxForm(string text, bool readOnly)
        {
            InitializeComponent();
            textBox.Text = text;
            textBox.ReadOnly = readOnly;
        }

        private void InitializeComponent()
        {
            textBox = new TextBox();
            base.SuspendLayout();
            textBox.Multiline = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.Dock = DockStyle.Fill;
            base.ClientSize = new Size(480, 320);
            base.Controls.Add(textBox);
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            Text = "Text";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public string TextBoxText
        {
            get { return textBox.Text; }
        }
    }
}
