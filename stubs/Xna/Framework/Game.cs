// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Game); own code, written from the callers in this repository.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game loop in a WinForms window. Run makes the graphics device, calls Initialize, shows the
    /// window, then runs Update/BeginDraw/Draw/EndDraw frames timed by a real clock until Exit is
    /// called or the window is closed, and ends with OnExiting and EndRun.
    /// </summary>
    public class Game
    {
        private readonly Form form;
        private bool exitRequested;
        private bool mayClose;
        private bool isMouseVisible = true;
        private static Cursor blankCursor;
        internal GraphicsDeviceManager graphicsDeviceManager;

        public Game()
        {
            form = new Form();
            form.ClientSize = new System.Drawing.Size(800, 480);
            form.FormClosing += (sender, e) =>
            {
                // Closing the window asks the loop to end; the window itself closes after EndRun.
                if (!mayClose)
                {
                    e.Cancel = true;
                    exitRequested = true;
                }
            };
            form.Deactivate += (sender, e) => Keyboard.Clear();
            Window = new GameWindow(form);
            Keyboard.Listen();
            Mouse.WindowHandle = Window.Handle;
            IsMouseVisible = false;

            Services = new GameServiceContainer();
            Content = new ContentManager(Services);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        }

        public GameWindow Window { get; private set; }

        public GameServiceContainer Services { get; private set; }

        public ContentManager Content { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }

        /// <summary>
        /// True while the game window has the keyboard focus.
        /// </summary>
        public bool IsActive
        {
            get { return form.ContainsFocus; }
        }

        /// <summary>
        /// With a fixed time step each update advances TargetElapsedTime and the loop waits for it;
        /// otherwise each frame passes the measured time since the previous one.
        /// </summary>
        public bool IsFixedTimeStep { get; set; }

        public TimeSpan TargetElapsedTime { get; set; }

        public bool IsMouseVisible
        {
            get { return isMouseVisible; }
            set
            {
                if (!value && blankCursor == null)
                    blankCursor = CreateBlankCursor();
                // Like XNA's, the setting applies over the game window only.
                form.Cursor = value ? Cursors.Default : blankCursor;
                isMouseVisible = value;
            }
        }

        /// <summary>
        /// A 32x32 one-bit cursor file whose AND mask leaves every pixel transparent.
        /// </summary>
        private static Cursor CreateBlankCursor()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write((short)0); w.Write((short)2); w.Write((short)1);            // file header: cursor, one image
            w.Write((byte)32); w.Write((byte)32); w.Write((byte)2); w.Write((byte)0); // size, colours
            w.Write((short)0); w.Write((short)0);                               // hot spot
            w.Write(40 + 8 + 128 + 128); w.Write(22);                           // image size and offset
            w.Write(40); w.Write(32); w.Write(64); w.Write((short)1); w.Write((short)1); // bitmap header: both masks
            w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(0); w.Write(0xFFFFFF);                                      // palette
            w.Write(new byte[128]);                                             // colour mask
            for (int i = 0; i < 128; i++)
                w.Write((byte)0xFF);                                            // transparency mask
            stream.Position = 0;
            return new Cursor(stream);
        }

        public void Run()
        {
            if (graphicsDeviceManager != null && graphicsDeviceManager.GraphicsDevice == null)
            {
                graphicsDeviceManager.CreateDevice();
            }
            Initialize();
            form.Show();
            // Mono raises VisibleChanged before it maps the window, so a host that hides the window
            // there (as hosts of XNA's window do) leaves it mapped; shown and hidden again now, it
            // stays hidden as XNA's window does.
            if (!form.Visible)
            {
                form.Visible = true;
                form.Visible = false;
            }

            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = TimeSpan.Zero;
            TimeSpan gameClock = TimeSpan.Zero;
            while (!exitRequested)
            {
                Application.DoEvents();
                if (exitRequested)
                    break;

                TimeSpan elapsed;
                if (IsFixedTimeStep)
                {
                    while (clock.Elapsed - last < TargetElapsedTime)
                        Thread.Sleep(1);
                    // A frame that ran late starts the next wait from now, not from its due time.
                    last = clock.Elapsed - last < TargetElapsedTime + TargetElapsedTime ? last + TargetElapsedTime : clock.Elapsed;
                    elapsed = TargetElapsedTime;
                }
                else
                {
                    TimeSpan now = clock.Elapsed;
                    elapsed = now - last;
                    last = now;
                }
                gameClock += elapsed;

                GameTime gameTime = new GameTime(gameClock, elapsed);
                Update(gameTime);
                if (BeginDraw())
                {
                    Draw(gameTime);
                    EndDraw();
                }
            }

            OnExiting(this, EventArgs.Empty);
            EndRun();
            mayClose = true;
            form.Close();
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual bool BeginDraw()
        {
            return true;
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void EndDraw()
        {
        }

        protected virtual void EndRun()
        {
        }

        protected virtual void OnExiting(object sender, EventArgs args)
        {
        }
    }
}
