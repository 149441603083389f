using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectFluid;
using ProjectFluidEditor.GUI;
using ProjectFluidEditor.Steam;

namespace ProjectFluidEditor
{
    /// <summary>
    /// The XNA game that hosts the game library inside the editor. It renders into the output
    /// form's draw surface (its own window stays hidden), starts the editor once the graphics
    /// device exists, and drives the editor's scene update and display every frame. Its loop also
    /// pumps the editor's forms, which live on the same thread.
    /// </summary>
    public class HostingGame : Game
    {
        /// <summary>
        /// The editor's program folder, with a trailing separator; GameConstants.bin and
        /// Materials.bin are read from here and the log is written here.
        /// </summary>
        private static readonly string EditorRoot = AppDomain.CurrentDomain.BaseDirectory;

        private readonly OutputForm outputForm;
        private readonly EditorForm editorForm;
        private readonly EditorLogger logger;
        private readonly SteamApiAccess steamAccess;
        private bool editorStarted = false;

        public GraphicsDeviceManager GrDeviceMgr { get; private set; }

        /// <summary>
        /// Shown as the title of the preview window, as the XNA window is hidden.
        /// </summary>
        public string WindowTitle
        {
            set { outputForm.Text = value; }
        }

        public HostingGame(OutputForm outputForm, EditorForm editorForm)
        {
            this.outputForm = outputForm;
            this.editorForm = editorForm;

            logger = new EditorLogger(EditorRoot, 4, false);
            logger.LogInfoHeader();
            steamAccess = new SteamApiAccess(logger);

            GrDeviceMgr = new GraphicsDeviceManager(this);
            GrDeviceMgr.PreparingDeviceSettings += (sender, e) =>
            {
                // The device presents into the output form's picture box, sized to it.
                Control drawSurface = Control.FromHandle(outputForm.GetXNADrawSurface());
                e.GraphicsDeviceInformation.PresentationParameters.DeviceWindowHandle = drawSurface.Handle;
                e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth = drawSurface.Width;
                e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight = drawSurface.Height;
            };
            Content.RootDirectory = GameManager.ContentPath;

            // The game's own window is never shown.
            Form gameWindow = (Form)Control.FromHandle(Window.Handle);
            gameWindow.VisibleChanged += (sender, e) =>
            {
                if (gameWindow.Visible)
                    gameWindow.Visible = false;
            };
        }

        protected override void Initialize()
        {
            base.Initialize();

            // StartEditor needs the graphics device, which exists from here on.
            if (!EditorManager.StartEditor(EditorRoot, editorForm, outputForm, this, steamAccess, logger))
            {
                logger.EndLogging();
                Exit();
                return;
            }
            editorStarted = true;
            outputForm.InitializeControls();
            // Mouse positions are taken relative to the preview's draw surface.
            Mouse.WindowHandle = outputForm.GetXNADrawSurface();
        }

        protected override void Update(GameTime gameTime)
        {
            if (editorStarted)
                EditorManager.UpdateScene((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (editorStarted)
                EditorManager.DisplayScene((float)gameTime.ElapsedGameTime.TotalSeconds);
            base.Draw(gameTime);
        }

        protected override void OnExiting(object sender, EventArgs args)
        {
            // Closing the editor's forms ends up here through CloseEditor, which then has already
            // run.
            if (editorStarted && !EditorManager.IsClosing)
                EditorManager.CloseEditor();
            base.OnExiting(sender, args);
        }
    }
}
