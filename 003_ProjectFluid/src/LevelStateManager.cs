/*
 * Runs the life cycle of one level around the actual gameplay as a small state machine. The states
 * are NONE, LEVEL_BEGIN, LEVEL and LEVEL_END. NextState applies a transition right away: it loads
 * or resets the scene, injects managers into the level entities and sets the fade countdown.
 * Update runs each frame. It first handles the deferred flags for scene removal, restart and the
 * jump to the menu, then counts down the fade and changes state when the countdown expires. Draw
 * puts a black fade overlay over the scene. After a level ends, a nested StatsToRender object
 * builds the completion rows and star rating once and animates them on screen. That object lives
 * on through the next level's fade-in until its own timer runs out.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectFluid.Sounds;
using ProjectFluid.Statistics;

using Math = System.Math;

#endregion

namespace ProjectFluid
{
    /// <summary>
    ///     Manages a level instance, e.g. the stuff that happens before and after the actual gameplay in the level
    /// </summary>
    public class LevelStateManager
    {
        #region constants

        public const float LEVEL_FADE_IN_TIME = 1f;
        public const float LEVEL_FADE_IN_TIME_INTRO = 9.0f;
        public const float LEVEL_FADE_OUT_TIME = .4f;
        public const float LEVEL_FADE_OUT_TIME_OUTRO = 5.0f;

        /// <summary>
        /// Marks LevelIndex as having no loaded scene. Because it differs from any requested level,
        /// the next LEVEL_BEGIN always loads a fresh scene.
        /// </summary>
        private const uint NOT_A_SCENE = uint.MaxValue;

        /// <summary>
        /// When trial mode is on and the scene with this index reaches LEVEL_END, NextState skips
        /// the normal end sequence. The game is sent back to the menu instead.
        /// </summary>
        private const int LastTrialLevelIndex = 0x4A;

        #endregion

        #region privates

        public readonly GameStateManager GameStateManager;

        /// <summary>
        /// Static field initializers run when the class is first used, so
        /// GameManager.GameContentManager must already be able to load content by then.
        /// </summary>
        private static SpriteFont levelFont = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayLarge");

        private static SpriteFont midFont = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayInfoText");

        private static SpriteFont tinyFont = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayTiny");

        private static Texture2D icon_a = GameManager.GameContentManager.Load<Texture2D>("menu_a");

        private static Texture2D icon_b = GameManager.GameContentManager.Load<Texture2D>("menu_b");

        private static Texture2D icon_minus = GameManager.GameContentManager.Load<Texture2D>("minus");

        private static Texture2D starFull = GameManager.GameContentManager.Load<Texture2D>("stern1");

        private static Texture2D starEmpty = GameManager.GameContentManager.Load<Texture2D>("stern2");


        private bool shouldKillScene;
        private bool shouldRestart;

        // the next level index to load on the next restart/start of a new level

        private uint nextLevel;

        private HashSet<uint> shownBetaFeedbacks = new HashSet<uint>();
        private Dictionary<uint, float> soundVolBeforeFade = new Dictionary<uint, float>();
        private Dictionary<uint, float> musicVolBeforeFade = new Dictionary<uint, float>();

        private SpriteBatch batch;

        /// <summary>
        /// Remaining fade time in seconds. It is shared by the fade-in of LEVEL_BEGIN and the
        /// fade-out of LEVEL_END, and each state sets its own start value in NextState.
        /// </summary>
        private float fadein_ttl;

        /// <summary>
        /// Optional spotlight with the id "LevelStartSpot". On non-intro levels it is ramped from
        /// zero up to the intensities stored in the two fields below.
        /// </summary>
        private LightEntity fadeInLight;

        private float fadeInLightTargetIntensity;

        private float fadeInLightTargetSpecularIntensity;

        public IngameState State { get; private set; }

        public uint LevelIndex { get; private set; }

        /// <summary>
        /// Completion screen of the last finished level. It is null when nothing is to be shown,
        /// and is dropped once its display time is over or when ClearLevel runs.
        /// </summary>
        private volatile StatsToRender statsToRender = null;

        /// <summary>
        /// Set by the trial-mode branch of NextState and consumed by the next Update, which then
        /// switches the game to the menu.
        /// </summary>
        private bool transferToMenu = false;

        #endregion

        /// <summary>
        /// Assigns the initial state directly, without running any NextState side effects.
        /// LevelIndex starts as NOT_A_SCENE, so the first LEVEL_BEGIN always loads levelIndex from
        /// scratch.
        /// </summary>
        public LevelStateManager(GameStateManager dad, uint levelIndex, IngameState initialState = IngameState.NONE)
        {
            GameStateManager = dad;
            State = initialState;
            nextLevel = levelIndex;
            LevelIndex = NOT_A_SCENE;

            // Uses the sprite batch owned by the GameStateManager; this class only calls Begin and
            // End on it inside Draw.
            batch = GameStateManager.Batch;
        }

        /// <summary>
        ///     Causes the scene to be restarted in the next frame
        /// </summary>
        public void RestartLevelNextFrame()
        {
            // Update consumes this flag by calling NextState(LEVEL_BEGIN). If the level and its
            // scene are unchanged, that resets the scene in place instead of reloading it, unless
            // it is the intro level.
            shouldRestart = true;
        }

        /// <summary>
        /// Removes the scene immediately rather than on the next frame. Resetting LevelIndex forces
        /// the next LEVEL_BEGIN to load nextLevel anew, and the pending completion screen is
        /// discarded.
        /// </summary>
        public void ClearLevel()
        {
            GameManager.SetScene(null);
            LevelIndex = NOT_A_SCENE;

            this.statsToRender = null;
        }

        /// <summary>
        ///     Sets the next level index to load (WARNING: if direct [re]start is requested, call RequestLevelRestart first!)
        /// </summary>
        /// <param name="_nextLevel">the level index. use NOT_A_SCENE to unload the current scene on the next state transition</param>
        public void SetNextLevelIndex(uint _nextLevel)
        {
            // Only stores the index. Nothing is loaded until the next transition into LEVEL_BEGIN
            // reads nextLevel.
            nextLevel = _nextLevel;
        }

        /// <summary>
        ///     Tries to set the state of the internal level state machine
        /// </summary>
        /// <param name="state">the requested level state</param>
        public void NextState(IngameState state)
        {
            // Requests for the current state are ignored, except LEVEL_BEGIN, which can be
            // re-entered to restart the level.
            if (state == State && state != IngameState.LEVEL_BEGIN)
                return;

            // In trial mode, finishing the scene with index LastTrialLevelIndex sets State without
            // calling OnLevelFinished or setting a fade time. Update then moves to the menu on the
            // next frame.
            if (GameManager.IsTrialMode && state == IngameState.LEVEL_END &&
                GameManager.Scene.Index == LastTrialLevelIndex)
            {
                State = IngameState.LEVEL_END;
                transferToMenu = true;
                return;
            }

            var oldState = State;

            switch (State)
            {
                case IngameState.NONE:
                    break;
                case IngameState.LEVEL_BEGIN:
                    break;

                case IngameState.LEVEL:
                    break;

                case IngameState.LEVEL_END:
                    break;
            }

            // State is assigned before the side effects below run. If the credits branch returns
            // early, State is therefore left at LEVEL_BEGIN.
            State = state;

            // HERE COMES THE UGLY PART

            if (state == IngameState.LEVEL_BEGIN && nextLevel == 0x10000)
            {
                // A nextLevel value of 0x10000 loads no level. The "credits" song starts and the
                // GameStateManager switches to the CREDITS state.
                GameManager.MusicManager.StartSong("credits", false);
                GameStateManager.NextState(GameState.CREDITS);
                return;
            }

            switch (state)
            {
                // The scene is not removed here. Update clears it and resets LevelIndex at the
                // start of the next frame.
                case IngameState.NONE:

                    shouldKillScene = true; // clean up next frame rendering
                    break;

                case IngameState.LEVEL_BEGIN:
                    FluidScene scene;
                    // Decides between a full load and an in-place reset. For example, restarting
                    // level 5 while its scene is loaded takes the reset branch, while moving from
                    // 5 to 6 loads. The intro level, LevelIndices[0], is always loaded fresh.
                    if (LevelIndex != nextLevel || GameManager.Scene == null ||
                        LevelIndex == GameManager.LevelPackMgr.LevelIndices[0])
                    {
                        LevelIndex = nextLevel;
                        scene = FluidScene.LoadScene(nextLevel);
                        GameManager.SetScene(scene);
                        GameManager.TimepadPaused = false;
                        // Clears any pending kill from an earlier NONE transition. Without this,
                        // the next Update would remove the scene that was just loaded.
                        shouldKillScene = false;

                        if (LevelIndex == GameManager.LevelPackMgr.LevelIndices[0])
                        {
                            // The intro fades in over 9 s. Its blur layer is timed for 9 × 1.2 =
                            // 10.8 s, so it runs past the end of the fade-in.
                            fadein_ttl = LEVEL_FADE_IN_TIME_INTRO;
                            GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(EffectLayer.Blur,
                                new TimedPostEffectLayer(1, LEVEL_FADE_IN_TIME_INTRO * 1.2f, false, true, true));
                        }
                        else
                        {
                            fadein_ttl = LEVEL_FADE_IN_TIME;
                        }
                    }
                    else
                    {
                        // The same level with a live scene is reset instead of reloaded, and it
                        // gets the normal 1 s fade-in.
                        GameManager.Scene.ResetSceneNow();
                        fadein_ttl = LEVEL_FADE_IN_TIME;
                    }
                    GameManager.TimepadPaused = false;

                    // inject this into the levelup entity (used to ask the exit-marker whether it's filled    - -must reset every level load!!)
                    if (GameManager.Scene.ContainsEntityId("$$LevelUpMagic$$"))
                    {
                        // The as-cast gives null if the entity is not a LevelUpEntity. The
                        // assertion only runs in debug builds.
                        var lvlUpMaybe = GameManager.Scene.GetFirstEntityWithId("$$LevelUpMagic$$") as LevelUpEntity;
                        Debug.Assert(lvlUpMaybe != null);
                        // Injection must be repeated on every LEVEL_BEGIN, because both a freshly
                        // loaded scene and a reset scene need the reference again.
                        lvlUpMaybe.InjectLevelStateManager(this);
                        GameStateManager.Logger.LogInformation("levelstatemanager: injected into levelup-entity");
                    }
                    else
                    {
                        GameStateManager.Logger.LogError("levelstatemanager", "nextstate",
                            "failed to find LevelUpEntity in level");
                    }
                    // give the player the combination spot light the the gamestatemanager for isawesome check - must reset every level load!!!
                    var player = GameManager.Scene.CurrentPlayer;
                    if (player != null)
                    {
                        // The player only gets the GameStateManager if the scene has a current
                        // player; otherwise just an error is logged.
                        player.InjectGameStateManager(GameStateManager);
                        GameStateManager.Logger.LogInformation(
                            "levelstatemanager: injected gamestatemanager into player-entity");
                    }
                    else
                    {
                        GameStateManager.Logger.LogError("levelstatemanager", "nextstate",
                            "failed to find PlayerEntity in level");
                    }

                    GameManager.GameLogic.ActiveLevel.SetGameStateManager(GameStateManager);


                    // The spotlight ramp is set up only for non-intro levels. The intro instead
                    // relies on its long blur and black overlay.
                    if (LevelIndex != GameManager.LevelPackMgr.LevelIndices[0])
                    {
                        // lights will fade in from nothing - save final state
                        fadeInLight = null;

                        Entity untypedFadeInLight;
                        if (GameManager.Scene.TryGetFirstEntityWithId("LevelStartSpot", out untypedFadeInLight))
                        {
                            // Only a SpotLightEntity is accepted. Any other entity with that id
                            // leaves fadeInLight null, and no light ramp happens.
                            LightEntity maybeLate = untypedFadeInLight as SpotLightEntity;
                            if (maybeLate != null)
                            {
                                fadeInLight = maybeLate;
                                // Stores the level's authored intensities as the targets, because
                                // Update overwrites the light's intensities with scaled values
                                // during the fade.
                                fadeInLightTargetIntensity = maybeLate.Intensity;
                                fadeInLightTargetSpecularIntensity = maybeLate.SpecularIntensity;

                                // these are around to be used for spawn animations ingame -> for level start, override it
                                fadeInLight.UnaffectedByLightScale = true;
                            }
                        }
                    }


                    break;

                case IngameState.LEVEL:
                    break;

                case IngameState.LEVEL_END:
                    // Runs once per level end, since a repeated LEVEL_END request is dropped by
                    // the same-state guard at the top.
                    GameManager.OnLevelFinished();
                    if (nextLevel == 0x10000)
                    {
                        // Going to the credits (0x10000) fades out over 5 s; every other
                        // transition fades out over 0.4 s.
                        fadein_ttl = LEVEL_FADE_OUT_TIME_OUTRO;
                    }
                    else
                    {
                        fadein_ttl = LEVEL_FADE_OUT_TIME;
                    }
                    break;
            }
        }

        public void Update(float time)
        {
            // The menu switch takes the whole frame; the kill, restart and fade handling below is
            // skipped until the next Update.
            if (transferToMenu)
            {
                transferToMenu = false;
                GameStateManager.NextState(GameState.MENU);
            }
            else
            {
                // The kill is handled before the restart. Because LevelIndex becomes NOT_A_SCENE,
                // a restart in the same frame then loads a fresh scene instead of resetting one.
                if (shouldKillScene)
                {
                    GameManager.SetScene(null);
                    LevelIndex = NOT_A_SCENE;
                    shouldKillScene = false;
                }
                if (shouldRestart)
                {
                    // The flag is cleared after NextState, so the restart runs exactly once per
                    // request.
                    NextState(IngameState.LEVEL_BEGIN);
                    shouldRestart = false;
                }

                switch (State)
                {
                    case IngameState.LEVEL_BEGIN:

                        fadein_ttl -= time;

                        // Once the countdown passes zero, the global light, audio factor and
                        // spotlight are set to their final values. This means the fade always ends
                        // at exactly full strength before LEVEL starts.
                        if (fadein_ttl < 0)
                        {
                            GameManager.PhysicsEnabled = true;
                            GameManager.Renderer.Lighting.GlobalLightScale = 1;
                            GameManager.FadeInAudioVolumeFactor = 1;
                            if (fadeInLight != null)
                            {
                                fadeInLight.Intensity = fadeInLightTargetIntensity;
                                fadeInLight.SpecularIntensity = fadeInLightTargetSpecularIntensity;
                            }

                            NextState(IngameState.LEVEL);
                        }
                        else
                        {
                            // Physics runs during the fade-in too, not only after LEVEL begins.
                            GameManager.PhysicsEnabled = true;

                            // Always divides by the 1 s normal fade time. For example, 0.25 s left
                            // gives 0.75. On the intro, 9 s left gives 1 − 9 = −8, clamped to 0,
                            // so its global light and audio ramp only in the final second.
                            var fadeInFactor = Math.Max(0, 1 - fadein_ttl / LEVEL_FADE_IN_TIME);
                            GameManager.Renderer.Lighting.GlobalLightScale = fadeInFactor;
                            GameManager.FadeInAudioVolumeFactor = fadeInFactor;

                            if (fadeInLight != null)
                            {
                                if (fadein_ttl > 0)
                                {
                                    // The spotlight uses the real duration of the current fade.
                                    // With 0.5 s of a 1 s fade left, it shines at half of its
                                    // target intensity.
                                    float fadeInLightFactor = 1 - fadein_ttl / (LevelIndex == GameManager.LevelPackMgr.LevelIndices[0] ? LEVEL_FADE_IN_TIME_INTRO : LEVEL_FADE_IN_TIME);

                                    fadeInLight.Intensity = fadeInLightTargetIntensity * fadeInLightFactor;
                                    fadeInLight.SpecularIntensity = fadeInLightTargetSpecularIntensity * fadeInLightFactor;
                                }
                                else
                                {
                                    // Only reached when fadein_ttl is exactly 0, because values
                                    // below 0 take the finishing branch above.
                                    fadeInLight.Intensity = 0;
                                    fadeInLight.SpecularIntensity = 0;
                                }
                            }

                            // Blur falls linearly from 1 at the start of the fade to 0 at its end.
                            // For example, 4.5 s left on the 9 s intro gives 0.5.
                            var blurFactor = fadein_ttl / (LevelIndex == GameManager.LevelPackMgr.LevelIndices[0] ? LEVEL_FADE_IN_TIME_INTRO : LEVEL_FADE_IN_TIME);

                            GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Blur, blurFactor);
                        }

                        break;
                    case IngameState.LEVEL:
                        break;
                    case IngameState.LEVEL_END:
                        // Called every frame during LEVEL_END, but only the first call for a given
                        // level creates the completion screen.
                        RequestStatisticsDraw(GameManager.Scene.Index);

                        fadein_ttl -= time;

                        // The next level is only requested after the fade-out has fully finished.
                        if (fadein_ttl < 0)
                        {
                            // level end was here earlier too, which led to changed levelup information while fading
                            // now resetting level ingame and control may be lost, so this is not a problem
                            GameManager.GameLogic.ActiveLevel.OnEndLevel();
                            // Goes through the usual LEVEL_BEGIN logic: nextLevel is loaded, the
                            // same level is reset, or the credits start for 0x10000.
                            NextState(IngameState.LEVEL_BEGIN);
                        }
                        else
                        {
                            // Rises from 0 to 1 as the fade-out runs. For example, 0.1 s left of
                            // 0.4 s gives 1 − 0.25 = 0.75 blur.
                            var fadeOutFactor = 1 - fadein_ttl /
                                                (nextLevel == 0x10000 ? LEVEL_FADE_OUT_TIME_OUTRO : LEVEL_FADE_OUT_TIME);

                            var blurFactor = fadeOutFactor;

                            GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Blur, blurFactor);
                        }

                        break;
                }
            }
        }

        public void Draw(float dt)
        {
            var viewport = GameManager.Renderer.GraphicsDevice.Viewport;

            switch (State)
            {
                case IngameState.LEVEL_BEGIN:

                    // fade in from black

                    var beginFadeInTime = 0.1f;

                    // No overlay is drawn in the last 0.1 s of the fade-in, or after the countdown
                    // has run out.
                    if (fadein_ttl > beginFadeInTime)
                    {
                        // On a normal level the alpha is (ttl − 0.1) / 0.1, which is 9 at 1 s
                        // left, 1 at 0.2 s and 0 at 0.1 s. The intro uses ttl × 1.2 / 9, which is
                        // 1.2 at the start and 1 at 7.5 s left.
                        float fac = LevelIndex == GameManager.LevelPackMgr.LevelIndices[0]
                            ? fadein_ttl * 1.2f / LEVEL_FADE_IN_TIME_INTRO
                            : (fadein_ttl - beginFadeInTime) / beginFadeInTime;

                        batch.Begin(SpriteSortMode.BackToFront, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp,
                            DepthStencilState.None, RasterizerState.CullNone);
                        batch.Draw(GameStateManager.BlackTex,
                            new Rectangle(0, 0, viewport.Width, viewport.Height),
                            new Color(0, 0, 0, fac));
                        // The completion screen of the previous level is drawn in the same batch
                        // as the black overlay, so it stays visible while the new level fades in.
                        if (ShouldDrawLastLeveLStats())
                        {
                            DrawLastLevelStats(dt, viewport, batch);
                        }
                        batch.End();
                    }

                    break;

                case IngameState.LEVEL:
                    // During play, the batch is only opened when there is a completion screen left
                    // to draw.
                    if (ShouldDrawLastLeveLStats())
                    {
                        batch.Begin(SpriteSortMode.BackToFront, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp,
                            DepthStencilState.None, RasterizerState.CullNone);
                        DrawLastLevelStats(dt, viewport, batch);
                        batch.End();
                    }
                    break;

                case IngameState.LEVEL_END:
                    batch.Begin(SpriteSortMode.BackToFront, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp,
                        DepthStencilState.None, RasterizerState.CullNone);
                    // The overlay alpha rises from 0 to 1 over the fade-out, using the same
                    // duration choice as Update.
                    batch.Draw(GameStateManager.BlackTex, new Rectangle(0, 0, viewport.Width, viewport.Height),
                        new Color(0, 0, 0, 1 - fadein_ttl / (nextLevel == 0x10000 ? LEVEL_FADE_OUT_TIME_OUTRO : LEVEL_FADE_OUT_TIME)));
                    if (ShouldDrawLastLeveLStats())
                    {
                        DrawLastLevelStats(dt, viewport, batch);
                    }
                    batch.End();
                    break;
            }
        }

        /// <summary>
        /// Must only be called when ShouldDrawLastLeveLStats is true. Once the display time is
        /// over, the screen is dropped without drawing a final frame.
        /// </summary>
        private void DrawLastLevelStats(float dt, Viewport vp, SpriteBatch batch)
        {
            Debug.Assert(statsToRender != null);
            if (statsToRender.timeOver())
            {
                statsToRender = null;
                return;
            }
            statsToRender.Draw(dt, vp, batch);
        }

        private bool ShouldDrawLastLeveLStats()
        {
            return statsToRender != null;
        }

        private void RequestStatisticsDraw(uint levelIndex)
        {
            // A screen for the same level is kept, so its animation is not restarted each frame. A
            // screen for a different level is replaced.
            if (statsToRender != null && statsToRender.levelIndex == levelIndex) return;

            statsToRender = new StatsToRender(levelIndex);
        }

        /// <summary>
        /// Classification of a completion row: GREEN means met in this run, GRAY means met only in
        /// the best run, RED means not met.
        /// </summary>
        public enum DrawColor
        {
            GREEN,
            GRAY,
            RED
        }
        /// <summary>
        /// Builds the completion rows and the one-to-three-star rating from this run, the best run
        /// and the level's target statistics. It then animates them against its own clock, which
        /// advances with each Draw call.
        /// </summary>
        private class StatsToRender
        {
            #region draw parameters ( x,y position, margins, ...)

            /// <summary>
            /// Screen position in pixels of the icon column and text block.
            /// </summary>
            private const float X_OFF = 40f;
            private const float Y_OFF = 40f;

            /// <summary>
            /// duration, that the text needs to reach full alpha value
            /// </summary>
            private readonly float INITIALWAIT = 3.5f;

            /// <summary>
            /// Seconds between the peaks of two successive completion rows. Half of it (2.5 s) is
            /// also the length of each fade.
            /// </summary>
            private readonly float TIME_PER_STAT = 5f;
            /// <summary>
            /// Once aliveTime exceeds this, timeOver reports true and the owner discards the
            /// object.
            /// </summary>
            private readonly float maxTimeToDisplay;
            private float aliveTime = 0f;

            #endregion
            #region messages and icons, that need to be displayed

            /// <summary>
            /// Moment, in seconds of aliveTime, at which the heading text is fully visible.
            /// </summary>
            private readonly float SCORE_TEXT_VISIBLE_AT;
            private readonly string scoreText;
            /// <summary>
            /// Used by RequestStatisticsDraw to tell whether a screen already belongs to the level
            /// being requested.
            /// </summary>
            public readonly uint levelIndex;

            #endregion
            public StatsToRender(uint levelIndex)
            {
                string levelName;
                try
                {
                    // If the header lookup throws, the exception is printed and a fixed fallback
                    // name is used, so the heading can still be built.
                    levelName = GameManager.LevelPackMgr.LevelHeaders[levelIndex].Name;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    levelName = "UNBEKANNT";
                }
                scoreText = "Completed \"" + levelName + "\":";
                // The measured width of the heading places the stars directly to the right of it.
                scoreTextSize = midFont.MeasureString(scoreText);
                this.levelIndex = levelIndex;

                var bestRun = GameManager.LevelPackMgr.GetLevelBestStatistics(levelIndex);
                LevelPlayStatistics thisRun = GameManager.LastSceneStats;
                // If there are no last-run statistics, or they belong to another level, the best
                // run is compared with itself.
                if (thisRun == null || thisRun.LevelIndex != levelIndex) thisRun = bestRun; // should not happen, but may fail (this case points at a bug)
                // The target values that every row below is judged against.
                var bestPossibleStats = GameManager.LevelPackMgr.GetLevelHeader(levelIndex).BestPossibleStatistics;

                // 1. completed in this time
                bool checkTime = (bestRun.LevelPlayTime < bestPossibleStats.LevelPlayTime);
                // Two time values count as equal if they differ by less than 0.00001 s.
                // notCompletedTime is true when this run beat the target time.
                bool newHighscoreInTime = checkTime && Math.Abs(thisRun.LevelPlayTime - bestRun.LevelPlayTime) < 0.00001f;
                bool notCompletedTime = thisRun.LevelPlayTime < bestPossibleStats.LevelPlayTime;
                bool samehighscoreInTime = Math.Abs(thisRun.LevelPlayTime - bestRun.LevelPlayTime) < 0.00001f;

                // The branches are checked in this order. First, this run is the best and beat the
                // target (green). Then this run beat the target (green). Then only the best run
                // did (gray). Then this run equals a best that missed the target (red). Otherwise
                // the row is red.
                if (newHighscoreInTime)
                {
                    statNames.Add("Completed in " + (int)bestPossibleStats.LevelPlayTime + "s (Your time: " +
                                  thisRun.LevelPlayTime.ToString("0.00") + "s - new highscore!)");
                    completed.Add(true);
                    completedCol.Add(DrawColor.GREEN);
                }
                else if (notCompletedTime)
                {
                    statNames.Add("Completed in " + (int)bestPossibleStats.LevelPlayTime + "s (Your time: " +
                                  thisRun.LevelPlayTime.ToString("0.00") + "s - your best: " +
                                  bestRun.LevelPlayTime.ToString("0.00") + "s)");
                    completed.Add(true);
                    completedCol.Add(DrawColor.GREEN);
                }
                else if (checkTime)
                {
                    // Gray case: the best run beat the target time, but this run did not.
                    statNames.Add("Completed in " + (int)bestPossibleStats.LevelPlayTime + "s (Your time: " +
                                  thisRun.LevelPlayTime.ToString("0.00") + "s - your best: " +
                                  bestRun.LevelPlayTime.ToString("0.00") + "s)");
                    completed.Add(true);
                    completedCol.Add(DrawColor.GRAY);
                }
                else if (samehighscoreInTime)
                {// dont know, if this may cause any problems, but it shouldnt
                    // This run matched the best time, but the best time did not beat the target,
                    // so the row is red despite its highscore wording.
                    statNames.Add("Completed in " + (int)bestPossibleStats.LevelPlayTime + "s (Your time: " +
                                  thisRun.LevelPlayTime.ToString("0.00") + "s - new highscore!)");
                    completed.Add(false);
                    completedCol.Add(DrawColor.RED);
                }

                else
                {
                    // Neither this run nor the best run beat the target time.
                    statNames.Add("Completed in " + (int)bestPossibleStats.LevelPlayTime + "s (Your time: " +
                                  thisRun.LevelPlayTime.ToString("0.00") + "s - your best: " +
                                  bestRun.LevelPlayTime.ToString("0.00") + "s)");
                    completed.Add(false);
                    completedCol.Add(DrawColor.RED);
                }

                // 2. No time-reverse
                bool checkReverse = bestRun.TimeReverseTime < 0.001f;
                // A time-reverse duration under 0.001 s counts as no reverse used.
                bool noReverseThisRun = thisRun.TimeReverseTime < 0.001f;

                bool reverse = noReverseThisRun;

                // The row is green for this run, gray if only the best run avoided reversing, and
                // red otherwise.
                if (reverse)
                {
                    statNames.Add("No time reverse used");
                    completed.Add(true);
                    completedCol.Add(DrawColor.GREEN);
                }
                else
                {
                    if (checkReverse)
                    {
                        statNames.Add("No time reverse used (previously)");
                        completed.Add(true);
                        completedCol.Add(DrawColor.GRAY);
                    }
                    else
                    {
                        statNames.Add("No time reverse used");
                        completed.Add(false);
                        completedCol.Add(DrawColor.RED);
                    }
                }

                // 3. completed without dying
                bool checkComplDying = bestRun.Deaths == 0;
                // Zero deaths in a run meets this condition.
                bool noDying = thisRun.Deaths == 0;

                bool compWithoutDying = noDying;

                // Same green, gray and red scheme as the time-reverse row, based on death counts.
                if (compWithoutDying)
                {
                    statNames.Add("Completed without dying");
                    completed.Add(true);
                    completedCol.Add(DrawColor.GREEN);
                }
                else
                {
                    if (checkComplDying)
                    {
                        statNames.Add("Completed without dying (previously)");
                        completed.Add(true);
                        completedCol.Add(DrawColor.GRAY);
                    }
                    else
                    {
                        statNames.Add("Completed without dying");
                        completed.Add(false);
                        completedCol.Add(DrawColor.RED);
                    }
                }
                // The gravi-bubble row is only added when the target allows at least one anchored
                // shot.
                if (bestPossibleStats.GraviShotsAnchored > 0)
                {
                    // 4. less than x gravishots used
                    bool gravishotsThisRun = thisRun.GraviShotsAnchored <= bestPossibleStats.GraviShotsAnchored;
                    // Reaching the limit exactly still counts. For example, a target of 2 is met
                    // by 2 shots but not by 3.
                    bool gravishotsBest = bestRun.GraviShotsAnchored <= bestPossibleStats.GraviShotsAnchored;

                    statNames.Add("At most " + bestPossibleStats.GraviShotsAnchored + " gravi-bubbles used. You used " +
                                  thisRun.GraviShotsAnchored + " (Your best: " + bestRun.GraviShotsAnchored + ")");
                    // The text is the same for every color; only the flag and color depend on this
                    // run and the best run.
                    if (gravishotsThisRun)
                    {
                        completed.Add(true);
                        completedCol.Add(DrawColor.GREEN);
                    }
                    else
                    {
                        if (gravishotsBest)
                        {
                            completed.Add(true);
                            completedCol.Add(DrawColor.GRAY);
                        }
                        else
                        {
                            completed.Add(false);
                            completedCol.Add(DrawColor.RED);
                        }
                    }
                }

                // The building-block row is only added when the level has collectable blocks.
                if (bestPossibleStats.CollectableBuildBlocks.Count > 0)
                {
                    // 5. all buildBlocks found
                    bool allBuildBlocksThis = thisRun.CollectedBuildBlocks.Count == bestPossibleStats.CollectableBuildBlocks.Count;
                    // Only a count equal to the number of collectable blocks counts as all
                    // collected.
                    bool allBuildBlocksBest = bestRun.CollectedBuildBlocks.Count == bestPossibleStats.CollectableBuildBlocks.Count;

                    // A level with a single block gets the shorter "One building block" wording in
                    // every branch.
                    if (allBuildBlocksThis)
                    {
                        if (bestPossibleStats.CollectableBuildBlocks.Count == 1)
                        {
                            statNames.Add("One building block collected");
                        }
                        else
                        {
                            statNames.Add("Collected all " + bestPossibleStats.CollectableBuildBlocks.Count +
                                          " building blocks.");
                        }
                        completed.Add(true);
                        completedCol.Add(DrawColor.GREEN);
                    }
                    else
                    {
                        // Gray when only the best run collected every block.
                        if (allBuildBlocksBest)
                        {
                            if (bestPossibleStats.CollectableBuildBlocks.Count == 1)
                            {
                                statNames.Add("One building block collected (previously)");
                                completed.Add(true);
                                completedCol.Add(DrawColor.GRAY);
                            }
                            else
                            {
                                statNames.Add("All " + bestPossibleStats.CollectableBuildBlocks.Count +
                                              " building blocks collected. You collected " +
                                              thisRun.CollectedBuildBlocks.Count + " (previously you collected all)");
                                completed.Add(true);
                                completedCol.Add(DrawColor.GRAY);
                            }
                        }
                        else
                        {
                            if (bestPossibleStats.CollectableBuildBlocks.Count == 1)
                            {
                                statNames.Add("One building block collected");
                                completed.Add(false);
                                completedCol.Add(DrawColor.RED);
                            }
                            else
                            {
                                statNames.Add("All " + bestPossibleStats.CollectableBuildBlocks.Count +
                                              " building blocks collected. You collected " +
                                              thisRun.CollectedBuildBlocks.Count + " (Your best: " +
                                              bestRun.CollectedBuildBlocks.Count + ")");
                                completed.Add(false);
                                completedCol.Add(DrawColor.RED);
                            }
                        }
                    }
                }

                // 6. All paintings found
                if (bestPossibleStats.HiddenPaintingsToFind.Count > 0)
                {
                    // The paintings row only checks whether all hidden paintings were found.
                    bool allPaintingsBest = bestRun.HiddenPaintingsFound.Count == bestPossibleStats.HiddenPaintingsToFind.Count;
                    bool allPaintingThis = thisRun.HiddenPaintingsFound.Count == bestPossibleStats.HiddenPaintingsToFind.Count;

                    // Same green, gray and red scheme as the other optional rows.
                    if (allPaintingThis)
                    {
                        statNames.Add("Hidden painting found");
                        completed.Add(true);
                        completedCol.Add(DrawColor.GREEN);
                    }
                    else
                    {
                        if (allPaintingsBest)
                        {
                            statNames.Add("Hidden painting found (was completed before)");
                            completed.Add(true);
                            completedCol.Add(DrawColor.GRAY);
                        }
                        else
                        {
                            statNames.Add("Hidden painting found");
                            completed.Add(false);
                            completedCol.Add(DrawColor.RED);
                        }
                    }
                }

                // 7. stars
                var increment = 1d / Math.Max(1, statNames.Count + 1); // one is always true
                // The score starts with one extra always-met slot, and each row flagged true,
                // green or gray, adds one more slot. For example, with 3 rows of which 2 are met,
                // each slot is 1/4, giving 0.25 + 0.5 = 0.75.
                double containChecksToDraw = 0;

                containChecksToDraw += increment; // completed in this time, always true

                foreach (var b in completed)
                {
                    if (b) containChecksToDraw += increment;
                }

                starsToDraw[0] = starFull;
                // The first star is always full. The second needs a score above 0.599 and the
                // third above 0.999, so all slots are needed and a sum that reaches 1 only up to
                // rounding still counts. The example score of 0.75 gives two stars.
                starsToDraw[1] = containChecksToDraw > 0.599 ? starFull : starEmpty;
                starsToDraw[2] = containChecksToDraw > 0.999 ? starFull : starEmpty;

                soundToPlay[0] = SoundManager.GeneralSound.Score_1;
                // Each star gets its own sound. An empty second star plays the failure sound.
                soundToPlay[1] = starsToDraw[1] == starFull
                    ? SoundManager.GeneralSound.Score_2
                    : SoundManager.GeneralSound.Score_Failure;
                // If the second star is full but the third is empty, the third plays the failure
                // sound; in all other cases it plays Score_3.
                soundToPlay[2] = (starsToDraw[1] == starFull && starsToDraw[2] != starFull)
                    ? SoundManager.GeneralSound.Score_Failure
                    : SoundManager.GeneralSound.Score_3;

                // Without a second star the third star cannot be full either. Its sound is then
                // marked as played, so only two sounds are heard.
                if (starsToDraw[1] != starFull)
                {
                    soundPlayed[2] = true;
                }

                #region set up font and soundeffect time

                // One alpha value and one peak time per row. The time, reverse and death rows are
                // always added, so there are at least three.
                statAlpha = new float[completed.Count];
                statFullyVisibleAtTime = new float[completed.Count];

                // Every other time below builds on this 3.5 s heading peak.
                SCORE_TEXT_VISIBLE_AT = INITIALWAIT;
                // visible times for each element
                starFullyVisibleAt = new float[3];
                star_Y_Offset = new float[3];
                starAlpha = new float[3];
                for (int i = 0; i < 3; i++)
                {
                    // The stars peak one second apart after the heading, at 4.5, 5.5 and 6.5 s.
                    starFullyVisibleAt[i] = SCORE_TEXT_VISIBLE_AT + (i + 1) * (TIME_PER_STAT / 5f);
                }
                for (int i = 0; i < completed.Count; i++)
                {
                    // Rows peak 5 s after the last star and 5 s apart, at 11.5, 16.5, 21.5 s and
                    // so on.
                    statFullyVisibleAtTime[i] = starFullyVisibleAt[2] + TIME_PER_STAT / 2 + i * TIME_PER_STAT +
                                                TIME_PER_STAT / 2;
                }
                // The screen is kept 5 s after the last row's peak. With three rows that is 26.5
                // s.
                maxTimeToDisplay = statFullyVisibleAtTime[statFullyVisibleAtTime.Length - 1] + 5f;

                #endregion
            }

            #region draw properties

            /// <summary>
            /// this list contains the name of each achievement, that needs to be displayed
            /// </summary>
            private List<String> statNames = new List<string>();

            /// <summary>
            /// this list contains the information, if the achievement is new (green) or it it was completed before (grey) or not completed yet(red)
            /// </summary>
            private List<bool> completed = new List<bool>(); // green if true, red if false

            /// <summary>
            /// Parallel to statNames and completed: entry i of each list describes the same row.
            /// </summary>
            private List<DrawColor> completedCol = new List<DrawColor>();

            /// <summary>
            /// this array stores, how "visible" a celebration message is. this is done via an alpha value between 0 and 1
            /// </summary>
            private float[] statAlpha; // fade in effect variable

            /// <summary>
            /// this array stores at which time the achievement row is displayed.
            ///
            /// to be able to fade in the icon and message text, the text has to be shown nearly at the end if the x'th achievement is displayed.
            /// fading-in is done automatically based on the intensity of the red icon (which is displayed first)
            /// </summary>
            private float[] statFullyVisibleAtTime;

            /// <summary>
            /// each star needs to be shown individually once, so this is the time, where each star is displayed fully
            /// </summary>
            private float[] starFullyVisibleAt;

            /// <summary>
            /// to be able to fade-in the scoreText (in the beginning), this alpha value is used
            /// </summary>
            private float scoreTextAlpha;

            /// <summary>
            /// this array stores which star-texture needs to be displayed
            /// </summary>
            private Texture2D[] starsToDraw = new Texture2D[3];

            /// <summary>
            /// when the star icons are displayed, there needs to be a sound effect to celebrate
            /// </summary>
            private SoundManager.GeneralSound[] soundToPlay = new SoundManager.GeneralSound[3];

            /// <summary>
            /// to ensure, that the icon appears, after the sound and the icon collected an alpha value, this variable
            /// checks when to start fading in and there needs to be a time to play the sound
            /// </summary>
            private bool[] soundPlayed = new bool[3];

            /// <summary>
            /// same like statAlpha, just for stars
            /// </summary>
            private float[] starAlpha;

            /// <summary>
            /// to make the star colliding to screen bottom like in candy crush, an offset is needed
            /// </summary>
            private float[] star_Y_Offset;

            /// <summary>
            /// contains the size of the text with the measure command -   to align the text.
            /// </summary>
            private Vector2 scoreTextSize;

            #endregion

            #region methods
            /// <summary>
            /// Advances the clock by dt and updates every alpha from it. It then plays any star
            /// sound that is due and draws all rows at the same spot, so each row appears and
            /// disappears in turn. Finally it draws the heading and the stars.
            /// </summary>
            internal void Draw(float dt, Viewport vp, SpriteBatch batch)
            {
                aliveTime += dt;
                // t_cfs is the half-width of each fade window, 2.5 s. The factor 5 sharpens the
                // tanh curve.
                float t_cfs = TIME_PER_STAT * 0.5f;
                float bezierFactor = 5f;

                //draw achievements 
                for (int i = 0; i < completed.Count; i++)
                {
                    var deltaT = Math.Abs(aliveTime - statFullyVisibleAtTime[i]);
                    // Each row's alpha is a pulse around its peak: tanh((2.5 − |t − peak|) / 2.5 ×
                    // 5). It is 0 more than 2.5 s away, about 0.46 at 2.25 s away, about 0.99 at
                    // 1.25 s and nearly 1 at the peak.
                    statAlpha[i] = (float)Math.Tanh(Math.Max(t_cfs - deltaT, 0) / t_cfs * bezierFactor);
                }

                // draw text
                {
                    // The heading uses the same pulse around 3.5 s, so it is only visible between
                    // 1.0 and 6.0 s.
                    var deltaT = Math.Abs(aliveTime - SCORE_TEXT_VISIBLE_AT);
                    scoreTextAlpha = (float)Math.Tanh(Math.Max(t_cfs - deltaT, 0) / t_cfs * bezierFactor);
                }
                //draw stars
                for (int i = 0; i < 3; i++)
                {
                    var deltaT = Math.Abs(aliveTime - starFullyVisibleAt[i]);
                    var intern_alpha = (float)Math.Tanh(Math.Max(t_cfs - deltaT, 0) / t_cfs * bezierFactor);

                    // The star alpha goes through tanh a second time, so it saturates early. The
                    // star is drawn offset by (1 − alpha) × 60 pixels upward and drops into place.
                    // For example, an inner alpha of 0.1 gives about 0.46 alpha and a 32 px lift.
                    star_Y_Offset[i] = (1f - (float)Math.Tanh(intern_alpha * bezierFactor)) * 60;
                    starAlpha[i] = (float)Math.Tanh(intern_alpha * bezierFactor);
                }

                // sound
                for (int i = 0; i < 3; i++)
                {
                    // Each star sound fires once, as soon as its fade window opens 2.5 s before
                    // the star's peak.
                    if (aliveTime > starFullyVisibleAt[i] - t_cfs && !soundPlayed[i])
                    {
                        // The cue is placed at the current player's position and orientation, so
                        // the scene needs a current player while sounds are due.
                        GameManager.SoundManager.QuickStartGeneral3DCue(soundToPlay[i], GameManager.Scene.CurrentPlayer.Position,
                                                                    GameManager.Scene.CurrentPlayer.Forward,
                                                                    GameManager.Scene.CurrentPlayer.Up, 1f);
                        soundPlayed[i] = true;
                    }
                }

                // x-offset of message in relation to the icon
                int maxX_offset = 40;

                //draw state alive
                for (int i = 0; i < completed.Count; i++)
                {
                    Texture2D icon = null;
                    // Picks the row icon by color: icon_b for red, icon_minus for gray and icon_a
                    // for green.
                    switch (completedCol[i])
                    {
                        case DrawColor.RED:
                            icon = icon_b;
                            break;
                        case DrawColor.GRAY:
                            icon = icon_minus;
                            break;
                        case DrawColor.GREEN:
                            icon = icon_a;
                            break;
                    }

                    // actually, the colors should be the same. should be changed, when it becomes ugly

                    // this col contains the color, what red parts are shown with (name of statisttics)
                    // this alpha gets the fade-in-logic
                    var redCol = new Color(255, 204, 204, (int) (statAlpha[i] * 255)); // header bar color
                    // Light tints per color, with the row's pulse alpha scaled to 0–255.
                    var grayCol = new Color(245, 222, 179, (int) (statAlpha[i] * 255));
                    var greenCol = new Color(204, 255, 204, (int) (statAlpha[i] * 255));

                    // Every DrawColor value replaces this default in the switch below.
                    var fontcolor = Color.Red;
                    switch (completedCol[i])
                    {
                        case DrawColor.RED:
                            fontcolor = redCol;
                            break;
                        case DrawColor.GRAY:
                            fontcolor = grayCol;
                            break;
                        case DrawColor.GREEN:
                            fontcolor = greenCol;
                            break;
                    }

                    // bars (efect text)
                    batch.Draw(icon,
                               new Rectangle((int)X_OFF, (int)(Y_OFF) + 4, (int)(icon.Width * 0.8f),
                                             (int)(icon.Height * 0.8f)), new Color(new Vector4(1f, 1f, 1f, statAlpha[i])));

                    // achievement text
                    TextUtils.DrawShadowedString(batch, midFont, statNames[i], new Vector2(X_OFF + maxX_offset, Y_OFF), fontcolor);
                }
                // scoretext
                TextUtils.DrawShadowedString(batch, midFont, scoreText, new Vector2(X_OFF, (int)Y_OFF + 2), new Color(1f, 1f, 1f, scoreTextAlpha));

                float starScale = 0.35f;
                // The stars start 10 px to the right of the measured heading and are spaced by
                // their scaled width.
                float x = X_OFF + scoreTextSize.X + 10;
                for (int i = 0; i < starsToDraw.Length; i++)
                {
                    Texture2D star = starsToDraw[i];
                    // Each star's top edge is lifted by its current drop offset, so it slides down
                    // onto the heading line.
                    batch.Draw(star,
                               new Rectangle((int)x + (int)(i * star.Width * starScale), (int)(Y_OFF - star_Y_Offset[i]),
                                             (int)(star.Width * starScale), (int)(star.Height * starScale)),
                                             new Color(new Vector4(1f, 1f, 1f, starAlpha[i])));
                }
            }

            private void DrawStatistics()
            {

            }

            #endregion

            /// <summary>
            /// Restarts the display sequence by zeroing the clock that Draw advances. All fades,
            /// sounds not yet played and the end time are measured from this clock.
            /// </summary>
            internal void resetAliveTime()
            {
                aliveTime = 0f;
            }

            /// <summary>
            /// Only turns true after Draw has advanced aliveTime past maxTimeToDisplay;
            /// DrawLastLevelStats then discards this object.
            /// </summary>
            internal bool timeOver()
            {
                return aliveTime > maxTimeToDisplay;
            }
        }
    }
}
