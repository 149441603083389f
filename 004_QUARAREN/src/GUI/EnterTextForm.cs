/*
 * Builds a modal dialog with its own caption, a prompt and one text box. Enter and Escape act as
 * OK and Cancel through AcceptButton and CancelButton.
 */
namespace QUARAREN.GUI
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for a line of text. After ShowDialog, check DialogResult before reading EnteredText.
    /// </summary>
    public class EnterTextForm : Form
    {
        private Label label1;
        private TextBox textBox;
        private Button bTOK;
        private Button bTCancel;

        public EnterTextForm(string formCaption, string text)
        {
            InitializeComponent();
            Text = formCaption;
            label1.Text = text;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            textBox = new TextBox();
            bTOK = new Button();
            bTCancel = new Button();
            base.SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            textBox.Location = new Point(15, 32);
            textBox.Size = new Size(260, 20);
            bTOK.Location = new Point(175, 64);
            bTOK.Size = new Size(100, 28);
            bTOK.Text = "OK";
            bTOK.DialogResult = DialogResult.OK;
            bTCancel.Location = new Point(65, 64);
            bTCancel.Size = new Size(100, 28);
            bTCancel.Text = "Abbrechen";
            bTCancel.DialogResult = DialogResult.Cancel;
            base.AcceptButton = bTOK;
            base.CancelButton = bTCancel;
            base.ClientSize = new Size(290, 104);
            base.Controls.Add(label1);
            base.Controls.Add(textBox);
            base.Controls.Add(bTOK);
            base.Controls.Add(bTCancel);
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public string EnteredText
        {
            // Returns the text as typed, untrimmed and possibly empty.
            get { return textBox.Text; }
        }
    }
}
