/*
 * Builds a modal dialog whose caption and label both show the given text, with a spin box limited
 * to the given range and decimal places. OK and Cancel set DialogResult, and EnteredValue then
 * reads the spin box.
 */
namespace QUARAREN.GUI
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for a number between minimum and maximum with the given decimal places. After
    /// ShowDialog, check DialogResult before reading EnteredValue.
    /// </summary>
    public class EnterNumberForm : Form
    {
        private Label label1;
        private NumericUpDown numericUpDown;
        private Button bTOK;
        private Button bTCancel;

        public EnterNumberForm(int decimalPlaces, decimal minimum, decimal maximum, string text)
        {
            InitializeComponent();
            Text = text;
            label1.Text = text;
            numericUpDown.DecimalPlaces = decimalPlaces;
            numericUpDown.Minimum = minimum;
            numericUpDown.Maximum = maximum;
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            numericUpDown = new NumericUpDown();
            bTOK = new Button();
            bTCancel = new Button();
            base.SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 9);
            numericUpDown.Location = new Point(15, 32);
            numericUpDown.Size = new Size(260, 20);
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
            base.Controls.Add(numericUpDown);
            base.Controls.Add(bTOK);
            base.Controls.Add(bTCancel);
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public decimal EnteredValue
        {
            // The spin box keeps Value between Minimum and Maximum, so the result lies in the
            // range given to the constructor.
            get { return numericUpDown.Value; }
        }
    }
}
