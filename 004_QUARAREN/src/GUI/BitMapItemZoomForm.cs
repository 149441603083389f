/*
 * Shows a panel's view in its own window, using the same values object as that panel. When the
 * window closes, the original panel re-lays out its scrollbars and draw area and redraws
 * everything.
 */
using System.Media;
using System.Windows.Forms;
namespace QUARAREN.GUI
{
    public partial class BitMapItemZoomForm : Form
    {
        BitMapItemZoomPanel parentPanel;
        public BitMapItemZoomForm(string Description, BitMapItemZoomPanel panel)
        {
            InitializeComponent();
            this.parentPanel = panel;
            this.Text = Description;
            zoomPanel.CloneValues(panel.PrivateValues);
        }

        private void GreyScaleBitmapItemZoomForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            parentPanel.UpdateZoomPanel(true);
            parentPanel.Refresh(true);
        }
    }
}
