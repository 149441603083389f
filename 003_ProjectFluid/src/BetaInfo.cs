/*
 * Shows a centred splash image that fades in from black over FADE_TIME seconds. It moves the game
 * to the SPLASH state when the menu input reports accept, break or start. Update counts ttl down,
 * and Draw turns what is left of ttl into the image's brightness.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    public class BetaInfo
    {
        public const float FADE_TIME = 2.0f;

        private GameStateManager GameStateManager;
        private GraphicsDevice GraphicsDevice;
        private ContentManager Content;
        private SpriteBatch batch;
        private Texture2D img;
        private float ttl;



        public BetaInfo(GameStateManager dad, GraphicsDevice dev, ContentManager content)
        {
            GameStateManager = dad;
            GraphicsDevice = dev;
            Content = content;
            batch = new SpriteBatch(GraphicsDevice);
            img = Content.Load<Texture2D>("betasplash");
            ttl = FADE_TIME;
        }

        public void Update(float d)
        {
            ttl -= d;

            // The || chain short-circuits, so once one Consume call succeeds the later ones are
            // not called that frame.
            if (GameStateManager.MenuInputManager.ConsumeAccept()
                || GameStateManager.MenuInputManager.ConsumeBreak()
                || GameStateManager.MenuInputManager.ConsumeStart())
            {
                GameStateManager.NextState(GameState.SPLASH);
            }
        }

        public void Draw(float d)
        {
            Viewport vp = GraphicsDevice.Viewport;
            Rectangle dst = new Rectangle(
                (vp.Width - img.Width) / 2,
                (vp.Height - img.Height) / 2,
                img.Width,
                img.Height
            );

            // Brightness is the elapsed share of FADE_TIME, clamped to 0..1. For example, ttl 2
            // gives 0, ttl 0.5 gives 0.75, and once ttl goes negative the brightness stays at 1.
            float fadeVal = Math.Max(0, Math.Min(1.0f, 1.0f - ttl / FADE_TIME));
            batch.Begin();
            batch.Draw(img, dst, new Color(fadeVal, fadeVal, fadeVal));
            batch.End();
        }
    }
}
