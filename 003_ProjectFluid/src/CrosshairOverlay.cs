/*
 * Draws a centred crosshair whose texture shows whether the player can shoot and can drag. Its
 * colour and rotation ease toward an allowed look while the gravity-gun target accepts a shot.
 * Update moves a smoothed state toward 0 or 1 each frame. Draw reads that state and draws only
 * in-game, in player view, with input enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    class CrosshairOverlay : Overlay
    {
        public const float ADAPTION_SPEED = 16;

        private float state, targetState;

        private Texture2D Crosshair;
        private Texture2D CrosshairDraggable;
        private Texture2D CrosshairDragOnly;
        private Texture2D CrosshairNothing;

        public Color CrosshairColor, CrosshairColorDisallowed;

        private Renderer Renderer;
        private ContentManager Content;

        public CrosshairOverlay(
            Color _CrosshairColor,
            Color _CrosshairColorDisallowed,
            Renderer _Renderer,
            ContentManager _Content)
            : base(-1)
        {
            Renderer = _Renderer;
            Content = _Content;
            CrosshairColor = _CrosshairColor;
            CrosshairColorDisallowed = _CrosshairColorDisallowed;

            Crosshair = GameManager.TextureManager.LoadNoAsync<Texture2D>("crosshair_a", null);
            CrosshairDraggable = GameManager.TextureManager.LoadNoAsync<Texture2D>("crosshair_b", null);
            CrosshairDragOnly = GameManager.TextureManager.LoadNoAsync<Texture2D>("crosshair_c", null);
            CrosshairNothing = GameManager.TextureManager.LoadNoAsync<Texture2D>("crosshair_d", null);
        }

        public override void Update(float delta)
        {
            // While the player can't shoot or input is ignored, state stays frozen at its last
            // value.
            if ((!GameManager.Scene.CurrentPlayer.CanShootWithGravigun) ||
                 (!GameManager.GameSettingsTbl.RespondToInput))
                return;

            Jitter.Dynamics.ICollidableBodyParent target = GameManager.Scene.GravyGunTarget;

            BatchedBlockBodyParent blockBodyTarget = target as BatchedBlockBodyParent;
            if ((blockBodyTarget != null) && blockBodyTarget.AcceptShot)
                targetState = 1;
            else
                targetState = 0;

            // Eases a fixed fraction of the gap per frame: at 60 fps delta*16 is about 0.27, so
            // from 0 the state reaches about 0.27 after one frame. If delta exceeds 1/16 s the
            // step overshoots, and the clamp below pulls it back into 0..1.
            state += (targetState - state) * delta * ADAPTION_SPEED;

            if (state > 1)
                state = 1;
            else if (state < 0)
                state = 0;

        }

        public override void Draw(SpriteBatch Batch)
        {
            bool shouldDraw =
                (GameManager.CurrentGameState == GameState.INGAME ||
                GameManager.CurrentGameState == GameState.INGAME_LEAVING)
                &&
                (GameManager.Camera.CamStrategy == CameraManager.CameraStrategyType.PlayerView);

            if (!shouldDraw)
                return;

            PresentationParameters pp = Renderer.GraphicsDevice.PresentationParameters;

            PlayerEntity Player = GameManager.Scene.CurrentPlayer;

            bool canDrag = Player.HasGravyGun && Player.HasDragableEntity();

            if (GameManager.GameSettingsTbl.RespondToInput)
            {
                Color drawCol = Color.Lerp(CrosshairColorDisallowed, CrosshairColor, state);
                // Rotation runs from -45 degrees at state 0 to 0 at state 1, in step with the
                // colour lerp above.
                float rot = ((float)Math.PI / 4.0f) * (state - 1);
                // Texture choice: drag and shoot uses crosshair_b, drag only uses crosshair_c,
                // shoot only uses crosshair_a, and neither uses crosshair_d. Size and origin come
                // from crosshair_a for all four, which centres the sprite on the back buffer. When
                // the player can't shoot, the fixed allowed colour is used.
                Batch.Draw(canDrag ? (Player.CanShootWithGravigun ? CrosshairDraggable : CrosshairDragOnly) : (Player.CanShootWithGravigun ? Crosshair : CrosshairNothing),
                    new Rectangle(pp.BackBufferWidth / 2, pp.BackBufferHeight / 2, Crosshair.Width, Crosshair.Height),
                    null,
                    Player.CanShootWithGravigun ? drawCol : CrosshairColor,
                    rot,
                    new Vector2(Crosshair.Width / 2, Crosshair.Height / 2),
                    SpriteEffects.None,
                    0);

            }
        }
    }
}
