using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ProjectFluid_PCClient;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace ProjectFluid.Tests.Game
{
    /// <summary>
    /// Plays the game the way the launcher starts it (its FileStreamProvider for a profile, its
    /// FluidGame and FluidGame.Run) from the shipped GameData beside the tests, with a fresh data
    /// folder. A script runs between the frames; keys reach the game window as the window's own
    /// key messages. A script yields Wait(seconds), Until(condition) or a nested script.
    /// </summary>
    internal sealed class PlayRun
    {
        public const long Profile = 7;
        public static readonly string GameDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');

        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "pf-play-" + Guid.NewGuid().ToString("N"));
        public string PackDir = GameDir + "/LevelPacks/Default";
        public FluidGame Game { get; private set; }
        private readonly HashSet<Keys> held = new HashSet<Keys>();

        /// <summary> Plays a copy of the shipped Default pack in the data folder, which a test may change </summary>
        public void CopyPack()
        {
            PackDir = DataDir + "/Pack";
            Directory.CreateDirectory(PackDir);
            foreach (string f in Directory.GetFiles(GameDir + "/LevelPacks/Default"))
                File.Copy(f, PackDir + "/" + Path.GetFileName(f));
        }

        public string ProfileFile(string extension) { return DataDir + "/ProfileData/" + Profile + extension; }
        public string LevelStatsFile(uint level) { return DataDir + "/ProfileData/" + Profile + "_Level_Default_" + level + ".stats"; }

        public GameStateManager States
        {
            get { return (GameStateManager)typeof(FluidGame).GetField("_gameState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
        }

        public PlayerEntity Player { get { return GameManager.Scene == null ? null : GameManager.Scene.CurrentPlayer; } }

        /// <summary>
        /// Starts the game as the launcher does and runs it until the script ends (then the game is
        /// told to exit) or the game ends by itself.
        /// </summary>
        public void Play(IEnumerable<object> script, double timeoutSeconds = 120)
        {
            Directory.CreateDirectory(DataDir);
            string cwd = Environment.CurrentDirectory;
            // the game takes its content folders from the working folder
            Environment.CurrentDirectory = GameDir;
            Driver driver = null;
            try
            {
                FileStreamProvider files = new FileStreamProvider(GameDir, DataDir);
                files.SetupLevelPackStart("account", Profile, PackDir, "Default");
                files.SetupPlayer("account", Profile);
                ProjFluidLogger logger = new ProjFluidLogger(DataDir, 4, false);
                // the profile's options, as the launcher loads them
                GameSettingsTable options;
                using (Stream cfg = files.GetProfileConfigLoadStream())
                    options = cfg == null ? new GameSettingsTable() : new GameSettingsTable(cfg, logger);
                options.WindowMode = WindowMode.Windowed;
                options.Width = 800;
                options.Height = 600;
                Game = new FluidGame(files, logger, options, "Default", "account", "Player", "Player", null, DataDir);
                files.SetGame(Game);
                driver = Drive(Game, script, timeoutSeconds);
                Game.Run();
            }
            finally
            {
                if (driver != null)
                    driver.Dispose();
                // as the launcher does after the game
                if (Game != null)
                    Game.Logger.EndLogging();
                Environment.CurrentDirectory = cwd;
            }
            driver.ThrowFailure();
        }

        /// <summary>
        /// Runs the script between the frames of a game that runs (or is about to run).
        /// </summary>
        public Driver Drive(FluidGame game, IEnumerable<object> script, double timeoutSeconds = 120)
        {
            Game = game;
            return new Driver(this, script, timeoutSeconds);
        }

        internal sealed class Driver : IDisposable
        {
            private readonly PlayRun run;
            private readonly Timer timer = new Timer { Interval = 10 };
            private readonly Stack<IEnumerator<object>> steps = new Stack<IEnumerator<object>>();
            private readonly Stopwatch clock = Stopwatch.StartNew();
            private readonly double timeoutSeconds;
            private TimeSpan waitUntil = TimeSpan.Zero;
            private TimeSpan untilDeadline;
            private WaitFor until;
            private Form window;
            private ExceptionDispatchInfo failure;

            public bool Finished { get; private set; }

            public Driver(PlayRun run, IEnumerable<object> script, double timeoutSeconds)
            {
                this.run = run;
                this.timeoutSeconds = timeoutSeconds;
                // the game manager is static: this game must not find an earlier game's scene, nor
                // that scene's physics thread still recording into the game manager's time machine
                try
                {
                    if (GameManager.Scene != null)
                        GameManager.Scene.Dispose();
                }
                catch (InvalidOperationException)
                {
                    // already disposed when its game stopped
                }
                typeof(GameManager).GetProperty("Scene").SetValue(null, null);
                steps.Push(script.GetEnumerator());
                timer.Tick += (s, e) => Tick();
                timer.Start();
            }

            private void Tick()
            {
                try
                {
                    // the game reads its input only while its window has the focus: the player keeps it there
                    if (window == null)
                        window = Control.FromHandle(run.Game.Window.Handle) as Form;
                    if (window.IsDisposed)
                        return;
                    if (!window.ContainsFocus)
                        window.Activate();
                    if (clock.Elapsed.TotalSeconds > timeoutSeconds)
                        throw new TimeoutException("the game ran longer than " + timeoutSeconds + " s");
                    if (until != null)
                    {
                        if (!until.Condition())
                        {
                            if (clock.Elapsed > untilDeadline)
                                throw new TimeoutException("waited in vain for " + until.What);
                            return;
                        }
                        until = null;
                    }
                    if (clock.Elapsed < waitUntil)
                        return;
                    while (steps.Count > 0)
                    {
                        if (!steps.Peek().MoveNext())
                        {
                            steps.Pop();
                            continue;
                        }
                        object step = steps.Peek().Current;
                        if (step is IEnumerable<object>)
                        {
                            steps.Push(((IEnumerable<object>)step).GetEnumerator());
                        }
                        else if (step is WaitFor)
                        {
                            until = (WaitFor)step;
                            untilDeadline = clock.Elapsed + TimeSpan.FromSeconds(until.Seconds);
                            return;
                        }
                        else if (step is TimeSpan)
                        {
                            waitUntil = clock.Elapsed + (TimeSpan)step;
                            return;
                        }
                    }
                    Finished = true;
                    timer.Stop();
                    run.Game.Exit();
                }
                catch (Exception ex)
                {
                    failure = ExceptionDispatchInfo.Capture(ex);
                    timer.Stop();
                    run.Game.Exit();
                }
            }

            public void ThrowFailure()
            {
                if (failure != null)
                    failure.Throw();
            }

            public void Dispose()
            {
                timer.Dispose();
                // the game manager is static: the next game must not find this game's (disposed) scene
                typeof(GameManager).GetProperty("Scene").SetValue(null, null);
                foreach (Keys k in new List<Keys>(run.held))
                    run.Up(k);
            }
        }

        private void Key(Keys key, bool down)
        {
            // WM_KEYDOWN / WM_KEYUP through the application's message filters, where the game's
            // keyboard listens
            Message m = Message.Create(IntPtr.Zero, down ? 0x100 : 0x101, (IntPtr)(int)key, IntPtr.Zero);
            Application.FilterMessage(ref m);
        }

        public void Down(Keys key)
        {
            held.Add(key);
            Key(key, true);
        }

        public void Up(Keys key)
        {
            held.Remove(key);
            Key(key, false);
        }

        /// <summary> Presses and releases the key, a few frames each </summary>
        public IEnumerable<object> Tap(Keys key, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Down(key);
                yield return Wait(0.12);
                Up(key);
                yield return Wait(0.12);
            }
        }

        /// <summary> Holds the key for the given time </summary>
        public IEnumerable<object> Hold(Keys key, double seconds)
        {
            Down(key);
            yield return Wait(seconds);
            Up(key);
        }

        /// <summary> Moves the mouse by the given pixels from where the game keeps it </summary>
        public void MoveMouse(int dx, int dy)
        {
            var mouse = Microsoft.Xna.Framework.Input.Mouse.GetState();
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(mouse.X + dx, mouse.Y + dy);
        }

        /// <summary>
        /// A left click at the given point of the game window: the cursor is moved there and the X
        /// server gets the button press and release for the window, as from the mouse.
        /// </summary>
        public IEnumerable<object> Click(int x, int y)
        {
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(x, y);
            yield return Wait(0.3);
            MouseButton(true, x, y);
            yield return Wait(0.2);
            MouseButton(false, x, y);
            yield return Wait(0.2);
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(2, 2);
            yield return Wait(0.2);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XButtonEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display, window, root, subwindow, time;
            public int x, y, x_root, y_root;
            public uint state, button;
            public int same_screen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public IntPtr[] pad;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11.so.6")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XButtonEvent e);

        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);

        private static IntPtr display;

        private void MouseButton(bool press, int x, int y)
        {
            if (display == IntPtr.Zero)
                display = XOpenDisplay(IntPtr.Zero);
            XButtonEvent e = new XButtonEvent
            {
                type = press ? 4 : 5, // ButtonPress, ButtonRelease
                display = display,
                window = Game.Window.Handle,
                root = XDefaultRootWindow(display),
                x = x,
                y = y,
                state = press ? 0u : 0x100u, // Button1Mask while held
                button = 1,
                same_screen = 1,
                pad = new IntPtr[24]
            };
            XSendEvent(display, e.window, true, (IntPtr)(press ? 4 : 8), ref e);
            XFlush(display);
        }

        public IEnumerable<object> ToMenu()
        {
            yield return Until(() => GameManager.CurrentGameState == GameState.SPLASH, "the splash");
            // the cursor out of the way of the menu entries, which select what it hovers
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(2, 2);
            yield return Tap(Keys.Enter);
            yield return Until(() => GameManager.CurrentGameState == GameState.LOGO, "the logo");
            yield return Tap(Keys.Escape);
            yield return Until(() => GameManager.CurrentGameState == GameState.MENU && GameManager.Scene != null, "the menu scene");
            yield return Wait(0.3);
        }

        /// <summary> From the main menu through Choose Level into the pack's level at the given position </summary>
        public IEnumerable<object> ChooseLevel(int position)
        {
            yield return Tap(Keys.Enter);
            yield return Tap(Keys.Right, position);
            yield return Tap(Keys.Enter);
            yield return UntilLevel(GameManager.LevelPackMgr.LevelIndices[position]);
        }

        /// <summary> Until the level is loaded and playing (its fade-in is over) </summary>
        public WaitFor UntilLevel(uint level)
        {
            return Until(() => GameManager.CurrentGameState == GameState.INGAME && GameManager.Scene != null && GameManager.Scene.Index == level
                && States.LevelState.State == IngameState.LEVEL, "level " + level + " to play", 30);
        }

        public static TimeSpan Wait(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        public static WaitFor Until(Func<bool> condition, string what, double seconds = 20)
        {
            return new WaitFor { Condition = condition, What = what, Seconds = seconds };
        }

        public sealed class WaitFor
        {
            public Func<bool> Condition;
            public string What;
            public double Seconds;
        }
    }
}
