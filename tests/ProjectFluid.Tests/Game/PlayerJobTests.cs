/*
 * Plays the player's jobs through PlayRun, each test as a script of key presses, mouse moves,
 * waits and conditions that runs between the game's frames. Play starts the game, runs the script
 * and makes the game exit when the script ends, then rethrows any failure such as a timeout.
 * Values are captured into locals inside the script and asserted after Play returns, because the
 * driver clears GameManager.Scene when it is disposed. Saved files (profile config, stats) are
 * read back from the run's data folder, after the game has exited or while it still runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using ProjectFluid.Statistics;
using QUARAREN.IO;
using Xunit;
using static ProjectFluid.Tests.Game.PlayRun;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace ProjectFluid.Tests.Game
{
    /// <summary>
    /// The player's jobs, played from the launcher's start of the game with the shipped data:
    /// level 1 (player, floor, info block, exit) leads to level 2 (the same with a shot-accepting
    /// back wall and a water sphere in front of the player).
    /// </summary>
    [Collection("Play")]
    public class PlayerJobTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own PlayRun with a
        /// fresh data folder and the shipped pack.
        /// </summary>
        private readonly PlayRun run = new PlayRun();

        /// <summary>
        /// Reads GameManager.Scene on every call, so it follows whichever scene is current; it is
        /// only usable while a scene is loaded.
        /// </summary>
        private static Vector3 PlayerAt { get { return GameManager.Scene.CurrentPlayer.Position; } }

        /// <summary>
        /// The statistics of the level in play as they are being recorded, read live before the
        /// level ends.
        /// </summary>
        private static LevelPlayStatistics Recording { get { return GameManager.Scene.LevelStatsMgr.RecordingStatistics; } }

        /// <summary> Moves the mouse by the given pixels, as a player steers, until done </summary>
        private bool Steer(int dx, int dy, bool done)
        {
            // Meant as an Until condition. Each poll moves the mouse one step while the target is
            // still unmet, and the condition turns true as soon as done does.
            if (!done)
                run.MoveMouse(dx, dy);
            return done;
        }

        /// <summary>
        /// Waits until no move input is left and the body's speed is below 0.05, so positions read
        /// afterwards are not taken mid-slide.
        /// </summary>
        private WaitFor UntilStanding()
        {
            return Until(() => GameManager.InputManager.PlayerMove == Vector2.Zero && run.Player.PlayerBody.LinearVelocity.Length() < 0.05f, "the player to stand");
        }

        /// <summary>
        /// Read after Play returns, when the game has saved and closed the profile config; no
        /// logger is passed.
        /// </summary>
        private static GameSettingsTable ReadConfig(string file)
        {
            using (Stream s = File.OpenRead(file))
                return new GameSettingsTable(s, null);
        }

        [Fact]
        public void SplashAndLogoAreSkippedWithEnterAndEscIntoTheMenu()
        {
            // Started before Play, so the measured time includes the game's own start-up as well
            // as the splash and the logo.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            uint scene = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                scene = GameManager.Scene.Index;
            }
            run.Play(Script());

            // The menu is itself a scene, with the pack manager's menu index.
            Assert.Equal((uint)LevelPackManager.MENU_LEVEL_INDEX, scene);
            // splash (8 s) and logo (5 s) were not waited out
            Assert.True(clock.Elapsed.TotalSeconds < 8 + 5, "took " + clock.Elapsed);
        }

        [Fact]
        public void NewGameLoadsThePacksFirstLevel()
        {
            string name = null;
            IEnumerable<object> Script()
            {
                // From the main menu, one step up selects New Game.
                yield return run.ToMenu();
                // the menu opens on "Choose Level"; "New Game" is above it
                yield return run.Tap(Keys.Up);
                yield return run.Tap(Keys.Enter);
                // Waits up to 30 s until level 1 is in game and its fade-in is over, so its name
                // is final.
                yield return run.UntilLevel(1);
                // Captured inside the script because the scene is cleared once the driver is
                // disposed.
                name = GameManager.Scene.Name;
            }
            run.Play(Script());

            Assert.Equal("First Steps", name);
        }

        [Fact]
        public void ChooseLevelStartsOnlyUnlockedLevels()
        {
            // a pack of four levels: three are open at the start, the fourth is locked
            run.CopyPack();
            // Levels 3 and 4 are copies of level 2, so they need no level data of their own.
            File.Copy(run.PackDir + "/2.level", run.PackDir + "/3.level");
            File.Copy(run.PackDir + "/2.level", run.PackDir + "/4.level");
            // The pack's level list is rewritten as a leading 0, then 4, then the indices 1 to 4.
            using (var levels = FileStreamOperator.GetSaveStream(run.PackDir + "/LP_Levels.bin", null))
            {
                levels.Write(0);
                levels.Write(4);
                foreach (uint i in new uint[] { 1, 2, 3, 4 })
                    levels.Write(i);
            }
            // NONE stays only if the script never got this far, so the assertion fails then too.
            GameState onLocked = GameState.NONE;
            uint started = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.Tap(Keys.Enter);
                // Three steps right select position 3, the fourth level, which is the locked one.
                yield return run.Tap(Keys.Right, 3);
                yield return run.Tap(Keys.Enter);
                // 1.5 s is time enough for a level to start, so a state still at MENU means Enter
                // was refused.
                yield return Wait(1.5);
                onLocked = GameManager.CurrentGameState;
                // One step back left selects position 2, the level with index 3.
                yield return run.Tap(Keys.Left);
                yield return run.Tap(Keys.Enter);
                // Special levels such as the menu scene are excluded, so this waits for a real
                // level.
                yield return Until(() => GameManager.CurrentGameState == GameState.INGAME && GameManager.Scene != null && !GameManager.Scene.IsSpecialLevel, "a level");
                started = GameManager.Scene.Index;
            }
            run.Play(Script());

            Assert.Equal(GameState.MENU, onLocked);
            Assert.Equal(3u, started);
        }

        [Fact]
        public void OptionsAreSavedToTheProfileConfigAndBackRestoresThem()
        {
            // Becomes true only if the Escape at the end leaves Invert Y-Axis as the accepted
            // options had it.
            bool invertedAfterBack = false;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                // One step down from Choose Level selects Options.
                yield return run.Tap(Keys.Down);
                yield return run.Tap(Keys.Enter);
                // the options open on "Invert Y-Axis"
                yield return run.Tap(Keys.Right);
                // Up from Invert Y-Axis reaches sound volume; a further Up reaches music volume.
                yield return run.Tap(Keys.Up);
                yield return run.Hold(Keys.Right, 1.0); // sound volume up
                yield return run.Tap(Keys.Up);
                yield return run.Hold(Keys.Left, 1.0); // music volume down
                // Three steps down from music volume pass sound volume and Invert Y-Axis and reach
                // mouse sensitivity.
                yield return run.Tap(Keys.Down, 3);
                yield return run.Tap(Keys.Right); // mouse sensitivity one step up
                yield return run.Tap(Keys.Down);
                // A held key keeps stepping the value, so one second moves it several steps.
                yield return run.Hold(Keys.Right, 1.0); // brightness up
                yield return run.Tap(Keys.Enter); // accept: saved, back in the main menu
                // Two steps up select Options again in the main menu, which the next Enter opens.
                yield return run.Tap(Keys.Up, 2);
                yield return run.Tap(Keys.Enter);
                yield return run.Tap(Keys.Right); // invert Y off again ...
                yield return run.Tap(Keys.Escape); // ... and back undoes it
                // Read live from the game's settings table, after Escape has discarded the toggle.
                invertedAfterBack = GameManager.GameSettingsTbl.YInverted;
            }
            run.Play(Script());

            // The defaults are a fresh table, so each bound is relative to what a new profile
            // starts with.
            GameSettingsTable saved = ReadConfig(run.ProfileFile(".cfg"));
            GameSettingsTable defaults = new GameSettingsTable();
            Assert.True(invertedAfterBack);
            Assert.True(saved.YInverted);
            // Sound volume must have risen by at least 0.1 and can be at most 1.
            Assert.InRange(saved.SoundVolume, defaults.SoundVolume + 0.1f, 1f);
            Assert.InRange(saved.MusicVolume, 0f, defaults.MusicVolume - 0.1f);
            // A single Right press moves sensitivity by exactly one step.
            Assert.Equal(defaults.ControllerSensitivity + 1, saved.ControllerSensitivity);
            Assert.InRange(saved.Brightness, defaults.Brightness + 0.05f, 1f);

            // the next start of the game reads them from the profile
            float brightness = 0;
            // A second Play of the same PlayRun reuses its data folder, so the game loads the
            // config saved by the first run.
            IEnumerable<object> Restart()
            {
                yield return Until(() => GameManager.CurrentGameState == GameState.SPLASH, "the splash");
                // Captured as early as the splash, before any menu could change the setting.
                brightness = GameManager.GameSettingsTbl.Brightness;
            }
            run.Play(Restart());
            // Exact equality: the brightness must come back from the file unchanged.
            Assert.Equal(saved.Brightness, brightness);
        }

        [Fact]
        public void KeyBindingsAreCapturedResetAndSaved()
        {
            Keys captured = Keys.None;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                // Down and Enter open Options; three steps down from Invert Y-Axis then reach the
                // key bindings entry.
                yield return run.Tap(Keys.Down);
                yield return run.Tap(Keys.Enter);
                yield return run.Tap(Keys.Down, 3);
                yield return run.Tap(Keys.Enter);
                // the key bindings open on "Action": Enter waits for the next key
                yield return run.Tap(Keys.Enter);
                // This press is captured as the new Action key instead of being read as input.
                yield return run.Tap(Keys.K);
                // Read live before the reset below undoes it.
                captured = GameManager.GameSettingsTbl.KeyAction;
                // the second button of the bindings screen, "Reset (Defaults)", where the menu
                // draws it in an 800x600 window
                yield return run.Click(800 / 2 + 60 + 12, 600 / 2 + 193 + 2);
                // The entry above, selected and opened with Enter, takes the next key as the jump
                // binding.
                yield return run.Tap(Keys.Up);
                yield return run.Tap(Keys.Enter);
                yield return run.Tap(Keys.Q); // jump on Q
                yield return run.Tap(Keys.Escape);
                // Escape leaves the bindings screen, and Enter accepts the options, which saves
                // them.
                yield return run.Tap(Keys.Enter); // accept the options: saved
            }
            run.Play(Script());

            GameSettingsTable saved = ReadConfig(run.ProfileFile(".cfg"));
            Assert.Equal(Keys.K, captured);
            // The reset put Action back to F, and nothing rebound it afterwards.
            Assert.Equal(Keys.F, saved.KeyAction);
            // Jump was bound after the reset, so Q survives into the saved file.
            Assert.Equal(Keys.Q, saved.KeyJump);
        }

        [Fact]
        public void MovingLookingAndJumpingMoveThePlayerOnTheFloor()
        {
            // Locals filled in the script and asserted once the game has exited.
            Vector3 start = Vector3.Zero, walked = Vector3.Zero, lookBefore = Vector3.Zero, rightBefore = Vector3.Zero, lookAfter = Vector3.Zero;
            float highest = 0;
            int jumps = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                // Position 1 of the pack's list: the level with the water sphere and the back
                // wall.
                yield return run.ChooseLevel(1);
                start = PlayerAt;
                run.Down(Keys.W);
                // Walking forward lowers Z, so the distance walked is start.Z minus the current Z.
                yield return Until(() => start.Z - PlayerAt.Z > 0.5f, "the player to walk forward");
                run.Up(Keys.W);
                yield return UntilStanding();
                walked = PlayerAt;
                lookBefore = run.Player.PlayerLookMatrix.Forward;
                rightBefore = run.Player.PlayerLookMatrix.Right;
                // the mouse to the right until the view has turned
                yield return Until(() => Steer(20, 0, Vector3.Dot(lookBefore, run.Player.PlayerLookMatrix.Forward) < 0.99f), "the look to turn");
                lookAfter = run.Player.PlayerLookMatrix.Forward;
                run.Down(Keys.Space);
                // Space stays held until the player has risen 0.3 above where it stood.
                yield return Until(() => PlayerAt.Y - walked.Y > 0.3f, "the jump");
                run.Up(Keys.Space);
                // Each poll also records the highest Y; landing means being back within 0.05 of
                // the floor height with almost no vertical speed.
                yield return Until(() =>
                {
                    highest = Math.Max(highest, PlayerAt.Y);
                    return Math.Abs(PlayerAt.Y - walked.Y) < 0.05f && Math.Abs(run.Player.PlayerBody.LinearVelocity.Y) < 0.05f;
                }, "the landing");
                // Read from the live recording before the level ends.
                jumps = Recording.Jumps;
            }
            run.Play(Script());

            // The floor is flat: walking must not change the height by more than 0.05.
            Assert.InRange(walked.Y - start.Y, -0.05f, 0.05f);
            // A positive dot product with the old right vector means the view turned right.
            Assert.True(Vector3.Dot(lookAfter, rightBefore) > 0, "turned to the right");
            // Only horizontal mouse movement was used, so the pitch must stay the same.
            Assert.InRange(lookAfter.Y - lookBefore.Y, -0.05f, 0.05f);
            Assert.InRange(highest - walked.Y, 0.3f, 3f);
            // One jump is counted even though Space was held for several frames.
            Assert.Equal(1, jumps);
        }

        [Fact]
        public void TheGravityGunFiresABubbleThatAnchorsOnTheBackWall()
        {
            bool anchored = false;
            int fired = 0, anchoredShots = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(1);
                // the aim up over the water sphere until it is on the back wall
                yield return Until(() => Steer(0, -5, GameManager.Scene.GravyGunTarget is BatchedBlockBodyParent
                    && ((BatchedBlockBodyParent)GameManager.Scene.GravyGunTarget).AcceptShot), "the aim on the back wall");
                // A short press of H fires one bubble.
                yield return run.Tap(Keys.H);
                // Waits up to 5 s for an active bubble that has anchored.
                yield return Until(() => GameManager.Scene.AllSceneEntities.OfType<ShotFluidEntity>().Any(s => s.IsActive && s.Anchored), "an anchored bubble", 5);
                anchored = true;
                fired = Recording.GraviShotsFired;
                anchoredShots = Recording.GraviShotsAnchored;
            }
            run.Play(Script());

            Assert.True(anchored);
            // Exactly one shot was fired and exactly one was anchored.
            Assert.Equal(1, fired);
            Assert.Equal(1, anchoredShots);
        }

        [Fact]
        public void TheGravityGunDragsTheWaterSphere()
        {
            bool dragging = false;
            float before = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(1);
                // The one water sphere that is not a mini fluid; Single throws if there are none
                // or several.
                Entity water = GameManager.Scene.AllSceneEntities.OfType<AcidFluidEntity>().Single(f => !f.IsMiniFluid);
                // near enough to grab it
                run.Down(Keys.W);
                // The player starts at a greater Z than the sphere and walks forward until within
                // 2.2 of it.
                yield return Until(() => PlayerAt.Z - water.Center.Z < 2.2f, "the player near the water");
                run.Up(Keys.W);
                // the aim down onto it, by more pixels the farther off it is
                yield return Until(() =>
                {
                    // Looking higher than the water gives a positive off, and a positive dy moves
                    // the aim down. Sign adds one pixel, so any nonzero off moves the aim: off =
                    // 0.4 gives 1 pixel and off = -2.5 gives -3.
                    float off = (GameManager.Scene.LastPlayerLookDir.Y - Vector3.Normalize(water.Center - run.Player.EyePosition).Y) * 100;
                    return Steer(0, (int)off + Math.Sign(off), run.Player.HasDragableEntity());
                }, "the water in the aim");
                before = water.Center.Z;
                // H held grabs the entity that can be dragged.
                run.Down(Keys.H);
                yield return Until(() => run.Player.HasDraggingEntity(), "the water dragged");
                // A reference comparison: the dragged entity must be this very sphere.
                dragging = run.Player.GetDraggingEntity() == water;
                // Walking backwards raises Z, pulling the held sphere along by more than 0.5.
                run.Down(Keys.S);
                yield return Until(() => water.Center.Z - before > 0.5f, "the water pulled along");
                run.Up(Keys.S);
                run.Up(Keys.H);
            }
            run.Play(Script());

            Assert.True(dragging);
        }

        [Fact]
        public void RewindingTimeRestoresAnEarlierPosition()
        {
            float start = 0, walked = 0, rewound = 0, reverseTime = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(1);
                // time is recorded once the level's gameplay has started
                yield return Until(() => GameManager.Scene.SceneGameplayStarted, "the gameplay to start");
                start = PlayerAt.Z;
                run.Down(Keys.W);
                yield return Until(() => start - PlayerAt.Z > 1f, "the player to walk forward");
                run.Up(Keys.W);
                yield return UntilStanding();
                walked = PlayerAt.Z;
                // J held rewinds time.
                run.Down(Keys.J);
                // The assignment inside the condition keeps the last polled Z as the rewound
                // position.
                yield return Until(() => (rewound = PlayerAt.Z) - walked > 0.5f, "the player to go back in time");
                run.Up(Keys.J);
                reverseTime = Recording.TimeReverseTime;
            }
            run.Play(Script());

            // Rewinding must move the player back towards the start, but not more than 0.1 past
            // it.
            Assert.InRange(rewound, walked, start + 0.1f);
            Assert.True(reverseTime > 0);
        }

        [Fact]
        public void PauseMenuContinuesRestartsOpensTheOptionsAndLeavesToTheMainMenu()
        {
            var states = new List<GameState>();
            float restarted = 0;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                yield return run.ChooseLevel(1);
                float start = PlayerAt.Z;
                // Each Escape and Enter is followed by a capture of the state it produced.
                yield return run.Tap(Keys.Escape);
                states.Add(GameManager.CurrentGameState);
                yield return run.Tap(Keys.Enter); // continue
                states.Add(GameManager.CurrentGameState);
                run.Down(Keys.W);
                yield return Until(() => start - PlayerAt.Z > 0.5f, "the player to walk on");
                run.Up(Keys.W);
                // Escape pauses, one step down selects restart level, and Enter restarts.
                yield return run.Tap(Keys.Escape);
                yield return run.Tap(Keys.Down);
                yield return run.Tap(Keys.Enter); // restart level
                // Waits for the restarted level by index 2, the level ChooseLevel(1) started in
                // this pack.
                yield return run.UntilLevel(2);
                // Near zero means the restart put the player back at its starting position.
                restarted = start - PlayerAt.Z;
                yield return run.Tap(Keys.Escape);
                // Two steps down select the options entry of the pause menu.
                yield return run.Tap(Keys.Down, 2);
                yield return run.Tap(Keys.Enter); // options ...
                yield return run.Tap(Keys.Escape); // ... and back to the pause menu
                // Recorded after Escape from the options, which must return to the pause menu
                // rather than the game.
                states.Add(GameManager.CurrentGameState);
                // One further step down selects main menu.
                yield return run.Tap(Keys.Down);
                yield return run.Tap(Keys.Enter); // main menu
                yield return Until(() => GameManager.CurrentGameState == GameState.MENU, "the main menu");
                // The state changes before the menu scene is loaded, so this waits for the scene
                // too.
                yield return Until(() => GameManager.Scene != null && GameManager.Scene.Index == LevelPackManager.MENU_LEVEL_INDEX, "the menu scene");
            }
            run.Play(Script());

            Assert.Equal(new List<GameState> { GameState.INGAME_PAUSED, GameState.INGAME, GameState.INGAME_PAUSED }, states);
            Assert.InRange(restarted, -0.05f, 0.05f);
        }

        [Fact]
        public void ReachingTheExitFinishesTheLevelShowsTheSummaryAndStartsTheNextLevel()
        {
            bool summary = false;
            GameStatistics profile = null;
            LevelPlayStatistics levelStats = null;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                // Up from Choose Level selects New Game, which loads level 1.
                yield return run.Tap(Keys.Up);
                yield return run.Tap(Keys.Enter);
                yield return run.UntilLevel(1);
                // Level 1's exit lies straight ahead, so holding W reaches it.
                run.Down(Keys.W);
                yield return Until(() => run.States.LevelState.State == IngameState.LEVEL_END, "the level's end");
                run.Up(Keys.W);
                yield return Wait(0.1);
                // The private statsToRender field is set while the level summary is shown.
                summary = typeof(LevelStateManager).GetField("statsToRender", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.States.LevelState) != null;
                yield return run.UntilLevel(2);
                // The stats files are read while the game still runs, so they must already be
                // written by the end of level 1.
                using (var s = FileStreamOperator.GetLoadStream(run.ProfileFile(".stats"), null))
                    profile = new GameStatistics(s);
                using (var s = FileStreamOperator.GetLoadStream(run.LevelStatsFile(1), null))
                    levelStats = new LevelPlayStatistics(s);
            }
            run.Play(Script());

            Assert.True(summary);
            Assert.Contains(1u, profile.FinishedLevels);
            Assert.Contains(2u, profile.UnlockedLevels);
            // One finish in total on a fresh profile.
            Assert.Equal(1, profile.LevelFinishs);
            Assert.Equal(1u, levelStats.LevelIndex);
            Assert.Equal(1, levelStats.CompletionNumber);
            // Play time lies between 0.5 and 20 seconds, and the walk to the exit between 5 and 10
            // units.
            Assert.InRange(levelStats.LevelPlayTime, 0.5f, 20f);
            Assert.InRange(levelStats.WalkedDistance, 5f, 10f);
        }

        [Fact]
        public void CreditsRunOnTheCreditsSceneAndEnterReturnsToTheMenu()
        {
            uint scene = 0;
            bool projector = false;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                // Two steps down from Choose Level select Credits.
                yield return run.Tap(Keys.Down, 2);
                yield return run.Tap(Keys.Enter);
                yield return Until(() => GameManager.CurrentGameState == GameState.CREDITS && GameManager.Scene != null
                    && GameManager.Scene.Index == LevelPackManager.CREDITS_LEVEL_INDEX, "the credits scene");
                // One second on the credits scene before its index and entities are read.
                yield return Wait(1);
                scene = GameManager.Scene.Index;
                projector = GameManager.Scene.ContainsEntityId("credits_projector");
                // Enter leaves the credits for the main menu.
                yield return run.Tap(Keys.Enter);
                yield return Until(() => GameManager.CurrentGameState == GameState.MENU, "the main menu");
            }
            run.Play(Script());

            Assert.Equal((uint)LevelPackManager.CREDITS_LEVEL_INDEX, scene);
            Assert.True(projector);
        }

        [Fact]
        public void QuitEndsTheGame()
        {
            bool chosen = false;
            IEnumerable<object> Script()
            {
                yield return run.ToMenu();
                // Three steps down from Choose Level select Quit.
                yield return run.Tap(Keys.Down, 3);
                // Set before Enter, since the script never resumes once the game has quit.
                chosen = true;
                yield return run.Tap(Keys.Enter);
                // the game ends by itself; the script never gets past this
                yield return Until(() => false, "the game to end", 10);
            }
            run.Play(Script());

            // Play returned without a timeout, so the game ended within 10 s of choosing Quit.
            Assert.True(chosen);
        }
    }
}
