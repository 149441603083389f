/*
 * Shows launch options filled in from the given OptionsTable and, when Launch is clicked, writes
 * the user's choices into the held _options, which callers read through Options. The constructor
 * lists each distinct size of the default adapter's display modes that is at least 800x600 and
 * preselects the largest, then applies the table's values over those picks. OnLaunch parses the
 * chosen "WxH" text back into width and height and closes with OK.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using QUARARENCore;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
    public partial class OptionsDialog : Form
    {
        private readonly OptionsTable _options;

        public OptionsTable Options { get { return _options; } }

        public OptionsDialog(OptionsTable defualtSettings)
        {
            InitializeComponent();

            _options = defualtSettings;

            // find the highest resolution (probably associated with the highest refresh rate)
            DisplayMode highestDM = null;
            // Stays -1 when no mode reaches 800x600, so no resolution is selected.
            int iFavourite = -1;
            foreach (DisplayMode dm in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if ((dm.Width >= 800) && (dm.Height >= 600))
                {
                    string item = dm.Width + "x" + dm.Height;
                    // Modes can share a size, for example at different refresh rates, so each
                    // "WxH" string is added once.
                    if (!comboBoxScreenResolution.Items.Contains(item))
                    {
                        comboBoxScreenResolution.Items.Add(item);
                    }

                    // Width decides first and height breaks ties, so 1920x1080 beats 1680x1050 and
                    // 1920x1200 beats 1920x1080.
                    if ((highestDM == null) || (dm.Width > highestDM.Width) || ((dm.Width == highestDM.Width) && (dm.Height > highestDM.Height)))
                    {
                        highestDM = dm;
                        iFavourite = comboBoxScreenResolution.Items.IndexOf(item);
                    }
                }
            }

            comboBoxScreenResolution.SelectedIndex = iFavourite;

            // Replaces the designer's display-text entries with the enum names.
            comboBoxGraphicsQuality.Items.Clear();
            comboBoxGraphicsQuality.Items.Add(QualityLevel.ExtremelyLow.ToString());
            comboBoxGraphicsQuality.Items.Add(QualityLevel.Low.ToString());
            comboBoxGraphicsQuality.Items.Add(QualityLevel.Medium.ToString());
            comboBoxGraphicsQuality.Items.Add(QualityLevel.High.ToString());
            comboBoxGraphicsQuality.Items.Add(QualityLevel.VeryHigh.ToString());
            // Index 0 is ExtremelyLow and 4 is VeryHigh; the casts between SelectedIndex and
            // QualityLevel below rely on this order.
            comboBoxGraphicsQuality.SelectedIndex = 3;

            // use defualt settings
            string selectedItem = defualtSettings.Width + "x" + defualtSettings.Height;
            // A default size the adapter doesn't offer leaves the largest-mode preselection in
            // place.
            if (comboBoxScreenResolution.Items.Contains(selectedItem))
            {
                comboBoxScreenResolution.SelectedIndex = comboBoxScreenResolution.Items.IndexOf(selectedItem);
            }

            comboBoxGraphicsQuality.SelectedIndex = (int)defualtSettings.Quality;
            checkBoxWindowedMode.Checked = defualtSettings.Windowed;
            checkBoxNoVSync.Checked = defualtSettings.NoVSync;
        }

        private void OnLaunch(object sender, EventArgs e)
        {
            _options.Windowed = checkBoxWindowedMode.Checked;
            _options.NoVSync = checkBoxNoVSync.Checked;
            // Sound is always switched on, whatever the table held.
            _options.NoSound = false;

            string selectedItem = (string)comboBoxScreenResolution.SelectedItem;
            // The check-box values are already stored, but the dialog stays open with DialogResult
            // unchanged.
            if (selectedItem == null)
            {
                return;
            }

            // "1280x720" splits into "1280" and "720".
            string[] wh = selectedItem.Split('x');
            _options.Width = Convert.ToInt32(wh[0]);
            _options.Height = Convert.ToInt32(wh[1]);

            _options.Quality = (QualityLevel)comboBoxGraphicsQuality.SelectedIndex;

            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
    }
}
