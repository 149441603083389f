namespace ProjectFluidEditor.GUI
{
    partial class SteamUploadForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SteamUploadForm));
            this.rbPublishNew = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbExistingId = new System.Windows.Forms.TextBox();
            this.rbPublishExisting = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.tbItemTitle = new System.Windows.Forms.TextBox();
            this.btPublish = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.tbItemDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbTag14 = new System.Windows.Forms.CheckBox();
            this.cbTag11 = new System.Windows.Forms.CheckBox();
            this.cbTag8 = new System.Windows.Forms.CheckBox();
            this.cbTagHard = new System.Windows.Forms.CheckBox();
            this.cbTagColorful = new System.Windows.Forms.CheckBox();
            this.cbTag13 = new System.Windows.Forms.CheckBox();
            this.cbTag12 = new System.Windows.Forms.CheckBox();
            this.cbTag10 = new System.Windows.Forms.CheckBox();
            this.cbTag9 = new System.Windows.Forms.CheckBox();
            this.cbTag7 = new System.Windows.Forms.CheckBox();
            this.cbTag6 = new System.Windows.Forms.CheckBox();
            this.cbTagMedium = new System.Windows.Forms.CheckBox();
            this.cbTagEasy = new System.Windows.Forms.CheckBox();
            this.cbTagBright = new System.Windows.Forms.CheckBox();
            this.cbTagDark = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comBoxVisiblity = new System.Windows.Forms.ComboBox();
            this.tbChangeNotes = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // rbPublishNew
            // 
            this.rbPublishNew.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbPublishNew.Location = new System.Drawing.Point(6, 18);
            this.rbPublishNew.Name = "rbPublishNew";
            this.rbPublishNew.Size = new System.Drawing.Size(149, 23);
            this.rbPublishNew.TabIndex = 0;
            this.rbPublishNew.TabStop = true;
            this.rbPublishNew.Text = "Publish new Levelpack";
            this.rbPublishNew.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbExistingId);
            this.groupBox1.Controls.Add(this.rbPublishExisting);
            this.groupBox1.Controls.Add(this.rbPublishNew);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(383, 111);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // tbExistingId
            // 
            this.tbExistingId.Location = new System.Drawing.Point(6, 78);
            this.tbExistingId.Name = "tbExistingId";
            this.tbExistingId.Size = new System.Drawing.Size(80, 20);
            this.tbExistingId.TabIndex = 2;
            this.toolTip1.SetToolTip(this.tbExistingId, "Please enter the item ID to update. \r\nYou can find your ID on the URL of the items workshop page:\r\n\"http://steamcommunity.com/...id=XXXXXX\"");
            this.tbExistingId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbExistingId_KeyPress);
            // 
            // rbPublishExisting
            // 
            this.rbPublishExisting.Appearance = System.Windows.Forms.Appearance.Button;
            this.rbPublishExisting.Location = new System.Drawing.Point(6, 50);
            this.rbPublishExisting.Name = "rbPublishExisting";
            this.rbPublishExisting.Size = new System.Drawing.Size(149, 23);
            this.rbPublishExisting.TabIndex = 1;
            this.rbPublishExisting.TabStop = true;
            this.rbPublishExisting.Text = "Update existing Levelpack ";
            this.rbPublishExisting.UseVisualStyleBackColor = true;
            this.rbPublishExisting.CheckedChanged += new System.EventHandler(this.rbPublishExisting_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 146);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Title";
            // 
            // tbItemTitle
            // 
            this.tbItemTitle.Location = new System.Drawing.Point(18, 162);
            this.tbItemTitle.Name = "tbItemTitle";
            this.tbItemTitle.Size = new System.Drawing.Size(231, 20);
            this.tbItemTitle.TabIndex = 3;
            this.toolTip1.SetToolTip(this.tbItemTitle, "Title of the item, max. 128 characters");
            this.tbItemTitle.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbItemTitle_KeyPress);
            // 
            // btPublish
            // 
            this.btPublish.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btPublish.Location = new System.Drawing.Point(255, 655);
            this.btPublish.Name = "btPublish";
            this.btPublish.Size = new System.Drawing.Size(140, 35);
            this.btPublish.TabIndex = 4;
            this.btPublish.Text = "Publish!";
            this.btPublish.UseVisualStyleBackColor = true;
            this.btPublish.Click += new System.EventHandler(this.btPublish_Click);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(162, 664);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(87, 26);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // tbItemDescription
            // 
            this.tbItemDescription.Location = new System.Drawing.Point(19, 210);
            this.tbItemDescription.Multiline = true;
            this.tbItemDescription.Name = "tbItemDescription";
            this.tbItemDescription.Size = new System.Drawing.Size(376, 155);
            this.tbItemDescription.TabIndex = 7;
            this.toolTip1.SetToolTip(this.tbItemDescription, "Description of the item, max. 8000 characters");
            this.tbItemDescription.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbItemDescription_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 194);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Description";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbTag14);
            this.groupBox2.Controls.Add(this.cbTag11);
            this.groupBox2.Controls.Add(this.cbTag8);
            this.groupBox2.Controls.Add(this.cbTagHard);
            this.groupBox2.Controls.Add(this.cbTagColorful);
            this.groupBox2.Controls.Add(this.cbTag13);
            this.groupBox2.Controls.Add(this.cbTag12);
            this.groupBox2.Controls.Add(this.cbTag10);
            this.groupBox2.Controls.Add(this.cbTag9);
            this.groupBox2.Controls.Add(this.cbTag7);
            this.groupBox2.Controls.Add(this.cbTag6);
            this.groupBox2.Controls.Add(this.cbTagMedium);
            this.groupBox2.Controls.Add(this.cbTagEasy);
            this.groupBox2.Controls.Add(this.cbTagBright);
            this.groupBox2.Controls.Add(this.cbTagDark);
            this.groupBox2.Location = new System.Drawing.Point(12, 434);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(383, 113);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tags";
            this.toolTip1.SetToolTip(this.groupBox2, "Tags describing your levelpack.\r\nPlease select at least two tags.");
            // 
            // cbTag14
            // 
            this.cbTag14.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag14.Location = new System.Drawing.Point(303, 77);
            this.cbTag14.Name = "cbTag14";
            this.cbTag14.Size = new System.Drawing.Size(67, 23);
            this.cbTag14.TabIndex = 16;
            this.cbTag14.Text = "??";
            this.cbTag14.UseVisualStyleBackColor = true;
            // 
            // cbTag11
            // 
            this.cbTag11.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag11.Location = new System.Drawing.Point(229, 77);
            this.cbTag11.Name = "cbTag11";
            this.cbTag11.Size = new System.Drawing.Size(67, 23);
            this.cbTag11.TabIndex = 15;
            this.cbTag11.Text = "??";
            this.cbTag11.UseVisualStyleBackColor = true;
            // 
            // cbTag8
            // 
            this.cbTag8.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag8.Location = new System.Drawing.Point(155, 77);
            this.cbTag8.Name = "cbTag8";
            this.cbTag8.Size = new System.Drawing.Size(67, 23);
            this.cbTag8.TabIndex = 14;
            this.cbTag8.Text = "??";
            this.cbTag8.UseVisualStyleBackColor = true;
            // 
            // cbTagHard
            // 
            this.cbTagHard.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTagHard.Location = new System.Drawing.Point(81, 77);
            this.cbTagHard.Name = "cbTagHard";
            this.cbTagHard.Size = new System.Drawing.Size(67, 23);
            this.cbTagHard.TabIndex = 13;
            this.cbTagHard.Text = "Hard";
            this.toolTip1.SetToolTip(this.cbTagHard, "Levels are more difficult");
            this.cbTagHard.UseVisualStyleBackColor = true;
            // 
            // cbTagColorful
            // 
            this.cbTagColorful.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTagColorful.Location = new System.Drawing.Point(7, 77);
            this.cbTagColorful.Name = "cbTagColorful";
            this.cbTagColorful.Size = new System.Drawing.Size(67, 23);
            this.cbTagColorful.TabIndex = 12;
            this.cbTagColorful.Text = "Colorful";
            this.toolTip1.SetToolTip(this.cbTagColorful, "Levels are colorful");
            this.cbTagColorful.UseVisualStyleBackColor = true;
            // 
            // cbTag13
            // 
            this.cbTag13.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag13.Location = new System.Drawing.Point(303, 48);
            this.cbTag13.Name = "cbTag13";
            this.cbTag13.Size = new System.Drawing.Size(67, 23);
            this.cbTag13.TabIndex = 9;
            this.cbTag13.Text = "??";
            this.cbTag13.UseVisualStyleBackColor = true;
            // 
            // cbTag12
            // 
            this.cbTag12.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag12.Location = new System.Drawing.Point(303, 19);
            this.cbTag12.Name = "cbTag12";
            this.cbTag12.Size = new System.Drawing.Size(67, 23);
            this.cbTag12.TabIndex = 8;
            this.cbTag12.Text = "??";
            this.cbTag12.UseVisualStyleBackColor = true;
            // 
            // cbTag10
            // 
            this.cbTag10.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag10.Location = new System.Drawing.Point(229, 48);
            this.cbTag10.Name = "cbTag10";
            this.cbTag10.Size = new System.Drawing.Size(67, 23);
            this.cbTag10.TabIndex = 7;
            this.cbTag10.Text = "??";
            this.cbTag10.UseVisualStyleBackColor = true;
            // 
            // cbTag9
            // 
            this.cbTag9.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag9.Location = new System.Drawing.Point(229, 19);
            this.cbTag9.Name = "cbTag9";
            this.cbTag9.Size = new System.Drawing.Size(67, 23);
            this.cbTag9.TabIndex = 6;
            this.cbTag9.Text = "??";
            this.cbTag9.UseVisualStyleBackColor = true;
            // 
            // cbTag7
            // 
            this.cbTag7.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag7.Location = new System.Drawing.Point(155, 48);
            this.cbTag7.Name = "cbTag7";
            this.cbTag7.Size = new System.Drawing.Size(67, 23);
            this.cbTag7.TabIndex = 5;
            this.cbTag7.Text = "??";
            this.cbTag7.UseVisualStyleBackColor = true;
            // 
            // cbTag6
            // 
            this.cbTag6.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTag6.Location = new System.Drawing.Point(155, 19);
            this.cbTag6.Name = "cbTag6";
            this.cbTag6.Size = new System.Drawing.Size(67, 23);
            this.cbTag6.TabIndex = 4;
            this.cbTag6.Text = "??";
            this.cbTag6.UseVisualStyleBackColor = true;
            // 
            // cbTagMedium
            // 
            this.cbTagMedium.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTagMedium.Location = new System.Drawing.Point(81, 48);
            this.cbTagMedium.Name = "cbTagMedium";
            this.cbTagMedium.Size = new System.Drawing.Size(67, 23);
            this.cbTagMedium.TabIndex = 3;
            this.cbTagMedium.Text = "Medium";
            this.toolTip1.SetToolTip(this.cbTagMedium, "Level difficulty is moderate");
            this.cbTagMedium.UseVisualStyleBackColor = true;
            // 
            // cbTagEasy
            // 
            this.cbTagEasy.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTagEasy.Location = new System.Drawing.Point(81, 19);
            this.cbTagEasy.Name = "cbTagEasy";
            this.cbTagEasy.Size = new System.Drawing.Size(67, 23);
            this.cbTagEasy.TabIndex = 2;
            this.cbTagEasy.Text = "Easy";
            this.toolTip1.SetToolTip(this.cbTagEasy, "Levels are mostly easy");
            this.cbTagEasy.UseVisualStyleBackColor = true;
            // 
            // cbTagBright
            // 
            this.cbTagBright.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTagBright.Location = new System.Drawing.Point(7, 48);
            this.cbTagBright.Name = "cbTagBright";
            this.cbTagBright.Size = new System.Drawing.Size(67, 23);
            this.cbTagBright.TabIndex = 1;
            this.cbTagBright.Text = "Bright";
            this.toolTip1.SetToolTip(this.cbTagBright, "Levels have a bright atmosphere");
            this.cbTagBright.UseVisualStyleBackColor = true;
            // 
            // cbTagDark
            // 
            this.cbTagDark.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbTagDark.Location = new System.Drawing.Point(7, 19);
            this.cbTagDark.Name = "cbTagDark";
            this.cbTagDark.Size = new System.Drawing.Size(67, 23);
            this.cbTagDark.TabIndex = 0;
            this.cbTagDark.Text = "Dark";
            this.toolTip1.SetToolTip(this.cbTagDark, "Levels have a dark atmosphere");
            this.cbTagDark.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 379);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Visibility";
            // 
            // comBoxVisiblity
            // 
            this.comBoxVisiblity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comBoxVisiblity.FormattingEnabled = true;
            this.comBoxVisiblity.Items.AddRange(new object[] {
            "Public",
            "Friends Only",
            "Private"});
            this.comBoxVisiblity.Location = new System.Drawing.Point(19, 395);
            this.comBoxVisiblity.Name = "comBoxVisiblity";
            this.comBoxVisiblity.Size = new System.Drawing.Size(121, 21);
            this.comBoxVisiblity.TabIndex = 10;
            this.toolTip1.SetToolTip(this.comBoxVisiblity, "Visiblity of your item");
            // 
            // tbChangeNotes
            // 
            this.tbChangeNotes.Location = new System.Drawing.Point(19, 578);
            this.tbChangeNotes.Multiline = true;
            this.tbChangeNotes.Name = "tbChangeNotes";
            this.tbChangeNotes.Size = new System.Drawing.Size(376, 61);
            this.tbChangeNotes.TabIndex = 12;
            this.toolTip1.SetToolTip(this.tbChangeNotes, "Change notes for this update");
            this.tbChangeNotes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbChangeNotes_KeyPress);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(16, 562);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(75, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Change Notes";
            // 
            // SteamUploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(407, 702);
            this.Controls.Add(this.tbChangeNotes);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comBoxVisiblity);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.tbItemDescription);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btPublish);
            this.Controls.Add(this.tbItemTitle);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SteamUploadForm";
            this.Text = "Entropy Rising Levelpack Publishing";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton rbPublishNew;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbPublishExisting;
        private System.Windows.Forms.TextBox tbExistingId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbItemTitle;
        private System.Windows.Forms.Button btPublish;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.TextBox tbItemDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox cbTagDark;
        private System.Windows.Forms.CheckBox cbTagBright;
        private System.Windows.Forms.CheckBox cbTagMedium;
        private System.Windows.Forms.CheckBox cbTagEasy;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comBoxVisiblity;
        private System.Windows.Forms.CheckBox cbTag14;
        private System.Windows.Forms.CheckBox cbTag11;
        private System.Windows.Forms.CheckBox cbTag8;
        private System.Windows.Forms.CheckBox cbTagHard;
        private System.Windows.Forms.CheckBox cbTagColorful;
        private System.Windows.Forms.CheckBox cbTag13;
        private System.Windows.Forms.CheckBox cbTag12;
        private System.Windows.Forms.CheckBox cbTag10;
        private System.Windows.Forms.CheckBox cbTag9;
        private System.Windows.Forms.CheckBox cbTag7;
        private System.Windows.Forms.CheckBox cbTag6;
        private System.Windows.Forms.TextBox tbChangeNotes;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
