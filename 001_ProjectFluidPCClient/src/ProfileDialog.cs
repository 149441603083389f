/*
 * Modal WinForms dialog that lists profile display names and lets the user create, rename, delete
 * or reset a profile through Program's profile functions. The list passed to the constructor is
 * the same object the dialog edits, so the caller sees additions, removals and re-sorting, and
 * SelectedProfile holds the chosen name after the dialog closes. Create and rename rebuild the
 * list box from profiles, while delete removes only the single entry. Program.GetProfileID looks
 * up profiles by name, so the dialog refuses duplicate names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// Dialog for creating, deleting or switching profiles
    /// </summary>
    public class ProfileDialog : Form
    {
		// Wherever we create profile, we must add it to this set of known profiles.
		public readonly List<string> profiles;
		/// <summary>
		/// Becomes null after the last profile is deleted. When it names no entry in profiles,
		/// rename, delete and reset do nothing.
		/// </summary>
		public string SelectedProfile;
		private ListBox lbProfiles;
		private IContainer components = null;
		private Button btProfileCreate;
		private Button btProfileReset;
		private Button btProfileDelete;
		private Button btProfileRename;
		private Button buttonOk;
		private ToolTip toolTip1;

        public ProfileDialog(List<string> profiles_, string selectedProfile_)
        {
            // Must run before InitializeProfilesList, because it creates lbProfiles.
            InitializeComponent();
			profiles = profiles_;
			SelectedProfile = selectedProfile_;
			InitializeProfilesList(SelectedProfile);
        }

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileDialog));
			this.lbProfiles = new System.Windows.Forms.ListBox();
			this.btProfileCreate = new System.Windows.Forms.Button();
			this.btProfileReset = new System.Windows.Forms.Button();
			this.btProfileDelete = new System.Windows.Forms.Button();
			this.btProfileRename = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// lbProfiles
			// 
			this.lbProfiles.FormattingEnabled = true;
			this.lbProfiles.Location = new System.Drawing.Point(12, 22);
			this.lbProfiles.Name = "lbProfiles";
			this.lbProfiles.Size = new System.Drawing.Size(267, 134);
			this.lbProfiles.TabIndex = 23;
			this.lbProfiles.SelectedIndexChanged += new System.EventHandler(this.lpProfiles_SelectedIndexChanged);
			// 
			// btProfileCreate
			// 
			this.btProfileCreate.Location = new System.Drawing.Point(295, 22);
			this.btProfileCreate.Name = "btProfileCreate";
			this.btProfileCreate.Size = new System.Drawing.Size(111, 23);
			this.btProfileCreate.TabIndex = 27;
			this.btProfileCreate.Text = "Create";
			this.toolTip1.SetToolTip(this.btProfileCreate, "Create a new profile to keep your settings and game progress\r\napart from other pl" +
        "ayers who use this computer or Steam\r\naccount.");
			this.btProfileCreate.UseVisualStyleBackColor = true;
			this.btProfileCreate.Click += new System.EventHandler(this.btProfileCreate_Click);
			// 
			// btProfileReset
			// 
			this.btProfileReset.Location = new System.Drawing.Point(295, 133);
			this.btProfileReset.Name = "btProfileReset";
			this.btProfileReset.Size = new System.Drawing.Size(111, 23);
			this.btProfileReset.TabIndex = 26;
			this.btProfileReset.Text = "Reset";
			this.toolTip1.SetToolTip(this.btProfileReset, "Reset this profile to the defaults. Settings will be retained\r\nbut all game progr" +
        "ess will be lost.");
			this.btProfileReset.UseVisualStyleBackColor = true;
			this.btProfileReset.Click += new System.EventHandler(this.btProfileReset_Click);
			// 
			// btProfileDelete
			// 
			this.btProfileDelete.Location = new System.Drawing.Point(295, 104);
			this.btProfileDelete.Name = "btProfileDelete";
			this.btProfileDelete.Size = new System.Drawing.Size(111, 23);
			this.btProfileDelete.TabIndex = 25;
			this.btProfileDelete.Text = "Delete";
			this.toolTip1.SetToolTip(this.btProfileDelete, "Delete this progress and all associated settings and\r\ngame progress.");
			this.btProfileDelete.UseVisualStyleBackColor = true;
			this.btProfileDelete.Click += new System.EventHandler(this.btProfileDelete_Click);
			// 
			// btProfileRename
			// 
			this.btProfileRename.Location = new System.Drawing.Point(295, 75);
			this.btProfileRename.Name = "btProfileRename";
			this.btProfileRename.Size = new System.Drawing.Size(111, 23);
			this.btProfileRename.TabIndex = 24;
			this.btProfileRename.Text = "Rename";
			this.toolTip1.SetToolTip(this.btProfileRename, "Change the display name for this profile.");
			this.btProfileRename.UseVisualStyleBackColor = true;
			this.btProfileRename.Click += new System.EventHandler(this.btProfileRename_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(295, 181);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(111, 23);
			this.buttonOk.TabIndex = 31;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.profile_ok);
			// 
			// toolTip1
			// 
			this.toolTip1.AutomaticDelay = 200;
			// 
			// ProfileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(428, 221);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.lbProfiles);
			this.Controls.Add(this.btProfileCreate);
			this.Controls.Add(this.btProfileReset);
			this.Controls.Add(this.btProfileDelete);
			this.Controls.Add(this.btProfileRename);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ProfileDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Profiles";
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		void profile_ok(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Return the list of profile sorted by their display name
		/// </summary>
		private List<string> GetSortedProfileNames(IEnumerable<string> profileNames)
		{
			// Works on a copy sorted with the default string comparer, so the caller can clear and
			// refill the source list safely.
			List<string> result = new List<string>(profileNames);
			result.Sort();
			return result;
		}

		private void InitializeProfilesList(string selected)
		{
			lbProfiles.Items.Clear();
			foreach (string profile in profiles)
			{
				lbProfiles.Items.Add(profile);	
			}
			// When selected is absent or null, IndexOf returns −1, which clears the selection. The
			// name arrives as a parameter because clearing the items can raise
			// SelectedIndexChanged and overwrite SelectedProfile before this reselect runs.
			lbProfiles.SelectedIndex = profiles.IndexOf(selected);
		}

		private void btProfileCreate_Click(object sender, EventArgs e)
		{
			EnterProfileName form = new EnterProfileName("Create Profile", "Please enter profile name", "Player");
			if (form.ShowDialog() == DialogResult.OK) {
				// Check there is no profile with similar name, although profile id will be unique, the user
				// should be warned if a profile with the same name already exists.
				if (!lbProfiles.Items.Contains(form.EnteredName)) {
					SelectedProfile = form.EnteredName; // in case the user cancels after creation.
					Program.CreateProfile(form.EnteredName);
					profiles.Add(form.EnteredName);
					// The list is sorted by copying, clearing and refilling the same object so
					// that the caller's reference stays valid.
					var profileNames = new List<string>(profiles);
					profiles.Clear();
					profiles.AddRange(GetSortedProfileNames(profileNames));
					InitializeProfilesList(SelectedProfile);
				} else {
					MessageBox.Show("There is already a profile with this name");
				}
			}
		}

		private void btProfileRename_Click(object sender, EventArgs e)
		{
			if (!profiles.Contains(SelectedProfile)) {
				return;
			}
			EnterProfileName form = new EnterProfileName("Rename", "Please enter new name", SelectedProfile);
			if (form.ShowDialog() == DialogResult.OK) {
				// Check there is no profile with similar name, although profile id will be unique, the user
				// should be warned if a profile with the same name already exists.
				string newname = form.EnteredName;
				// Entering the same name leaves everything unchanged.
				if (newname != SelectedProfile) {
					if (!lbProfiles.Items.Contains(newname)) {
						// The ID is looked up by the old name before the list is changed.
						Program.RenameProfile(Program.GetProfileID(SelectedProfile), newname);
						profiles.Remove(SelectedProfile);
						profiles.Add(newname);
						SelectedProfile = newname;
						var profileNames = new List<string>(profiles);
						profiles.Clear();
						profiles.AddRange(GetSortedProfileNames(profileNames));
						InitializeProfilesList(SelectedProfile);
					} else {
						MessageBox.Show("There is already a profile with this name");
					}
				}
			}
		}

		private void btProfileDelete_Click(object sender, EventArgs e)
		{
			if (!profiles.Contains(SelectedProfile)) {
				return;
			}
			if (MessageBox.Show("Really delete profile " + SelectedProfile + "?",
					"Delete profile", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) ==
			    	DialogResult.Yes) {
				Program.DeleteProfile(Program.GetProfileID(SelectedProfile));
				profiles.Remove(SelectedProfile);
				// Only this entry leaves the list box, and the selection moves to the first
				// remaining entry.
				int index = lbProfiles.Items.IndexOf(SelectedProfile);
				lbProfiles.Items.RemoveAt(index);
				if (lbProfiles.Items.Count > 0) {
					SelectedProfile = (string)lbProfiles.Items[0];
					lbProfiles.SelectedIndex = 0;
				} else {
					SelectedProfile = null;
				}
			}
		}

		private void btProfileReset_Click(object sender, EventArgs e)
		{
			if (!profiles.Contains(SelectedProfile)) {
				return;
			}
			if (MessageBox.Show("Really reset profile " + SelectedProfile + "?",
			    	"Reset profile", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
			    	== DialogResult.Yes) {
                // A reset keeps the name, so the list is left as it is.
                Program.ResetProfile(Program.GetProfileID(SelectedProfile));
			}		
		}

		private void lpProfiles_SelectedIndexChanged(object sender, EventArgs e) {
			// This is null when nothing is selected.
			SelectedProfile = (string)lbProfiles.SelectedItem;
		}

    }
}
