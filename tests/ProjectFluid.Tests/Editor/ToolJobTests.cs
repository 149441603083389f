/*
 * Exercises the editor's tools in an editor session. The preview tests cover its game loop,
 * physics, god mode, reset, camera and the hand-over of controls on hover. The statistics tests
 * cover the game statistics report and the position overlay, both built from testers' feedback
 * folders. The remaining tests cover the achievement finder, the material editor, workshop
 * publishing, and the hotkeys and about dialogs. Feedback tests write their files with
 * WriteFeedback before the session starts. Play advances the preview with fixed 0.02 second
 * UpdateScene steps while pumping window messages. Publishing tests set static Steam flags and
 * restore them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using ProjectFluid;
using ProjectFluid.Statistics;
using ProjectFluidEditor;
using ProjectFluidEditor.GUI;
using QUARAREN;
using Steamworks;
using Xunit;
using static ProjectFluid.Tests.Editor.EditorRun;
using static ProjectFluid.Tests.Editor.EditorSession;

namespace ProjectFluid.Tests.Editor
{
    [Collection("Editor")]
    public class ToolJobTests
    {
        /// <summary>
        /// The testers' feedback folder the editor reads, built as the editor builds it from its
        /// program folder.
        /// </summary>
        private static readonly string Feedback = Path.GetFullPath((AppDomain.CurrentDomain.BaseDirectory + "../../\\Feedback\\Beta2").Replace('\\', '/'));

        [Fact]
        public void ThePreviewPlaysTheLevelWithPhysicsGodModeAndReset()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Play", 8, 6, 8);
                Edit(() =>
                {
                    // Solid blocks fill the whole 8 by 8 ground layer at y 0, and the player
                    // starts at y 4 above it, leaving room to fall.
                    for (uint x = 0; x < 8; x++)
                        for (uint z = 0; z < 8; z++)
                            level.SetTile(TileLibrary.Create(TileType.SolidBlock, x, 0, z));
                    level.SetTile(TileLibrary.Create(TileType.Player, 3, 4, 3));
                    level.RequestUpdateLevelDisplayAndSave();
                });
                OutputForm preview = Application.OpenForms.OfType<OutputForm>().Single();
                // The starting height is read before any update; the first Play then runs until
                // the player is more than one unit below it.
                float start = GameManager.Scene.CurrentPlayer.Position.Y;

                Play(() => GameManager.Scene.CurrentPlayer.Position.Y < start - 1, "the player to fall");
                Item<ToolStripButton>(preview, "toolStripButtonPhysics").PerformClick();
                Assert.False(GameManager.PhysicsEnabled);
                // With physics off, one second of updates must leave SceneTime unchanged, which is
                // how the test sees that the scene is frozen.
                float time = GameManager.Scene.SceneTime;
                // A null description makes Play a fixed one-second run that returns without
                // failing.
                Play(() => false, null);
                Assert.Equal(time, GameManager.Scene.SceneTime);

                Item<ToolStripButton>(preview, "toolStripButtonGodMode").PerformClick();
                Assert.True(GameManager.SystemSettings.GodMode);
                Item<ToolStripButton>(preview, "toolStripButton_ResetScene").PerformClick();
                // the player is back at the start, above where it fell to
                Assert.True(GameManager.Scene.CurrentPlayer.Position.Y > start - 0.5f);

                // Clicking both buttons again restores physics and turns god mode off, so each
                // button flips its setting rather than setting a fixed value.
                Item<ToolStripButton>(preview, "toolStripButtonPhysics").PerformClick();
                Item<ToolStripButton>(preview, "toolStripButtonGodMode").PerformClick();
                Assert.True(GameManager.PhysicsEnabled);
                Assert.False(GameManager.SystemSettings.GodMode);
                // The controls button switches the camera to the player view and disables the
                // preview's tool strip.
                Item<ToolStripButton>(preview, "toolStripButtonControls").PerformClick();
                Assert.Equal(CameraManager.CameraStrategyType.PlayerView, GameManager.CamType);
                Assert.False(Control<ToolStrip>(preview, "toolBarStrip").Enabled);
            });
        }

        [Fact]
        public void ThePreviewDrawsTheLevelWithoutErrors()
        {
            Run(f =>
            {
                PlayableLevel("Drawn");
                List<string> log = EditorManager.GetLogger().LoggingBoxStack;
                // Only log lines added after this count are checked, so anything logged while the
                // level was prepared does not count.
                int logged = log.Count;
                for (int frame = 0; frame < 3; frame++)
                    EditorManager.DisplayScene(0.02f);
                Assert.Empty(log.Skip(logged).Where(line => line.Contains("[Exception]")));
            });
        }

        [Fact]
        public void HoveringThePreviewHandsItTheControls()
        {
            Run(f =>
            {
                PlayableLevel("Hovered");
                OutputForm preview = Application.OpenForms.OfType<OutputForm>().Single();
                Control surface = Control<Control>(preview, "xnaBox");
                // the editor's window moved aside, the pointer goes to the preview
                f.Left = preview.Right;
                // The pointer goes to the centre of xnaBox in screen coordinates, e.g. 320,240 of
                // a 640 by 480 surface.
                Cursor.Position = surface.PointToScreen(new System.Drawing.Point(surface.Width / 2, surface.Height / 2));
                WaitUntil(() => !EditorManager.IsEditorEnabled, "the preview to take the controls");
                // Pointing at 1,1 of the preview form, away from the surface centre, is expected
                // to give the controls back to the editor.
                Cursor.Position = preview.PointToScreen(new System.Drawing.Point(1, 1));
                WaitUntil(() => EditorManager.IsEditorEnabled, "the editor to take them back");
            });
        }

        /// <summary>
        /// Runs the preview's game loop until the condition holds (or for a second without one).
        /// </summary>
        private static void Play(Func<bool> until, string what)
        {
            // Without a description the loop only runs out a one-second limit; with one it gets
            // ten seconds before failing.
            DateTime end = DateTime.Now.AddSeconds(what == null ? 1 : 10);
            while (!until())
            {
                if (DateTime.Now > end)
                {
                    // The assertion fails only when a description was given, naming what never
                    // happened; with a null description the loop just ends.
                    Assert.True(what == null, "Played in vain for " + what);
                    return;
                }
                // Each step advances the scene 0.02 seconds, pumps pending window messages and
                // sleeps 20 milliseconds, so ten seconds allow at most about 500 steps.
                EditorManager.UpdateScene(0.02f);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void TheGameStatisticsReportShowsTheTestersFeedback()
        {
            object shown = null;
            List<string> rows = null;
            try
            {
                // Two testers rate level 1, with one and three deaths respectively.
                WriteFeedback("Anna", 1, "HARD", "GOOD", 1);
                WriteFeedback("Ben", 1, "EASY", "GOOD", 3);
                Run(f =>
                {
                    NewLevel("Rated", 4, 4, 4);
                    EditorManager.LevelpackMgr.SetGameLevelList(new List<uint> { 1 });
                    Item<ToolStripMenuItem>(f, "showStatsToolStripMenuItem").PerformClick();
                }, dialog =>
                {
                    if (dialog is GameStatsReportForm)
                    {
                        ListBox levels = Control<ListBox>(dialog, "lbLevelFeedbacks");
                        // The report's rows are read before any row is clicked.
                        rows = levels.Items.Cast<string>().ToList();
                        levels.SelectedIndex = 0;
                        // ListBox OnClick is protected, so reflection invokes it on the selected
                        // first row; the test expects this click to bring up the
                        // GameStatsLevelForm handled in the next branch.
                        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(levels, new object[] { EventArgs.Empty });
                        dialog.Close();
                    }
                    else if (dialog is GameStatsLevelForm)
                    {
                        // The property grid's SelectedObject is kept and cast to the level report
                        // after the session ends.
                        shown = dialog.Controls.OfType<PropertyGrid>().Single().SelectedObject;
                        dialog.Close();
                    }
                    else
                        return false;
                    return true;
                });
            }
            finally
            {
                // The Feedback folder is removed even when the session fails, so later tests start
                // without feedback.
                Directory.Delete(Path.GetDirectoryName(Feedback), true);
            }
            // Level 1 is the only game level, so one row is expected; Player: 2 counts the two
            // testers who rated it.
            Assert.Equal(1, rows.Count);
            Assert.StartsWith("Rated (1) (L\t0  \tDiff: 0.00  \tFun: 1.00  \t Player: 2", rows[0]);
            GameStatisticsReport.LevelStatsReport level = (GameStatisticsReport.LevelStatsReport)shown;
            Assert.Equal(1u, level.LevelId);
            // The expected 3 is one of the two death counts written, not their sum of 4.
            Assert.Equal(3, level.DStats.LevelFinishedStatistics.Deaths);
        }

        [Fact]
        public void TheReportListsALevelRatedWithoutStatistics()
        {
            List<string> rows = null;
            try
            {
                WriteFeedback("Anna", 1, "HARD", "GOOD", 1);
                WriteFeedback("Ben", 2, "EASY", "OK", 0);
                // The second tester's Statistics.dstats is removed, leaving only its
                // LevelFeedback.txt for level 2.
                File.Delete(Directory.GetFiles(Path.Combine(Feedback, "Ben"), "Statistics.dstats", SearchOption.AllDirectories).Single());
                Run(f =>
                {
                    NewLevel("Rated", 4, 4, 4);
                    NewLevel("Unmeasured", 4, 4, 4);
                    Item<ToolStripMenuItem>(f, "showStatsToolStripMenuItem").PerformClick();
                }, dialog =>
                {
                    if (!(dialog is GameStatsReportForm))
                        return false;
                    rows = Control<ListBox>(dialog, "lbLevelFeedbacks").Items.Cast<string>().ToList();
                    dialog.Close();
                    return true;
                });
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(Feedback), true);
            }
            // Two rows appear although only level 1 has statistics, so feedback text alone is
            // enough to list level 2.
            Assert.Equal(2, rows.Count);
            Assert.Contains(rows, row => row.StartsWith("Unmeasured ("));
        }

        [Fact]
        public void TheLevelStatisticsOverlayShowsTheTestersPositions()
        {
            try
            {
                // Three recorded positions at x 1, 2 and 3 let the overlay's points be identified
                // by their X values alone.
                WriteFeedback("Anna", 1, "HARD", "OK", 0, new Vector3(1, 1, 1), new Vector3(2, 1, 1), new Vector3(3, 1, 1));
                Run(f =>
                {
                    PlayableLevel("Watched");
                    ToolStripMenuItem positions = Item<ToolStripMenuItem>(f, "positionToolStripMenuItem");
                    // Setting Checked is what adds the position overlay here, and clearing it must
                    // leave no active overlay.
                    positions.Checked = true;
                    LevelStatsOverlay overlay = GameManager.ActiveLeveStatsOverlays[LevelStatsOverlay.OverlayMode.Position];
                    Assert.Equal(1u, overlay.LevelIndex);
                    Assert.Equal(new[] { 1f, 2f, 3f }, overlay.OverlayPoints.Select(p => p.Position.X));
                    positions.Checked = false;
                    Assert.Empty(GameManager.ActiveLeveStatsOverlays);
                });
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(Feedback), true);
            }
        }

        /// <summary>
        /// A tester's LevelFeedback.txt and Statistics.dstats (as the game writes them) for a level.
        /// </summary>
        private static void WriteFeedback(string tester, uint level, string difficulty, string fun, int deaths, params Vector3[] positions)
        {
            // The folder follows the game's tester layout: tester name, application name without "
            // Editor", TesterStats, then Level plus the index and _1, e.g. Level1_1 for level 1.
            string folder = Path.Combine(Feedback, tester, EditorManager.ApplicationName.Replace(" Editor", ""), "TesterStats", "Level" + level + "_1");
            Directory.CreateDirectory(folder);
            // The three lines are the difficulty rating, the fun rating and a comment.
            File.WriteAllLines(Path.Combine(folder, "LevelFeedback.txt"), new[] { difficulty, fun, "Said " + tester });
            // One LevelPlayStatistics with the given deaths and 60 seconds of play time is saved
            // as the level's statistics and again after each position.
            LevelPlayStatistics stats = new LevelPlayStatistics(level, 1) { Deaths = deaths, LevelPlayTime = 60 };
            using (FileStream file = File.Create(Path.Combine(folder, "Statistics.dstats")))
            {
                // The writes below must keep their exact order and types, because adding, dropping
                // or swapping one shifts every later field of the stream.
                StreamOperator s = new StreamOperator(file, true, null);
                s.Write(1);
                foreach (string text in new[] { "account", tester, "profile", "Level " + level })
                    s.Write(text);
                s.Write(new DateTime(2015, 1, 1));
                s.Write(new DateTime(2015, 1, 1));
                s.Write(true);
                s.Write("os"); s.Write(4); s.Write("clr"); s.Write(0L); s.Write("folder");
                foreach (int value in new[] { 0, 1280, 720, 0, 0, 65 })
                    s.Write(value);
                s.Write(false); s.Write(false); s.Write(1f); s.Write(1f); s.Write(1f); s.Write(false); s.Write(false); s.Write(5);
                // Two empty GameStatistics for the account come before the level statistics.
                new GameStatistics("account").SaveToStream(s);
                new GameStatistics("account").SaveToStream(s);
                stats.SaveToStream(s);
                // A zero count is followed by the number of position records and then the records
                // themselves.
                s.Write(0);
                s.Write(positions.Length);
                foreach (Vector3 position in positions)
                {
                    // Each position record is eight 1f values, the position, the floats 0, 0, 0
                    // and 1, the value 100, three false flags and a copy of the level statistics.
                    for (int i = 0; i < 8; i++)
                        s.Write(1f);
                    s.Write(position.X); s.Write(position.Y); s.Write(position.Z);
                    s.Write(0f); s.Write(0f); s.Write(0f); s.Write(1f);
                    s.Write(100f);
                    s.Write(false); s.Write(false); s.Write(false);
                    stats.SaveToStream(s);
                }
            }
        }

        [Fact]
        public void TheAchievementFinderReportsTheTriggersOfThePacksLevels()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Hidden", 4, 4, 4);
                Edit(() =>
                {
                    Tile trigger = TileLibrary.Create(TileType.InvisibleTrigger, 1, 2, 3);
                    // Reflection sets AchievementTriggerID on the created tile, which the variable
                    // only types as Tile.
                    typeof(InvisibleTriggerTile).GetProperty("AchievementTriggerID").SetValue(trigger, "pt_cave");
                    level.SetTile(trigger);
                    level.RequestUpdateLevelDisplayAndSave();
                });
                // A second level without triggers checks that the finder reports level 1 alone.
                NewLevel("Plain", 4, 4, 4);
                Item<ToolStripMenuItem>(f, "achievementFinderToolStripMenuItem").PerformClick();

                Assert.Equal(2, Messages.Count);
                // The finder adds one message per trigger found, here the pt_cave trigger of
                // Hidden, then Search finished, so two in all.
                Assert.StartsWith("Achievement Trigger in level 1(Hidden/Level_1):\r\n\"pt_cave\" at ", Messages[0]);
                Assert.Equal("Search finished", Messages[1]);
            }, dialog =>
            {
                if (!(dialog is AchievementFinderForm))
                    return false;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Search").PerformClick();
                return true;
            });
        }

        [Fact]
        public void MaterialsAreEditedAndSavedToMaterialsBin()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Materials.bin");
            // The editor saves over the Materials.bin beside the test binaries, so its bytes are
            // kept and written back in finally.
            byte[] shipped = File.ReadAllBytes(file);
            try
            {
                Run(f =>
                {
                    Item<ToolStripMenuItem>(f, "editMaterialsToolStripMenuItem").PerformClick();
                    MaterialEditor editor = Application.OpenForms.OfType<MaterialEditor>().Single();
                    // Material 2 is selected and the first numeric field set to 0.5 before Save
                    // writes the file.
                    editor.Controls.OfType<ListBox>().Single().SelectedIndex = 2;
                    editor.Controls.OfType<NumericUpDown>().First().Value = 0.5m;
                    editor.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();

                    MaterialSettings material = BlockTextureLibrary.GetBlockMaterialSettings(2);
                    // Setting 9 in memory and then reloading shows that the reload overwrites the
                    // same object with the saved 0.5.
                    material.BumpStrength = 9;
                    BlockTextureLibrary.InitializeFromStream();
                    Assert.Equal(0.5f, material.BumpStrength);
                });
            }
            finally
            {
                File.WriteAllBytes(file, shipped);
            }
        }

        [Fact]
        public void PublishingReportsSteamUnavailableWhenTheGameIsNotOwned()
        {
            // With StandInAppOwned false, the publish command asks to connect, the connection
            // fails and the API stays unconnected.
            SteamAPI.StandInAppOwned = false;
            Run(f =>
            {
                Item<ToolStripMenuItem>(f, "publishLevelpackToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "Not connected to steam - connect now?", "Failed to connect to steam" }, Messages);
                Assert.False(EditorManager.SteamAccess.ConnectedToApi);
            });
        }

        [Fact]
        public void AnOwnedGamePublishesThePackToTheWorkshop()
        {
            string workshop = SteamUGC.StandInWorkshopFolder;
            // The workshop folder is pointed into the session folder, and its previous value is
            // kept for the finally block.
            SteamUGC.StandInWorkshopFolder = Path.Combine(Folder, "workshop");
            SteamAPI.StandInAppOwned = true;
            string pack = null;
            try
            {
                Run(f =>
                {
                    pack = EditorManager.LevelpackMgr.LevelpackPath;
                    PlayableLevel("Published");
                    EditorManager.LevelpackMgr.SetGameLevelList(new List<uint> { 1 });
                    // Publishing copies both preview images, so blank 8 by 8 bitmaps are written
                    // into the pack first.
                    foreach (string preview in new[] { "LP_Preview.png", "WS_Preview.png" })
                        new System.Drawing.Bitmap(8, 8).Save((pack + "/" + preview).Replace('\\', '/'));
                    Item<ToolStripMenuItem>(f, "publishLevelpackToolStripMenuItem").PerformClick();

                    // With ownership on, only the connect question appears and no failure message
                    // follows.
                    Assert.Equal(new[] { "Not connected to steam - connect now?" }, Messages);
                    // SteamWorkshopItem.txt holds one key=value line per field; the two-line
                    // description becomes two itemDescr lines, and tags=2 is followed by the two
                    // tag names on their own lines.
                    Assert.Equal(new[] { "existingId=1", "itemTitle=My pack", "itemDescr=Two levels", "itemDescr=of fun", "visibility=0", "tags=2", "Dark", "Easy" },
                        File.ReadAllLines(pack + "/SteamWorkshopItem.txt"));
                }, dialog =>
                {
                    if (!(dialog is SteamUploadForm))
                        return false;
                    Control<TextBox>(dialog, "tbItemTitle").Text = "My pack";
                    Control<TextBox>(dialog, "tbItemDescription").Text = "Two levels\r\nof fun";
                    Control<CheckBox>(dialog, "cbTagDark").Checked = true;
                    Control<CheckBox>(dialog, "cbTagEasy").Checked = true;
                    Control<Button>(dialog, "btPublish").PerformClick();
                    return true;
                });
                // Folder 1 under the workshop folder must hold the level file, the pack files and
                // both previews, sorted by name for the comparison.
                Assert.Equal(new[] { "1.level", "LP_Info.bin", "LP_InfoBlockTexts.txt", "LP_Levels.bin", "LP_Preview.png", "WS_Preview.png" },
                    Directory.GetFiles(Path.Combine(SteamUGC.StandInWorkshopFolder, "1")).Select(Path.GetFileName).OrderBy(n => n));
            }
            finally
            {
                // Ownership is reset and the workshop folder removed and restored, so later tests
                // see the previous settings.
                SteamAPI.StandInAppOwned = false;
                if (Directory.Exists(SteamUGC.StandInWorkshopFolder))
                    Directory.Delete(SteamUGC.StandInWorkshopFolder, true);
                SteamUGC.StandInWorkshopFolder = workshop;
            }
        }

        [Fact]
        public void HotkeysAndAboutAreShown()
        {
            string hotkeys = null, about = null;
            Run(f =>
            {
                Item<ToolStripMenuItem>(f, "hotkeysToolStripMenuItem").PerformClick();
                Item<ToolStripMenuItem>(f, "aboutToolStripMenuItem").PerformClick();
            }, dialog =>
            {
                if (dialog is HotkeysForm)
                    hotkeys = dialog.Controls.OfType<Label>().Single().Text;
                else if (dialog is AboutForm)
                    about = dialog.Controls.OfType<Label>().Single().Text;
                else
                    return false;
                // Both dialogs are closed by the callback, and their label texts are checked only
                // after the session ends.
                dialog.Close();
                return true;
            });
            Assert.Contains("Ctrl+C: copy selected tile to brush", hotkeys);
            // The about label is the application name and a Version line joined by CRLF.
            Assert.Equal(EditorManager.ApplicationName + "\r\nVersion " + EditorManager.VersionName, about);
        }
    }
}
