/*
 * Drives the launcher end to end through LauncherRun.Main, answering each window in turn with the
 * actions passed in. Each test then checks the window titles seen, the profile files in the data
 * folder and the static state the program keeps. The constructor calls Fresh before every test, so
 * each one starts with no data folder and no workshop items. Tests that need a profile first
 * answer the Create Profile dialog with EnterName. Two tests skip Main and call SteamAPI and
 * SteamStatisticsHandler directly, reading values back through SteamUserStats.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProjectFluid_PCClient;
using Steamworks;
using Xunit;
using static ProjectFluid.Tests.Launcher.LauncherRun;

namespace ProjectFluid.Tests.Launcher
{
    /// <summary>
    /// Tests in one collection run one after another. These tests share the program's static
    /// fields, the working folder and Application's open forms.
    /// </summary>
    [Collection("Launcher")]
    public class LauncherTests
    {
        /// <summary> The game's name, as the program names its data folder </summary>
        private static readonly string GameName = Path.GetFileName(DataDir);

        /// <summary>
        /// xUnit builds a new instance for each test, so Fresh runs before every test.
        /// </summary>
        public LauncherTests()
        {
            Fresh();
        }

        private static long Id(string profile)
        {
            // Calls the program's public static GetProfileID by reflection and unboxes the result
            // to long.
            return (long)Call("GetProfileID", profile);
        }

        [Fact]
        public void UnownedStartStopsAtTheSteamGate()
        {
            // With no answers, every window is closed as soon as it settles.
            var seen = Main(false);

            // The only window is titled with GameName's first word, and no data folder is created
            // before it.
            Assert.Equal(new[] { GameName.Split(' ')[0] }, seen);
            Assert.False(Directory.Exists(DataDir));
        }

        [Fact]
        public void FirstStartAsksForANameAndCreatesTheProfile()
        {
            // EnterName fills tbName and clicks buttonOk on Create Profile; Press then clicks
            // btExit on the Launcher window that follows.
            var seen = Main(true, EnterName("Tester"), Press("btExit"));

            Assert.Equal(new[] { "Create Profile", "Launcher" }, seen);
            long id = Id("Tester");
            Assert.Equal("Tester", Call("ReadProfile", id));
            // last_player.txt holds the new profile's id as text, so the next start can pick that
            // profile.
            Assert.Equal(id.ToString(), File.ReadAllText(DataDir + "/last_player.txt").Trim());
        }

        [Fact]
        public void AnUnreadableOnlyProfileIsReportedAndTheStartAsksForANewName()
        {
            Directory.CreateDirectory(DataDir + "/ProfileData");
            // a name longer than the file
            File.WriteAllBytes(DataDir + "/ProfileData/123.profile", new byte[] { 0, 1, 0, 0 });

            // No answers: every window is closed, including the Create Profile question, which
            // ends the run.
            var seen = Main(true);

            // the read failure, then the file reported, then the first start's question
            Assert.Equal(new[] { "Error", "Create Profile" }, seen.Skip(1));
        }

        [Fact]
        public void ProfileDialogCreatesRenamesResetsAndDeletes()
        {
            // The id of C exists only partway through the run, so an answer sets it for the
            // asserts below.
            long idC = 0;
            // The name " " is entered first and the window that follows is answered OK. B is then
            // entered, B is renamed to C, C is reset after a .stats file is written for it, and A
            // is deleted. Each of the last two steps is confirmed with Yes.
            Main(true, EnterName("A"),
                Press("btProfiles"),
                Press("btProfileCreate"), EnterName(" "), Answer(DialogResult.OK), EnterName("B"),
                Press("btProfileRename"), EnterName("C"),
                f => { idC = Id("C"); File.WriteAllText(DataDir + "/ProfileData/" + idC + ".stats", "progress"); Click(f, "btProfileReset"); },
                Answer(DialogResult.Yes),
                f => { LauncherRun.Control<ListBox>(f, "lbProfiles").SelectedItem = "A"; Click(f, "btProfileDelete"); },
                Answer(DialogResult.Yes),
                Press("buttonOk"), Press("btExit"));

            var files = Directory.GetFiles(DataDir + "/ProfileData").Select(Path.GetFileName).OrderBy(n => n);
            // Only C's cfg and profile remain: the reset removed the .stats file and the delete
            // removed both of A's files.
            Assert.Equal(new[] { idC + ".cfg", idC + ".profile" }, files);
            Assert.Equal("C", Call("ReadProfile", idC));
            Assert.Equal(idC.ToString(), File.ReadAllText(DataDir + "/last_player.txt").Trim());
        }

        [Fact]
        public void OptionsAreSavedToTheProfileConfigAndReloaded()
        {
            Main(true, EnterName("P"), Press("btOptions"), f =>
            {
                LauncherRun.Control<ComboBox>(f, "comboBoxScreenResolution").SelectedItem = "1024x768";
                // The window mode is chosen by index, so this relies on the combo box items
                // following the order of the WindowMode values.
                LauncherRun.Control<ComboBox>(f, "comboBoxWindowMode").SelectedIndex = (int)WindowMode.Fullscreen;
                LauncherRun.Control<ComboBox>(f, "comboBoxGraphicsQuality").SelectedItem = "Low";
                LauncherRun.Control<ComboBox>(f, "comboBoxTextureResolution").SelectedItem = "Medium";
                Click(f, "button1");
            }, Press("btExit"));
            string cfg = File.ReadAllText(DataDir + "/ProfileData/" + Id("P") + ".cfg");
            Assert.Contains("Width=1024", cfg);
            Assert.Contains("WindowMode=Fullscreen", cfg);

            string[] shown = null;
            // This run needs no EnterName, because the data folder from the first run still exists
            // and P's profile is loaded from it.
            Main(true, Press("btOptions"), f =>
            {
                shown = new[] { "comboBoxScreenResolution", "comboBoxWindowMode", "comboBoxGraphicsQuality", "comboBoxTextureResolution" }
                    .Select(c => (string)LauncherRun.Control<ComboBox>(f, c).SelectedItem).ToArray();
                Click(f, "button3");
            }, Press("btExit"));
            // Every option reads back as it was chosen, so the cfg values were loaded into the
            // Options window.
            Assert.Equal(new[] { "1024x768", "Fullscreen", "Low", "Medium" }, shown);
        }

        [Fact]
        public void LevelpackDialogListsWorkshopPacksAndTheChosenOneStarts()
        {
            string pack = Path.Combine(SteamUGC.StandInWorkshopFolder, "4711");
            // A copy of the shipped Default pack is placed in the workshop folder under the item
            // number 4711.
            LauncherRun.Copy(Path.Combine(GameFolder, "LevelPacks", "Default"), pack);
            var info = QUARAREN.IO.FileStreamOperator.GetSaveStream(pack + "/LP_Info.bin", null);
            // LP_Info.bin is overwritten so the copied pack lists under its own name instead of
            // the Default name.
            info.Write(1);
            info.Write("Workshop Pack");
            info.Close();
            object[] listed = null;

            var seen = Main(true, EnterName("P"), Press("btLevelpacks"), f =>
            {
                ListBox list = LauncherRun.Control<ListBox>(f, "listBox1");
                listed = list.Items.Cast<object>().Select(i => i.ToString()).ToArray();
                // Index 1 is the second entry, the workshop pack, given the listing order asserted
                // below.
                list.SelectedIndex = 1;
                Click(f, "btSelect");
            }, Press("btPlay"));

            Assert.Equal(new[] { "Default Levelpack", "Workshop Pack" }, listed);
            Assert.DoesNotContain(GameName + " - Crash", seen);
            Assert.Equal("Workshop Pack", ProjectFluid.GameManager.LevelPackMgr.LevelPackName);
            // The provider path must be the workshop copy's full path, not the shipped pack's
            // path.
            Assert.Equal(new DirectoryInfo(pack).FullName, Get<FileStreamProvider>("FileStreamProvider").GetLevelPackFolderPath());
        }

        [Fact]
        public void PlayStartsTheGameWindow()
        {
            var seen = Main(true, EnterName("P"), Press("btPlay"));

            // The game window's title joins GameName and the FluidGame assembly version.
            Assert.Contains(GameName + " - " + typeof(FluidGame).Assembly.GetName().Version, seen);
            Assert.DoesNotContain(GameName + " - Crash", seen);
        }

        [Fact]
        public void ACrashInTheGameWritesACrashlog()
        {
            // Without GameConstants.bin the game fails while it initializes.
            string constants = Path.Combine(GameFolder, "GameConstants.bin");
            // The file is moved back in finally, so later tests in the collection find it again.
            File.Move(constants, constants + ".away");
            try
            {
                var seen = Main(true, EnterName("P"), Press("btPlay"));

                Assert.Contains(GameName + " - Crash", seen);
                // Fresh emptied the data folder beforehand, so exactly one crash log shows that
                // one was written for this crash.
                Assert.Single(Directory.GetFiles(DataDir, "Crashlog_*.txt"));
            }
            finally
            {
                File.Move(constants + ".away", constants);
            }
        }

        [Fact]
        public void StatisticsAndAchievementsReachTheSteamStandIn()
        {
            SteamAPI.StandInAppOwned = true;
            Assert.True(SteamAPI.Init());
            int before;
            // The stat is read first, so the test checks for an increase of one from whatever
            // value is already stored.
            SteamUserStats.GetStat("TOTAL_LEVEL_FINISHS", out before);
            var handler = new SteamStatisticsHandler(new QUARAREN.Logger());

            handler.OnLevelFinished();
            handler.OnAgonyAchievement();

            int after;
            bool achieved;
            SteamUserStats.GetStat("TOTAL_LEVEL_FINISHS", out after);
            SteamUserStats.GetAchievement("AGONY", out achieved);
            Assert.Equal(before + 1, after);
            Assert.True(achieved);
            SteamAPI.Shutdown();
        }

        [Fact]
        public void CollectedCountsOnlyEverRise()
        {
            SteamAPI.StandInAppOwned = true;
            SteamAPI.Init();
            var handler = new SteamStatisticsHandler(new QUARAREN.Logger());

            // The first count raises the stored value, so the handler reports true.
            Assert.True(handler.OnBuildblockCollected(7));
            // The lower count is refused and reported false; the stored value stays 7.
            Assert.False(handler.OnBuildblockCollected(3));

            int stored;
            SteamUserStats.GetStat("BBLOCKS_COLLECTED", out stored);
            Assert.Equal(7, stored);
            SteamAPI.Shutdown();
        }

        [Fact]
        public void DefaultChosenInLevelPacksStartsTheShippedDefaultPack()
        {
            var seen = Main(true, EnterName("P"), Press("btLevelpacks"), f =>
            {
                // Index 0 is the shipped Default pack.
                LauncherRun.Control<ListBox>(f, "listBox1").SelectedIndex = 0;
                Click(f, "btSelect");
            }, Press("btPlay"));

            FileStreamProvider files = Get<FileStreamProvider>("FileStreamProvider");
            Assert.DoesNotContain(seen, title => title.EndsWith("Crash"));
            Assert.Equal("Default", files.ChangedLevelPackName);
            Assert.Equal(Path.Combine(GameFolder, "LevelPacks", "Default"), files.GetLevelPackFolderPath().Replace('\\', '/'));
        }

        [Fact]
        public void ExitAfterDeletingTheOnlyProfileEndsNormallyAndTheNextStartAsksForAName()
        {
            var seen = Main(true, EnterName("P"), Press("btProfiles"), Press("btProfileDelete"), Answer(DialogResult.Yes),
                Press("buttonOk"), Press("btExit"));

            Assert.DoesNotContain(seen, title => title.EndsWith("Crash"));
            Assert.Empty(Directory.GetFiles(DataDir + "/ProfileData"));
            // ProfileData is empty, so a new start treats it as a first start.
            Assert.Equal("Create Profile", Main(true)[0]);
        }

        [Fact]
        public void WithNoProfileLeftDeleteRenameAndResetDoNothing()
        {
            var seen = Main(true, EnterName("P"), Press("btProfiles"), Press("btProfileDelete"), Answer(DialogResult.Yes),
                f => { Click(f, "btProfileDelete"); Click(f, "btProfileRename"); Click(f, "btProfileReset"); Click(f, "buttonOk"); },
                Press("btExit"));

            // Profiles appears twice because the timer records a window again when it returns to
            // the top after another window. The three clicks on buttons with no profile selected
            // add no title, so none of them opened a window.
            Assert.Equal(new[] { "Create Profile", "Launcher", "Profiles", "Delete profile", "Profiles", "Launcher" }, seen);
        }
    }
}
