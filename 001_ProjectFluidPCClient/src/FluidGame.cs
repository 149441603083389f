/*
 * Runs the PC game on the XNA Game loop. It picks a graphics adapter and back-buffer settings from
 * a settings table, registers itself, the input manager and the file provider with GameManager,
 * and drives a GameStateManager. Presentation can move to a background thread: EndDraw signals
 * that thread to call base.EndDraw, spins for an estimated time, runs input and state updates on
 * the main thread, then waits until the present finishes. Two AutoResetEvents pass control between
 * the threads. Timestamps both threads write on one shared clock feed an error term that sets the
 * spin length. Draw drops frames while the device is lost or not reset, and adds a busy-wait limit
 * when vsync is off.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;
using QUARAREN.IO;
using QUARAREN.Security;
using ProjectFluid;
using ProjectFluid.Statistics;

namespace ProjectFluid_PCClient
{
    public class FluidGame : Game
    {
        private readonly IInputManager _input;
        private GameStateManager _gameState;
        private GameSettingsTable _options;
        private readonly FileStreamProvider _fileStreamProvider;
        private Stopwatch _frameLimitStopWatch;

        public const float ResolutionScale = 0.76f;
        private Stopwatch updateTimer = new Stopwatch();
        /// <summary>
        /// Read at both ends of EndDraw. When true, the present runs on the background thread; when
        /// false, it runs inline.
        /// </summary>
        public bool UseMtUpdateThisFrame = true;
        public static bool EnableMtUpdate = false;
        /// <summary>
        /// Started in the constructor. It presents frames rather than running game logic, and
        /// blocks until the first multithreaded EndDraw.
        /// </summary>
        private readonly Thread updateThread;
        /// <summary>
        /// Set by the main thread to let the background thread present once. Because it is an
        /// AutoResetEvent, each Set releases exactly one wait.
        /// </summary>
        private readonly AutoResetEvent updateThreadSyncEvent;
        /// <summary>
        /// Set by the background thread once a present has finished; the main thread waits on it at
        /// the end of EndDraw.
        /// </summary>
        private readonly AutoResetEvent mainThreadSyncEvent;
        /// <summary>
        /// Length of the main thread's spin, recomputed every multithreaded EndDraw.
        /// </summary>
        private double updateThreadWaitTimeSeconds = 0;
        private readonly string accountId;
        private readonly string accountPersonaName;
        private readonly string profileName;
        private readonly IGameStatsEventHandler statsEventHandler;

        private const int UserDataFileVersion = 4;

        private const int UserConfigFileVersion = 3;

        public const int FrameLimit = 100;

        private readonly string GameDataDir;
        private GraphicsAdapter selectedAdapter = GraphicsAdapter.DefaultAdapter;

        private Stopwatch presentTimer = new Stopwatch();
        private Stopwatch updateTimeTimer = new Stopwatch();
        /// <summary>
        /// Shared clock for the three timestamps below. It starts on the first multithreaded
        /// EndDraw, so before that all of them read 0.
        /// </summary>
        private Stopwatch updateAlignErrorTimer = new Stopwatch();
        /// <summary>
        /// Present begin and end are written by the background thread, and the update time by the
        /// main thread. The event handshake orders these writes before the other thread reads them.
        /// </summary>
        private double lastPresentBeginTimestamp = 0;
        private double lastPresentEndTimestamp = 0;
        private double lastUpdateTimeTimestamp = 0;
        private double smoothedErrorTerm = 0;

        private GraphicsDeviceManager GrDeviceMgr { get; set; }

        public ProjectFluid.ProjFluidLogger Logger { get; private set; }

        public string LevelPackName { get; set; }

        public ProjectFluid.Statistics.DetailedStatisticsManager DetailedStatsMgr { get; private set; }

        public FluidGame(FileStreamProvider fileStreamProvider, ProjFluidLogger logger, GameSettingsTable options,
            string levelPackName, string accountId, string accountPersonaName, string profileName, 
            IGameStatsEventHandler statsEventHandler, string gameDataDir_)
        {
            GrDeviceMgr = new GraphicsDeviceManager(this);
            // An AdapterIndex past the end of the adapter list falls back to the default adapter;
            // for example, index 2 with two adapters uses the default. selectedAdapter keeps
            // DefaultAdapter until this handler runs.
            GrDeviceMgr.PreparingDeviceSettings += (mgr, settings) =>
            {
                settings.GraphicsDeviceInformation.Adapter = options.AdapterIndex >= GraphicsAdapter.Adapters.Count
                    ? GraphicsAdapter.DefaultAdapter
                    : GraphicsAdapter.Adapters[options.AdapterIndex];

                selectedAdapter = settings.GraphicsDeviceInformation.Adapter;
            };
            Content.RootDirectory = GameManager.ContentPath;

            _fileStreamProvider = fileStreamProvider;
            LevelPackName = levelPackName;
            this.accountId = accountId;
            this.accountPersonaName = accountPersonaName;
            this.profileName = profileName;
            this.statsEventHandler = statsEventHandler;

            Logger = logger;
            Logger.LogInfoHeader();

            _input = new DefaultInputManager();

            GameDataDir = gameDataDir_;

            GameManager.PrepareGameManager(this, GrDeviceMgr, Logger, _input, _fileStreamProvider, false);

            Window.Title = "Entropy Rising - " + Assembly.GetExecutingAssembly().GetName().Version;

            _options = options;
            // Each dimension is checked separately and the shared options table is changed in
            // place. For example, 640x480 becomes 1280x720, while 1024x500 becomes 1024x720.
            if (_options.Width < 800)
                _options.Width = 1280;
            if (_options.Height < 600)
                _options.Height = 720;

            // Uses a variable time step, so Draw and ImmediateUpdate take their deltas from
            // measured time.
            IsFixedTimeStep = false;

            updateThreadSyncEvent = new AutoResetEvent(false);
            mainThreadSyncEvent = new AutoResetEvent(false);
            updateThread = new Thread(UpdateThreadMain);
            // A background thread does not keep the process alive on its own; EndRun still stops
            // it explicitly.
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        protected override void EndRun()
        {
            // Interrupt raises ThreadInterruptedException in the thread's WaitOne, which breaks
            // its loop. Join then waits for the thread to exit before the base shutdown.
            updateThread.Interrupt();
            updateThread.Join();
            base.EndRun();
        }

        protected override void Initialize()
        {
            // Borderless mode takes the selected adapter's desktop resolution and stays windowed;
            // only the else branch sets real fullscreen.
            if (_options.WindowMode == WindowMode.BorderlessFullscreen)
            {
                GrDeviceMgr.PreferredBackBufferWidth = selectedAdapter.CurrentDisplayMode.Width;
                GrDeviceMgr.PreferredBackBufferHeight = selectedAdapter.CurrentDisplayMode.Height;
            }
            else
            {
                GrDeviceMgr.PreferredBackBufferWidth = _options.Width;
                GrDeviceMgr.PreferredBackBufferHeight = _options.Height;
                GrDeviceMgr.IsFullScreen = _options.WindowMode == WindowMode.Fullscreen;
            }

            GrDeviceMgr.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            GrDeviceMgr.PreferMultiSampling = false;

            GrDeviceMgr.SupportedOrientations = DisplayOrientation.Default;
            GrDeviceMgr.SynchronizeWithVerticalRetrace = !_options.NoVSync;
            GrDeviceMgr.ApplyChanges();

            base.Initialize();

            GameManager.InitializeGameManager(1f, Options.Fov, false, LevelPackName, accountId, accountPersonaName, profileName, _options, statsEventHandler, DetailedStatsMgr);
            GameManager.ChangePcQuality((int)Options.Quality, Options.Windowed, true, (int)Options.TextureResolution);

            _gameState = new GameStateManager(_input, Logger);
            GameManager.InjectGameStateManager(_gameState);
            // Border removal and placement at 0,0 happen after base.Initialize, once the window
            // handle exists.
            if(_options.WindowMode == WindowMode.BorderlessFullscreen)
            {
                System.Windows.Forms.Form form = (System.Windows.Forms.Form)System.Windows.Forms.Control.FromHandle(GameManager.GetGame().Window.Handle);

                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                form.SetDesktopLocation(0, 0);
            }
        }

        /// <summary>
        /// Only base.Update runs here. Game-state input and updates run in ImmediateUpdate, called
        /// from EndDraw.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (GraphicsDevice.GraphicsDeviceStatus !=
                GraphicsDeviceStatus.Normal)
            {
                return;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Each pass waits for the main thread, presents through base.EndDraw, records begin and
        /// end times, then releases the main thread. It calls the base method, not the override, so
        /// there is no recursion.
        /// </summary>
        private void UpdateThreadMain()
        {
            try
            {
                while (true)
                {
                    try
                    {
                        updateThreadSyncEvent.WaitOne();
                    }
                    catch(ThreadInterruptedException interrupt)
                    {
                        break;
                    }
                    lastPresentBeginTimestamp = updateAlignErrorTimer.Elapsed.TotalSeconds;
                    base.EndDraw();
                    lastPresentEndTimestamp = updateAlignErrorTimer.Elapsed.TotalSeconds;
                    mainThreadSyncEvent.Set();
                }
            }
            catch(ThreadInterruptedException interrupted_)
            {
            }
        }

        /// <summary>
        /// The delta is the time since the previous call, and 0 on the first call. The same scaled
        /// value goes to input, state input and state update in that order. For example, 0.016 s
        /// with AdditionalTimeFactor 0.5 passes 0.008.
        /// </summary>
        private void ImmediateUpdate()
        {
            double elapsedSeconds = updateTimer.IsRunning ? updateTimer.Elapsed.TotalSeconds : 0;
            if (updateTimer.IsRunning)
            {
                updateTimer.Restart();
            }
            else
            {
                updateTimer.Start();
            }
            _input.UpdateInput((float)elapsedSeconds * GameManager.AdditionalTimeFactor);
            _gameState.UpdateInput((float)elapsedSeconds * GameManager.AdditionalTimeFactor);
            _gameState.Update((float)elapsedSeconds * GameManager.AdditionalTimeFactor);
        }

        protected override bool BeginDraw()
        {
            return base.BeginDraw();
        }

        protected override void EndDraw()
        {
            // On the first frame all timestamps are 0, so the wait is 0 and no spin happens.
            if (UseMtUpdateThisFrame)
            {
                if (updateAlignErrorTimer.IsRunning == false)
                {
                    updateAlignErrorTimer.Start();
                }

                double errorSmoothRate = 0.025;
                // After a spin, the last update took the error term less the time from its end to
                // the last present's end; that duration is folded in with weight exp(-0.025),
                // about 0.975.
                smoothedErrorTerm -= (lastPresentEndTimestamp - lastUpdateTimeTimestamp) * Math.Exp(-errorSmoothRate);
                // Worked example: with a present from 1.000 to 1.008 s and the update stamped at
                // 1.005, the term drops by 0.003 × 0.975 ≈ 0.0029. Starting from 0, the wait is
                // 0.008 + 0.0029 ≈ 0.0109 s. The term accumulates across frames; its old value is
                // not decayed.
                updateThreadWaitTimeSeconds = (lastPresentEndTimestamp - lastPresentBeginTimestamp) - smoothedErrorTerm;

                // The present is released before the spin starts, so update work begins only after
                // the estimated wait. A wait of 0 or less skips the loop.
                updateThreadSyncEvent.Set();
                Stopwatch timer = new Stopwatch();
                timer.Start();
                while (timer.Elapsed.TotalSeconds < updateThreadWaitTimeSeconds)
                {
                    Thread.MemoryBarrier();
                }
            }
            else
            {
                base.EndDraw();
            }

            // Runs input and state updates while the background present is still in flight.
            ImmediateUpdate();

            // Pairs with the Set above, so UseMtUpdateThisFrame must not change between the two
            // checks. Otherwise a Set goes unmatched or this wait never ends.
            if(UseMtUpdateThisFrame)
            {
                lastUpdateTimeTimestamp = updateAlignErrorTimer.Elapsed.TotalSeconds;
                mainThreadSyncEvent.WaitOne();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // NotReset drops the frame. Lost resets the renderer and also drops the frame.
            if (GraphicsDevice.GraphicsDeviceStatus ==
                GraphicsDeviceStatus.NotReset)
            {
                //it's not reset and we *must* wait for graphic resources to reset...
                return;
            }
            else if (GraphicsDevice.GraphicsDeviceStatus ==
                     GraphicsDeviceStatus.Lost)
            {
                ((ProjectFluid.Renderer)GameManager.Renderer).Reset(true);
                return;
            }

            try
            {
                // One tick is 100 ns, so dividing by 10,000,000 gives seconds.
                float deltaTime = (float)(gameTime.ElapsedGameTime.Ticks / 10000000.0f);

                // Only with vsync off and a frame of 10 ms or less. It then spins until
                // ElapsedMilliseconds exceeds 10, before drawing; a 4 ms frame, for example, waits
                // about 11 ms more.
                if (_options.NoVSync && deltaTime <= (0.01f))
                {
                    if (_frameLimitStopWatch == null)
                        _frameLimitStopWatch = new Stopwatch();

                    _frameLimitStopWatch.Reset();
                    _frameLimitStopWatch.Start();

                    while (_frameLimitStopWatch.ElapsedMilliseconds <= 10)
                    {
                    }

                    _frameLimitStopWatch.Stop();
                }

                _gameState.Draw(deltaTime);

                base.Draw(gameTime);
            }
            catch (DeviceLostException)
            {
                // A device loss while drawing is logged and only that frame is skipped.
                Console.WriteLine("device-lost exception caught");
            }
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            // Failures in GameManager.Stop are logged so base.OnExiting still runs.
            try
            {
                GameManager.Stop();
            }
            catch (Exception ex)
            {
                Logger.LogException(ToString(), "OnExiting", ex);
            }
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Going to fullscreen uses the display mode size, and leaving it uses a fixed 1280x720
        /// rather than the options size. Of the resizing members, only this one also calls
        /// GameManager.Resize.
        /// </summary>
        public bool IsFullScreen
        {
            get { return GraphicsDevice.PresentationParameters.IsFullScreen; }
            set
            {
                if (value)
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
                GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);

                GameManager.Resize(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);

                if (GameManager.Camera != null)
                {
                    GameManager.Camera.UpdateProjectionMatrix();
                }
            }
        }

        /// <summary>
        /// Each set resets the device, so setting Width and then Height resets twice, while SetSize
        /// does one reset. The camera update is skipped while GameManager.Camera is null.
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

        public GameSettingsTable Options
        {
            get { return _options; }
        }

        public void SetSize(int width, int height)
        {
            GraphicsDevice.PresentationParameters.BackBufferWidth = width;
            GraphicsDevice.PresentationParameters.BackBufferHeight = height;
            GraphicsDevice.Reset(GraphicsDevice.PresentationParameters);

            if (GameManager.Camera != null)
            {
                GameManager.Camera.UpdateProjectionMatrix();
            }
        }
    }
}
