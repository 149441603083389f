/*
 * Edits two fields of a settings object the caller owns, as a modal dialog: the constructor copies
 * them into the controls, and only the OK handler copies them back before closing, so closing any
 * other way leaves the object untouched.
 */
using System;
using System.Windows.Forms;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// Settings that the options dialog does not show: vertical sync and field of view. OK writes
    /// them into the caller's settings object; Cancel leaves it as it was.
    /// </summary>
    public class AdvancedOptsDialog : Form
    {
        private readonly GameSettingsTable options;
        private CheckBox checkBoxNoVSync;
        private Label labelFov;
        private NumericUpDown numericFov;
        private Button buttonOk;
        private Button buttonCancel;

        public AdvancedOptsDialog(GameSettingsTable options_)
        {
            InitializeComponent();
            options = options_;
            checkBoxNoVSync.Checked = options.NoVSync;
            // The same range the settings file is clamped to on load.
            numericFov.Value = Math.Max(55, Math.Min(120, options.Fov));
        }

        private void InitializeComponent() {
            this.checkBoxNoVSync = new System.Windows.Forms.CheckBox();
            this.labelFov = new System.Windows.Forms.Label();
            this.numericFov = new System.Windows.Forms.NumericUpDown();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericFov)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBoxNoVSync
            // 
            this.checkBoxNoVSync.AutoSize = true;
            this.checkBoxNoVSync.Location = new System.Drawing.Point(15, 15);
            this.checkBoxNoVSync.Name = "checkBoxNoVSync";
            this.checkBoxNoVSync.TabIndex = 0;
            this.checkBoxNoVSync.Text = "No VSync (leave unchecked if in doubt)";
            this.checkBoxNoVSync.UseVisualStyleBackColor = true;
            // 
            // labelFov
            // 
            this.labelFov.AutoSize = true;
            this.labelFov.Location = new System.Drawing.Point(12, 47);
            this.labelFov.Name = "labelFov";
            this.labelFov.TabIndex = 1;
            this.labelFov.Text = "Field of View";
            // 
            // numericFov
            // 
            this.numericFov.Location = new System.Drawing.Point(153, 45);
            this.numericFov.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
            this.numericFov.Minimum = new decimal(new int[] { 55, 0, 0, 0 });
            this.numericFov.Name = "numericFov";
            this.numericFov.Size = new System.Drawing.Size(80, 20);
            this.numericFov.TabIndex = 2;
            this.numericFov.Value = new decimal(new int[] { 65, 0, 0, 0 });
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(77, 85);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(158, 85);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // AdvancedOptsDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(250, 120);
            this.Controls.Add(this.checkBoxNoVSync);
            this.Controls.Add(this.labelFov);
            this.Controls.Add(this.numericFov);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedOptsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Options";
            ((System.ComponentModel.ISupportInitialize)(this.numericFov)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonOk_Click(object sender, EventArgs e) {
            options.NoVSync = checkBoxNoVSync.Checked;
            // The cast drops any fraction; the spinner already holds the value within 55 to 120.
            options.Fov = (int)numericFov.Value;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
