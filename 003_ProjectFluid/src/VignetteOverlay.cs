/*
 * Stretches the "vignette_1" texture, loaded once through the given content manager, over the
 * whole back buffer on each draw, untinted.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    class VignetteOverlay : Overlay
    {
        private Texture2D Vignette;

        private Renderer Renderer;
        private ContentManager Content;

        public VignetteOverlay(Renderer _Renderer, ContentManager _Content)
            : base(-1)
        {
            Renderer = _Renderer;
            Content = _Content;
            Vignette = _Content.Load<Texture2D>("vignette_1");
        }

        public override void Draw(SpriteBatch Batch)
        {
            PresentationParameters pp = Renderer.GraphicsDevice.PresentationParameters;
            // The back buffer size is read on every draw, so the vignette follows resizes.
            Batch.Draw(Vignette, new Rectangle(0, 0, pp.BackBufferWidth, pp.BackBufferHeight), Color.White);
        }
    }
}
