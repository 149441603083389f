/*
 * Builds its single label in code and fills it from EditorManager's name and version. The label is
 * docked to fill a 300 by 100 client area and its text is centred.
 */
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Shows the editor's name and version.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Label lbAbout = new Label();
            lbAbout.Dock = DockStyle.Fill;
            lbAbout.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lbAbout.Text = EditorManager.ApplicationName + "\r\nVersion " + EditorManager.VersionName;
            this.Controls.Add(lbAbout);
            this.ClientSize = new System.Drawing.Size(300, 100);
            this.Text = "About";
        }
    }
}
