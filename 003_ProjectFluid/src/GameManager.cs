#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.IO;
using ProjectFluid.Statistics;
using EdgeAAMode = ProjectFluid.Renderer.EdgeAAMode;
#endregion

namespace ProjectFluid
{
    /// <summary>
    /// Game manager class holding most services, rendering and entity update basis.
    /// </summary>
    public static class GameManager
    {
        public const int DRAWORDER_ALPHA_START = 1000;

        #region Fields And Properties

        #region Fields

        public const int SHADOW_BASE_LEVEL = 5;
        public const float TEXTURE_THREADING_DURATION = 5f;

        static Microsoft.Xna.Framework.Game _game = null;
        static GraphicsDeviceManager _grDMgr = null;
        static GraphicsDevice _grDev = null;
        static ContentManager _gameContentManager = null;
        static ContentManager _sceneContentManager = null;

        public static readonly string ContentPath;
        public static readonly string ShaderContentPath;

        // game stopped
        static bool isStopped = false;
        public static bool IsStopped { get => isStopped; private set => isStopped = value; }

        // the currently active scene
        static FluidScene scene = null;
        public static FluidScene Scene { get => scene; private set => scene = value; }

        /// <summary>
        /// If true, the currently active scene is marked as a developer scene
        /// </summary>
        public static bool IsDeveloperSceneActive
        {
            get
            {
                return Scene != null && Scene.IsDeveloperLevel;
            }
        }

        // last scene statistics
        static ProjectFluid.Statistics.LevelPlayStatistics lastSceneStats = null;
        public static ProjectFluid.Statistics.LevelPlayStatistics LastSceneStats { get => lastSceneStats; private set => lastSceneStats = value; }

        public static void OnLevelFinished()
        {
            if(Scene!=null && !Scene.IsSpecialLevel && Scene.LevelStatsMgr!=null)
            {
                Scene.OnLevelFinished();
                Scene.LevelStatsMgr.RecordingStatistics.CompletionNumber++;
                LastSceneStats = LevelPlayStatistics.Clone(Scene.LevelStatsMgr.RecordingStatistics);

                // an earlier completion is merged with this run, a first completion is taken as it is
                LevelPlayStatistics best;
                if (LevelPackMgr.LevelBestStats.TryGetValue(Scene.Index, out best) && best.AchievedCompletedLevel)
                    best = LevelPlayStatistics.MergeBest(best, LastSceneStats);
                else
                    best = LevelPlayStatistics.Clone(LastSceneStats);
                LevelPackMgr.UpdateLevelBestStats(best);
                using (var stream = FileStreamProvider.GetLevelStatsSaveStream(Scene.Index))
                {
                    best.SaveToStream(stream);
                }
                GameStatsMgr.OnLevelFinished(Scene.Index);
            }
        }

        // Logger class
        static ProjFluidLogger gameLogger = null;
        public static ProjFluidLogger Logger { get => gameLogger; private set => gameLogger = value; }

        // Quality setting manager class, does automatic quality adjustment (or at least should do it)
        static QualityManager qualityManager = null;
        public static QualityManager QualityManager { get => qualityManager; private set => qualityManager = value; }
        static bool _windowed = false;

        // Settings reagarding graphics
        static GraphicsSettings gameGraphics = null;
        public static GraphicsSettings GameGraphics { get => gameGraphics; private set => gameGraphics = value; }

        // Settings regardind other things
        static SystemSettings systemSettings = null;
        public static SystemSettings SystemSettings { get => systemSettings; private set => systemSettings = value; }

        // Music manager playing music
        static MusicManager musicManager = null;
        public static MusicManager MusicManager { get => musicManager; private set => musicManager = value; }

        // Text/graphics manager,  e.g. debug text, ...
        static OverlayManager overlayManager = null;
        public static OverlayManager OverlayManager { get => overlayManager; private set => overlayManager = value; }

        // Sound manager, sigts, Sfx
        static ProjectFluid.Sounds.SoundManager soundManager = null;
        public static ProjectFluid.Sounds.SoundManager SoundManager { get => soundManager; private set => soundManager = value; }

        // Particles Manager
        static ProjectFluid.Particles.ParticleManager particleManager = null;
        public static ProjectFluid.Particles.ParticleManager ParticleManager { get => particleManager; private set => particleManager = value; }

        // Time machines
        static TimeMachine timeMachineLogicStates;
        public static TimeMachine TimeMachine_LogicStates
        {
            get
            {
                return timeMachineLogicStates;
            }
            private set
            {
                timeMachineLogicStates = value;
            }
        }
        static TimeMachine timeMachinePhysicsStates;
        public static TimeMachine TimeMachine_PhysicsStates
        {
            get
            {
                return timeMachinePhysicsStates;
            }
            private set
            {
                timeMachinePhysicsStates = value;
            }
        }
        static GameSettingsTable gameSettingsTbl = null;
        public static GameSettingsTable GameSettingsTbl { get => gameSettingsTbl; set => gameSettingsTbl = value; }

        public static void SaveGameSettings()
        {
            if (GameSettingsTbl != null)
            {
                GameSettingsTbl.Save(FileStreamProvider.GetProfileConfigSaveStream(), Logger);
            }
        }

        static LevelPackManager levelPackMgr = null;
        public static LevelPackManager LevelPackMgr { get => levelPackMgr; private set => levelPackMgr = value; }

        // Renderer class (rendering utilities and pipeline, post fx processing)
        public static DebugRenderer Renderer;

        // Effect Manager holding effects: effect caching and parameter caching
        public static EffectManager EffectManager;
        // Texture Manager managing all textures: texture caching and base texture loading
        public static TextureManager TextureManager;

        // Head-Up-Display drawing all the ingame elements drawn on screen: Circles, Numbers, ...
        public static HeadUpDisplay HUD;

        // Camera manager managing all the cameras and providing a dummy empty camera
        static CameraManager camera;
        public static ICamera Camera { get { return camera; } }
        public static int VisibleEntityCount { get { return VisibleEntitiesThisFrame.Count; } }
        public static bool IsEntityVisible(Entity entity)
        {
            // Linear search over this frame's visible list. The list is null until the first
            // culling pass.
            return VisibleEntitiesThisFrame.Contains(entity);
        }

        // Cam path to start, when next scene is loaded
        static string camPathToStart = null;

        // Random
        public static QUARAREN.ThreadSafeRandom rand = new QUARAREN.ThreadSafeRandom();

        // Debug keys for lite keyinput look-up
        public static DebugKeys debugKeys;

        // Global frame counter counting done frames
        static int frameIndex;
        public static int FrameIndex { get => frameIndex; private set => frameIndex = value; }

        // Frustum cull rate
        static float currentFrustumCullRate;
        public static float CurrentFrustumCullRate { get => currentFrustumCullRate; private set => currentFrustumCullRate = value; }
        // PVS cull rate (additional culling)
        static float currentPVSCullRate;
        public static float CurrentPVSCullRate { get => currentPVSCullRate; private set => currentPVSCullRate = value; }

        /// <summary>
        /// Pause switch to determine whether game is running (false) or paused (true)
        /// </summary>
        static bool gamePaused;
        public static bool IsGamePaused
        {
            get { return gamePaused; }
        }

        public static GameState CurrentGameState = GameState.INGAME;
        public static bool IntroOutroSplashActive = false;
        /// <summary> Hidden paintings found, by Achievements.GetInvTriggerAchID </summary>
        public static bool[] UnlockedAchievments = new bool[12];

        // Warp factor: 1==normal, !=1 to warp game time
        static float timeWarp = 1f;
        public static float TimeWarp { get => timeWarp; set => timeWarp = value; }

        // Overall time elapsed (in update calls)
        static float absTime = 0f;
        public static float AbsTime { get => absTime; private set => absTime = value; }

        static bool isUpdatingScene;
        static bool isDrawingScene;
        static readonly object sceneUpdateLock = new object();

        // Checks the pause flag and marks the update as running in one step, so a scene
        // change cannot slip in between.
        private static bool BeginSceneUpdate()
        {
            lock (sceneUpdateLock)
            {
                if (gamePaused) return false;
                isUpdatingScene = true;
                return true;
            }
        }

        public static CurrentDrawManager CurrentDrawManager;
        public static MagicChainManager MagicChainManager;

        // sorted draw list of the visible entities
        public static EntityDrawList Sorted;

        public static bool ScreenShotMode = false;

        public static bool NoPausePossible;
        public static float PhysicsTimeFactorConfig = 1f;

        // level statistics overlays currently shown
        public static Dictionary<LevelStatsOverlay.OverlayMode, LevelStatsOverlay> ActiveLeveStatsOverlays = new Dictionary<LevelStatsOverlay.OverlayMode, LevelStatsOverlay>();

        public static bool IsEditor = false;

        public static BlockInstancer DefaultBlockInstancer { get => defaultBlockInstancer; private set => defaultBlockInstancer = value; }
        static BlockInstancer defaultBlockInstancer = null;
        public static FluidInstancer DefaultFluidInstancer { get => defaultFluidInstancer; private set => defaultFluidInstancer = value; }
        static FluidInstancer defaultFluidInstancer = null;

        public static InfoBlockTextManager InfoTextManager { get => infoTextManager; private set => infoTextManager = value; }
        static InfoBlockTextManager infoTextManager = null;

        // Statistics manager handling defeat/win counters, play times and so on
        public static ProjectFluid.Statistics.GameStatisticsManager GameStatsMgr { get => gameStatsMgr; private set => gameStatsMgr = value; }
        static ProjectFluid.Statistics.GameStatisticsManager gameStatsMgr = null;

        public static DetailedStatisticsManager DetailedStatsMgr { get => detailedStatsManager; private set => detailedStatsManager = value; }
        static DetailedStatisticsManager detailedStatsManager = null;

        // File stream provider for data exchange
        public static IFileStreamProvider FileStreamProvider { get => fileStreamProvider; private set => fileStreamProvider = value; }
        static IFileStreamProvider fileStreamProvider = null;

        // Input manager interface handling input for xbox and windows
        public static IInputManager InputManager { get => inputManager; private set => inputManager = value; }
        static IInputManager inputManager = null;

        public static bool DebugKeysKeyboardDebugActive
        {
            get { return debugKeys.KeyboardDebugActive; }
            set { debugKeys.KeyboardDebugActive = value; }
        }
        public static bool DebugKeysGamepadDebug { get { return debugKeys.GamepadDebugActive; } }


        // managing logical game state
        public static GameLogic GameLogic { get => gameLogic; private set => gameLogic = value; }
        static GameLogic gameLogic = null;

        public static bool TargetsDraw
        {
            get { return SystemSettings.TargetDrawEnabled; }
            set { SystemSettings.TargetDrawEnabled = Renderer.UseVerboseTargets = value; }
        }
        public static bool MeshDraw
        {
            get { return SystemSettings.MeshDrawEnabled; }
            set { SystemSettings.MeshDrawEnabled = value; }
        }
        public static bool PhysicsEnabled
        {
            get { return SystemSettings.PhysicsEnabled; }
            set { SystemSettings.PhysicsEnabled = value; }
        }
        public static int CollSkinDrawMode
        {
            get { return SystemSettings.CollSkinDrawMode; }
            set { SystemSettings.CollSkinDrawMode = value; }
        }


        // timepad (for debug purposes only)
        public static bool TimepadActive
        {
            // Active only while enabled and not paused.
            get { return TimepadEnabled && !TimepadPaused; }
        }
        public static bool TimepadEnabled { get => timepadEnabled; set => timepadEnabled = value; }
        static bool timepadEnabled = false;
        public static bool TimepadPaused { get => timepadPaused; set => timepadPaused = value; }
        static bool timepadPaused = false;

        // game logic time
        public static float LastUpdateTime { get => lastUpdateTime; private set => lastUpdateTime = value; }
        static float lastUpdateTime = 0f;
        public static float LastUpdateDur { get => lastUpdateDur; private set => lastUpdateDur = value; }
        static float lastUpdateDur = 0f;

        // game trial mode
        public static bool IsTrialMode { get => isTrialMode; private set => isTrialMode = value; }
        static bool isTrialMode = false;

        public static void SetTrialMode(bool isTrial)
        {
            IsTrialMode = isTrial;
        }

        /// <summary>
        /// Player index of player currently using input manager, e.g. playerindex for 
        /// xbox gamepad that produces action results ingame
        /// </summary>
        public static PlayerIndex PlayerIndex
        {
            get
            {
                return InputManager.PlayerIndex;
            }
        }

        // accountId, which is a net id produced by the user, if on xbox it's the user id, 
        // if in windows later version the steam id or whatever
        // this is set by the openfluid function (context setting function by outer context)
        public static string AccountId { get => currentAccountId; private set => currentAccountId = value; }
        public static string AccountPersonaName { get => currentAccountPersonaName; private set => currentAccountPersonaName = value; }
        static string currentAccountId = null;
        static string currentAccountPersonaName = null;

        // name of the profile used to generate save games with this profile
        // (different profiles will access different save games; this way you can test or
        // use different profiles with same net identity which is still differentiated in
        // the loading process via profile name)
        public static string ProfileName { get => currentProfileName; private set => currentProfileName = value; }
        static string currentProfileName = null;

        /// <summary>
        /// View angle FOV in X and Y direction (as far as usual world positions are concerned)
        /// </summary>
        public static int Fov { get => fieldOfView; set => fieldOfView = value; }
        static int fieldOfView;

        public static float AdditionalTimeFactor { get { return 1f; } }
        #endregion


        #region Properties I

        public static Microsoft.Xna.Framework.GraphicsDeviceManager GraphicsDeviceManager
        {
            get
            {
                return _grDMgr;
            }
        }
        public static Microsoft.Xna.Framework.Graphics.GraphicsDevice GraphicsDevice
        {
            get
            {
                return _grDev;
            }
        }
        public static Microsoft.Xna.Framework.Content.ContentManager GameContentManager
        {
            get
            {
                return _gameContentManager;
            }
        }
        public static Microsoft.Xna.Framework.Content.ContentManager SceneContentManager
        {
            get
            {
                return _sceneContentManager;
            }
        }

        /// <summary>
        /// Determine whether system-mouse is visisble or not
        /// </summary>
        public static bool IsMouseVisible
        {
            get { return _game.IsMouseVisible; }
            set { _game.IsMouseVisible = value; }
        }

        /// <summary>
        /// Exit game after this frame
        /// </summary>
        public static void ExitGame()
        {
            _game.Exit();
        }

        // has any level already been started (default -1)
        public static long LastStartedLevel { get => lastStartedLevel; private set => lastStartedLevel = value; }
        static long lastStartedLevel = -1;

        static bool isEditorMode = false;
        // is editor mode?
        public static bool EditorMode { get => isEditorMode; private set => isEditorMode = value; }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Retrieve XNA-Framework's game instance
        /// </summary>
        /// <returns>the current game instance</returns>
        public static Microsoft.Xna.Framework.Game GetGame()
        {
            return _game;
        }
        static float damageAudioVolumeFactor = 1f;
        public static float DamageAudioVolumeFactor
        {
            get { return damageAudioVolumeFactor; }
            set
            {
                // Damage can lower sound volume to at most 80 percent. The combined factor is
                // damage times fade-in, e.g. 0.8 * 0.5 = 0.4.
                damageAudioVolumeFactor = Math.Max(0.8f, value);
                globalVolumeAudioFactor = damageAudioVolumeFactor * fadeInAudioVolumeFactor;
            }
        }

        static float damageMusicVolumeFactor = 1f;
        public static float DamageMusicVolumeFactor
        {
            get { return damageMusicVolumeFactor; }
            // Music is clamped to at least 40 percent.
            set { damageMusicVolumeFactor = Math.Max(0.4f, value); }
        }

        static float damageAudioPitchFactor = 1f;
        public static float DamageAudioPitchFactor
        {
            get
            {
                return damageAudioPitchFactor;
            }
            set
            {
                damageAudioPitchFactor = Math.Max(0.4f, value);
            }
        }

        static float fadeInAudioVolumeFactor = 1f;
        public static float FadeInAudioVolumeFactor
        {
            set
            {
                // Fade-in is not clamped, so 0 silences sound regardless of damage.
                fadeInAudioVolumeFactor = value;
                globalVolumeAudioFactor = damageAudioVolumeFactor * fadeInAudioVolumeFactor;
            }
        }

        static float globalVolumeAudioFactor = 1f;
        public static float GlobalVolumeAudioFactor
        {
            get { return globalVolumeAudioFactor; }
        }

        public static void SetGodMode(bool state)
        {
            SystemSettings.GodMode = state;
            if (SystemSettings.GodMode)
            {
                Logger.LogInformation("God mode turned on");
                if (Scene != null && Scene.CurrentPlayer != null)
                {
                    PlayerHealthController pl = Scene.CurrentPlayer.HealthController;
                    // Turning god mode on also revives a player who has already been signaled
                    // dead.
                    if (pl.DeathSignaled)
                    {
                        pl.Revive();
                    }
                }
            }
            else
            {
                Logger.LogInformation("God mode turned off");
            }
        }

        /// <summary>
        /// Notifies the camera manager of renewed projection settings (let's say view angle 
        /// has changed), which implicitly changes the projection matrix.
        /// </summary>
        public static void UpdateProjection()
        {
            camera.UpdateProjectionMatrix();
        }

        public static CameraManager.CameraStrategyType CamType
        {
            get { return camera.CamStrategy; }
            set { camera.CamStrategy = value; }
        }
        internal static Camera_PlayerView GetPlayerCam()
        {
            if (camera.CamStrategy == CameraManager.CameraStrategyType.PlayerView)
            {
                return (Camera_PlayerView)camera.GetCurrentStrategy();
            }
            else return null;
        }

        internal static Camera_PassivePlayerView GetPassivePlayerCam()
        {
            if (camera.CamStrategy == CameraManager.CameraStrategyType.PassivePlayerView)
            {
                return (Camera_PassivePlayerView)camera.GetCurrentStrategy();
            }
            else return null;
        }
        public static void StartPassivePlayerView()
        {
            camera.CamStrategy = CameraManager.CameraStrategyType.PassivePlayerView;
        }
        internal static Camera_FloatingView GetFloatCam()
        {
            if (camera.CamStrategy == CameraManager.CameraStrategyType.FloatingView)
            {
                return (Camera_FloatingView)camera.GetCurrentStrategy();
            }
            else return null;
        }

        public static void StartCamPath(string pathFile, bool startWithLevel)
        {
            if (!startWithLevel)
            {
                if (Scene != null)
                {
                    camera.CamStrategy = CameraManager.CameraStrategyType.PathView;
                    ((Camera_PathView)camera.GetCurrentStrategy()).StartCamPath(pathFile);
                    Logger.LogInformation("Cam-Path started");
                }
                else
                {
                    Logger.LogError("GameManager", "StartCamPath(2)", "No scene active");
                }
            }
            else
            {
                camPathToStart = pathFile;
                Logger.LogInformation("Will start Cam-Path with new level");
            }
        }

        public static int PcQualityLevel
        {
            get { return PCQualityLevel; }
        }

        public static int TextureResolution = 2;

        public static void PauseGame()
        {
            gamePaused = true;
            // Pausing shows the mouse. ContinueGame does not hide it again.
            _game.IsMouseVisible = true;
        }

        public static void ContinueGame()
        {
            gamePaused = false;
        }

        #endregion

        #region Initialization

        // compute stage array indices (set automatically by init)
        static int[] _qualityStageLevels = new int[5];

        #region PcQualityLevel

        // int for pc quality level (0-4)
        public static int PCQualityLevel = 4;

        #endregion

        // assume this is checked first to determine content path and shader content path
        static GameManager()
        {
            // Looks first in the working directory, then in its parent. If neither holds the
            // folder, type initialization fails, and every later use of GameManager throws
            // TypeInitializationException.
            if (Directory.Exists(Environment.CurrentDirectory + "\\ProjectFluidContent"))
            {
                ContentPath = Environment.CurrentDirectory + "\\ProjectFluidContent";
                ShaderContentPath = Environment.CurrentDirectory + "\\ShaderContent";
            }
            else if (Directory.Exists(Environment.CurrentDirectory + "\\../\\ProjectFluidContent"))
            {
                ContentPath = Environment.CurrentDirectory + "\\../\\ProjectFluidContent";
                ShaderContentPath = Environment.CurrentDirectory + "\\../\\ShaderContent";
            }
            else throw new Exception("Unable to find ProjectFluidContent");
        }

        /// <summary>
        /// Prepare GameManager. Has to be called before the GameManager is initialized
        /// (see InitializeGameManager).
        /// </summary>
        /// <param name="game">the game</param>
        /// <param name="grDMgr">graphics device manager</param>
        /// <param name="logger">logger</param>
        /// <param name="inputMgr">input manager</param>
        /// <param name="fileProvider">file provider</param>
        /// <param name="editorMode">editor mode?</param>
        public static void PrepareGameManager(Microsoft.Xna.Framework.Game game, Microsoft.Xna.Framework.GraphicsDeviceManager grDMgr, ProjFluidLogger logger,
            IInputManager inputMgr, IFileStreamProvider fileProvider, bool editorMode)
        {
            IsStopped = false;

            TimeWarp = 1f;
            _game = game;

            // important setting
            _game.IsFixedTimeStep = false;

            _grDMgr = grDMgr;

            FileStreamProvider = fileProvider;
            Logger = logger;
            InputManager = inputMgr;
            IsTrialMode = false;
            // -1 means no level has been started since preparation.
            LastStartedLevel = -1;

            _gameContentManager = _game.Content;

            // Game setting changes
            GameGraphics = new GraphicsSettings();
            SystemSettings = new SystemSettings();
            GameSettingsTbl = new GameSettingsTable();
            EditorMode = editorMode;
        }

        static bool exceptionInLastRenderFrame = false;

        /// <summary>
        /// Initialize GameManager (please call in LoadContent or after it! Calling GraphicsDevice stuff in constructor could lead 
        /// to unexcepected exceptions).
        /// </summary>
        /// <param name="resolutionScale">initial scale factor for rendering resolution</param>
        /// <param name="fov">field of view angle in x and y dimension</param>
        /// <param name="editorMode">signals an editor environment; dont create managers which are normally present in outer contexts</param>
        /// <param name="levelPackName">name of currently selected level pack directory</param>
        /// <param name="accountId">account id of current user, might be forced by outer contexts</param>
        /// <param name="accountPersonaName">user persona name, might be forced by outer contexts</param>
        /// <param name="profileName">name of profile currently used (profile determines, which saves are loaded and used for statistics, and which does not)</param>
        /// <param name="options">game option table</param>
        /// <param name="statsEventHandler">statistics event handler for unlocked level notification</param>
        public static void InitializeGameManager(float resolutionScale, int fov, bool editorMode, string levelPackName, string accountId,
            string accountPersonaName, string profileName, GameSettingsTable options, IGameStatsEventHandler statsEventHandler,
            DetailedStatisticsManager detailedStatsMgr)
        {
            // view angle setting
            Fov = fov;

            // retrieve graphics device()
            _grDev = _grDMgr.GraphicsDevice;

            // camera stuff
            camera = new CameraManager();

            // set game options
            GameSettingsTbl = options;

            // user, profile context
            AccountId = accountId;
            AccountPersonaName = accountPersonaName;
            ProfileName = profileName;

            // windows-version: set window handle for mouse cursor		
            Mouse.WindowHandle = _game.Window.Handle;

            // effect, texture and shader managers
            EffectManager = new EffectManager(new ContentManager((IServiceProvider)_game.Services, ShaderContentPath), Logger);
            TextureManager = new TextureManager(_grDMgr.GraphicsDevice, _game.Content, Logger, false); 

            // renderer
            Renderer = new DebugRenderer(_grDMgr.GraphicsDevice, EffectManager, _game.Content, Logger, Camera, resolutionScale);

            // different managers: music, overlay, sound, particle, time
            MusicManager = new MusicManager(Logger);
            OverlayManager = new OverlayManager(_grDev);
            SoundManager = new ProjectFluid.Sounds.SoundManager("English", Logger);
            ParticleManager = new ProjectFluid.Particles.ParticleManager();
            // GetTotalMemory(true) forces a collection before measuring, so these logs cost a full
            // GC each.
            Logger.LogInformation("Allocated Memory before TimeMachine Reset: " + (GC.GetTotalMemory(true) / 1024) + "Kb");
            TimeMachine_LogicStates = new TimeMachine(TimeMachine.StateType.LogicState, 700, 1400, 1600, Logger);
            Logger.LogInformation("Allocated Memory after Logic-TimeMachine Reset: " + (GC.GetTotalMemory(true) / 1024) + "Kb");
            TimeMachine_PhysicsStates = new TimeMachine(TimeMachine.StateType.PhysicsState, 600, 0, 3000, Logger);
            Logger.LogInformation("Allocated Memory before PhysicsTimeMachine Reset: " + (GC.GetTotalMemory(true) / 1024) + "Kb");

            // debug keys
            debugKeys = new DebugKeys(Logger, null);

            // game constants (base game constants)
            GameConstants.InitializeFromStream();

            // block texture maps
            BlockTextureLibrary.InitializeFromStream();

            // info text manager
            InfoTextManager = new InfoBlockTextManager(FileStreamProvider.GetInfoTextPath(), Logger);

            // hud creation
            HUD = new HeadUpDisplay(Renderer, _game.Content);

            // draw manager
            CurrentDrawManager = new CurrentDrawManager();
            MagicChainManager = new MagicChainManager();
            Sorted = new EntityDrawList();

            // game logic
            GameLogic = new GameLogic();

            // stats
            DetailedStatsMgr = detailedStatsMgr;

            // create level manager and stats manager only outside editor mode
            if (!editorMode)
            {
                LevelPackMgr = new LevelPackManager(levelPackName, FileStreamProvider.GetLevelPackFolderPath(), FileStreamProvider.GetSpecialLevelFolderPath());
                GameStatsMgr = new GameStatisticsManager(accountId, profileName, statsEventHandler);

                // after creating stats manager before anything else, this is really important
                LevelPackMgr.CheckUnlockedLevels();
            }
            else
            {
                LevelPackMgr = null;
                GameStatsMgr = null;
            }

            // Quality stages take the Renderer and GameGraphics, and InitEffects uses
            // EffectManager and TextureManager, so both run last.
            InitQualityManager();
            InitEffects();
        }

        public static void SwitchLevelpack(string levelpack)
        {
            // A new pack gets its unlocks checked and its info texts reloaded, as at startup, where
            // the level pack manager is created only outside editor mode.
            if (!EditorMode)
            {
                LevelPackMgr = new LevelPackManager(levelpack, FileStreamProvider.GetLevelPackFolderPath(), FileStreamProvider.GetSpecialLevelFolderPath());
                LevelPackMgr.CheckUnlockedLevels();
            }
            InfoTextManager.ReloadLoadInfoTexts(FileStreamProvider.GetInfoTextPath());
        }

        public static void InjectGameStateManager(GameStateManager _gameStateMgr)
        {
            // Replaces the debug keys created during initialization with ones that know the state
            // manager.
            debugKeys = new DebugKeys(Logger, _gameStateMgr);
        }

        public static void ChangePcQuality(int level, bool windowed, bool changeRes = true, int textureResolution = -1)
        {
            PCQualityLevel = level;
            // level indexes the five stage boundaries, so it must be 0 to 4 or this throws
            // IndexOutOfRangeException.
            QualityManager.SetStage(_qualityStageLevels[level]);
            if (changeRes)
            {
                // Quality levels 0 and 1 render at 80 percent resolution, the others at full.
                Renderer.SetResolutionScale(level <= 1 ? 0.8f : 1f);
            }
            if (textureResolution != -1)
            {
                // Only 0, 1 and 2 are accepted. -1 keeps the current resolution.
                Debug.Assert(textureResolution >= 0 && textureResolution <= 2);
                TextureResolution = textureResolution;
            }
            _windowed = windowed;
        }

        public static short NewBlockID()
        {
            // Pre-decrement from -1 hands out -2, -3 and so on. Ids are negative and unique until
            // the short wraps past -32768 to 32767.
            return --blockCounter;
        }

        static short blockCounter = -1;

        #region InitQualityManager, QualityStageLevelC[012345678], InitPC,..

        /// <summary>
        /// Initialize quality manager class <see cref="ProjectFluid.QualityManager">QualityManager</see>
        /// </summary>
        static void InitQualityManager(int initialPcQualityLevel = -1)
        {
            // Stages are applied in list order. Each _qualityStageLevels entry records how many
            // stages make up that quality level.
            List<QualityStage> stages = new List<QualityStage>();
            int initialStageIndex = 0;

            #region Pc quality states (xbox uses eternal level 0)
            // undo all settings
            stages.Add(new QualityStage_InitialReset(Renderer));

            // PC quality stages
            // ----------------- quality stage 0 ----------------------
            stages.Add(new QualityStage_FluidLevel(1, GameGraphics));
            stages.Add(new QualityStage_PostProcessingYesNo(Renderer));
            stages.Add(new QualityStage_LowResLighting(Renderer));
            stages.Add(new QualityStage_FluidLevel(2, GameGraphics));
            // enough so far, set next stage start
            initialStageIndex = initialPcQualityLevel == 0 ? stages.Count : initialStageIndex;
            // Counting from the reset stage, the boundaries are 5, 9, 16, 27 and 31. Two more
            // stages follow, giving 33 in all.
            _qualityStageLevels[0] = stages.Count;

            // ----------------- quality stage 1 ----------------------
            stages.Add(new QualityStage_BloomLevel(1, Renderer));
            stages.Add(new QualityStage_BlockLevel(1, GameGraphics));
            stages.Add(new QualityStage_ShaftLevel(1, Renderer));
            stages.Add(new QualityStage_BloomLevel(2, Renderer));
            // enough so far, set next stage start
            initialStageIndex = initialPcQualityLevel == 1 ? stages.Count : initialStageIndex;
            _qualityStageLevels[1] = stages.Count;

            // ----------------- quality stage 2 ----------------------
            stages.Add(new QualityStage_FluidMeshLevel(1, GameGraphics));
            stages.Add(new QualityStage_ShadowLevel(1, GameGraphics));
            stages.Add(new QualityStage_SolidBlockBlur(Renderer));
            stages.Add(new QualityStage_HDRLevel(1, Renderer));
            stages.Add(new QualityStage_BlockLevel(2, GameGraphics));
            stages.Add(new QualityStage_ShadowLevel(2, GameGraphics));
            stages.Add(new QualityStage_ShaftLevel(2, Renderer));
            // enough so far, set next stage start
            initialStageIndex = initialPcQualityLevel == 2 ? stages.Count : initialStageIndex;
            _qualityStageLevels[2] = stages.Count;

            // ----------------- quality stage 3 ----------------------
            stages.Add(new QualityStage_FluidMeshLevel(2, GameGraphics));
            stages.Add(new QualityStage_HDRLevel(2, Renderer));
            stages.Add(new QualityStage_FluidLevel(3, GameGraphics));
            stages.Add(new QualityStage_ShadowLevel(3, GameGraphics));
            stages.Add(new QualityStage_ShotLevel(1, Renderer));
            stages.Add(new QualityStage_EdgeAA(EdgeAAMode.Basic, Renderer));
            stages.Add(new QualityStage_BloomLevel(3, Renderer));
            stages.Add(new QualityStage_LightningLevel(1, GameGraphics));
            stages.Add(new QualityStage_SSAOLevel(1, Renderer));
            stages.Add(new QualityStage_SSAOLevel(2, Renderer));
            stages.Add(new QualityStage_EdgeAA(EdgeAAMode.SMAA_Low, Renderer));
            // enough so far, set next stage start
            initialStageIndex = initialPcQualityLevel == 3 ? stages.Count : initialStageIndex;
            _qualityStageLevels[3] = stages.Count;

            stages.Add(new QualityStage_EdgeAA(EdgeAAMode.SMAA_Medium, Renderer));
            stages.Add(new QualityStage_EdgeAA(EdgeAAMode.SMAA_High, Renderer));
            stages.Add(new QualityStage_ShadowLevel(4, GameGraphics));
            stages.Add(new QualityStage_ShadowLevel(5, GameGraphics));
            // enough so far, set next stage start
            initialStageIndex = (initialPcQualityLevel == 4 || initialPcQualityLevel == -1) ? stages.Count : initialStageIndex;
            _qualityStageLevels[4] = stages.Count;

            // Stages after the last boundary are reachable only by the automatic manager, not
            // through ChangePcQuality.
            stages.Add(new QualityStage_SSAOLevel(3, Renderer));
            stages.Add(new QualityStage_ReflectionLevel(1, GameGraphics));

            #endregion


            // The automatic manager gets the full list and can move beyond or below the starting
            // index.
            QualityManager = new AutoQualityManager(Logger, stages, initialStageIndex);
        }

        static readonly string[] effectTable = new string[]
        {
            "Acid", "Billboard", "ConductiveBlock", "InsulatedConductiveBlock", "Current", "CurrentPipe",
            "Deferred", "DirectionLight", "EdgeBlur", "EmbeddedSkybox", "Fog", "FogVolume",
            "Gate", "Graffiti", "Grass", "GrassShadow", "GraviTiltOverlay", "GravityTilt", "HeatDistortion", "HeatFX", "IBeam",
            "Lava", "LevelUp", "Magic", "MagicString", "Marker", "Menu", "MovableBlock", "Particle", "ParticleLinear",
            "PointLight", "PointLightShaft", "PostFX", "PostFXFinal", "ProjectorLens", "ReflectionPlane", "Shadow", "ShadowRaytracer",
            "Shot", "SimpleGlass", "SolidBlock", "SolidBumpEffect", "SolidBumpEffectReloaded", "SolidNormalEffect", "SpotLight", "SpotLightShaft",
            "SSAO", "Stone", "Thermometer", "TransparentBlock", "TransparentDestructibleBlock", "Weapon", "ZPrepass"
        };
        static void InitEffects()
        {
            // Every effect is loaded up front, so Get below and later calls find it cached.
            for (int i = 0; i < effectTable.Length; i++)
            {
                EffectManager.Prefetch(effectTable[i]);
            }

            TextureManager tex = TextureManager;

            // inject some base textures
            EffectManager.Get("PostFX").Parameters["NOISETEX"].SetValue(tex.LoadNoAsync<Texture2D>("noise_a"));
            EffectManager.Get("Acid").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_c"));
            EffectManager.Get("HeatDistortion").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_c"));
            EffectManager.Get("TransparentDestructibleBlock").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_a"));
            EffectManager.Get("TransparentBlock").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_a"));
            EffectManager.Get("TransparentBlock").Parameters["GLASSTEX"].SetValue(tex.LoadNoAsync<Texture2D>("glass1"));
            EffectManager.Get("TransparentBlock").Parameters["INSTANCE_SCALE"].SetValue(0.975f);
            EffectManager.Get("Shot").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_a"));
            EffectManager.Get("Gate").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_a"));
            EffectManager.Get("EnergyField").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("distortion_a"));
            EffectManager.Get("Stone").Parameters["STONETEX"].SetValue(tex.LoadNoAsync<Texture2D>("textures/stone-16"));
            EffectManager.Get("Stone").Parameters["STONENORTEX"].SetValue(tex.LoadNoAsync<Texture2D>("textures/stone-16_NM"));
            EffectManager.Get("Lava").Parameters["DISTORTIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("fire"));
            EffectManager.Get("Lava").Parameters["TRANSITIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("lava_transition_mask"));
            EffectManager.Get("ConductiveBlock").Parameters["TRANSITIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("copper_emission_new"));
            EffectManager.Get("ConductiveBlock").Parameters["EMISSIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("lava_transition_mask"));
            EffectManager.Get("InsulatedConductiveBlock").Parameters["TRANSITIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("copper_emission_insulated"));
            EffectManager.Get("InsulatedConductiveBlock").Parameters["EMISSIONTEX"].SetValue(tex.LoadNoAsync<Texture2D>("lava_transition_mask"));
            EffectManager.Get("LevelUp").Parameters["UPTEX"].SetValue(tex.LoadNoAsync<Texture2D>("levelup_tex"));
        }


        #endregion

        #endregion

        /// <summary>
        /// Unload single scene
        /// </summary>
        public static void Stop()
        {
            // Stop is meant to run once. A second call would dispose the texture manager again.
            Debug.Assert(!IsStopped);

            // unload single scene if loaded
            if (Scene != null)
            {
                if (!Scene.IsSpecialLevel && Scene.LevelStatsMgr != null)
                {
                    LastSceneStats = LevelPlayStatistics.Clone(Scene.LevelStatsMgr.RecordingStatistics);
                }
                Scene.Dispose();

            }

            // unload persistent textures
            TextureManager.Dispose();

            // signal that game is stopped
            IsStopped = true;
        }

        private static void ReCreateSceneContentManager()
        {
            // new content manager, first unload old one
            if (_sceneContentManager != null)
            {
                // Unload releases the loaded assets before the manager itself is disposed.
                _sceneContentManager.Unload();
                _sceneContentManager.Dispose();
            }

            // create new content manager
            _sceneContentManager = new ContentManager((IServiceProvider)_game.Services);
            _sceneContentManager.RootDirectory = ContentPath;
        }

        // flag, which is true if first frame rendered from scratch
        static bool firstFrameForScene = false;

        /// <summary>
        /// Set new rendering and updating scene
        /// </summary>
        /// <param name="newScene">Scene instance to set as current one, or null to just make no scene activ</param>
        public static void SetScene(FluidScene newScene)
        {
            Logger.LogStripLine();

            // make sure not to render or update during scene change (pause game)
            lock (sceneUpdateLock) { gamePaused = true; }

            // wait until game stops updating scene
            while (isUpdatingScene)
            {
                System.Threading.Thread.Sleep(1);
            }
            // wait until game stops drawing scene
            while (isDrawingScene)
            {
                System.Threading.Thread.Sleep(1);
            }

            // if level index changed: clear overlays ("Return-to-beginning", time, holy cow, ...)
            if (Scene != null && newScene != null && Scene.Index != newScene.Index)
            {
                ActiveLeveStatsOverlays.Clear();
            }

            try
            {
                // stop detailed stats recording so far
                if (DetailedStatsMgr != null && Scene != null && !Scene.IsSpecialLevel)
                {
                    DetailedStatsMgr.StopRecording();
                }

                // clear prior scene if any
                if (Scene != null)
                {
                    // stat manager writes level-finished status directly
                    // force writing in here (can be used without statistics just doe now)
                    if (!Scene.IsSpecialLevel && Scene.LevelStatsMgr != null)
                    {
                        // Stats are taken before Dispose, and only for non-special levels that
                        // have a stats manager.
                        LastSceneStats = LevelPlayStatistics.Clone(Scene.LevelStatsMgr.RecordingStatistics);
                    }

                    // dispose scene and clear draw lists
                    Scene.Dispose();
                    Scene = null;
                    // The draw list still refers to entities of the disposed scene, so it is
                    // emptied before anything can draw it.
                    Sorted.Clear();

                    // create new scene-scope content manager
                    ReCreateSceneContentManager();
                }
                if (_sceneContentManager == null)
                {
                    ReCreateSceneContentManager();
                }

                // reset absolute time counter
                AbsTime = 0;

                // new level is set if not null
                if (newScene != null)
                {
                    if (!newScene.IsSpecialLevel)
                    {
                        // signal new recently started level
                        LastStartedLevel = newScene.Index;
                    }

                    // set near- and far plane from settings (so all future path nodes will be set)
                    camera.NearPlane = newScene.NearPlane;
                    camera.FarPlane = newScene.FarPlane;
                    // signal whether the level changed (on game start no scene is running)
                    bool resetLvlPackStat = Scene == null || Scene.Index != newScene.Index;

                    // first clear lights
                    Renderer.Lighting.EffectLights.Clear();
                    // also per frame object positions
                    CurrentDrawManager.Clear();
                    MagicChainManager.Clear();
                    // reset time since effects values since last level change
                    Renderer.PostEffectLayerManager.Reset();

                    // mark first frame to draw whole scene once (draw optimizations!)
                    firstFrameForScene = true;

                    // set scene reference
                    Scene = newScene;

                    // init the scene
                    Scene.Initialize();

                    // set level for logic callbacks
                    GameLogic.SetLevel(Scene.Index);
                    GameLogic.ActiveLevel.OnStartLevel();

                    if (newScene.CurrentPlayer == null)
                    {
                        Logger.LogInformation("Warning: No player in scene");
                    }

                    // if cam path should start with new level (but user not directly with level starts) cam path
                    if (resetLvlPackStat)
                    {
                        // must be an edit level here (ApplySettings during initialization already occurred)
                        if (camPathToStart != null)
                        {
                            // Passing false starts the path immediately, which works now that
                            // Scene is set. The stored path is consumed once.
                            StartCamPath(camPathToStart, false);
                            camPathToStart = null;
                        }

                    }

                    // start recording detailed stats
                    if (DetailedStatsMgr != null && newScene != null && !newScene.IsSpecialLevel)
                    {
                        List<Entity> entitiesToWatch = new List<Entity>();

                        // Only entities flagged for detailed stats are handed to the recorder.
                        int num_entities = newScene.AllSceneEntities.Count;
                        for (int i = 0; i < num_entities; i++)
                        {
                            Entity entity = newScene.AllSceneEntities[i];
                            if (entity.DetailedStatsObserve)
                            {
                                entitiesToWatch.Add(entity);
                            }
                        }

                        DetailedStatsMgr.StartRecording(newScene.Index, entitiesToWatch);
                    }

                }
                // no new level is set: clear everything
                else
                {
                    Scene = null;
                    // Planes used when no scene is active.
                    camera.NearPlane = 0.1f;
                    camera.FarPlane = 100f;
                }

                Logger.LogInformation("Allocated Memory after Scene setting: " + (GC.GetTotalMemory(true) / 1024) + "Kb");
                // Forces a full collection after a switch, so freed scene content is reclaimed
                // before play starts.
                GC.Collect();
            }
            catch (Exception ex)
            {
                Logger.LogException("GameManager", "SetScene(1)", ex);
            }
            finally // make sure game will be unpaused whether exit normally ot on exception
            {
                // continue game
                gamePaused = false;
            }


        }

        // elements to sort
        static List<Entity> VisibleEntitiesThisFrame = null;

        // start flag for alpha sorting algorithm
        static int alphaStart = 0;

        /// <summary>
        /// Handle game input (pausing, god mode, ...) indepently of loaded cpscene and shit
        /// </summary>
        /// <param name="elapsedSeconds">elapsed seconds since last call</param>
        public static void UpdateInput(float elapsedSeconds)
        {
            // only in case of running scene...
            if (Scene != null)
            {
                // handle player input of level in the same way
                Scene.UpdateInput(elapsedSeconds);
            }
        }

        static Stopwatch updateSW = new Stopwatch();
        public static void UpdateScene(float elapsedSeconds)
        {
            debugKeys.Update();
            #region Time performance


            // time handling
            updateSW.Reset();
            updateSW.Start();

            #endregion

            // apply time warp
            elapsedSeconds *= TimeWarp;
            LastUpdateTime = elapsedSeconds;
            // increment timer
            AbsTime += elapsedSeconds;


            // run update loop if player is there and game is not paused
            if (Scene != null && Scene.CurrentPlayer != null && BeginSceneUpdate())
            {
                // signal that scene is being updated
                isUpdatingScene = true;

                try
                {
                    // update overlay dialogs
                    OverlayManager.Update(elapsedSeconds);

                    // update logic level (might set camera path)
                    GameLogic.ActiveLevel.OnUpdate(elapsedSeconds);



                    // update cam: position, lookTarget 
                    camera.Update(elapsedSeconds);

                    // update all scene non-static entities draw order and add some variable effects (for example alpha sine wave)
                    // (ET entities and moved entities added from previous frame)
                    bool cullForNewScene = firstFrameForScene;
                    List<Entity> entitiesToUpdate = firstFrameForScene ?
                        Scene.AllSceneEntities : Scene.GetAllEntitiesToUpdate();
                    Scene.UpdateScene(elapsedSeconds, entitiesToUpdate, firstFrameForScene);
                    firstFrameForScene = false;

                    // update scene non-visibility-relative values
                    Scene.Update();

                    // update visible entities - the result of culling - only if necessary
                    if (FrameIndex % SystemSettings.CullUpdateFrequency == 0 || cullForNewScene)
                    {
                        // frustum cull visible entities from full entity list
                        // (regular check)
                        if (VisibleEntitiesThisFrame == null)
                        {
                            // Allocated once, with the first entity count as capacity. Later
                            // frames clear and refill the same list.
                            VisibleEntitiesThisFrame = new List<Entity>(entitiesToUpdate.Count);
                        }
                        VisibleEntitiesThisFrame.Clear();
                        Scene.GetAllVisibleEntities(VisibleEntitiesThisFrame, Camera.CullFrustum);

                        #region Sort Drawable Entities

                        // Must run before the alpha pass, which assumes the list is grouped by
                        // draw order with alpha orders last.
                        SortEntitiesDrawOrderDistance(VisibleEntitiesThisFrame);
                        CurrentPVSCullRate = 0f;

                        // Own: Sort only alpha entities by a distance equality function: equal ranges have same number
                        // exchange equals then
                        SortAlphaEntitiesDistanceDrawOrder(VisibleEntitiesThisFrame);

                        #endregion
                    }


                    #region Audio Utilities

                    // Recomputed every update, so the paused silence overrides whatever the volume
                    // setters stored.
                    if (CurrentGameState == GameState.INGAME_PAUSED)
                    {
                        globalVolumeAudioFactor = 0f;
                    }
                    else
                    {
                        // normal sound volume
                        globalVolumeAudioFactor = damageAudioVolumeFactor * fadeInAudioVolumeFactor;
                    }

                    SoundManager.Update(elapsedSeconds);

                    #endregion



                    // build sorted Entity list
                    Sorted.Reset(VisibleEntitiesThisFrame, elapsedSeconds);

                    // hook to inject entities in logic level (currently debug only)
                    GameLogic.ActiveLevel.OnDrawHook(Sorted);


                    // update music - mind to loop the song before
                    MusicManager.Update(elapsedSeconds);

                    // update MagicChains and their decay
                    MagicChainManager.Update(elapsedSeconds, Sorted);

                    // update particle effects in accordance with user visibility - before draw values set, as usual OnDraw
                    ParticleManager.Update(elapsedSeconds, Sorted, Camera.CullFrustum);

                    // update current cast draw draw positions
                    CurrentDrawManager.Update(elapsedSeconds, Sorted);

                    // update detailed statistics event recording / frame update
                    // dont Add detailed stats to special levels
                    if (DetailedStatsMgr != null && Scene != null && !Scene.IsSpecialLevel)
                    {
                        DetailedStatsMgr.Update(elapsedSeconds);
                    }


                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so the next frame still runs. The finally
                    // block clears isUpdatingScene so SetScene cannot wait forever.
                    Logger.LogException("GameManager", "UpdateScene(1)", ex);
                }
                finally
                {
                    isUpdatingScene = false;

                    #region Update Logic

                    // call signaling end of frame => camera generation
                    FrameIndex++;

                    #endregion


                }
            }

            // evaluate time
            updateSW.Stop();

            // set update duration
            LastUpdateDur = updateSW.Elapsed.Ticks / 10000f;
        }

        /// <summary>
        /// Reset the renderer to a new back buffer size and update the projection
        /// </summary>
        /// <param name="Width">new width</param>
        /// <param name="Height">new height</param>
        public static void Resize(int Width, int Height)
        {
            Renderer.Reset(Width, Height, true);
            UpdateProjection();
        }

        static void CommitSceneSettings()
        {
            Renderer.EnableFog = Scene.FogEnable;
            Renderer.FogDistance = Scene.FogDistance;
            Renderer.FogColor = Scene.FogColor;
            Renderer.VolumetricFogDensity = Scene.VolumetricFogDensity;
            Renderer.VolumetricFogOffset = Scene.VolumetricFogOffset;
            Renderer.EnableVolumetricFog = Scene.EnableVolumetricFog;


            // hdr max lumination overwriting
            if (Scene.HDRMaxLuminance > 0.0f)
            {
                Renderer.HDRMaxLuminance = Scene.HDRMaxLuminance;
            }
            else
            {
                Renderer.HDRMaxLuminance = Renderer.HDRMaxLuminanceDefault;
            }

            // hdr middle gray overwriting
            if (Scene.HDRMiddleGray > 0.0f)
            {
                Renderer.HDRMiddleGray = Scene.HDRMiddleGray;
            }
            else
            {
                Renderer.HDRMiddleGray = Renderer.HDRMiddleGrayDefault;
            }

            // lights
            Renderer.Lighting.StaticLightColors = Scene.StaticLightColors;
            Renderer.Lighting.StaticLightDirs = Scene.StaticLightDirs;
            // The light count comes from the colors array. StaticLightDirs is expected to have at
            // least as many entries.
            Renderer.Lighting.StaticLights = Scene.StaticLightColors.Length;
            Renderer.Lighting.AmbientLight = Scene.AmbientLight;
            // The stored brightness is doubled, e.g. 0.5 becomes 1.0.
            Renderer.BrightnessLevel = GameSettingsTbl.Brightness * 2f;

        }

        public static bool takeScreenshotThisFrame = false;

        /// <summary>
        /// Display combined split or normal surface of fluid scene.. you have to call the
        /// GameManager.Renderer in update cyle ofr rendering since updating positions and
        /// actual rendering (clearing) should be in one method it's not copied here
        /// everytime
        /// </summary>
        /// <param name="elapsedSeconds">elapsed seconds</param>
        public static void DisplayScene(float elapsedSeconds)
        {
            // apply time warp
            elapsedSeconds *= TimeWarp;


            // render scene if loaded
            // and only if scene is rendered normally without editor
            if (Scene != null && Scene.CurrentPlayer != null && !gamePaused)
            {
                Debug.Assert(Scene.Initialized && !Scene.Disposed);

                // show that we are in use
                isDrawingScene = true;

                #region Commit Scene Settings to fluid effect

                // Applied every frame, so changes to fog, HDR or lights in the scene show without
                // a reload.
                CommitSceneSettings();

                #endregion

                #region Time Travel Post FX when TimeReverse is active

                if (Scene.TimeReverse)
                {
                    // Blur strength grows with the scene's time factor, e.g. a factor of 2 gives
                    // 0.16.
                    Renderer.PostEffectLayerManager.Apply(EffectLayer.RadialBlur, Scene.TimeFactor * 0.08f);
                }

                #endregion

                try
                {
                    // get scene visibility
                    SceneZone[] visibleZones = null;
                    if (Renderer.EnableZoneCulling && Scene.ActiveZone != null)
                    {
                        visibleZones = Scene.ActiveZone.VisibleZonesIncludingMyself;
                    }

                    // render scene with visibility stuff (using try/catch to debug shader crashes
                    // because exceptions occur in unmanaged code this time, thus visual studio does not really
                    // catch all the context this time, so we need to detect details ourselves)
                    try
                    {
                        Renderer.DrawSortedEntityList(elapsedSeconds, Sorted, visibleZones);
                        // Cleared after a good frame, so only two failures in consecutive frames
                        // propagate.
                        exceptionInLastRenderFrame = false;
                    }
                    catch (Exception execpt)
                    {
                        Logger.LogException("GameManager", "callto:RendererDrawSortedEntityList", execpt);

                        // unusual exception occurred twice in a row? => throw
                        if (exceptionInLastRenderFrame)
                        {
                            // A second consecutive renderer failure is rethrown. The outer catch
                            // then logs it as DrawScene(1) and the flag stays set.
                            throw;
                        }

                        // remember this exception
                        exceptionInLastRenderFrame = true;

                        // unset render target for the case that we are in the middle of rendering
                        Renderer.GraphicsDevice.SetRenderTarget(null);
                    }


                    // do screenshot with effects prior
                    if (takeScreenshotThisFrame)
                    {
                        // mark for next frame
                        takeScreenshotThisFrame = false;

                        // save image with preview saved earlier (draw action prior) and complete sequence
                        Renderer.SaveScreenshot();
                    }


                    // render overlay dialog stuff
                    OverlayManager.Draw();

                    // after the scene is done, one can draw on top
                    GameLogic.ActiveLevel.OnPostDraw();

                }
                catch (Exception ex)
                {
                    Logger.LogException("GameManager", "DrawScene(1)", ex);
                }
                finally // for exceptions
                {
                    isDrawingScene = false;
                }

            }
        }

        static void SortEntitiesDrawOrderDistance(List<Entity> ents)
        {
            Vector3 camPos = Camera.Position;

            for (int i = 0; i < ents.Count; i++)
            {
                Entity e = ents[i];
                // Solid blocks use their precomputed minimum squared camera distance instead of
                // the distance to their position.
                if ((e.Type & EntityType.SolidBlockEntity) != 0)
                {
                    e.TempSortSlot = (e as SolidBlockEntity).minSquareCameraDistanceEstimate;
                }
                else e.TempSortSlot = (e.Position - camPos).LengthSquared();
            }

            // Fills TempSortSlot for every entity before sorting, because the comparer reads it.
            ents.Sort(new DrawOrderDistanceEntitySorter());
        }

        static void SortAlphaEntitiesDistanceDrawOrder(List<Entity> ents)
        {
            // Finds the first entity whose DrawOrder is at least DRAWORDER_ALPHA_START. This
            // relies on the list already being sorted by draw order. If no alpha entity is
            // visible, alphaStart ends at ents.Count and nothing below is sorted.
            for (alphaStart = 0; alphaStart < ents.Count; alphaStart++)
            {
                if (ents[alphaStart].DrawOrder >= DRAWORDER_ALPHA_START) break;
            }

            Vector3 camPos = Camera.Position;
            EntitySorter stableComparer = new EntitySorter();
            int lastEqualsStart = alphaStart;

            for (int i = alphaStart; i < ents.Count; i++)
            {
                Entity e = ents[i];
                // The squared distance is negated, so a farther entity gets a smaller slot. Within
                // one draw order, alpha entities then come far to near, e.g. distances 3 and 5
                // give slots -9 and -25.
                e.TempSortSlot = -(e.Position - camPos).LengthSquared();

                // Each run of equal DrawOrder is sorted on its own, so the order between different
                // draw orders set by the first sort is kept.
                if (i > alphaStart && e.DrawOrder != ents[i - 1].DrawOrder)
                {
                    ents.Sort(lastEqualsStart, i - lastEqualsStart, stableComparer);

                    lastEqualsStart = i;
                }
            }

            // The last run has no following DrawOrder change to trigger its sort, so it is sorted
            // here.
            if (lastEqualsStart != ents.Count)
            {
                ents.Sort(lastEqualsStart, ents.Count - lastEqualsStart, stableComparer);
            }
        }


        /// <summary>
        /// Kept empty; no draw pass calls it.
        /// </summary>
        static void DrawOccluders(bool drawBoxes = false)
        {
        }
    }
}
