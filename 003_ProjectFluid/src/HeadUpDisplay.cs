/*
 * Builds the in-game HUD overlays: a crosshair registered under "HUD" and, when the game graphics
 * enable it, a vignette under "Vignette". The static colours are copied into the crosshair when it
 * is built, so changing them later does not affect an existing overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using QUARAREN;

namespace ProjectFluid
{
    public class HeadUpDisplay
    {
        public static Color CrosshairColor = Color.Orange;
        public static Color CrosshairColorDisallowed = Color.Red;

        private CrosshairOverlay Crosshair;
        private VignetteOverlay Vignette;

        private Renderer Renderer;
        private ContentManager Content;

        public HeadUpDisplay(
            Renderer _Renderer,
            ContentManager _Content)
        {
            Renderer = _Renderer;
            Content = _Content;

            Crosshair = new CrosshairOverlay(
                CrosshairColor, CrosshairColorDisallowed,
                Renderer,
                Content);

            GameManager.OverlayManager.Set("HUD", Crosshair);

            if (GameManager.GameGraphics.DrawVignette)
            {
                Vignette = new VignetteOverlay(
                    Renderer,
                    Content);

                GameManager.OverlayManager.Set("Vignette", Vignette);
            }
        }
    }
}
