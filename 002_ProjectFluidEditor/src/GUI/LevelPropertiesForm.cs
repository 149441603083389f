using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Shows the settings of a level in a property grid; the level's setters save each change.
    /// </summary>
    public class LevelPropertiesForm : Form
    {
        private PropertyGrid propertyGrid;

        public LevelPropertiesForm(EditorLevel level)
        {
            propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.SelectedObject = level;
            this.Controls.Add(propertyGrid);
            this.ClientSize = new System.Drawing.Size(320, 560);
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Level Settings";
        }
    }
}
