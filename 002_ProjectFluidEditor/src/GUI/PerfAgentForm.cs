/*
 * Code-behind for the "Performance Agent" window, whose designer part lays out a track selector,
 * item and value lists, and four chart selectors, each above a diagram viewer.
 */
using System;
using System.Windows.Forms;


namespace ProjectFluidEditor.GUI
{
    public partial class PerfAgentForm : Form
    {
        public PerfAgentForm()
        {
            // Builds the controls and wires their handlers; both group boxes start disabled.
            InitializeComponent();
        }

        private void cB_Tracks_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void bt_Close_Click(object sender, EventArgs e)
        {
            // A form shown modelessly is also disposed here.
            Close();
        }

        private void lb_TrackItems_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cB_perfChart1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cB_perfChart2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cB_perfChart3_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void cB_perfChart4_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
