/*
 * Runs the XNA game loop for the desktop client. The constructor wires up the graphics device
 * manager, input and the static GameManager, and it clamps the window size taken from the options
 * table. Initialize applies the back-buffer settings, initialises GameManager, starts the state
 * machine in the menu and then loads saved progress. Update and Draw pass elapsed seconds to input
 * and the GameStateManager, and Draw can spin to cap the frame rate when vsync is off. Progress
 * and settings are stored as flat binary records whose read and write orders must match field for
 * field.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using QUARAREN;
using QUARAREN.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// The main-game
    /// </summary>
    public class FluidGame
        : Game
    {        
        #region constants

        public const float ResolutionScale = 0.76f;


        /// <summary>
        /// Written as the first int of the user-data record; LoadUserData reads it and discards it
        /// without checking.
        /// </summary>
        private const int UserDataFileVersion = 1;


        private const int UserConfigFileVersion = 1;


        /// <summary>
        /// Serves both as the frame-rate cap in Draw and as the number of unlock flags stored in
        /// user data, so changing it also changes the save layout.
        /// </summary>
        public const int FrameLimit = 100;

        #endregion

        #region fields

        private readonly IInputManager _input;

        /// <summary>
        /// When true, Initialize ignores the option size and uses 1920x1080.
        /// </summary>
        private bool _fullHd;

        private GameStateManager _gameState;

        private OptionsTable _options;

        private readonly FileStreamProvider _fileStreamProvider;

        #endregion

        #region ctor

        public FluidGame(FileStreamProvider fileStreamProvider, ProjFluidLogger logger, bool fullHd, OptionsTable options)
        {            
            //initailize graphcis-device
            GrDeviceMgr = new GraphicsDeviceManager(this);

            Content.RootDirectory = "ProjectFluidContent";

            _fileStreamProvider = fileStreamProvider;

            this.Logger = logger;
            logger.LogInfoHeader();

            // Input is created before PrepareGameManager, which receives it together with the
            // device manager, the logger and the stream provider.
            this._input = new DefaultInputManager(this);

            //initailize static game-utils
            GameManager.PrepareGameManager(this, GrDeviceMgr, Logger, _input, _fileStreamProvider);

            Window.Title = "Entropy - PC Release [v1.1.0.4715]";
            
            _fullHd = fullHd;
            _options = options;

            // Sizes below 800x600 are replaced by 1280x720, and this includes the 0x0 defaults
            // used when no config file exists. Each axis is checked on its own, so 1024x500
            // becomes 1024x720.
            if (_options.Width < 800)
            {
                _options.Width = 1280;
            }
            if (_options.Height < 600)
            {
                _options.Height = 720;
            }
            
            // Variable time step: Update and Draw receive the real elapsed time rather than a
            // fixed interval.
            IsFixedTimeStep = false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Called when the game is initialized
        /// </summary>
        protected override void Initialize()
        {
            // Device settings are applied before base.Initialize, which in XNA calls LoadContent,
            // so content loads against the chosen back buffer.
            GrDeviceMgr.PreferredBackBufferHeight = _fullHd ? 1080 : _options.Height;
            GrDeviceMgr.PreferredBackBufferWidth = _fullHd ? 1920 : _options.Width;
            GrDeviceMgr.IsFullScreen = !_options.Windowed;
            GrDeviceMgr.PreferredDepthStencilFormat = DepthFormat.Depth16;
            GrDeviceMgr.PreferMultiSampling = false;
            GrDeviceMgr.SynchronizeWithVerticalRetrace = !_options.NoVSync;
            GrDeviceMgr.ApplyChanges();

            base.Initialize();

            //initialize the singelthon        
            GameManager.InitializeGameManager(1.0f);
            GameManager.ChangePcQuality((int)Options.Quality, Options.Windowed, true);

            // The state machine starts in the menu. User data is loaded last, after
            // InitializeGameManager, because it writes straight into GameManager.GameSettings and
            // MaxLevelIndex.
            _gameState = new GameStateManager(this._input, Logger, GameState.Menu);

            //load progession
            LoadUserData();
        }

        /// <summary>
        /// Reads the record written by SaveUserData in the same order: the version int, music
        /// volume, the no-vibration flag, quality, sound volume, Y inversion, controller
        /// sensitivity, brightness, the highest level, then FrameLimit (100) unlock booleans. A
        /// null stream means there is no save file, so nothing is read. Any failure is logged and
        /// rethrown, which aborts Initialize.
        /// </summary>
        private void LoadUserData()
        {
            try
            {
                var reader = _fileStreamProvider.GetUserDataLoadStream();

                if (reader != null)
                {
                    //skip
                    reader.ReadInt32();

                    GameManager.GameSettings.MusicVolume = reader.ReadSingle();
                    GameManager.GameSettings.NoVibration = reader.ReadBoolean();
                    GameManager.GameSettings.Quality = reader.ReadInt32();
                    GameManager.GameSettings.SoundVolume = reader.ReadSingle();
                    GameManager.GameSettings.YInverted = reader.ReadBoolean();
                    GameManager.GameSettings.ControllerSensitivity = reader.ReadInt32();
                    GameManager.GameSettings.Brightness = reader.ReadSingle();
                    
                    GameManager.MaxLevelIndex = reader.ReadInt32();

                    // A stored index above 24 is clamped, so 30 loads as 24; smaller values are
                    // kept as read.
                    if (GameManager.MaxLevelIndex > 24)
                    {
                        GameManager.MaxLevelIndex = 24;
                    }

                    var achievmentCount = FrameLimit;

                    var flags = new bool[achievmentCount];

                    for (var i = 0; i < achievmentCount; i++)
                    {
                        flags[i] = reader.ReadBoolean();
                    }

                    // The array handed over always has exactly FrameLimit entries.
                    GameManager.UnlockedAchievmentsLoaded(flags);

                    reader.Close();
                }
                else
                {
                    //file not found - new user , default-settings
                    _options = _options ?? new OptionsTable { Width = 0, Height = 0, Windowed = false, NoVSync = false, NoSound = false, Quality = QualityLevel.High };
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ToString(), "LoadUserData", ex);
                throw;
            }
        }
        
        /// <summary>
        /// Static so that Program can read the settings before any game exists. It discards the
        /// version int, then reads width, height, windowed, no-vsync, no-sound and quality in the
        /// order SaveUserConfig writes them. A null reader yields 0x0, fullscreen, vsync on, sound
        /// on and High quality. Exceptions are logged and rethrown.
        /// </summary>
        public static OptionsTable LoadUserConfig(StreamOperator reader, QUARAREN.Logger logger)
        {
            try
            {
                OptionsTable options;
                if (reader != null)
                {
                    //skip version
                    reader.ReadInt32();

                    options = new OptionsTable()
                    {
                        Width = reader.ReadInt32(),
                        Height = reader.ReadInt32(),
                        Windowed = reader.ReadBoolean(),
                        NoVSync = reader.ReadBoolean(),
                        NoSound = reader.ReadBoolean(),
                        Quality = (QualityLevel)reader.ReadInt32(),
                    };

                    reader.Close();
                }
                else
                {
                    //create own config
                    options = new OptionsTable { Width = 0, Height = 0, Windowed = false, NoVSync = false, NoSound = false, Quality = QualityLevel.High };
                }

                return options;
            }
            catch (Exception ex)
            {
                logger.LogException("FluidGame", "LoadUserConfig", ex);
                throw;
            }
        }

        /// <summary>
        /// Writes exactly the record LoadUserData expects, so the two methods must change together.
        /// Unlike loading, a failure here is logged and reported in a message box but not rethrown.
        /// The message box has its own try because showing it can fail too.
        /// </summary>
        public void SaveUserData()
        {
            try
            {
                var writer = _fileStreamProvider.GetUserDataSaveStream();

                writer.Write(UserDataFileVersion);

                writer.Write(GameManager.GameSettings.MusicVolume);
                writer.Write(GameManager.GameSettings.NoVibration);
                writer.Write(GameManager.GameSettings.Quality);
                writer.Write(GameManager.GameSettings.SoundVolume);
                writer.Write(GameManager.GameSettings.YInverted);
                writer.Write(GameManager.GameSettings.ControllerSensitivity);
                writer.Write(GameManager.GameSettings.Brightness);

                writer.Write(GameManager.MaxLevelIndex);

                var flags = GameManager.UnlockedAchievments;

                var max = FrameLimit;

                for (var i = 0; i < max; i++)
                {
                    writer.Write(flags[i]);
                }

                writer.Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(ToString(), "SaveUserData()", ex);

                try
                {
                    MessageBox.Show("Unable to save user-data", "Save-Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception exc)
                {
                    Logger.LogException(ToString(), "SaveUserData()-Message", exc);
                }
            }
        }

        /// <summary>
        /// Static counterpart of LoadUserConfig, called by Program before the game is built. The
        /// writer is closed inside the try, and errors are logged and shown rather than rethrown.
        /// </summary>
        public static void SaveUserConfig(StreamOperator writer, QUARAREN.Logger logger, OptionsTable config)
        {
            try
            {
                writer.Write(UserConfigFileVersion);

                writer.Write(config.Width);
                writer.Write(config.Height);
                writer.Write(config.Windowed);
                writer.Write(config.NoVSync);
                writer.Write(config.NoSound);
                writer.Write((int)config.Quality);

                writer.Close();
            }
            catch (Exception ex)
            {
                logger.LogException("FluidGame", "SaveUserConfig()", ex);

                try
                {
                    MessageBox.Show("Unable to save config-data", "Save-Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception exc)
                {
                    logger.LogException("FluidGame", "SaveUserConfig()-Message", exc);
                }
            }
        }

        #endregion

        #region XNA related methods

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Skips the whole frame, including input, while the device is lost or waiting for a
            // reset.
            if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal) return;

            // Ticks are 100-nanosecond units, so 166,667 ticks become about 0.0167 s.
            var elapsedSec = gameTime.ElapsedGameTime.Ticks / 10000000.0f;

            _input.UpdateInput(elapsedSec);
            _gameState.Update(elapsedSec);

            base.Update(gameTime);
        }
        /// <summary>
        /// Created the first time the frame cap engages and reused after that.
        /// </summary>
        Stopwatch _frameLimitStopWatch;

        /// <summary>
        /// Draws the game
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            // While the device is lost nothing can be drawn, so the frame is dropped.
            if (GraphicsDevice.GraphicsDeviceStatus == GraphicsDeviceStatus.Lost)
            {
                return;
            }

            // The device can be restored at this point: the renderer is reset, but this frame is
            // still skipped.
            if (GraphicsDevice.GraphicsDeviceStatus == GraphicsDeviceStatus.NotReset)
            {
                GameManager.Renderer.Reset(true);
                return;
            }

            try
            {
                // The cap below engages only when vsync is off and this frame follows the previous
                // one by at most 1 / FrameLimit = 0.01 s.
                var elapsedSec = gameTime.ElapsedGameTime.Ticks / 10000000.0f;

                //cap the game on 100 fps
                if (_options.NoVSync && elapsedSec <= 1.0f / FrameLimit)
                {
                    if(_frameLimitStopWatch == null)
                    {
                        _frameLimitStopWatch = new Stopwatch();
                    }

                    _frameLimitStopWatch.Reset();
                    _frameLimitStopWatch.Start();

                    long ms = 0;
                    // Busy-waits until ElapsedMilliseconds exceeds 1000 / FrameLimit = 10, which
                    // means reaching 11, blocking the thread rather than sleeping.
                    while (ms <= (1000 / FrameLimit))
                    {
                        ms = _frameLimitStopWatch.ElapsedMilliseconds;
                    }

                    _frameLimitStopWatch.Stop();
                }

                _gameState.Draw(elapsedSec);

                base.Draw(gameTime);
            }
            catch (DeviceLostException)
            {
                // A device lost mid-draw is written to the console and the frame is abandoned; the
                // status checks above handle the later frames.
                Console.WriteLine("device-lost exception caught");
            }
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            // Logging is closed before GameManager.Stop, and the base handling runs last.
            GameManager.Logger.EndLogging();
            GameManager.Stop();

            base.OnExiting(sender, args);
        }

        #endregion
        
        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether draw fullscreen is.
        /// </summary>
        /// <value>
        ///   <c>true</c> if fullscreen; otherwise, <c>false</c>.
        /// </value>
        public bool IsFullScreen
        {
            get { return GraphicsDevice.PresentationParameters.IsFullScreen; }
            set
            {
                // Going fullscreen adopts the display mode's size, while leaving fullscreen always
                // restores 1280x720 rather than the size chosen in the options.
                if (value == true)
                {
                    GraphicsDevice.PresentationParameters.BackBufferWidth = GraphicsDevice.DisplayMode.Width;
                    GraphicsDevice.PresentationParameters.BackBufferHeight = GraphicsDevice.DisplayMode.Height;
                }
                else
                {
                    GraphicsDevice.PresentationParameters.BackBufferWidth = 1280;
                    GraphicsDevice.PresentationParameters.BackBufferHeight = 720;
                }

                GraphicsDevice.PresentationParameters.IsFullScreen = value;

                // After the reset, GameManager.Resize receives the new size, and the camera, if
                // one exists yet, rebuilds its projection.
                GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);
                GameManager.Resize(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);

                if (GameManager.Camera != null)
                {
                    GameManager.Camera.UpdateProjectionMatrix();
                }
            }
        }

        /// <summary>
        /// Unlike IsFullScreen, the Width and Height setters do not call GameManager.Resize; they
        /// only reset the device and refresh the camera.
        /// </summary>
        public int Width
        {
            get { return GraphicsDevice.PresentationParameters.BackBufferWidth; }
            set
            {
                GraphicsDevice.PresentationParameters.BackBufferWidth = value;

                GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);

                if (GameManager.Camera != null)
                {
                    GameManager.Camera.UpdateProjectionMatrix();
                }
            }
        }

        public int Height
        {
            get { return GraphicsDevice.PresentationParameters.BackBufferHeight; }
            set
            {
                GraphicsDevice.PresentationParameters.BackBufferHeight = value;

                GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);

                if (GameManager.Camera != null)
                {
                    GameManager.Camera.UpdateProjectionMatrix();
                }
            }
        }

        /// <summary>
        /// Created in the constructor and bound to this game; Initialize configures it.
        /// </summary>
        private GraphicsDeviceManager GrDeviceMgr { get; set; }

        /// <summary>
        /// The logger
        /// </summary>
        public ProjFluidLogger Logger { get; private set; }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public OptionsTable Options { get { return _options; } }

        #endregion

        /// <summary>
        /// Sets both dimensions with a single device reset, where setting Width and then Height
        /// would reset twice. It also skips GameManager.Resize.
        /// </summary>
        public void SetSize(int width, int height)
        {
            GraphicsDevice.PresentationParameters.BackBufferWidth = width; ;

            GraphicsDevice.PresentationParameters.BackBufferHeight = height;

                GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);

                if (GameManager.Camera != null)
                {
                    GameManager.Camera.UpdateProjectionMatrix();
                }        
        }
    }
}
