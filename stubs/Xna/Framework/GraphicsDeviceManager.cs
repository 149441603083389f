// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GraphicsDeviceManager and its event arguments); own code, written from the callers in this repository.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Makes the game's device when the game starts running and applies the preferred back-buffer
    /// settings to it; the game window's client area takes the back-buffer size.
    /// </summary>
    public class GraphicsDeviceManager
    {
        private readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.graphicsDeviceManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 480;
            PreferredDepthStencilFormat = DepthFormat.Depth24;
            SynchronizeWithVerticalRetrace = true;
        }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public GraphicsDevice GraphicsDevice { get; private set; }

        public int PreferredBackBufferWidth { get; set; }

        public int PreferredBackBufferHeight { get; set; }

        public DepthFormat PreferredDepthStencilFormat { get; set; }

        public bool IsFullScreen { get; set; }

        public bool PreferMultiSampling { get; set; }

        public bool SynchronizeWithVerticalRetrace { get; set; }

        public DisplayOrientation SupportedOrientations { get; set; }

        public void ApplyChanges()
        {
            if (GraphicsDevice == null)
            {
                CreateDevice();
                return;
            }
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            Prefer(pp);
            GraphicsDevice.Reset(pp);
        }

        /// <summary>
        /// The settings handlers of PreparingDeviceSettings see (and may change) the adapter and the
        /// presentation parameters before the device is made from them.
        /// </summary>
        internal void CreateDevice()
        {
            PresentationParameters pp = new PresentationParameters();
            Prefer(pp);
            GraphicsDeviceInformation information = new GraphicsDeviceInformation();
            information.Adapter = GraphicsAdapter.DefaultAdapter;
            information.PresentationParameters = pp;
            if (PreparingDeviceSettings != null)
                PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(information));
            GraphicsDevice = new GraphicsDevice(information.Adapter, information.PresentationParameters);
        }

        private void Prefer(PresentationParameters pp)
        {
            pp.BackBufferWidth = PreferredBackBufferWidth;
            pp.BackBufferHeight = PreferredBackBufferHeight;
            pp.DepthStencilFormat = PreferredDepthStencilFormat;
            pp.IsFullScreen = IsFullScreen;
            game.Window.Form.ClientSize = new System.Drawing.Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }

        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            GraphicsDeviceInformation = graphicsDeviceInformation;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
    }
}
