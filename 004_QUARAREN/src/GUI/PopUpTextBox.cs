/*
 * A rich text box that, on double-click, opens its text in a modal PopUpTextBoxForm along with its
 * ReadOnly flag, then takes the form's text back after the dialog closes.
 */
namespace QUARAREN.GUI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class PopUpTextBox : RichTextBox
    {
        private IContainer components = null;

        public PopUpTextBox()
        {
            InitializeComponent();
        }

        private void PopUpTextBox_DoubleClick(object sender, EventArgs e)
        {
            PopUpTextBoxForm form = new PopUpTextBoxForm(Text, ReadOnly);
            form.ShowDialog();
            // The text is copied back whatever the dialog result, because the return value of
            // ShowDialog is never checked.
            Text = form.TextBoxText;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.DoubleClick += new EventHandler(PopUpTextBox_DoubleClick);
            base.ResumeLayout(false);
        }
    }
}
