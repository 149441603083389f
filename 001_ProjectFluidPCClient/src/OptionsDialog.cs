/*
 * Shows the launch settings for a profile (adapter, render resolution, graphics quality, texture
 * resolution and window mode), fills them from a GameSettingsTable and writes them back to it when
 * OK is pressed. The constructor reads a launcher flag file, builds each combo box from the
 * graphics adapters and enum values, then applies the stored settings through SetProfileSettings.
 * Choosing an adapter re-lists that adapter's resolutions. On OK, OnLaunch runs a WMI check for
 * differing video processors, validates the choices and has SaveProfileOpts store them through
 * Program.SaveProfileOpts.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Management;
using System.IO;
using QUARAREN;

using ProjectFluid;

namespace ProjectFluid_PCClient {
    public partial class OptionsDialog : Form {
        private GameSettingsTable options;
        /// <summary>
        /// Set by the screen-select handler and read by updatePossibleResolutions, so it must be
        /// assigned before any resolution listing.
        /// </summary>
        private GraphicsAdapter selectedAdapter;
        /// <summary>
        /// Starts true and is overwritten by LoadLauncherData when the launcher file holds a value.
        /// </summary>
        private bool showGraphicscardWarning = true;

        public OptionsDialog(GameSettingsTable defualtSettings, string selectedProfile) {
            // Runs before InitializeComponent; it only touches the flag field, which already has
            // its initial value at this point.
            LoadLauncherData();

            InitializeComponent();

            options = defualtSettings;
            SelectedProfile = selectedProfile;

            comboBoxScreenSelect.Items.Clear();
            // The handler is attached before items are added, so selecting the default adapter in
            // the loop below already sets selectedAdapter and lists its resolutions.
            comboBoxScreenSelect.SelectedIndexChanged += delegate(object box, System.EventArgs i) {
                selectedAdapter = GraphicsAdapter.Adapters[comboBoxScreenSelect.SelectedIndex];
                updatePossibleResolutions();
            };
            for (int i = 0; i < GraphicsAdapter.Adapters.Count; i++) {
                GraphicsAdapter gA = GraphicsAdapter.Adapters[i];
                string entryText = "Display " + (i + 1);
                entryText += "  @" + gA.CurrentDisplayMode.Width + "x" + gA.CurrentDisplayMode.Height;
                comboBoxScreenSelect.Items.Add(entryText);
                if (gA.IsDefaultAdapter) {
                    comboBoxScreenSelect.SelectedIndex = i;
                }
            }
            // Relies on selectedAdapter having been set by the handler above.
            updatePossibleResolutions();

            comboBoxGraphicsQuality.Items.Clear();
            // ExtremelyLow is left out, so a combo index is one less than the quality level it stands for.
            foreach (object obj in System.Enum.GetValues(typeof(QualityLevel))) {
                if ((QualityLevel)obj == QualityLevel.ExtremelyLow)
                    continue;
                comboBoxGraphicsQuality.Items.Add(obj.ToString());
            }

            comboBoxTextureResolution.Items.Clear();
            foreach (object obj in System.Enum.GetValues(typeof(TextureResolutionLevel)))
                comboBoxTextureResolution.Items.Add(obj.ToString());

            comboBoxWindowMode.Items.Clear();
            foreach (object obj in System.Enum.GetValues(typeof(WindowMode)))
                comboBoxWindowMode.Items.Add(obj.ToString());
            // Together with OnChangeWindowMode from the designer, window mode index 1 hides and
            // disables the resolution row; OnLaunch also stops requiring a resolution for that
            // index.
            comboBoxWindowMode.SelectedIndexChanged += delegate(object box, System.EventArgs i) {
                labelScreenResolution.Visible = comboBoxScreenResolution.Visible = (comboBoxWindowMode.SelectedIndex != 1);
            };

            // Called last, once every combo box is filled and both change handlers are attached.
            SetProfileSettings(options);

        }

        private void updatePossibleResolutions() {
            comboBoxScreenResolution.Items.Clear();
            DisplayMode best = null;
            int bestIndex = -1;
            int listCnt = 0;
            // Modes smaller than 800x600 are dropped, and a size that recurs in the mode list gets
            // one entry. The best mode is the widest, with ties broken by height: for 1280x1024,
            // 1920x1080 and 1920x1200 it is 1920x1200.
            foreach (DisplayMode i in selectedAdapter.SupportedDisplayModes) {
                if (i.Width < 800 || i.Height < 600)
                    continue;
                string dm = i.Width + "x" + i.Height;
                if (!comboBoxScreenResolution.Items.Contains(dm)) {
                    comboBoxScreenResolution.Items.Add(dm);
                    listCnt++;
                }
                if (best == null || i.Width > best.Width || (i.Width == best.Width && i.Height > best.Height)) {
                    best = i;
                    bestIndex = comboBoxScreenResolution.Items.IndexOf(dm);
                }
            }
            // Stays -1, leaving nothing selected, when no mode reaches 800x600.
            comboBoxScreenResolution.SelectedIndex = bestIndex;
        }

        private void LoadLauncherData() {
            try {
                if (File.Exists(Program.GameDataDir + "\\launcher_data.txt")) {
                    using (TextReader tr = new StreamReader(Program.GameDataDir + "\\launcher_data.txt")) {
                        string line;
                        // Every matching line is applied, so the last one wins. Convert.ToBoolean
                        // accepts only True or False in any case; other text throws, is logged by
                        // the catch, and keeps the previous value.
                        while ((line = tr.ReadLine()) != null) {
                            if (line.StartsWith("ShowGraphicscardWarning=")) {
                                showGraphicscardWarning = System.Convert.ToBoolean(line.Substring("ShowGraphicscardWarning=".Length));
                            }
                        }
                    }
                }
            }
            catch (System.Exception e) { Program.Logger.LogException(this.ToString(), "LoadLauncherData()", e); }
        }

        private void SaveLauncherData() {
            try {
                // Rewrites the whole file with a single line; bool.ToString writes True or False,
                // which LoadLauncherData reads back.
                using (TextWriter tw = new StreamWriter(Program.GameDataDir + "\\launcher_data.txt")) {
                    tw.WriteLine("ShowGraphicscardWarning=" + showGraphicscardWarning);
                }
            }
            catch (System.Exception e) { Program.Logger.LogException(this.ToString(), "SaveLauncherData()", e); }
        }

        private bool CheckGraphicsCards() {
            try {
                ManagementObjectSearcher videoCardSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                    
                string searchedVidPros = null;
                bool diffGraphicscards = false;
                // Collects the VideoProcessor names of all video controllers. A later name counts
                // as different only when it is not a substring of the names gathered so far, so a
                // repeated identical card never sets the flag.
                foreach (ManagementObject oo in videoCardSearcher.Get()) {
                    foreach (PropertyData pr in oo.Properties) {
                        if (pr.Name == "VideoProcessor") {
                            if (searchedVidPros != null) {
                                if (!searchedVidPros.Contains(pr.Value.ToString())) {
                                    diffGraphicscards = true;
                                    searchedVidPros = searchedVidPros + ", " + pr.Value.ToString();
                                }
                            }
                            else {
                                searchedVidPros = pr.Value.ToString();
                            }
                        }
                    }
                }

                if (diffGraphicscards) {
                    Program.Logger.LogInformation("Multiple different video processors found: " + searchedVidPros);
                    if (showGraphicscardWarning) {
                        MultipleGraphicsWarningForm mp = new MultipleGraphicsWarningForm(searchedVidPros);
                        DialogResult mpRes = mp.ShowDialog();

                        // The don't-show-again choice is saved whichever button closed the
                        // warning.
                        if (mp.DontShowAgain) {
                            showGraphicscardWarning = false;
                            SaveLauncherData();
                        }
                        if (mpRes == DialogResult.Cancel) {
                            return false;
                        }
                    }
                }
            }
            catch (System.Exception e) {
                Program.Logger.LogException(this.ToString(), "CheckGraphicsCards()", e);
            }
            return true;
        }

        /// <summary>
        /// The adapter is chosen first, since a different adapter index re-lists resolutions and
        /// picks the largest; the stored resolution is then chosen from that adapter's list.
        /// </summary>
        private void SetProfileSettings(GameSettingsTable opts) {
            // Clamps a stored adapter index beyond the list to the last adapter, and writes the
            // clamped value back into opts.
            opts.AdapterIndex = System.Math.Min(comboBoxScreenSelect.Items.Count - 1, opts.AdapterIndex);
            comboBoxScreenSelect.SelectedIndex = opts.AdapterIndex;

            string resString = opts.Width + "x" + opts.Height;
            // When the stored size is not offered, the largest size picked by the adapter change
            // stays selected.
            if (comboBoxScreenResolution.Items.Contains(resString)) {
                comboBoxScreenResolution.SelectedIndex = comboBoxScreenResolution.Items.IndexOf(resString);
            }

            // Clamped to Items.Count rather than Count - 1 because the index is one below the
            // level: with four entries a stored 5 becomes 4, giving index 3.
            opts.Quality = (QualityLevel)System.Math.Min(comboBoxGraphicsQuality.Items.Count, (int)opts.Quality);
            comboBoxGraphicsQuality.SelectedIndex = (int)opts.Quality - 1;

            opts.TextureResolution = (TextureResolutionLevel)System.Math.Min(comboBoxTextureResolution.Items.Count - 1, (int)opts.TextureResolution);
            comboBoxTextureResolution.SelectedIndex = (int)opts.TextureResolution;

            // Texture and window mode values map one to one onto combo indices, so they are
            // clamped to the last index.
            opts.WindowMode = (WindowMode)System.Math.Min(comboBoxWindowMode.Items.Count - 1, (int)opts.WindowMode);
            comboBoxWindowMode.SelectedIndex = (int)opts.WindowMode;
        }

        /// <summary>
        /// Returns the table passed to the constructor, which SetProfileSettings clamps and
        /// SaveProfileOpts overwrites in place.
        /// </summary>
        public GameSettingsTable Options {
            get { return options; }
        }

        public string SelectedProfile { get; private set; }

        private void OnLaunch(object sender, System.EventArgs e) {
            // The graphics check runs first, so cancelling its warning leaves the settings unsaved
            // before any other validation.
            if (!CheckGraphicsCards()) {
                return;
            }
            if (SelectedProfile == null) {
                MessageBox.Show("Please select a profile");
                return;
            }

            // A resolution is required unless window mode index 1 is selected.
            if (comboBoxScreenResolution.SelectedIndex == -1 && comboBoxWindowMode.SelectedIndex != 1) {
                MessageBox.Show("Please select a render resolution.");
                return;
            }

            SaveProfileOpts();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void SaveProfileOpts() {
            if (SelectedProfile != null) {
                options.NoSound = false;
                string selectedRes = (string)comboBoxScreenResolution.SelectedItem;
                // With no resolution selected it returns here, so the remaining choices are
                // neither copied nor saved.
                if (selectedRes == null) return;
                // "1280x720" splits into 1280 and 720.
                string[] fields = selectedRes.Split('x');
                Debug.Assert(fields.Length == 2);
                options.Width = System.Convert.ToInt32(fields[0]);
                options.Height = System.Convert.ToInt32(fields[1]);
                // Adds 1 back to the combo index to get the quality level.
                options.Quality = (QualityLevel)(comboBoxGraphicsQuality.SelectedIndex + 1);
                options.TextureResolution = (TextureResolutionLevel)comboBoxTextureResolution.SelectedIndex;
                options.WindowMode = (WindowMode)comboBoxWindowMode.SelectedIndex;
                options.AdapterIndex = comboBoxScreenSelect.SelectedIndex;
                Program.SaveProfileOpts(Program.GetProfileID(SelectedProfile), options);
            }
        }

        private void OnChangeWindowMode(object sender, System.EventArgs e) {
            comboBoxScreenResolution.Enabled = (comboBoxWindowMode.SelectedIndex != 1);
        }

        private void btAdvancedOpts_Click(object sender, System.EventArgs e) {
            // Shows the advanced dialog modally with the same settings object.
            AdvancedOptsDialog aod = new AdvancedOptsDialog(options);
            aod.ShowDialog();
        }

        private void OnCancel(object sender, System.EventArgs e) {
            // Closes without saving anything.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
