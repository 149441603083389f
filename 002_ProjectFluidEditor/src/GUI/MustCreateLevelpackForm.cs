/*
 * Offers a choice at startup between creating a new levelpack and quitting, and reports that
 * choice to the caller through DialogResult.
 */
using System;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Shown at start when no levelpack could be loaded. DialogResult is OK only once a new
    /// levelpack has been created and is loaded; Quit leaves it Cancel.
    /// </summary>
    public class MustCreateLevelpackForm : Form
    {
		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.Button btCreate;
		private System.Windows.Forms.Button btQuit;

        public MustCreateLevelpackForm()
        {
            InitializeComponent();
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            // The game manager is not running yet, so the new pack is selected without reloading.
            if (EditorManager.CreateNewLevelpack(true))
            {
                // If CreateNewLevelpack returns false, the form stays open so the user can try
                // again or quit.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void btQuit_Click(object sender, EventArgs e)
        {
            // Set explicitly so that Quit gives the same Cancel result a modal form reports when
            // it is closed any other way.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Lays out the label and the two buttons and wires their click handlers.
        /// </summary>
        private void InitializeComponent()
        {
			this.lbInfo = new System.Windows.Forms.Label();
			this.btCreate = new System.Windows.Forms.Button();
			this.btQuit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbInfo
			// 
			this.lbInfo.Location = new System.Drawing.Point(12, 12);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(260, 40);
			this.lbInfo.TabIndex = 0;
			this.lbInfo.Text = "No levelpack loaded.\r\nPlease create a new levelpack to work with.";
			// 
			// btCreate
			// 
			this.btCreate.Location = new System.Drawing.Point(96, 62);
			this.btCreate.Name = "btCreate";
			this.btCreate.Size = new System.Drawing.Size(85, 27);
			this.btCreate.TabIndex = 1;
			this.btCreate.Text = "Create...";
			this.btCreate.UseVisualStyleBackColor = true;
			this.btCreate.Click += new System.EventHandler(this.btCreate_Click);
			// 
			// btQuit
			// 
			this.btQuit.Location = new System.Drawing.Point(187, 62);
			this.btQuit.Name = "btQuit";
			this.btQuit.Size = new System.Drawing.Size(85, 27);
			this.btQuit.TabIndex = 2;
			this.btQuit.Text = "Quit";
			this.btQuit.UseVisualStyleBackColor = true;
			this.btQuit.Click += new System.EventHandler(this.btQuit_Click);
			// 
			// MustCreateLevelpackForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 101);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.btCreate);
			this.Controls.Add(this.btQuit);
			this.Name = "MustCreateLevelpackForm";
			this.Text = "Create Levelpack";
			this.ResumeLayout(false);
        }
    }
}
