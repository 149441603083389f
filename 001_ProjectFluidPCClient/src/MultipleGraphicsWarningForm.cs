/*
 * A warning dialog whose OK and Cancel buttons close it through their DialogResult alone, with no
 * click handlers. The caller checks the result and then reads DontShowAgain, which reflects the
 * checkbox as it was when the dialog closed. The processor text is inserted into the label as
 * given.
 */
using System.Windows.Forms;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// Warns that more than one kind of graphics card was found. OK launches anyway, Cancel goes
    /// back to the options.
    /// </summary>
    public class MultipleGraphicsWarningForm : Form
    {
        private Label labelWarning;
        private CheckBox cbDontShowAgain;
        private Button buttonOk;
        private Button buttonCancel;

        public MultipleGraphicsWarningForm(string videoProcessors)
        {
            InitializeComponent();
            labelWarning.Text = "Different graphics cards were found: " + videoProcessors + "\r\n\r\n" +
                "Please make sure the game runs on the most powerful one, for example by choosing it\r\n" +
                "in your graphics driver's settings. Launch anyway?";
        }

        public bool DontShowAgain
        {
            get { return cbDontShowAgain.Checked; }
        }

        private void InitializeComponent() {
            this.labelWarning = new System.Windows.Forms.Label();
            this.cbDontShowAgain = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelWarning
            // 
            this.labelWarning.Location = new System.Drawing.Point(12, 12);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Size = new System.Drawing.Size(460, 80);
            this.labelWarning.TabIndex = 0;
            // 
            // cbDontShowAgain
            // 
            this.cbDontShowAgain.AutoSize = true;
            this.cbDontShowAgain.Location = new System.Drawing.Point(15, 100);
            this.cbDontShowAgain.Name = "cbDontShowAgain";
            this.cbDontShowAgain.TabIndex = 1;
            this.cbDontShowAgain.Text = "Don't show this again";
            this.cbDontShowAgain.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(316, 126);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(397, 126);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // MultipleGraphicsWarningForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(484, 161);
            this.Controls.Add(this.labelWarning);
            this.Controls.Add(this.cbDontShowAgain);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultipleGraphicsWarningForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Multiple graphics cards";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
