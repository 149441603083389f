/*
 * Tests that play the game through PlayRun and check the rules on level unlocking, best
 * statistics, deaths with rewind and a pool's pull, plus two checks that run no game: statistics
 * serialization and frustum plane masks. A game test may first write pack or statistics files into
 * the run's data folder. It then passes Play a script that waits on game states and feeds keys
 * between frames. The script stores what it reads in the test's locals, which are asserted only
 * after Play returns. Play rethrows any failure from the script, including a timed-out Until.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProjectFluid.Statistics;
using QUARAREN;
using QUARAREN.IO;
using Microsoft.Xna.Framework;
using Xunit;
using static ProjectFluid.Tests.Game.PlayRun;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace ProjectFluid.Tests.Game
{
    /// <summary>
    /// The rules the jobs rest on: which levels are open, how a level's best statistics are kept,
    /// the statistics files, death with rewind, a pool's pull on the fluid spheres, and which view
    /// frustum planes a box passes.
    /// </summary>
    [Collection("Play")]
    public class ProgressRuleTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own PlayRun with a
        /// fresh temporary data folder.
        /// </summary>
        private readonly PlayRun run = new PlayRun();

        [Fact]
        public void LevelsOpenInPackOrderThreeAheadOfTheFinishedOnes()
        {
            run.CopyPack();
            // Levels 3 to 5 are copies of the shipped 2.level file, so the copied pack has five
            // loadable levels.
            for (uint i = 3; i <= 5; i++)
                File.Copy(run.PackDir + "/2.level", run.PackDir + "/" + i + ".level");
            // Rewrites the pack's level list as 0, 5 and then the indices 1 to 5, which sets the
            // pack order the unlocking rule follows.
            using (var levels = FileStreamOperator.GetSaveStream(run.PackDir + "/LP_Levels.bin", null))
            {
                levels.Write(0);
                levels.Write(5);
                foreach (uint i in new uint[] { 1, 2, 3, 4, 5 })
                    levels.Write(i);
            }
            // Each entry is a sorted snapshot of the unlocked set taken at one step of the script.
            var open = new List<uint[]>();
            IEnumerable<object> Script()
            {
                // The profile statistics are read only after the splash state has been reached.
                yield return Until(() => GameManager.CurrentGameState == GameState.SPLASH, "the splash");
                GameStatistics profile = GameManager.GameStatsMgr.ProfileStatistics;
                open.Add(profile.UnlockedLevels.OrderBy(l => l).ToArray());
                GameManager.GameStatsMgr.OnLevelFinished(1);
                open.Add(profile.UnlockedLevels.OrderBy(l => l).ToArray());
                GameManager.GameStatsMgr.OnLevelFinished(3);
                open.Add(profile.UnlockedLevels.OrderBy(l => l).ToArray());
            }
            run.Play(Script());

            // Worked rule: with nothing finished, levels 1 to 3 are open. Finishing level 1 opens
            // level 4, and finishing level 3 opens level 5, because only five levels exist.
            Assert.Equal(new uint[] { 1, 2, 3 }, open[0]);
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, open[1]);
            Assert.Equal(new uint[] { 1, 2, 3, 4, 5 }, open[2]);
        }

        [Fact]
        public void ALevelsBestStatisticsKeepTheBestValueOfEveryCompletion()
        {
            // an earlier, quicker completion of level 2 without jumps
            LevelPlayStatistics earlier = new LevelPlayStatistics(2, 1) { LevelPlayTime = 1.5f, WalkedDistance = 9f, Deaths = 2 };
            // The profile folder and the earlier statistics file must exist before the game
            // starts.
            Directory.CreateDirectory(run.DataDir + "/ProfileData");
            using (var s = FileStreamOperator.GetSaveStream(run.LevelStatsFile(2), null))
                earlier.SaveToStream(s);
            LevelPlayStatistics kept = null, best = null;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(1);
                yield return run.Tap(Keys.Space);
                yield return Wait(1.5);
                // Finishes the level directly rather than walking to its exit. The statistics file
                // is read back right after this call.
                GameManager.OnLevelFinished();
                best = GameManager.LevelPackMgr.GetLevelBestStatistics(2);
                using (var s = FileStreamOperator.GetLoadStream(run.LevelStatsFile(2), null))
                    kept = new LevelPlayStatistics(s);
            }
            run.Play(Script());

            // The completion number rises from the earlier 1 to 2.
            Assert.Equal(2, kept.CompletionNumber);
            // The earlier run's 1.5 s play time is kept, while deaths (2 earlier, 0 now) and
            // walked distance (9 earlier) come from the new run. So each value is kept on its own
            // at its lower figure, not as a whole record from one run.
            Assert.Equal(1.5f, kept.LevelPlayTime);
            Assert.Equal(0, kept.Jumps);
            Assert.Equal(0, kept.Deaths);
            Assert.InRange(kept.WalkedDistance, 0f, 1f);
            // The manager's best statistics for level 2 must match what was written to the file.
            Assert.Equal(kept.LevelPlayTime, best.LevelPlayTime);
        }

        [Fact]
        public void StatisticsFilesReadBackWhatWasWritten()
        {
            LevelPlayStatistics level = new LevelPlayStatistics(7, 3)
            {
                GraviShotsFired = 4, GraviShotsAnchored = 2, LevelPlayTime = 12.5f, TimeReverseTime = 1.25f,
                Deaths = 1, WalkedDistance = 33f, Jumps = 5
            };
            level.HiddenPaintingsFound.Add("pt01");
            level.CollectedBuildBlocks.Add(9);
            level.TriggeredLavaThrowers.Add(4);
            GameStatistics game = new GameStatistics("Player") { Jumps = 6, Deaths = 2, DeathsFallDown = 1, LevelStarts = 3, LevelFinishs = 1, PlayTime = 40f };
            game.UnlockedLevels.UnionWith(new uint[] { 1, 2, 3 });
            game.FinishedLevels.Add(1);
            game.HiddenPaintingsFound.Add("pt02");

            // Serializes to memory only, so no game or data folder is needed.
            MemoryStream levelBytes = new MemoryStream(), gameBytes = new MemoryStream();
            level.SaveToStream(new StreamOperator(levelBytes, true, null));
            game.SaveToStream(new StreamOperator(gameBytes, true, null));
            // Both streams are rewound to the start before they are read back.
            levelBytes.Position = gameBytes.Position = 0;
            LevelPlayStatistics levelBack = new LevelPlayStatistics(new StreamOperator(levelBytes, true, null));
            GameStatistics gameBack = new GameStatistics(new StreamOperator(gameBytes, true, null));

            // TimeReverseRatio is never set, yet it reads back as 0.1, which is TimeReverseTime
            // over LevelPlayTime: 1.25 / 12.5.
            Assert.Equal(new object[] { 7u, 3, 4, 2, 12.5f, 1.25f, 0.1f, 1, 33f, 5, "pt01", 9, 4 },
                new object[] { levelBack.LevelIndex, levelBack.CompletionNumber, levelBack.GraviShotsFired, levelBack.GraviShotsAnchored,
                    levelBack.LevelPlayTime, levelBack.TimeReverseTime, levelBack.TimeReverseRatio, levelBack.Deaths, levelBack.WalkedDistance,
                    levelBack.Jumps, levelBack.HiddenPaintingsFound.Single(), levelBack.CollectedBuildBlocks.Single(), levelBack.TriggeredLavaThrowers.Single() });
            // The unlocked set is sorted before joining, so the check does not depend on the set's
            // order.
            Assert.Equal(new object[] { "Player", 6, 2, 1, 3, 1, 40f, "1,2,3", "1", "pt02" },
                new object[] { gameBack.AccountId, gameBack.Jumps, gameBack.Deaths, gameBack.DeathsFallDown, gameBack.LevelStarts, gameBack.LevelFinishs,
                    gameBack.PlayTime, string.Join(",", gameBack.UnlockedLevels.OrderBy(l => l)), string.Join(",", gameBack.FinishedLevels),
                    gameBack.HiddenPaintingsFound.Single() });
        }

        [Fact]
        public void WalkingAddsToTheProfilesWalkedDistanceAndNotToItsPlayTime()
        {
            float profileWalked = 0, levelWalked = 0, profileTime = 0, levelTime = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(0);
                GameStatistics profile = GameManager.GameStatsMgr.ProfileStatistics;
                LevelPlayStatistics level = GameManager.Scene.LevelStatsMgr.RecordingStatistics;
                // Values taken before walking, so only the differences caused by the walk are
                // compared.
                float[] before = { profile.WalkedDistance, level.WalkedDistance, profile.PlayTime, level.LevelPlayTime };
                run.Down(Keys.W);
                // W stays held until the level has counted more than three units of walked
                // distance.
                yield return Until(() => level.WalkedDistance - before[1] > 3f, "the player to walk three units", 30);
                run.Up(Keys.W);
                // Waiting for the player to stand still keeps further sliding from changing the
                // level's figures after they are read.
                yield return Until(() => run.Player.PlayerBody.LinearVelocity.Length() < 0.05f, "the player to stand");
                // the profile read first, as a step is counted for the level first
                profileWalked = profile.WalkedDistance - before[0];
                levelWalked = level.WalkedDistance - before[1];
                profileTime = profile.PlayTime - before[2];
                levelTime = level.LevelPlayTime - before[3];
            }
            run.Play(Script());

            // all but the level's first unit reaches the profile
            Assert.InRange(profileWalked, levelWalked - 1.01f, levelWalked + 0.01f);
            // The walk adds no more to the profile's play time than to the level's.
            Assert.InRange(profileTime, 0f, levelTime + 0.01f);
        }

        [Fact]
        public void TheViewFrustumMasksThePlanesABoxLiesInsideOf()
        {
            // Camera at the origin looking down -Z with a 90° field of view and aspect 1, so at
            // depth 10 the side planes lie at x = ±10.
            BoundingFrustum view = new BoundingFrustum(Matrix.CreateLookAt(Vector3.Zero, Vector3.Forward, Vector3.Up)
                * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1f, 0.1f, 100f));
            PlaneCoherencyBoundingFrustum frustum = new PlaneCoherencyBoundingFrustum(view);
            // ten ahead: one in the middle, one across the left side
            BoundingBox inside = new BoundingBox(new Vector3(-1, -1, -11), new Vector3(1, 1, -9));
            // Spans x from -11 to -9, so it straddles the left plane at x = -10.
            BoundingBox acrossLeft = new BoundingBox(new Vector3(-11, -1, -11), new Vector3(-9, 1, -9));
            // Six planes give 0x3F. A plane's bit stays set in the mask when the box lies inside
            // that plane.
            uint all = 0x3F, allButLeft = all & ~(uint)PlaneCoherencyBoundingFrustum.PlaneBits.LEFT, masked;
            int hint;

            Assert.Equal(ContainmentType.Contains, view.Contains(inside));
            Assert.Equal(ContainmentType.Intersects, view.Contains(acrossLeft));
            // Both Contains overloads must agree with the plain BoundingFrustum result and return
            // the same masks.
            Assert.Equal(ContainmentType.Contains, frustum.Contains(inside, 0, out masked));
            Assert.Equal(all, masked);
            Assert.Equal(ContainmentType.Intersects, frustum.Contains(acrossLeft, 0, out masked));
            Assert.Equal(allButLeft, masked);
            // the left plane tried first
            Assert.Equal(ContainmentType.Contains, frustum.Contains(inside, 0, out masked, 0, out hint));
            Assert.Equal(all, masked);
            Assert.Equal(ContainmentType.Intersects, frustum.Contains(acrossLeft, 0, out masked, 0, out hint));
            Assert.Equal(allButLeft, masked);
        }

        [Fact]
        public void FallingOffTheFloorKillsThePlayerAndRewindingBringsHimBack()
        {
            int deaths = 0, crushedDeaths = 0;
            // Starts true, so the assertion fails if the script never reaches the reading after
            // the rewind.
            bool deadAfterRewind = true;
            float height = 0, depth = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(1);
                // time is recorded once the level has run for two seconds
                yield return Wait(1.5);
                // back over the floor's edge behind the player
                run.Down(Keys.S);
                // At most 10 s for the fall to signal a death.
                yield return Until(() => run.Player.HealthController.DeathSignaled, "the player's death", 10);
                run.Up(Keys.S);
                deaths = GameManager.Scene.LevelStatsMgr.RecordingStatistics.Deaths;
                // falling out of the level counts as crushed
                crushedDeaths = GameManager.GameStatsMgr.ProfileStatistics.DeathsCrushed;
                // J held for 3 s, which the test name and later asserts show as the rewind.
                yield return run.Hold(Keys.J, 3);
                yield return Wait(0.5);
                deadAfterRewind = run.Player.HealthController.DeathSignaled;
                height = run.Player.Position.Y;
                depth = run.Player.Position.Z;
            }
            run.Play(Script());

            Assert.True(deaths > 0);
            Assert.True(crushedDeaths > 0);
            Assert.False(deadAfterRewind);
            // After the rewind the player must stand back inside the level: feet height between
            // 1.5 and 1.7, and depth between 1 and 11.9.
            Assert.InRange(height, 1.5f, 1.7f);
            Assert.InRange(depth, 1f, 11.9f);
        }

        [Fact]
        public void APoolPullsAFluidSphereInAndSnapsIt()
        {
            run.CopyPack();
            // a water sphere near the rim of a damped pool that is sunk into the floor
            GameRun.WriteLevel(run.PackDir + "/1.level", 1, new[] { Vector3.Zero, new Vector3(16, 1, 16) },
                new PlayerTile(2, 1, 2, PlayerEntity.StartDir.Forward), new FluidPoolTile(6, 0, 6) { DampingFactor = 1f },
                new AcidFluidTile(8, 1, 9, 0f, 0f) { ID = "sphere" });
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(0);
                // Single throws unless exactly one pool lies within 8 units of (8, 0, 8), and that
                // fails the script.
                FluidPoolEntity pool = (FluidPoolEntity)GameManager.Scene.GetDynamicEntitiesInRadius(new Vector3(8, 0, 8), 8, EntityType.Pool).Single();
                FluidEntity sphere = (FluidEntity)GameManager.Scene.GetFirstEntityWithId("sphere");
                // at the pool's target, sunk in by the pool's full fake depth
                yield return Until(() => new Vector2(sphere.Center.X - pool.TargetPos.X, sphere.Center.Z - pool.TargetPos.Z).Length() < 0.05f
                    && sphere.FakeYShift < -0.9f * FluidPoolEntity.FLUIDPOOL_FAKE_DEPTH, "the sphere snapped into the pool", 60);
            }
            run.Play(Script());
        }
    }
}
