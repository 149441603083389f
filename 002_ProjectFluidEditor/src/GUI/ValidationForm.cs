/*
 * Validates the open level once, when the form is constructed, and lists one line per result in
 * the form severity then message.
 */
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Runs the level validator on the open level and lists its findings.
    /// </summary>
    public class ValidationForm : Form
    {
        private ListBox lbResults;

        public ValidationForm()
        {
            lbResults = new ListBox();
            lbResults.Dock = DockStyle.Fill;
            this.Controls.Add(lbResults);
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Text = "Validate Level";

            // With no level there is nothing to validate, so a single placeholder line is shown
            // instead.
            if (EditorManager.Level == null)
            {
                lbResults.Items.Add("No level active");
                return;
            }
            // The list is never refreshed, so validating again takes a new form.
            LevelValidator validator = new LevelValidator(EditorManager.Level);
            validator.Run();
            foreach (LevelValidator.Entry entry in validator.Result)
            {
                lbResults.Items.Add(entry.Severity + ": " + entry.Message);
            }
        }
    }
}
