/*
 * Displays one level report in a property grid that fills the window, so the grid lists the
 * report's public properties; the window title takes the report's Name.
 */
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Shows the aggregated statistics report of one level.
    /// </summary>
    public class GameStatsLevelForm : Form
    {
        public GameStatsLevelForm(GameStatisticsReport.LevelStatsReport level)
        {
            PropertyGrid propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.SelectedObject = level;
            this.Controls.Add(propertyGrid);
            this.ClientSize = new System.Drawing.Size(360, 420);
            this.Text = "Level Statistics - " + level.Name;
        }
    }
}
