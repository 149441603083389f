/*
 * A modal name prompt whose title, prompt text and starting name come from the caller, who reads
 * the trimmed result through EnteredName after an OK result.
 */
using System;
using System.Windows.Forms;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// Asks for a profile name. OK is refused while the name is empty.
    /// </summary>
    public class EnterProfileName : Form
    {
        private Label labelPrompt;
        private TextBox tbName;
        private Button buttonOk;
        private Button buttonCancel;

        public EnterProfileName(string title, string prompt, string defaultName)
        {
            InitializeComponent();
            Text = title;
            labelPrompt.Text = prompt;
            tbName.Text = defaultName;
        }

        public string EnteredName
        {
            get { return tbName.Text.Trim(); }
        }

        private void InitializeComponent() {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.AutoSize = true;
            this.labelPrompt.Location = new System.Drawing.Point(12, 15);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.TabIndex = 0;
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(15, 40);
            this.tbName.MaxLength = 64;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(267, 20);
            this.tbName.TabIndex = 1;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(126, 75);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(207, 75);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // EnterProfileName
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(296, 110);
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterProfileName";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonOk_Click(object sender, EventArgs e) {
            // Checks the trimmed text, so a name made only of spaces is refused too, and the
            // dialog stays open for another try.
            if (EnteredName.Length == 0) {
                MessageBox.Show("Please enter a name");
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
