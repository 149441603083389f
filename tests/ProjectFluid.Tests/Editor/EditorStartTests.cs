/*
 * Walks a first editor start through a form callback. The callback answers the must-create prompt
 * with Create and fills the new-levelpack form with a fresh name. When the editor window appears,
 * it checks that the output window is visible and then closes the editor. It also records and
 * answers every message box. Afterwards the test checks several outcomes: only the close
 * confirmation was shown, the created pack is current with LP_Info.txt on disk, and the editor is
 * closing with no editor or output form left open. The pack folder is deleted whether or not the
 * checks pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProjectFluidEditor;
using ProjectFluidEditor.GUI;
using Xunit;
using static ProjectFluid.Tests.Editor.EditorRun;

namespace ProjectFluid.Tests.Editor
{
    [Collection("Editor")]
    public class EditorStartTests
    {
        [Fact]
        public void FirstStartCreatesALevelpackOpensBothWindowsAndClosesCleanly()
        {
            // Eight hex digits of a new GUID give a pack name that an earlier run cannot have left
            // behind.
            string pack = "Pack" + Guid.NewGuid().ToString("N").Substring(0, 8);
            List<string> messages = new List<string>();
            bool bothWindowsShown = false;

            List<string> seen = Main(f =>
            {
                string text;
                if (f is MustCreateLevelpackForm)
                    Control<Button>(f, "btCreate").PerformClick();
                else if (f is CreateNewLevelpackForm)
                {
                    Control<TextBox>(f, "tbName").Text = pack;
                    Control<TextBox>(f, "tbDescription").Text = "A first pack";
                    Control<Button>(f, "btCreate").PerformClick();
                }
                else if (f is EditorForm)
                {
                    // Single also fails the test if there is no output form or more than one.
                    bothWindowsShown = Application.OpenForms.OfType<OutputForm>().Single().Visible;
                    f.Close();
                }
                else if (IsMessageBox(f, out text))
                {
                    messages.Add(text);
                    // Only the close confirmation is answered Yes so the editor actually shuts
                    // down; any other box gets OK and is still caught by the single-message
                    // assertion.
                    f.DialogResult = text == "Really close Editor?" ? DialogResult.Yes : DialogResult.OK;
                }
            });

            string packPath = EditorManager.LevelpackMgr.LevelpackPath.Replace('\\', '/');
            try
            {
                Assert.DoesNotContain("TIMEOUT", seen);
                Assert.Equal(new[] { "Really close Editor?" }, messages);
                Assert.True(bothWindowsShown);
                Assert.Equal(pack, EditorManager.LevelpackMgr.LevelpackName);
                Assert.True(File.Exists(packPath + "/LP_Info.txt"));
                Assert.True(EditorManager.IsClosing);
                Assert.Empty(Application.OpenForms.OfType<Form>().Where(f => f is EditorForm || f is OutputForm));
            }
            finally
            {
                if (Directory.Exists(packPath))
                    Directory.Delete(packPath, true);
            }
        }
    }
}
