namespace ProjectFluid_PCClient {
    partial class OptionsDialog {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDialog));
            this.button1 = new System.Windows.Forms.Button();
            this.comboBoxScreenResolution = new System.Windows.Forms.ComboBox();
            this.labelScreenResolution = new System.Windows.Forms.Label();
            this.comboBoxGraphicsQuality = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxTextureResolution = new System.Windows.Forms.ComboBox();
            this.comboBoxWindowMode = new System.Windows.Forms.ComboBox();
            this.btAdvancedOpts = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxScreenSelect = new System.Windows.Forms.ComboBox();
            this.labelWindowMode = new System.Windows.Forms.Label();
            this.button3 = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(322, 256);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(111, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnLaunch);
            // 
            // comboBoxScreenResolution
            // 
            this.comboBoxScreenResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxScreenResolution.FormattingEnabled = true;
            this.comboBoxScreenResolution.Location = new System.Drawing.Point(153, 99);
            this.comboBoxScreenResolution.Name = "comboBoxScreenResolution";
            this.comboBoxScreenResolution.Size = new System.Drawing.Size(280, 21);
            this.comboBoxScreenResolution.TabIndex = 1;
            // 
            // labelScreenResolution
            // 
            this.labelScreenResolution.AutoSize = true;
            this.labelScreenResolution.Location = new System.Drawing.Point(22, 102);
            this.labelScreenResolution.Name = "labelScreenResolution";
            this.labelScreenResolution.Size = new System.Drawing.Size(95, 13);
            this.labelScreenResolution.TabIndex = 2;
            this.labelScreenResolution.Text = "Render Resolution";
            this.toolTip1.SetToolTip(this.labelScreenResolution, resources.GetString("labelScreenResolution.ToolTip"));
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
            this.comboBoxGraphicsQuality.Location = new System.Drawing.Point(153, 161);
            this.comboBoxGraphicsQuality.Name = "comboBoxGraphicsQuality";
            this.comboBoxGraphicsQuality.Size = new System.Drawing.Size(280, 21);
            this.comboBoxGraphicsQuality.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(22, 164);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Graphics Quality";
            this.toolTip1.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 288);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(0, 13);
            this.label4.TabIndex = 11;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(22, 201);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(96, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Texture Resolution";
            this.toolTip1.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
            // 
            // comboBoxTextureResolution
            // 
            this.comboBoxTextureResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTextureResolution.FormattingEnabled = true;
            this.comboBoxTextureResolution.Items.AddRange(new object[] {
            "Low",
            "Medium",
            "High"});
            this.comboBoxTextureResolution.Location = new System.Drawing.Point(153, 198);
            this.comboBoxTextureResolution.Name = "comboBoxTextureResolution";
            this.comboBoxTextureResolution.Size = new System.Drawing.Size(280, 21);
            this.comboBoxTextureResolution.TabIndex = 12;
            // 
            // comboBoxWindowMode
            // 
            this.comboBoxWindowMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWindowMode.FormattingEnabled = true;
            this.comboBoxWindowMode.Items.AddRange(new object[] {
            "Low",
            "Medium",
            "High"});
            this.comboBoxWindowMode.Location = new System.Drawing.Point(153, 22);
            this.comboBoxWindowMode.Name = "comboBoxWindowMode";
            this.comboBoxWindowMode.Size = new System.Drawing.Size(280, 21);
            this.comboBoxWindowMode.TabIndex = 26;
            this.comboBoxWindowMode.SelectedIndexChanged += new System.EventHandler(this.OnChangeWindowMode);
            // 
            // btAdvancedOpts
            // 
            this.btAdvancedOpts.Location = new System.Drawing.Point(25, 256);
            this.btAdvancedOpts.Name = "btAdvancedOpts";
            this.btAdvancedOpts.Size = new System.Drawing.Size(133, 23);
            this.btAdvancedOpts.TabIndex = 29;
            this.btAdvancedOpts.Text = "Advanced Options";
            this.btAdvancedOpts.UseVisualStyleBackColor = true;
            this.btAdvancedOpts.Click += new System.EventHandler(this.btAdvancedOpts_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(22, 64);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(81, 13);
            this.label8.TabIndex = 31;
            this.label8.Text = "Screen Adapter";
            this.toolTip1.SetToolTip(this.label8, "The (virtual) screen to be used. By default this selects the primary screen.");
            // 
            // comboBoxScreenSelect
            // 
            this.comboBoxScreenSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxScreenSelect.FormattingEnabled = true;
            this.comboBoxScreenSelect.Items.AddRange(new object[] {
            "PRIMARY",
            "SECONDARY"});
            this.comboBoxScreenSelect.Location = new System.Drawing.Point(153, 61);
            this.comboBoxScreenSelect.Name = "comboBoxScreenSelect";
            this.comboBoxScreenSelect.Size = new System.Drawing.Size(280, 21);
            this.comboBoxScreenSelect.TabIndex = 30;
            // 
            // labelWindowMode
            // 
            this.labelWindowMode.AutoSize = true;
            this.labelWindowMode.Location = new System.Drawing.Point(22, 24);
            this.labelWindowMode.Name = "labelWindowMode";
            this.labelWindowMode.Size = new System.Drawing.Size(76, 13);
            this.labelWindowMode.TabIndex = 27;
            this.labelWindowMode.Text = "Window Mode";
            this.toolTip1.SetToolTip(this.labelWindowMode, resources.GetString("labelWindowMode.ToolTip"));
            // 
            // button3
            // 
            this.button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button3.Location = new System.Drawing.Point(235, 256);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(81, 23);
            this.button3.TabIndex = 35;
            this.button3.Text = "Cancel";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.OnCancel);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 200;
            // 
            // OptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(459, 299);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.comboBoxScreenSelect);
            this.Controls.Add(this.btAdvancedOpts);
            this.Controls.Add(this.labelWindowMode);
            this.Controls.Add(this.comboBoxWindowMode);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBoxTextureResolution);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxGraphicsQuality);
            this.Controls.Add(this.labelScreenResolution);
            this.Controls.Add(this.comboBoxScreenResolution);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "OptionsDialog";
            this.Text = "Entropy Rising Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ComboBox comboBoxScreenResolution;
        private System.Windows.Forms.Label labelScreenResolution;
        private System.Windows.Forms.ComboBox comboBoxGraphicsQuality;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxTextureResolution;
        private System.Windows.Forms.ComboBox comboBoxWindowMode;
        private System.Windows.Forms.Button btAdvancedOpts;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxScreenSelect;
        private System.Windows.Forms.Label labelWindowMode;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
