/*
 * End-to-end tests of the editor's level-pack menu commands. Each test passes a job to
 * EditorSession.Run, which starts the real editor with a fresh pack and runs the job on the editor
 * form, plus an optional answer callback for dialogs the job opens. The callback returns true for
 * dialogs it handled and false to leave them to the session's defaults, which confirm message
 * boxes with Yes and record their texts in Messages. Export tests run the menu command inside
 * FromExportFolder so the relative export paths land below the temporary test folder, then check
 * the files there after Run returns.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using ProjectFluid;
using ProjectFluidEditor;
using ProjectFluidEditor.GUI;
using QUARAREN.GUI;
using Xunit;
using static ProjectFluid.Tests.Editor.EditorRun;
using static ProjectFluid.Tests.Editor.EditorSession;

namespace ProjectFluid.Tests.Editor
{
    /// <summary>
    /// xUnit runs tests of one collection one after another; these share the editor's static state,
    /// the one temporary folder and the Messages list.
    /// </summary>
    [Collection("Editor")]
    public class PackJobTests
    {
        [Fact]
        public void ANewLevelPackIsSelectedAndTheFirstCanBeSelectedAgain()
        {
            Run(f =>
            {
                // The session created this pack at startup under a random name.
                string first = EditorManager.LevelpackMgr.LevelpackName;
                NewLevel("In first pack", 4, 4, 4);

                // The session consults the answer callback only while the job runs, so this
                // CreateNewLevelpackForm is filled in by the callback below, not by the session's
                // startup defaults.
                Item<ToolStripMenuItem>(f, "newLevelpackToolStripMenuItem").PerformClick();
                Assert.Equal("Second", EditorManager.LevelpackMgr.LevelpackName);
                Assert.Null(EditorManager.Level);
                Assert.True(File.Exists(EditorManager.LevelpackMgr.LevelpackPath + "/LP_Levels.txt"));

                List<ToolStripMenuItem> packs = DropDown(f, "mapPackToolStripMenuItem");
                // OrderBy on a bool puts false first and keeps the original order otherwise, so
                // the first pack's name comes before "Second" whatever the menu order is.
                Assert.Equal(new[] { first, "Second" }, packs.Select(i => i.Text).OrderBy(n => n == "Second"));
                Assert.True(packs.Single(i => i.Text == "Second").Checked);
                packs.Single(i => i.Text == first).PerformClick();
                Assert.Equal(first, EditorManager.LevelpackMgr.LevelpackName);
                // The first pack holds the single level made earlier, so index 1 shows that its
                // levels were loaded again.
                Assert.Equal(1u, EditorManager.HighestLevelIndex);
                Assert.Empty(Messages);
            }, dialog =>
            {
                // Returning false leaves any other window, including message boxes, to the
                // session.
                if (!(dialog is CreateNewLevelpackForm))
                    return false;
                Control<TextBox>(dialog, "tbName").Text = "Second";
                Control<TextBox>(dialog, "tbDescription").Text = "Another pack";
                Control<Button>(dialog, "btCreate").PerformClick();
                return true;
            });
        }

        [Fact]
        public void APackThatFailedToLoadFailsAgainWhenSelectedAgain()
        {
            Run(f =>
            {
                // The info files are empty and the level list holds text that is not a level, so
                // selecting the pack is expected to fail.
                string broken = EditorManager.GetEditorLevelPacksPath() + "/Broken";
                Directory.CreateDirectory(broken);
                File.WriteAllText(broken + "/LP_Info.txt", "");
                File.WriteAllText(broken + "/LP_InfoBlockTexts.txt", "");
                File.WriteAllText(broken + "/LP_Levels.txt", "not a level");

                for (int i = 0; i < 2; i++)
                    DropDown(f, "mapPackToolStripMenuItem").Single(p => p.Text == "Broken").PerformClick();
                // Two selections must give two failure messages, not one failure followed by a
                // silent selection.
                Assert.Equal(2, Messages.Count(m => m == "Failed to select levelpack"));
            });
        }

        [Fact]
        public void ManageRenamesDescribesOrdersAndPreviewsThePack()
        {
            string image = Path.Combine(Folder, "preview.png");
            new Bitmap(100, 60).Save(image);
            Image shown = null;
            Run(f =>
            {
                for (uint i = 1; i <= 3; i++)
                    NewLevel("Level " + i, 4, 4, 4);
                Item<ToolStripMenuItem>(f, "manageLevelpackToolStripMenuItem").PerformClick();

                // Every check here runs after the dialog's Cancel button was clicked, so the name,
                // description, order and preview are expected to have been applied as each was
                // set.
                Assert.Equal("Renamed", EditorManager.LevelpackMgr.LevelpackName);
                Assert.True(Directory.Exists(EditorManager.GetEditorLevelPacksPath() + "/Renamed/Levels"));
                Assert.Equal("A pack to play", EditorManager.LevelpackMgr.GetPackDescription());
                // Levels 1 and 3 were added in that order, and moving the second one up gives 3
                // before 1.
                Assert.Equal(new uint[] { 3, 1 }, EditorManager.LevelpackMgr.GetGameLevelList());
                Assert.Contains("3", File.ReadAllLines(EditorManager.LevelpackMgr.LevelpackPath + "/LP_Levels.txt"));
                // The 100 by 60 source image is expected to be stored at 556 by 334.
                using (Image preview = Image.FromFile(Path.Combine(DataFolder, "LevelPacks", "Renamed", "LP_Preview.png")))
                    Assert.Equal(new Size(556, 334), preview.Size);

                // the next time the pack is managed, the form shows the preview
                Item<ToolStripMenuItem>(f, "manageLevelpackToolStripMenuItem").PerformClick();
                Assert.Empty(Messages);
                Assert.Equal(new Size(556, 334), shown.Size);
            }, dialog =>
            {
                // The pack name tells the two openings of the form apart: after the first one has
                // renamed the pack, the form is only read and closed.
                if (dialog is ManageLevelpackForm && EditorManager.LevelpackMgr.LevelpackName == "Renamed")
                {
                    shown = Control<PictureBox>(dialog, "pbGamePreview").Image;
                    dialog.Close();
                }
                else if (dialog is ManageLevelpackForm)
                {
                    // This button opens an EnterTextForm, which the callback answers further down
                    // before the click returns.
                    Control<Button>(dialog, "btSetName").PerformClick();
                    Control<TextBox>(dialog, "tbDescription").Text = "A pack to play";
                    ListBox spare = Control<ListBox>(dialog, "lbNonGameLevels");
                    foreach (string level in new[] { "Level 1 ", "Level 3 " })
                    {
                        // The trailing space matches the level's name only when a space follows it
                        // in the list entry.
                        spare.SelectedItem = spare.Items.Cast<object>().Single(i => i.ToString().StartsWith(level));
                        Control<Button>(dialog, "btLevelAdd").PerformClick();
                    }
                    Control<ListBox>(dialog, "lbGameLevels").SelectedIndex = 1;
                    Control<Button>(dialog, "btLevelUp").PerformClick();
                    // This opens a LoadImageForm; its Load... button opens the "Select Image" file
                    // dialog handled at the end of this chain.
                    Control<Button>(dialog, "btSetGamePreview").PerformClick();
                    Control<Button>(dialog, "btCancel").PerformClick();
                }
                else if (dialog is EnterTextForm)
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = "Renamed";
                    dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
                else if (dialog is LoadImageForm)
                {
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Load...").PerformClick();
                    dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                }
                else if (dialog.Text == "Select Image")
                    ChooseFile(dialog, image);
                else
                    return false;
                // Reached by every branch that handled its dialog; only the final else returns
                // false.
                return true;
            });
        }

        [Fact]
        public void TheExportedPackLoadsInTheGame()
        {
            string pack = null;
            Run(f =>
            {
                pack = EditorManager.LevelpackMgr.LevelpackName;
                PlayableLevel("Start");
                PlayableLevel("Finish");
                // PlayableLevel creates levels 1 and 2 in a new pack, and both are put in the game
                // list in that order.
                EditorManager.LevelpackMgr.SetGameLevelList(new List<uint> { 1, 2 });
                foreach (string preview in new[] { "LP_Preview.png", "WS_Preview.png" })
                    new Bitmap(8, 8).Save((EditorManager.LevelpackMgr.LevelpackPath + "/" + preview).Replace('\\', '/'));

                FromExportFolder(() => Item<ToolStripMenuItem>(f, "exportAllGameLevelsToolStripMenuItem").PerformClick());
                Assert.Equal(new[] { "All game levels successfully exported" }, Messages);
            });

            foreach (string build in new[] { "Debug", "Release" })
            {
                string exported = Path.Combine(ExportFolder(build), "LevelPacks", pack);
                // Each build folder must hold both levels under their indices, the info and level
                // list converted to .bin, and both preview images.
                Assert.Equal(new[] { "1.level", "2.level", "LP_Info.bin", "LP_InfoBlockTexts.txt", "LP_Levels.bin", "LP_Preview.png", "WS_Preview.png" },
                    Directory.GetFiles(exported).Select(Path.GetFileName).OrderBy(n => n));
            }

            // the game reads the pack as the launcher sets it up
            string game = ExportFolder("Debug");
            // The game's pack manager is given this special-levels folder, so it has to exist even
            // though it is empty.
            Directory.CreateDirectory(Path.Combine(game, "LevelsSpecial"));
            var files = new ProjectFluid_PCClient.FileStreamProvider(game, Path.Combine(game, "Data"));
            files.SetupPlayer("test", 1);
            files.SetupLevelPackStart("test", 1, Path.Combine(game, "LevelPacks", pack), pack);
            var host = new Microsoft.Xna.Framework.Game();
            GameManager.PrepareGameManager(host, new GraphicsDeviceManager(host), new ProjFluidLogger((Stream)null, 0, false), null, files, false);
            // Reading the pack in the game's own manager checks that the exported level list and
            // level headers are readable, not only present.
            LevelPackManager packMgr = new LevelPackManager(pack, Path.Combine(game, "LevelPacks", pack), Path.Combine(game, "LevelsSpecial"));
            Assert.Equal(new uint[] { 1, 2 }, packMgr.LevelIndices);
            Assert.Equal("Start", packMgr.GetLevelHeader(1).Name);
            Assert.Equal("Finish", packMgr.GetLevelHeader(2).Name);
        }

        [Fact]
        public void AnExportCopiesTheGameConstantsIntoEveryExportFolder()
        {
            byte[] constants = null;
            Run(f =>
            {
                // each constant as the editor reads it: two lines, the value, one line
                File.WriteAllLines(EditorManager.GetLevelDataPath() + "/GameConstants.txt", Enumerable.Range(0, 46)
                    .SelectMany(i => new[] { "", "", i < 7 ? "1" : i == 7 ? "font" : "0.5", "" }));
                // Materials.bin comes from the test's own output folder.
                File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Materials.bin"), EditorManager.GetLevelDataPath() + "/Materials.bin");
                foreach (string build in new[] { "Debug", "Release" })
                    Directory.CreateDirectory(ExportFolder(build));

                // the first step of every export
                FromExportFolder(EditorManager.CreateConfigFiles);
                // The bytes written to the data folder are the reference that each export folder's
                // copy must match.
                constants = File.ReadAllBytes(EditorManager.GetLevelDataPath() + "/GameConstants.bin");
            });

            foreach (string build in new[] { "Debug", "Release" })
                Assert.Equal(constants, File.ReadAllBytes(Path.Combine(ExportFolder(build), "GameConstants.bin")));
        }

        [Fact]
        public void TitleMenuAndCreditsLevelsExportToTheSpecialLevels()
        {
            Run(f =>
            {
                EditorLevel level = PlayableLevel("Special");
                Directory.CreateDirectory(EditorManager.GetLevelDataPath() + "/LevelsSpecial");
                foreach (string name in new[] { "Credits", "Menu", "Title" })
                    File.Copy(level.GetFilePath(), EditorManager.GetLevelDataPath() + "/LevelsSpecial/" + name + ".bin");

                FromExportFolder(() => Item<ToolStripMenuItem>(f, "exportTitleMenuCreditsToolStripMenuItem").PerformClick());
                Assert.Equal(new[] { "All special levels exported" }, Messages);
            });
            // Three special levels come out as three numbered level files; only the Release folder
            // is checked.
            Assert.Equal(new[] { "65534.level", "65535.level", "65536.level" },
                Directory.GetFiles(Path.Combine(ExportFolder("Release"), "LevelsSpecial")).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void GenerateLevelFilesMakesNumberedLevelsOfTheGivenName()
        {
            Run(f =>
            {
                NewLevel("Existing", 4, 4, 4);
                Item<ToolStripMenuItem>(f, "generateLevelFilesToolStripMenuItem").PerformClick();

                // Level 1 already exists, so the two generated levels take indices 2 and 3.
                Assert.Equal(3u, EditorManager.HighestLevelIndex);
                Assert.Equal("Unnamed (2) (Gen)", EditorManager.GetLevelDisplayName(2));
                Assert.Equal("Unnamed (3) (Gen)", EditorManager.GetLevelDisplayName(3));
            }, dialog =>
            {
                if (dialog is EnterNumberForm)
                    dialog.Controls.OfType<NumericUpDown>().Single().Value = 2;
                else if (dialog is EnterTextForm)
                    dialog.Controls.OfType<TextBox>().Single().Text = "Gen";
                else
                    return false;
                // Both dialogs are confirmed with the same OK button once their value is set.
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                return true;
            });
        }
    }
}
