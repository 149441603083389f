namespace ProjectFluid_PCClient
{
    partial class OptionsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDialog));
            this.button1 = new System.Windows.Forms.Button();
            this.comboBoxScreenResolution = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxGraphicsQuality = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxNoVSync = new System.Windows.Forms.CheckBox();
            this.checkBoxWindowedMode = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(323, 200);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(111, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Launch";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnLaunch);
            // 
            // comboBoxScreenResolution
            // 
            this.comboBoxScreenResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxScreenResolution.FormattingEnabled = true;
            this.comboBoxScreenResolution.Location = new System.Drawing.Point(154, 24);
            this.comboBoxScreenResolution.Name = "comboBoxScreenResolution";
            this.comboBoxScreenResolution.Size = new System.Drawing.Size(280, 21);
            this.comboBoxScreenResolution.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Screen Resolution";
            // 
            // comboBoxGraphicsQuality
            // 
            this.comboBoxGraphicsQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxGraphicsQuality.FormattingEnabled = true;
            this.comboBoxGraphicsQuality.Items.AddRange(new object[] {
            "Very High",
            "High",
            "Medium",
            "Low",
            "Extremely Low"});
            this.comboBoxGraphicsQuality.Location = new System.Drawing.Point(154, 62);
            this.comboBoxGraphicsQuality.Name = "comboBoxGraphicsQuality";
            this.comboBoxGraphicsQuality.Size = new System.Drawing.Size(280, 21);
            this.comboBoxGraphicsQuality.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(23, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Graphics Quality";
            // 
            // checkBoxNoVSync
            // 
            this.checkBoxNoVSync.AutoSize = true;
            this.checkBoxNoVSync.Location = new System.Drawing.Point(26, 171);
            this.checkBoxNoVSync.Name = "checkBoxNoVSync";
            this.checkBoxNoVSync.Size = new System.Drawing.Size(215, 17);
            this.checkBoxNoVSync.TabIndex = 7;
            this.checkBoxNoVSync.Text = "No VSync (leave unchecked if in doubt)";
            this.checkBoxNoVSync.UseVisualStyleBackColor = true;
            // 
            // checkBoxWindowedMode
            // 
            this.checkBoxWindowedMode.AutoSize = true;
            this.checkBoxWindowedMode.Location = new System.Drawing.Point(26, 148);
            this.checkBoxWindowedMode.Name = "checkBoxWindowedMode";
            this.checkBoxWindowedMode.Size = new System.Drawing.Size(106, 17);
            this.checkBoxWindowedMode.TabIndex = 9;
            this.checkBoxWindowedMode.Text = "Windowed mode";
            this.checkBoxWindowedMode.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(61, 97);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(373, 48);
            this.label4.TabIndex = 10;
            this.label4.Text = "If you experience any performance issues, try \r\nreducing resolution and/or graphi" +
                "cs quality.";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // OptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 239);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.checkBoxWindowedMode);
            this.Controls.Add(this.checkBoxNoVSync);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxGraphicsQuality);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxScreenResolution);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "OptionsDialog";
            this.Text = "Entropy - Options";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox comboBoxScreenResolution;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxGraphicsQuality;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxNoVSync;
        private System.Windows.Forms.CheckBox checkBoxWindowedMode;
        private System.Windows.Forms.Label label4;
    }
}
