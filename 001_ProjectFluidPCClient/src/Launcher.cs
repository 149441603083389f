/*
 * Runs the launcher's main window as a modal dialog whose result tells the caller whether to play.
 * The caller reads selectedProfile and options back after it closes. Both are public fields that
 * the profile handler may replace, and the options dialog is handed the current options object.
 * The labels are rebuilt from selectedProfile and the level pack name after each sub-dialog that
 * could change them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// The launcher's main dialog: shows the player and the profile, opens the profile, options and
    /// level pack dialogs, and returns OK for Play or Cancel for Exit. The profile names map is
    /// Program's own, so profiles created or renamed in the profile dialog show up here.
    /// </summary>
    public class Launcher : Form
    {
        /// <summary>
        /// Null means no profile is chosen, and Play refuses to close while it is null.
        /// </summary>
        public string selectedProfile;
        public GameSettingsTable options;

        private readonly Dictionary<long, string> profileNames;
        private Label labelPlayer;
        private Label labelProfile;
        private Label labelLevelpack;
        private Button btPlay;
        private Button btProfiles;
        private Button btOptions;
        private Button btLevelpacks;
        private Button btExit;

        public Launcher(GameSettingsTable options_, string playerName, Dictionary<long, string> profileNames_, string profileName)
        {
            InitializeComponent();
            options = options_;
            profileNames = profileNames_;
            selectedProfile = profileName;
            labelPlayer.Text = "Welcome, " + playerName;
            UpdateLabels();
        }

        private void UpdateLabels()
        {
            labelProfile.Text = "Profile: " + selectedProfile;
            // A null name from the provider means no pack was changed, and is shown as Default.
            labelLevelpack.Text = "Level pack: " + (Program.FileStreamProvider.ChangedLevelPackName ?? "Default");
        }

        private void InitializeComponent() {
            this.labelPlayer = new System.Windows.Forms.Label();
            this.labelProfile = new System.Windows.Forms.Label();
            this.labelLevelpack = new System.Windows.Forms.Label();
            this.btPlay = new System.Windows.Forms.Button();
            this.btProfiles = new System.Windows.Forms.Button();
            this.btOptions = new System.Windows.Forms.Button();
            this.btLevelpacks = new System.Windows.Forms.Button();
            this.btExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPlayer
            // 
            this.labelPlayer.AutoSize = true;
            this.labelPlayer.Location = new System.Drawing.Point(12, 15);
            this.labelPlayer.Name = "labelPlayer";
            this.labelPlayer.TabIndex = 0;
            // 
            // labelProfile
            // 
            this.labelProfile.AutoSize = true;
            this.labelProfile.Location = new System.Drawing.Point(12, 40);
            this.labelProfile.Name = "labelProfile";
            this.labelProfile.TabIndex = 1;
            // 
            // labelLevelpack
            // 
            this.labelLevelpack.AutoSize = true;
            this.labelLevelpack.Location = new System.Drawing.Point(12, 65);
            this.labelLevelpack.Name = "labelLevelpack";
            this.labelLevelpack.TabIndex = 2;
            // 
            // btPlay
            // 
            this.btPlay.Location = new System.Drawing.Point(295, 12);
            this.btPlay.Name = "btPlay";
            this.btPlay.Size = new System.Drawing.Size(111, 43);
            this.btPlay.TabIndex = 3;
            this.btPlay.Text = "Play";
            this.btPlay.UseVisualStyleBackColor = true;
            this.btPlay.Click += new System.EventHandler(this.btPlay_Click);
            // 
            // btProfiles
            // 
            this.btProfiles.Location = new System.Drawing.Point(295, 75);
            this.btProfiles.Name = "btProfiles";
            this.btProfiles.Size = new System.Drawing.Size(111, 23);
            this.btProfiles.TabIndex = 4;
            this.btProfiles.Text = "Profiles";
            this.btProfiles.UseVisualStyleBackColor = true;
            this.btProfiles.Click += new System.EventHandler(this.btProfiles_Click);
            // 
            // btOptions
            // 
            this.btOptions.Location = new System.Drawing.Point(295, 104);
            this.btOptions.Name = "btOptions";
            this.btOptions.Size = new System.Drawing.Size(111, 23);
            this.btOptions.TabIndex = 5;
            this.btOptions.Text = "Options";
            this.btOptions.UseVisualStyleBackColor = true;
            this.btOptions.Click += new System.EventHandler(this.btOptions_Click);
            // 
            // btLevelpacks
            // 
            this.btLevelpacks.Location = new System.Drawing.Point(295, 133);
            this.btLevelpacks.Name = "btLevelpacks";
            this.btLevelpacks.Size = new System.Drawing.Size(111, 23);
            this.btLevelpacks.TabIndex = 6;
            this.btLevelpacks.Text = "Level Packs";
            this.btLevelpacks.UseVisualStyleBackColor = true;
            this.btLevelpacks.Click += new System.EventHandler(this.btLevelpacks_Click);
            // 
            // btExit
            // 
            this.btExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btExit.Location = new System.Drawing.Point(295, 181);
            this.btExit.Name = "btExit";
            this.btExit.Size = new System.Drawing.Size(111, 23);
            this.btExit.TabIndex = 7;
            this.btExit.Text = "Exit";
            this.btExit.UseVisualStyleBackColor = true;
            // 
            // Launcher
            // 
            this.AcceptButton = this.btPlay;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btExit;
            this.ClientSize = new System.Drawing.Size(428, 221);
            this.Controls.Add(this.labelPlayer);
            this.Controls.Add(this.labelProfile);
            this.Controls.Add(this.labelLevelpack);
            this.Controls.Add(this.btPlay);
            this.Controls.Add(this.btProfiles);
            this.Controls.Add(this.btOptions);
            this.Controls.Add(this.btLevelpacks);
            this.Controls.Add(this.btExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Launcher";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Launcher";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btPlay_Click(object sender, EventArgs e) {
            if (selectedProfile == null) {
                MessageBox.Show("Please select a profile");
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// A different profile chosen in the dialog brings its own saved settings along.
        /// </summary>
        private void btProfiles_Click(object sender, EventArgs e) {
            // Copies the names into a new list and sorts it, so the dialog gets them in order
            // without touching the shared map.
            List<string> profiles = new List<string>(profileNames.Values);
            profiles.Sort();
            ProfileDialog pd = new ProfileDialog(profiles, selectedProfile);
            pd.ShowDialog();
            // Only a changed name matters here, however the dialog was closed. If the selection
            // was cleared to null, the previous options object stays in place and Play stays
            // blocked.
            if (pd.SelectedProfile != selectedProfile) {
                selectedProfile = pd.SelectedProfile;
                if (selectedProfile != null) {
                    options = Program.LoadProfileOpts(Program.GetProfileID(selectedProfile));
                }
            }
            UpdateLabels();
        }

        private void btOptions_Click(object sender, EventArgs e) {
            OptionsDialog od = new OptionsDialog(options, selectedProfile);
            od.ShowDialog();
        }

        private void btLevelpacks_Click(object sender, EventArgs e) {
            LevelpackDialog ld = new LevelpackDialog(Program.FileStreamProvider, Program.game);
            ld.ShowDialog();
            UpdateLabels();
        }
    }
}
