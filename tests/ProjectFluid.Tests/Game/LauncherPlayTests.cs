/*
 * Runs the launcher from start to end and checks what one play of the first level leaves behind.
 * The TOTAL_LEVEL_FINISHS counter is read first. LauncherRun.Main then drives the launcher, and
 * once its game window exists a PlayRun driver plays a script. The script goes from the menu into
 * level 1, walks to its exit and waits for level 2. After the launcher returns, the profile's
 * stats files and the counter are read again and compared.
 */
using System.Collections.Generic;
using ProjectFluid.Statistics;
using ProjectFluid.Tests.Launcher;
using ProjectFluid_PCClient;
using QUARAREN.IO;
using Steamworks;
using Xunit;
using static ProjectFluid.Tests.Game.PlayRun;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace ProjectFluid.Tests.Game
{
    /// <summary>
    /// The whole way: the launcher, behind its Steam gate (set owned here), starts the game from its
    /// folder with the shipped data; the game reaches the menu, plays the first level to its exit
    /// and starts the second, and the statistics are written, the developer level's to Steam too.
    /// </summary>
    [Collection("Launcher")]
    public class LauncherPlayTests
    {
        [Fact]
        public void TheLauncherStartsTheGameWhichPlaysTheFirstLevelIntoTheSecond()
        {
            LauncherRun.Fresh();
            SteamAPI.StandInAppOwned = true;
            SteamAPI.Init();
            // The counter is read in its own Init and Shutdown pair before the launcher runs. It
            // is read the same way afterwards, so one finish of level 1 shows as a difference of
            // exactly one.
            SteamUserStats.GetStat("TOTAL_LEVEL_FINISHS", out int finishesBefore);
            SteamAPI.Shutdown();
            PlayRun run = new PlayRun();
            // The driver is set only from the launcher's window callback, so the finally block
            // disposes it only if the game window was ever reached.
            Driver driver = null;
            uint secondLevel = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.Tap(Keys.Up);
                yield return run.Tap(Keys.Enter);
                yield return run.UntilLevel(1);
                // W stays held from the start of level 1 until level 2 plays, which walks the
                // player straight into the exit.
                run.Down(Keys.W);
                yield return run.UntilLevel(2);
                run.Up(Keys.W);
                secondLevel = GameManager.Scene.Index;
            }
            List<string> seen;
            try
            {
                seen = LauncherRun.Main(true, LauncherRun.EnterName("Player"), LauncherRun.Press("btPlay"),
                    window => driver = run.Drive(LauncherRun.Get<FluidGame>("game"), Script()));
            }
            finally
            {
                if (driver != null)
                    driver.Dispose();
            }
            // A failure caught inside the script, such as a timeout, is rethrown here, after the
            // driver has been disposed.
            driver.ThrowFailure();

            // The stats files are named by the profile ID, which the launcher assigns to the name
            // "Player".
            long id = (long)LauncherRun.Call("GetProfileID", "Player");
            LevelPlayStatistics levelStats;
            using (var s = FileStreamOperator.GetLoadStream(LauncherRun.DataDir + "/ProfileData/" + id + "_Level_Default_1.stats", null))
                levelStats = new LevelPlayStatistics(s);
            GameStatistics profile;
            using (var s = FileStreamOperator.GetLoadStream(LauncherRun.DataDir + "/ProfileData/" + id + ".stats", null))
                profile = new GameStatistics(s);
            SteamAPI.Init();
            SteamUserStats.GetStat("TOTAL_LEVEL_FINISHS", out int finishesAfter);
            SteamAPI.Shutdown();
            Assert.DoesNotContain("TIMEOUT", seen);
            Assert.True(driver.Finished);
            Assert.Equal(2u, secondLevel);
            Assert.Equal(1, levelStats.CompletionNumber);
            Assert.Contains(1u, profile.FinishedLevels);
            Assert.Equal(finishesBefore + 1, finishesAfter);
        }
    }
}
