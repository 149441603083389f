/*
 * Dialog that collects a name and a description for a new levelpack. The Create handler checks
 * that the name is filled in, that no folder with that name exists under the LevelPacks directory
 * of EditorManager.LevelDataPath, and that the description is filled in. Only then does it close
 * with DialogResult.OK, after which the caller can read NewLevelpackName and NewLevelpackDescr.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    public class CreateNewLevelpackForm : Form
    {
        /// <summary>
        /// Returns the text box contents directly, untrimmed, however the dialog was closed.
        /// </summary>
        public String NewLevelpackName
        {
            get { return tbName.Text; }
        }

        public String NewLevelpackDescr
        {
            get { return tbDescription.Text; }
        }
        
         //used to draw the toolTips next to the textBoxes
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btCreate;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbDescription;
		private System.Windows.Forms.Label label2;

        private System.ComponentModel.IContainer components = null;
        public CreateNewLevelpackForm()
        {
            InitializeComponent();

            // toolTip is only created in InitializeComponent, so these calls must come after it.
            toolTip.SetToolTip(tbName, "Levelpack name. This name will also appear the game levelpack selector");
            toolTip.SetToolTip(tbDescription, "Short Levelpack description. Description will also appear the game levelpack selector");
            

        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            // Each failed check shows a message and returns, leaving the dialog open and
            // DialogResult unchanged.
            if (tbName.Text.Length == 0)
            {
                MessageboxHelper.ShowEditorMessage("Please enter a level name", MessageBoxButtons.OK);
                return;
            }

            // The name becomes a folder name, so "Intro" is rejected if LevelPacks\Intro already
            // exists.
            if (System.IO.Directory.Exists(EditorManager.LevelDataPath + @"\LevelPacks\" + tbName.Text ))
            {
                MessageboxHelper.ShowEditorMessage("Already a levelpack folder with this name", MessageBoxButtons.OK);
                return;
            }

            if (tbDescription.Text.Length == 0)
            {
                MessageboxHelper.ShowEditorMessage("Please enter a description", MessageBoxButtons.OK);
                return;
            }
            // OK, set before Close, lets the caller tell a creation apart from Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        //---- designer and init stuff below. ignore and close if possible. ----
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip, so disposing it releases the tooltip too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btCancel = new System.Windows.Forms.Button();
			this.btCreate = new System.Windows.Forms.Button();
			this.tbName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tbDescription = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btCancel
			// 
			this.btCancel.Location = new System.Drawing.Point(96, 177);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(85, 27);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btCreate
			// 
			this.btCreate.Location = new System.Drawing.Point(187, 177);
			this.btCreate.Name = "btCreate";
			this.btCreate.Size = new System.Drawing.Size(85, 27);
			this.btCreate.TabIndex = 6;
			this.btCreate.Text = "Create!";
			this.btCreate.UseVisualStyleBackColor = true;
			this.btCreate.Click += new System.EventHandler(this.btCreate_Click);
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(96, 16);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(163, 20);
			this.tbName.TabIndex = 5;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(38, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Name:";
			// 
			// tbDescription
			// 
			this.tbDescription.Location = new System.Drawing.Point(96, 60);
			this.tbDescription.Multiline = true;
			this.tbDescription.Name = "tbDescription";
			this.tbDescription.Size = new System.Drawing.Size(163, 56);
			this.tbDescription.TabIndex = 9;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 63);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(63, 26);
			this.label2.TabIndex = 8;
			this.label2.Text = "Short \r\nDescription:";
			// 
			// CreateNewLevelpackForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 221);
			this.Controls.Add(this.tbDescription);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btCreate);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.label1);
			this.Name = "CreateLevelpackForm";
			this.Text = "Create new Levelpack";
			this.ResumeLayout(false);
			this.PerformLayout();
        }
    }
}
