/*
 * Shows a splash screen: the cover_square texture is centred on the viewport, faded up from black,
 * and then control passes to the menu state. Update counts down the remaining time. Draw reads the
 * same countdown to work out brightness, so both the fade and the exit only advance while Update
 * runs each frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    public class Logo2
    {
        private GameStateManager GameStateManager;
        public const float SPLASH_DEFAULT_LIFETIME = 5.0f;
		
		private float ttl;
        private float lifetime;
        private SpriteBatch batch;
        private Texture2D img;
        private GraphicsDevice GraphicsDevice;
        private ContentManager Content;
        public Logo2(GameStateManager dad, GraphicsDevice dev, ContentManager content, float lifetime = SPLASH_DEFAULT_LIFETIME)
        {

            this.GameStateManager = dad;
            // A zero or negative lifetime falls back to the default, which keeps the division by
            // lifetime in Draw nonzero.
            this.lifetime = lifetime > 0.0f ? lifetime : SPLASH_DEFAULT_LIFETIME;
            this.ttl = this.lifetime;

            GraphicsDevice = dev;
            Content = content;

            batch = new SpriteBatch(GraphicsDevice);
            img = Content.Load<Texture2D>("cover_square");
        }

        public void Update(float d)
        {
            this.ttl -= d;
            // The splash ends when time runs out or when an accept or break input is consumed.
            // Because || short-circuits, ConsumeBreak is only called when no accept was consumed.
            if (this.ttl < 0.0f || GameStateManager.MenuInputManager.ConsumeAccept() || GameStateManager.MenuInputManager.ConsumeBreak())
            {
                this.GameStateManager.NextState(GameState.MENU);
            }
        }
        public void Draw(float d)
        {
            Viewport vp = GraphicsDevice.Viewport;
            int w = img.Width, h = img.Height;
            // Integer halving centres the image. If the texture is larger than the viewport, the
            // origin goes negative and the image overhangs every side.
            Rectangle centered=new Rectangle( (vp.Width - w)/2,(vp.Height-h)/2, w, h);
            // Brightness rises linearly over the first 60% of the lifetime and then holds. For
            // example, with lifetime 5 and ttl 3.5, (1 - 0.7) / 0.6 = 0.5. After ttl goes negative
            // the raw value passes 1 and Min caps it.
            float f = System.Math.Min(1.0f, (1.0f - ttl / lifetime) / 0.6f);
            batch.Begin();
            batch.Draw(img, centered, new Color(f,f,f));
            batch.End();
        }
    }
}
