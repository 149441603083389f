/*
 * Drives the game's top-level screen flow: the splash, beta info, logo, menu, credits and in-level
 * screens, and the moves between them. NextState is the only place the GameState property changes.
 * It first tears down the state being left and then sets up the new one, and it may call itself.
 * Update and Draw are called once per frame and dispatch on the current state. Several countdown
 * fields are shared between them. Some timers, such as the one for moving into a level, count
 * Update calls. Others, such as pauseTime, are only reduced in DrawGame. Scene loads are deferred
 * from NextState to the first Update of the new state, and the matching Draw paints black until
 * that load has run.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ProjectFluid;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
    /// <summary>
    /// Maintains the global/outermost game state, decides what "mode" the game is in; e.g., is it playing the logo, splash, menu, credits, paused in game, etc. 
    /// 
    /// All global/high-level game state should exist as part of this class or its member fields/classes.
    /// 
    /// </summary>
    public class GameStateManager
    {
        public readonly IInputManager InputManager;
        public readonly ProjFluidLogger Logger;

        /// <summary>
        /// The top-level (most global) state of the game, related to high-level game menus/etc.
        /// </summary>
        public GameState GameState { get; private set; }

        /// <summary>
        /// State for the ingame levels (e.g., "LEVEL_START", "AWAITING_END", etc).
        /// </summary>
        public LevelStateManager LevelState { get; private set; }

        /// <summary>
        /// Wraps InputManager. It is refreshed at the start of every Update that is not skipped by
        /// the level-begin countdown, so the Consume calls made later in that frame see that
        /// frame's input.
        /// </summary>
        public MenuInputManager MenuInputManager { get; private set; }

        /// <summary>
        /// Each screen object is created on entry to its state and set to null when that state is
        /// left. menu is the exception: it is replaced on entry to MENU or INGAME_PAUSED and only
        /// set to null when MENU_LEAVING is left.
        /// </summary>
        private Splash splash;
        private BetaInfo betasplash;
        private Logo2 logo;
        private Menu menu;

        public const float PAUSE_BLUR_FADE_IN_TIME = 3.0f;
        /// <summary>
        /// Seconds left in the pause blur or in-level splash fade. It is reduced only in DrawGame
        /// and is allowed to go below zero, which the splash uses to time the continue prompt.
        /// </summary>
        private float pauseTime = 0f;

        private Camera_PlayerView playerCam;

        //credits
        private int creditsPanel = 0;
        /// <summary>
        /// Starts at -1 when credits are entered, so the first UpdateCredits sees it below zero at
        /// once and moves to panel 0.
        /// </summary>
        private float creditsPanelTTL = 0;

        public const float CREDITS_PANEL_FIRST_TTL = 9.0f;
        public const float CREDITS_PANEL_TTL = 5.0f;

        public const int CREDITS_NUM_PANELS = 7;

        /// <summary>
        /// Image IDs handed to the credits projector, one per panel, indexed by creditsPanel from 0
        /// to 6. The array length must stay equal to CREDITS_NUM_PANELS.
        /// </summary>
        private static int[] CREDITS_PANELS = new int[] { 
            1, 
            2, 
            36, 
            3, 
            4, 
            5, 
            15 
        };


        //menu fade-in
        private bool menuFirstTime = true;
        public const float MENU_SCENE_FADE_IN_TIME = 3.5f;
        /// <summary>
        /// The black fade over the menu scene counts down from MENU_SCENE_FADE_IN_TIME only on the
        /// first menu entry. Later menu entries start at zero, so there is no fade.
        /// </summary>
        private float menuSceneFadeInTTL = 0f;
        /// <summary>
        /// Shared by MENU_LEAVING and INGAME_LEAVING. It counts down from MENU_FADE_TO_INGAME_TTL
        /// while desaturation and a black overlay ramp up, and the next state is entered once it
        /// drops below zero.
        /// </summary>
        private float ingameFadeOutTTL = 0f;
        public const float MENU_FADE_TO_INGAME_TTL = 1.0f;

        //clearing screen to black
        public readonly SpriteBatch Batch;
        /// <summary>
        /// A single opaque black texel, stretched over the viewport for every full-screen fade and
        /// clear in this class.
        /// </summary>
        public readonly Texture2D BlackTex;

        public const float MENU_PROJECTOR_FADE_IN_TIME = 6.0f;
        /// <summary>
        /// Once this drops below zero in MENU, UpdateMenu starts the menu projector if it is off.
        /// </summary>
        private float projectorTTL = 0f;
        /// <summary>
        /// Set on entering MENU. The first UpdateMenu loads the menu scene and music and then
        /// clears it. DrawMenu skips the scene and menu while it is set.
        /// </summary>
        private bool loadMenuScene = false;

        //ingame splash
        public const float INGAME_SPLASH_FADE_IN_TIME = 2.0f;
        public const float INGAME_SPLASH_STAY_TIME = 1.0f;

        /// <summary>
        /// When set, the next Draw paints the viewport black, skips all state drawing for that
        /// frame and clears the flag.
        /// </summary>
        private bool clearBlack = false;

        /// <summary>
        /// Overlay textures for INGAME_SPLASH. splashIndex picks one, clamped to the array bounds.
        /// </summary>
        private String[] splashNames = new String[] { 
            "splash_timepad",
            "splash_gravigun", 
            "splash_gravitilt",
            "splash_gravitilt2",
            "splash_thepit", 
            "splash_thedescent",

            "splash_grab"
        };
        /// <summary>
        /// Set to -1 when idle. Entering INGAME from outside the pause or splash states sets it to
        /// 2. Update then spends two frames only requesting black frames before starting the level.
        /// </summary>
        private int enterLevelBeginFrameCountdown = -1;

        /// <summary>
        /// LevelState must exist before the final NextState call, because the transition code reads
        /// and resets it. Batch and BlackTex need GameManager.Renderer to be ready.
        /// </summary>
        public GameStateManager(IInputManager _InputManager, ProjFluidLogger _Logger, GameState InitialState = GameState.SPLASH)
        {
            this.Logger = _Logger;
            this.InputManager = _InputManager;
            MenuInputManager = new MenuInputManager(InputManager);

            Batch = new SpriteBatch(GameManager.Renderer.GraphicsDevice);
            BlackTex = new Texture2D(GameManager.Renderer.GraphicsDevice, 1, 1);
            BlackTex.SetData<Color>(new Color[] { new Color(0f, 0f, 0f, 1f) });

            // Font for the "Press [Enter] to continue" prompt drawn over the in-level splash.
            font = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayLarge");

            // The level manager starts with the first level index and in IngameState.NONE.
            LevelState = new LevelStateManager(this, GameManager.LevelPackMgr.LevelIndices[0], IngameState.NONE);


            GameState = InitialState;

            GameState = GameState.NONE; // forces NextState to run the full transition into the initial state
            NextState(InitialState);
        }


        int splashIndex = 0;
        /// <summary>
        /// Only read when the INGAME_SPLASH overlay is drawn. Values outside 0 to
        /// splashNames.Length - 1 are clamped. For example, 9 selects index 6 and -2 selects index
        /// 0.
        /// </summary>
        public void SetNextSplashIndex(int index)
        {
            splashIndex = index;
        }

        public void SetNextLevel(uint level)
        {
            LevelState.SetNextLevelIndex(level);
        }

        Texture2D splashOverlay = null;
        SpriteFont font = null;

        /// <summary>
        /// Sets the next GameStateManager state
        /// </summary>
        /// <param name="state"></param>
        public void NextState(GameState state)
        {
            // A pause request during the in-level splash is dropped completely, before even
            // GameManager.CurrentGameState is updated.
            if (state == GameState.INGAME_PAUSED && GameManager.NoPausePossible)
            {
                return;
            }

            // GameManager.CurrentGameState is written even when the requested state equals the
            // current one.
            GameManager.CurrentGameState = state;
            if (state == GameState) // nothing to do, we're already there.
            {
                return;
            }

            GameState prev = GameState;

            // switch *away* from the previous game state
            switch (GameState)
            {
                case GameState.BETAINFO:
                    betasplash = null;
                    break;
                case GameState.SPLASH:
                    splash = null;
                    break;
                case GameState.LOGO:
                    logo = null;
                    break;
                case GameState.MENU:
                    // Going from the menu to the credits keeps the music playing. Menu mode stays
                    // on while the menu fades out in MENU_LEAVING.
                    if (state != GameState.CREDITS)
                        GameManager.MusicManager.StopMusic();

                    if (state != GameState.MENU_LEAVING)
                        GameManager.GameSettingsTbl.MenuMode = false;
                    break;
                case GameState.MENU_LEAVING:
                    GameManager.GameSettingsTbl.MenuMode = false;
                    menu = null;
                    break;
                case GameState.INGAME:
                case GameState.INGAME_PAUSED:
                case GameState.INGAME_LEAVING:
                case GameState.INGAME_SPLASH:
                    // The four in-level states move among each other freely. Only leaving the
                    // in-level states for an outside state resets the level state to NONE and
                    // points the next level back at the first index.
                    if (state != GameState.INGAME_PAUSED
                        && state != GameState.INGAME
                        && state != GameState.INGAME_LEAVING
                        && state != GameState.INGAME_SPLASH)
                    {
                        LevelState.NextState(IngameState.NONE);
                        this.SetNextLevel(GameManager.LevelPackMgr.LevelIndices[0]);
                    }
                    break;
                case GameState.CREDITS:

                    break;
            }

            // Leaving INGAME_SPLASH allows pausing again, which undoes the NoPausePossible flag
            // set when that state was entered.
            if (GameState == GameState.SPLASH && splashOverlay != null)
            {
                splashOverlay = null;
            }
            else if (GameState == GameState.INGAME_SPLASH)
            {
                GameManager.NoPausePossible = false;
            }

            // Set true only when the target is INGAME and false for every other target. Update
            // sets it false again when the level-begin countdown completes.
            GameManager.TimepadPaused = state == GameState.INGAME;

            // Leaving either freeze state ends the level's pause with the level state that is
            // current at that moment.
            if (GameState == GameState.INGAME_PAUSED || GameState == GameState.INGAME_SPLASH)
            {
                GameManager.GameLogic.ActiveLevel.OnEndPause(LevelState.State);

                // reset the "auto run for you" state when unpausing

                if (GameManager.Scene != null && GameManager.Scene.CurrentPlayer != null)
                    GameManager.Scene.CurrentPlayer.no_input_time = 0;
            }

            // GameState is assigned before the entry switch. A nested NextState call from within
            // that switch therefore treats the new state as the one being left.
            GameState = state;

            //switch into the new state/context...
            if (state == GameState.INGAME)
            {

                CameraManager.CaptureMouse = true;
                Mouse.SetPosition(500, 500); // move mouse off the screen so it won't immediately highlight the tpad etc....
            }
            else
            {
                CameraManager.CaptureMouse = false;
            }

            // Sets up the new state. prev still holds the state just left, so entry behaviour can
            // depend on where the game came from.
            switch (state)
            {
                case GameState.BETAINFO:
                    betasplash = new BetaInfo(this, GameManager.Renderer.GraphicsDevice, GameManager.GameContentManager);
                    CameraManager.CaptureMouse = false;
                    break;
                case GameState.SPLASH:
                    splash = new Splash(this, GameManager.Renderer.GraphicsDevice, GameManager.GameContentManager,8.0f);
                    PrefetchTextures();
                    break;
                case GameState.LOGO:
                    logo = new Logo2(this, GameManager.Renderer.GraphicsDevice, GameManager.GameContentManager, 5.0f);
                    break;
                case GameState.MENU:
                    // The 1 and MENU_SCENE_FADE_IN_TIME are passed to the Menu constructor as
                    // given. The paused menu below passes 0 and a shorter time.
                    menu = new Menu(this, GameManager.Renderer.GraphicsDevice, GameManager.GameContentManager, MenuState.MAIN,1,MENU_SCENE_FADE_IN_TIME);
                    GameManager.CamType = CameraManager.CameraStrategyType.PlayerView;
                    if (menuFirstTime)
                    {
                        menuFirstTime = false;
                        this.menuSceneFadeInTTL = MENU_SCENE_FADE_IN_TIME;
                    }
                    else
                    {
                        this.menuSceneFadeInTTL = 0f;
                    }
                    // The scene load is left to UpdateMenu. ClearScreenToBlack(false) makes the
                    // first menu Draw a plain black frame.
                    this.loadMenuScene = true;
                    GameManager.PhysicsEnabled = true;
                    LevelState.ClearLevel();
                    GameManager.GameSettingsTbl.RespondToInput = false;
                    GameManager.GameSettingsTbl.MenuMode = true;
                    ClearScreenToBlack(false);
                    projectorTTL = MENU_PROJECTOR_FADE_IN_TIME;
                    break;
                case GameState.MENU_LEAVING:
                    // Trace from the pause menu: the outer call leaves INGAME_PAUSED for a state
                    // outside the in-level group, so the level state is reset to NONE. The nested
                    // call then leaves MENU_LEAVING, which nulls menu and turns menu mode off. It
                    // enters INGAME with prev equal to MENU_LEAVING, so it takes the full entry
                    // path with the two-frame countdown.
                    if (prev == GameState.INGAME_PAUSED)
                    {
                        //Level was just paused, no scene change, just restart level
                        NextState(GameState.INGAME);
                    }
                    else
                    {
                        ingameFadeOutTTL = MENU_FADE_TO_INGAME_TTL;
                    }
                    break;
                case GameState.INGAME:
                    GameManager.GameSettingsTbl.RespondToInput = true;
                    // Coming back from a freeze only turns physics back on. Any other entry also
                    // resets the camera, requests a black frame and starts the two-frame countdown
                    // to LEVEL_BEGIN.
                    if (prev == GameState.INGAME_PAUSED || prev == GameState.INGAME_SPLASH)
                    {
                        GameManager.PhysicsEnabled = true;
                    }
                    else
                    {
                        GameManager.PhysicsEnabled = true;
                        GameManager.CamType = CameraManager.CameraStrategyType.PlayerView;
                        ClearScreenToBlack(false);
                        enterLevelBeginFrameCountdown = 2;
                    }
                    break;
                case GameState.INGAME_PAUSED:
                    // The blur ramps in over PAUSE_BLUR_FADE_IN_TIME, and the menu gets a sixth of
                    // that (0.5 s) as its own timing argument.
                    pauseTime = GameStateManager.PAUSE_BLUR_FADE_IN_TIME;
                    menu = new Menu(this, GameManager.Renderer.GraphicsDevice, GameManager.GameContentManager, MenuState.GAME_PAUSED, 0, PAUSE_BLUR_FADE_IN_TIME / 6);
                    playerCam = GameManager.GetPlayerCam();
                    // Physics is only turned off when a scene exists. The in-level splash below
                    // turns it off without this check.
                    if (GameManager.Scene != null)
                        GameManager.PhysicsEnabled = false;
                    GameManager.GameSettingsTbl.RespondToInput = false;

                    GameManager.GameLogic.ActiveLevel.OnStartPause();
                    break;
                case GameState.INGAME_SPLASH:

                    // The overlay fades in as pauseTime falls from 2. The continue prompt and
                    // input are only enabled once pauseTime is below -1, which means after 3 s of
                    // drawn frames.
                    pauseTime = 2.0f;
                    playerCam = GameManager.GetPlayerCam();

                    GameManager.PhysicsEnabled = false;
                    GameManager.GameSettingsTbl.RespondToInput = false;

                    GameManager.GameLogic.ActiveLevel.OnStartPause();
                    // Stays set until INGAME_SPLASH is left, so NextState ignores pause requests
                    // during the splash.
                    GameManager.NoPausePossible = true;
                    break;
                case GameState.INGAME_LEAVING:
                    // The level is ended at once. The fade then runs in UpdateGame and DrawGame,
                    // and MENU follows when ingameFadeOutTTL drops below zero.
                    GameManager.GameLogic.ActiveLevel.OnEndLevel();
                    ingameFadeOutTTL = MENU_FADE_TO_INGAME_TTL;
                    break;
                case GameState.CREDITS:
                    // Both values start at -1, so the first UpdateCredits advances to panel 0 and
                    // gives it CREDITS_PANEL_FIRST_TTL.
                    creditsPanelTTL = -1.0f;
                    creditsPanel = -1;
                    GameManager.CamType = CameraManager.CameraStrategyType.PlayerView;
                    GameManager.GameSettingsTbl.RespondToInput = true;
                    shouldLoadCredits = true;
                    break;
            }
        }

        /// <summary>
        /// Set on entering CREDITS and cleared by the first UpdateCredits after it loads the scene.
        /// DrawCredits paints black while it is set.
        /// </summary>
        public bool shouldLoadCredits = false;

        /// <summary>
        /// Game input is only forwarded while actually playing. Menus and pauses read input through
        /// MenuInputManager in Update instead.
        /// </summary>
        public void UpdateInput(float d)
        {
            switch (GameState)
            {
                case GameState.INGAME:
                    GameManager.UpdateInput(d); break;
                default: break;
            }
        }

        public void Update(float d)
        {
            // While the countdown runs, Update does nothing else, not even the MenuInputManager
            // refresh. Each frame sets clearBlack. With a countdown of 2, the first frame lowers
            // it to 1. The second frame lowers it to 0, sends the level to LEVEL_BEGIN, unpauses
            // the timepad and sets the countdown back to -1.
            if (enterLevelBeginFrameCountdown > 0)
            {
                clearBlack = true;
                if (--enterLevelBeginFrameCountdown == 0)
                {
                    LevelState.NextState(IngameState.LEVEL_BEGIN);
                    GameManager.TimepadPaused = false;
                    enterLevelBeginFrameCountdown = -1;
                }
                return;
            }

            MenuInputManager.Update(GameState);

            switch (GameState)
            {
                case GameState.BETAINFO: UpdateBetaSplash(d); return;
                case GameState.SPLASH: UpdateSplash(d); return;
                case GameState.LOGO: UpdateLogo(d); return;
                case GameState.MENU: UpdateMenu(d); return;
                case GameState.MENU_LEAVING: UpdateMenu(d); return;
                case GameState.INGAME: UpdateGame(d, false); return;
                case GameState.INGAME_PAUSED: UpdateGame(d, true); return;
                case GameState.INGAME_LEAVING: UpdateGame(d, true); return;
                case GameState.INGAME_SPLASH: UpdateGame(d, true); return;
                case GameState.CREDITS: UpdateCredits(d); return;
                default: break;
            }

        }

        public void Draw(float d)
        {
            // A black frame asked for by ClearScreenToBlack(false) or by the level-begin countdown
            // replaces the whole frame's drawing.
            if (clearBlack)
            {
                var gd = GameManager.Renderer.GraphicsDevice;
                var vp = gd.Viewport;

                Batch.Begin(SpriteSortMode.BackToFront, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
                Batch.Draw(BlackTex, new Rectangle(0, 0, vp.Width, vp.Height), new Color(0f, 0f, 0f, 1.0f));
                Batch.End();

                clearBlack = false;
                return;
            }

            switch (GameState)
            {
                case GameState.BETAINFO: DrawBetaSplash(d); return;
                case GameState.SPLASH: DrawSplash(d); return;
                case GameState.LOGO: DrawLogo(d); return;
                case GameState.MENU: DrawMenu(d); return;
                case GameState.MENU_LEAVING: DrawMenu(d); return;
                case GameState.INGAME: DrawGame(d, false); return;
                case GameState.INGAME_PAUSED: DrawGame(d, true); return;
                case GameState.INGAME_LEAVING: DrawGame(d, true); return;
                case GameState.INGAME_SPLASH: DrawGame(d, true); return;
                case GameState.CREDITS: DrawCredits(d); return;
                default: break;
            }

        }

        /// <summary>
        /// The three frozen states still call GameManager.UpdateScene, but with zero elapsed time.
        /// Only the unpaused branch advances the level state and the scene by d.
        /// </summary>
        public void UpdateGame(float d, bool paused)
        {
            if (paused)
            {
                if (GameState == GameState.INGAME_PAUSED)
                {
                    menu.Update(d, true);
                }
                else if (GameState == GameState.INGAME_LEAVING)
                {
                    ingameFadeOutTTL -= d;
                    PostEffectLayerManager p = GameManager.Renderer.PostEffectLayerManager;
                    // The desaturation strength is 1 - max(0, ttl) / 1.0. For example, 0.25 s left
                    // gives 0.75, and it holds at 1 once the timer passes zero.
                    p.Apply(EffectLayer.Desaturation, 1.0f - Math.Max(0f, ingameFadeOutTTL) / MENU_FADE_TO_INGAME_TTL);
                    if (ingameFadeOutTTL < 0f)
                    {
                        // ready to display menu
                        NextState(GameState.MENU);
                        return;
                    }
                }
                else if (GameState == GameState.INGAME_SPLASH)
                {
                    GameManager.UpdateScene(0f);
                    // pauseTime is reduced by DrawGame, so this gate opens after 3 s of drawn
                    // frames. Start or Accept then closes the splash.
                    if (pauseTime < -1.0f && (MenuInputManager.ConsumeStart() || MenuInputManager.ConsumeAccept()))
                    {
                        NextState(GameState.INGAME);
                        return;
                    }
                }
                GameManager.UpdateScene(0f);
            }
            else
            {
                LevelState.Update(d);
                GameManager.UpdateScene(d);

                // Start toggles into the pause state. While paused, the Menu object handles
                // further input.
                if (MenuInputManager.ConsumeStart())
                {
                    NextState(GameState.INGAME_PAUSED);
                }
            }
        }

        public void UpdateSplash(float d)
        {
            Debug.Assert(splash != null);
            splash.Update(d);
        }

        public void UpdateBetaSplash(float d)
        {
            Debug.Assert(betasplash != null);
            betasplash.Update(d);
        }

        public void UpdateLogo(float d)
        {
            Debug.Assert(logo != null);
            logo.Update(d);
        }

        public void UpdateMenu(float d)
        {
            Debug.Assert(menu != null);

            if (loadMenuScene)
            {
                // Loading the scene here rather than in NextState means the first menu Draw, which
                // skips the scene while loadMenuScene is set, has already shown black.
                GameManager.SetScene(FluidScene.LoadScene(0xFFFF)); // menu scene
                GameManager.MusicManager.StartSong("menutheme", true, 1.0f);
                loadMenuScene = false;
            }

            this.menuSceneFadeInTTL -= d;
            projectorTTL -= d;


            // This fade only runs when MENU_LEAVING was entered with a positive timer. Coming from
            // the pause menu, the nested NextState has already moved on to INGAME.
            if (GameState == GameState.MENU_LEAVING && ingameFadeOutTTL > 0f)
            {
                ingameFadeOutTTL -= d;
                PostEffectLayerManager p = GameManager.Renderer.PostEffectLayerManager;
                p.Apply(EffectLayer.Desaturation, 1.0f - Math.Max(0f, ingameFadeOutTTL) / MENU_FADE_TO_INGAME_TTL);

                if (ingameFadeOutTTL < 0f)
                {
                    NextState(GameState.INGAME);
                    return;
                }
            }

            if (GameState == GameState.MENU)
            {
                // projectorTTL starts at 6 s on menu entry. After that, a projector found in the
                // Off state is started again on every UpdateMenu.
                if (projectorTTL < 0f)
                {
                    ProjectorEntity pe = GameManager.Scene.GetFirstEntityWithId("menu_projector") as ProjectorEntity;
                    Debug.Assert(pe != null);

                    if (pe.State == ProjectorEntity.ProjectorState.Off)
                    {
                        pe.Run(true, 0.175f);
                    }
                }
            }

            // The second argument becomes true once the first-entry black fade has run out. On
            // later menu entries it is true from the first frame.
            menu.Update(d, menuSceneFadeInTTL <= 0f );
            GameManager.UpdateScene(d);
        }

        public void UpdateCredits(float d)
        {
            // Runs on the first credits Update after NextState(CREDITS). The scene, music and
            // frozen physics are set up before the scene is first advanced.
            if (shouldLoadCredits)
            {
                GameManager.SetScene(FluidScene.LoadScene(0x10000)); // credits scene
                GameManager.MusicManager.StartSong("credits", false, 1.0f);
                GameManager.PhysicsEnabled = false;
                shouldLoadCredits = false;
            }

            GameManager.UpdateScene(d);

            // Schedule: panel 0 shows for 9 s and panels 1 to 6 show for 5 s each. At panel 7 the
            // projector is turned off and a timed blur is started. Five seconds later panel 8
            // triggers the return to the menu, about 44 s in total.
            creditsPanelTTL -= d;
            if (creditsPanelTTL < 0f)
            {
                creditsPanel++;
                creditsPanelTTL = (creditsPanel == 0) ? CREDITS_PANEL_FIRST_TTL : CREDITS_PANEL_TTL;

                ProjectorEntity pe = GameManager.Scene.GetFirstEntityWithId("credits_projector") as ProjectorEntity;
                Debug.Assert(pe != null);

                // Only indices 0 to 6 read CREDITS_PANELS. The light is set up again before each
                // image change.
                if (creditsPanel < CREDITS_NUM_PANELS)
                {
                    pe.light.SetAttenuation(new Vector3(0f, 0.1f, 0f));
                    pe.light.Intensity = 0.8f;
                    pe.light.ShaftIntensity = 0.07f;

                    pe.SetImageID(CREDITS_PANELS[creditsPanel]);
                    pe.Run(true, 1.7f);
                }

                if (creditsPanel == CREDITS_NUM_PANELS) // after the last panel: projector off, blur out
                {
                    pe.SetImageID(-1); // off
                    pe.Run(true, 1.7f);

                    GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(EffectLayer.Blur, new TimedPostEffectLayer(1.1f, 5.5f, true, false, true));
                }
            }

            // Accept or Break skips the credits at any time. Otherwise the menu follows once the
            // panel counter passes the off step.
            if (creditsPanel >= CREDITS_NUM_PANELS + 1 || MenuInputManager.ConsumeAccept() || MenuInputManager.ConsumeBreak())
            {
                // back to menu, back to life, [saxophone solo]
                NextState(GameState.MENU);
            }

        }

        /// <summary>
        /// With now set to false, the black is drawn at the start of the next Draw call instead of
        /// the current one.
        /// </summary>
        public void ClearScreenToBlack(bool now = true)
        {
            if (!now)
            {
                clearBlack = true;
            }
            else
            {
                ClearScreenToColorNoPresent(new Color(0f, 0f, 0f, 1.0f));
            }
        }

        /// <summary>
        /// Draws a black quad over the viewport into whatever render target is bound, without
        /// clearing or presenting. BlackTex is black, so tinting with c leaves it black, and only
        /// c's alpha changes how much it covers.
        /// </summary>
        public void ClearScreenToColorNoPresent(Color c)
        {
            var gd = GameManager.Renderer.GraphicsDevice;
            var vp = gd.Viewport;

            Batch.Begin(
                SpriteSortMode.BackToFront,
                GameManager.Renderer.BlendState_AlphaBlend,
                SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone
            );

            Batch.Draw(BlackTex, new Rectangle(0, 0, vp.Width, vp.Height), c);

            Batch.End();
        }

        /// <summary>
        /// Both overloads draw through this class's Batch. The second one also returns the text
        /// bounds.
        /// </summary>
        public void DrawShadowedString(SpriteFont font, string cap, Vector2 center, Color color, bool center_string = false)
        {
            TextUtils.DrawShadowedString(Batch, font, cap, center, color, center_string);
        }

        public void DrawShadowedString(SpriteFont font, string cap, Vector2 center, Color color, out Vector4 outBoundingRectangle, bool center_string = false)
        {
            TextUtils.DrawShadowedString(Batch, font, cap, center, color, out outBoundingRectangle, center_string);
        }

        public void DrawGame(float d, bool paused)
        {
            if (paused)
            {
                // Reduced by d on every drawn frame in the frozen states. The blur strength is 1 -
                // max(0, pauseTime) / 3. For example, pauseTime 1.5 gives 0.5, and the value holds
                // at 1 from zero downward. The in-level splash skips the blur.
                pauseTime -= d;

                if (GameState != GameState.INGAME_SPLASH)
                {
                    PostEffectLayerManager p = GameManager.Renderer.PostEffectLayerManager;
                    p.Apply(EffectLayer.Blur, 1.0f - Math.Max(0f, pauseTime) / PAUSE_BLUR_FADE_IN_TIME);
                }
            }

            // Drawing order is scene, then level overlays, then the pause menu, the leaving fade
            // and the splash overlay, so each layer covers the ones before it.
            GameManager.DisplayScene(d);
            LevelState.Draw(d);

            if (paused)
            {
                if (menu != null && GameState != GameState.INGAME_SPLASH)
                {
                    menu.Draw(d);
                }

                var gd = GameManager.Renderer.GraphicsDevice;
                var vp = gd.Viewport;

                // The overlay alpha is 1 - ttl / 1.0. For example, 0.4 s left gives 0.6. The ttl
                // >= 0 check keeps the alpha from going above 1.
                if (GameState == GameState.INGAME_LEAVING && ingameFadeOutTTL >= 0f)
                {
                    Batch.Begin(SpriteSortMode.BackToFront, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
                    Batch.Draw(BlackTex, new Rectangle(0, 0, vp.Width, vp.Height), new Color(0f, 0f, 0f, 1.0f - ingameFadeOutTTL / MENU_FADE_TO_INGAME_TTL));
                    Batch.End();
                }
                if (GameState == GameState.INGAME_SPLASH)
                {
                    // The overlay is loaded from the scene content manager whenever the splash
                    // field is null.
                    if (splash == null)
                    {
                        splashOverlay = GameManager.TextureManager.LoadNoAsync<Texture2D>(splashNames[Math.Max(Math.Min(splashNames.Length - 1, splashIndex), 0)], GameManager.SceneContentManager);
                    }

                    // Fits the overlay to the viewport height and centres it. For example, a
                    // 1920x1080 texture on a 1280x720 viewport gives an aspect of about 1.78 and a
                    // width of 1280 at x = 0. A narrower texture leaves equal margins on both
                    // sides.
                    double AspectRatio = (double)splashOverlay.Width / (double)splashOverlay.Height;

                    // fit the overlay to the screen height, centered horizontally
                    int ScaledWidth = (int)(vp.Height * AspectRatio);
                    Rectangle overlayRect = new Rectangle((vp.Width - ScaledWidth) / 2, 0, ScaledWidth, vp.Height);

                    Batch.Begin(SpriteSortMode.BackToFront, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);

                    // The overlay alpha is 1 - max(0.3, pauseTime / 2). pauseTime 2 gives 0 and
                    // pauseTime 1 gives 0.5. From 0.6 downward it stays at 0.7, so the scene
                    // always shows through.
                    Batch.Draw(splashOverlay, overlayRect, new Color(1f, 1f, 1f, 1f - Math.Max(0.3f, pauseTime / INGAME_SPLASH_FADE_IN_TIME)));
                    if (pauseTime < -1.0f)
                    { 
                        // Viewports up to 1024 pixels wide use a fixed left offset of 100. Wider
                        // ones start the text at 29% of the width.
                        if (vp.Width <= 1024)
                        {
                            Batch.DrawString(font, "Press [Enter] to continue", new Vector2(100f, vp.Height - 150f), new Color(1f, 1f, 1f, 1f));

                        }
                        else
                        {
                            Batch.DrawString(font, "Press [Enter] to continue", new Vector2(vp.Width * 0.29f, vp.Height - 150f), new Color(1f, 1f, 1f, 1f));
                        }
                    }
                    Batch.End();
                }
            }
        }

        /// <summary>
        /// Each plain screen state draws onto the back buffer, cleared to black first, so earlier
        /// render-target output is not left behind.
        /// </summary>
        public void DrawSplash(float d)
        {
            Debug.Assert(splash != null);

            var gd = GameManager.Renderer.GraphicsDevice;
            gd.SetRenderTarget(null);
            gd.Clear(Color.Black);
            splash.Draw(d);
        }

        public void DrawBetaSplash(float d)
        {
            Debug.Assert(betasplash != null);

            var gd = GameManager.Renderer.GraphicsDevice;
            gd.SetRenderTarget(null);
            gd.Clear(Color.Black);
            betasplash.Draw(d);
        }
        public void DrawLogo(float d)
        {
            Debug.Assert(logo != null);

            var gd = GameManager.Renderer.GraphicsDevice;
            gd.SetRenderTarget(null);
            gd.Clear(Color.Black);
            logo.Draw(d);
        }

        public void DrawMenu(float d)
        {

            Debug.Assert(menu != null);

            // The scene and menu are drawn only after UpdateMenu has loaded the scene. Until then,
            // the frame keeps just the black from ClearScreenToBlack(false).
            if (!loadMenuScene)
            {
                GameManager.DisplayScene(d);
                menu.Draw(d);
            }

            if (GameState == GameState.MENU && menuSceneFadeInTTL > 0f)
            {
                // The fade-in alpha is ttl / 3.5. For example, 1.75 s left gives 0.5. The fade-out
                // to a level uses 1 - ttl / 1.0 instead.
                ClearScreenToColorNoPresent(new Color(0f, 0f, 0f, menuSceneFadeInTTL / MENU_SCENE_FADE_IN_TIME));
            }
            else if (GameState == GameState.MENU_LEAVING && ingameFadeOutTTL >= 0f)
            {
                ClearScreenToColorNoPresent(new Color(0f, 0f, 0f, 1.0f - ingameFadeOutTTL / MENU_FADE_TO_INGAME_TTL));
            }

        }

        public void DrawCredits(float d)
        {
            if (shouldLoadCredits)
            {
                // Stays black until UpdateCredits has loaded the credits scene.
                ClearScreenToColorNoPresent(new Color(0f, 0f, 0f, 1.0f));
            }
            else
            {
                GameManager.DisplayScene(d);

                // Panel 0 starts with 9 s, so the black cover fades over its first 4.5 s: (ttl -
                // 4.5) / 4.5 gives 1 at ttl 9, 0.5 at 6.75 and 0 at 4.5.
                if (creditsPanel == 0 && creditsPanelTTL > 4.5f)
                {
                    ClearScreenToColorNoPresent(new Color(0f, 0f, 0f, (creditsPanelTTL - 4.5f) / 4.5f));
                }
            }
        }

        /// <summary>
        /// Called on entering SPLASH. It loads textures synchronously up front, so the splash
        /// screen covers the load time rather than the first level.
        /// </summary>
        private void PrefetchTextures()
        {
            // prefetch all hot textures!
            for (int i = 0; i < 31; ++i)
            {
                // Loads the colour and normal maps for block indices 0 to 30.
                BlockTextureLibrary.GetBlockColorMap(i);
                BlockTextureLibrary.GetBlockNormalMap(i);
            }

            for (int i = 0; i < GrassEntity.TextureLibrary.Length; ++i)
            {
                GameManager.TextureManager.LoadNoAsync<Texture2D>(GrassEntity.TextureLibrary[i]);
            }

            // Called before the graffiti loop, which reads GraffitiEntity.textureTable through the
            // hot index list.
            GraffitiEntity.SetQuality();
            
            for (int i = 0; i < GraffitiEntity.hotGraffitiTextures.Length; ++i)
            {
                GameManager.TextureManager.LoadNoAsync<Texture2D>(GraffitiEntity.textureTable[GraffitiEntity.hotGraffitiTextures[i]]);
            }

            // Loads only the projector images listed in ProjectorEntity.HotImageIDs. Credits panel
            // images not in that list are loaded when they are used.
            for (int i = 0; i < ProjectorEntity.HotImageIDs.Length; ++i)
            {
                GameManager.TextureManager.LoadNoAsync<Texture2D>(ProjectorEntity.ImageTable[ProjectorEntity.HotImageIDs[i]]);
            }

            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/acid_scala_1");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/acid_scala_3");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/acid_scala_5");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/thermometer_scala_1");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/thermometer_scala_2");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/thermometer_scala_3");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/weight_scala_1");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/weight_scala_3");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("scala/weight_scala_5");
            
            GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/acid_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/lava_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/current_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/quetsch_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/falling_a");
            
            GameManager.TextureManager.LoadNoAsync<Texture2D>("analog_display");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("analog_display_nm");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("copper");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("copper_emission");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("copper_NM");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("crosshair_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("distortion_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("distortion_b");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("distortion_c");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("fern1");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("fire");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("glass1");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_b");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_nm");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("gras1");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("gras2");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("gras3");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("lava_transition_mask");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("noise_a");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("pointbb");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("projector_color");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("projector_color_NM");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("random_normals");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("thermo_display");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("thermo_display_nm");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("weightpad");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("weightpad_NM");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("current_source_tex");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("current_source_tex_NM");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("block_trigger");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("block_trigger_NM");
            GameManager.TextureManager.LoadNoAsync<Texture2D>("death");
        }
    }
}
