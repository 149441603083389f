using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class Splash
	{
		public const float SPLASH_DEFAULT_LIFETIME = 8f;

		private GameStateManager GameStateManager;
		private GraphicsDevice GraphicsDevice;
		private ContentManager Content;

		#region Lifetime

		/// <summary>
		/// Seconds left before switching to the logo; it goes negative once time is up.
		/// </summary>
		private float ttl;

		#endregion

		#region Rendering

		private SpriteBatch batch;
		private Texture2D img;

		#endregion

		/// <summary>
		/// Initializes a new instance of the Splash class
		/// </summary>
		/// <param name="dad">the game state manager</param>
		/// <param name="lifetime">how long this screen is shown</param>
		public Splash(GameStateManager dad, GraphicsDevice dev, ContentManager content, float lifetime = SPLASH_DEFAULT_LIFETIME)
		{
			this.GameStateManager = dad;
			// The lifetime argument is not stored; ttl always starts at the default 8 seconds.
			this.ttl = SPLASH_DEFAULT_LIFETIME;
			this.GraphicsDevice = dev;
			this.Content = content;
			batch = new SpriteBatch(GraphicsDevice);
			img = Content.Load<Texture2D>("splash");
		}

		/// <summary>
		/// Updates the splash screen
		/// </summary>
		/// <param name="d">delta time</param>
		public void Update(float d)
		{
			// Both accept and break inputs are consumed so a single press skips the splash.
			this.ttl -= d;

			// Switch to the logo after a while
			if (ttl < 0 || GameStateManager.MenuInputManager.ConsumeAccept() || GameStateManager.MenuInputManager.ConsumeBreak())
				this.GameStateManager.NextState(GameState.LOGO);
		}

		/// <summary>
		/// Draws the splash screen
		/// </summary>
		public void Draw(float d)
		{
            // Fetch viewport    
            Viewport viewport = GraphicsDevice.Viewport;    
 
            // Draw centered    
            Rectangle position = new Rectangle((viewport.Width - img.Width) / 2, (viewport.Height - img.Height) / 2, img.Width, img.Height);
 
            // Fade in
            float alpha = Math.Min(1.0f, (1.0f - ttl / SPLASH_DEFAULT_LIFETIME) / 0.6f);
 
            batch.Begin();
            batch.Draw(img, position, new Color(alpha, alpha, alpha));
            batch.End();
		}
	}
}
