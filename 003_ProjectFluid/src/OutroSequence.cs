/*
 * Scripts the end-of-game outro as a timed state machine, driven by calling Update each frame and
 * PostDraw after the scene draws. NextState resets the per-state timer and runs each state's entry
 * actions, while Update advances the current state once its duration has passed and animates
 * values in between. The chain runs through thunderbolts, breaks, magic hangouts, a walk forward,
 * a fade, and a splash screen that waits for Start or Accept before switching the game to credits.
 * UpdateCamera runs on every Update to pin and aim the player view. Global GameManager flags are
 * set on construction and partly restored on entering END_SPLASH.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectFluid
{
    public class OutroSequence : ICustomDrawable {
        /// <summary>
        /// Durations in seconds, each compared against stateTime, which NextState resets to zero;
        /// with these values a run from FIRST_THUNDERBOLTS to END_SPLASH takes
        /// 5+3+5+30+3+3+3+3+8+3.8+2+3 = 71.8 seconds.
        /// </summary>
        public const float TIME_FIRST_BREAK = 3f;
        public const float TIME_SECOND_BREAK = 2f;
        public const float TIME_THIRD_BREAK = 30f;
        public const float TIME_FOURTH_BREAK = 3f;
        public const float TIME_FIFTH_BREAK = 2f;
        public const float TIME_MAGIC_HANGOUT = 3f;
        /// <summary>
        /// Within a thunderbolt state, the bolts stop at THUNDERBOLT_TIME, while the state itself
        /// lasts until THUNDERBOLT_FULL_TIME.
        /// </summary>
        public const float THUNDERBOLT_TIME = 2.5f;
        public const float THUNDERBOLT_FULL_TIME = 5f;
        public const float SHAKE_CAM_RESHAKE_TTL = 0.1f;
        public const float SHAKE_CAM_RESHAKE_AMOUNT = 0.05f;
        /// <summary>
        /// The splash is shown this long before the continue prompt appears; FADE_OUT_TIME also
        /// sets the splash fade-in.
        /// </summary>
        public const float SPLASH_STAY_WITHOUT_CONTINUE_MESSAGE_TIME = 6f;
        public const float FADE_OUT_TIME = 3f;
        public const float MOVE_FORWARD_TIME = 8f;
        public const float TURN_AROUND_TIME = 3.8f;

        /// <summary>
        /// Endpoint of the MOVE_FORWARD lerp.
        /// </summary>
        public static Vector3 PLAYER_TARGET_POS = new Vector3(29.656f, 43.243f, 12.32f);
        /// <summary>
        /// World translation at which the solid cube created at HANGOUT_3 is drawn.
        /// </summary>
        public static Vector3 TARGET_BLOCK_POSITION = new Vector3(29f, 43f, 7f);

        private readonly GameStateManager dad;
        private readonly Level79_END level;
        private readonly FluidScene scene;

        /// <summary>
        /// Current phase; stateTime below counts seconds spent in it and is reset by NextState.
        /// </summary>
        private OutroSequenceState state;
        private float stateTime;

        /// <summary>
        /// Main magic entity, found by id in the constructor; most thunderbolt and hangout steps
        /// act on it.
        /// </summary>
        private MagicFluidEntity magic;

        private Vector3 eyeOffset = new Vector3(-0f, 0f, 0f);
        /// <summary>
        /// Shake is switched on when each thunderbolt state is entered and off once
        /// THUNDERBOLT_TIME has passed in it.
        /// </summary>
        private bool shakeCam;
        private Vector3 shakeCamOffsetVector;
        private float shakeCamTTL;

        private SpriteFont font;
        private PlayerEntity pl;

        /// <summary>
        /// Additional magic entities, looked up on entering FIRST_THUNDERBOLTS, hidden there and
        /// shown again at THIRD_BREAK.
        /// </summary>
        private MagicFluidEntity magic2;
        private MagicFluidEntity magic3;
        private MagicFluidEntity magic4;
        private MagicFluidEntity magic5;

        /// <summary>
        /// Player position captured on entering MOVE_FORWARD; it is the start point of the walk
        /// lerp.
        /// </summary>
        private Vector3 basePos;

        /// <summary>
        /// Null until HANGOUT_3 creates it; DrawHook queues this drawable only once it exists.
        /// </summary>
        private SolidCubeComp drawBlock;

        private Matrix cameraRotMat;
        /// <summary>
        /// While true, UpdateCamera pins the player to a fixed point on every update; it is set at
        /// FIRST_THUNDERBOLTS and cleared at MOVE_FORWARD.
        /// </summary>
        private bool positionFixed;

        /// <summary>
        /// Takes the player from the scene, disables the time pad and turns on god mode, and finds
        /// the main magic entity. It then moves that entity to the hangout returned by
        /// GetNextHangout for 13, 0 in Exact mode, and finally enters the initial state so its
        /// entry actions run straight away.
        /// </summary>
        public OutroSequence(GameStateManager _dad, Level79_END _level, FluidScene _scene, OutroSequenceState initial) {
            this.dad = _dad;
            this.level = _level;
            this.scene = _scene;

            if (pl == null) {
                pl = scene.CurrentPlayer;
            }
            
            pl.HasTimePad = false;
            GameManager.TimepadEnabled = false;
            GameManager.SystemSettings.GodMode = true;

            Entity ent = null;
            if (magic == null && scene.TryGetFirstEntityWithId(MagicFluidEntity.MAGIC_ENTITY_ID, out ent)) {
                magic = ent as MagicFluidEntity;
            }
            // The hangout lookup only runs when the magic entity was found; the as-cast skips a
            // returned entity of another type.
            if (magic != null && (ent = MagicHangoutEntity.GetNextHangout(13, 0, MagicHangoutEntity.HangoutFindMode.Exact, scene)) != null) {
                MagicHangoutEntity hangout = ent as MagicHangoutEntity;
                if (hangout != null) {
                    magic.MoveTo(hangout, false);
                }
            }

            // Font used only for the continue prompt on the splash screen.
            font = GameManager.GameContentManager.Load<SpriteFont>("QuartzMS");

            // Runs last, since entry actions such as those of FIRST_THUNDERBOLTS use the player
            // and magic fields set above.
            NextState(initial);
        }

        public bool IsFinished() {
            return state == OutroSequenceState.DONE;
        }

        /// <summary>
        /// Positions the cube at TARGET_BLOCK_POSITION, lets it set up its effect for the given
        /// stage, applies only the first pass of the current technique and draws the geometry with
        /// that pass.
        /// </summary>
        public virtual void Draw(float dt, int stage) {
            Matrix matrix = Matrix.CreateTranslation(TARGET_BLOCK_POSITION);
            
            Effect effect = drawBlock.OnBeginDraw(stage, matrix);

            EffectPass effectPass = effect.CurrentTechnique.Passes[0];
            effectPass.Apply();

            drawBlock.DrawGeometry(stage, effectPass);
        }

        /// <summary>
        /// Adds this object to draw list slot 1 only after drawBlock exists, so Draw is queued only
        /// once HANGOUT_3 has created the cube.
        /// </summary>
        public void DrawHook(EntityDrawList sorted) {
            if (drawBlock != null) {
                sorted.Add(1, this);
            }
        }

        public void Update(float deltaSec) {
            // Time is added before any check, so a state entered during the previous update starts
            // counting from this frame's delta.
            stateTime += deltaSec;

            // The flag reflects the state at the start of this update, so it turns on one update
            // after END_SPLASH is entered.
            GameManager.IntroOutroSplashActive = state == OutroSequenceState.END_SPLASH;

            // The camera is updated before the state logic, so pinning, aiming and shaking use the
            // state left by the last update.
            UpdateCamera(deltaSec);
        
            switch (state) {
                case OutroSequenceState.FIRST_THUNDERBOLTS:
                    // Before THUNDERBOLT_TIME the pitch ramps down linearly from 0.5 to 0, for
                    // example 0.25 at 1.25 s; after that the bolts and shake stop and the state
                    // waits until THUNDERBOLT_FULL_TIME, so the last 2.5 s pass without bolts.
                    if (stateTime >= OutroSequence.THUNDERBOLT_TIME) {
                        if (magic != null) {
                            magic.ExtraSoundPitch = 0;
                            magic.ThunderboltToPlayer(false);
                        }
                        shakeCam = false;
                    } else {
                        magic.ExtraSoundPitch = 0.5f - 0.5f * (stateTime / OutroSequence.THUNDERBOLT_TIME);
                    }

                    if (stateTime >= OutroSequence.THUNDERBOLT_FULL_TIME) {
                        NextState(OutroSequenceState.FIRST_BREAK);
                    }
                    break;

                case OutroSequenceState.FIRST_BREAK:
                    if (stateTime >= OutroSequence.TIME_FIRST_BREAK) {
                        NextState(OutroSequenceState.SECOND_THUNDERBOLTS);
                    }
                    break;

                case OutroSequenceState.SECOND_THUNDERBOLTS:
                    if (stateTime >= OutroSequence.THUNDERBOLT_TIME) {
                        if (magic != null) {
                            magic.ExtraSoundPitch = 0;
                            magic.ThunderboltToPlayer(false);
                        }
                        shakeCam = false;
                    } else {
                        magic.ExtraSoundPitch = 0.5f - 0.5f * (stateTime / OutroSequence.THUNDERBOLT_TIME);
                    }

                    // From 1.25 s onward the player loses the gun and drops any shot; this repeats
                    // on every update until the state ends.
                    if (stateTime > 1.25f) {
                        pl.HasGravyGun = false;
                        pl.DropShot();
                    }

                    if (stateTime >= OutroSequence.THUNDERBOLT_FULL_TIME) {
                        NextState(OutroSequenceState.THIRD_BREAK);
                    }
                    break;

                case OutroSequenceState.THIRD_BREAK:
                    // The extra magic entities shown on entering this state move during this
                    // 30-second wait.
                    if (stateTime >= OutroSequence.TIME_THIRD_BREAK) {
                        NextState(OutroSequenceState.HANGOUT_1);
                    }
                    break;

                case OutroSequenceState.HANGOUT_1:
                    if (stateTime >= OutroSequence.TIME_MAGIC_HANGOUT) {
                        NextState(OutroSequenceState.HANGOUT_2);
                    } else if (magic != null) {
                        // Grows the magic scale from 0.3 toward 0.5 over the hangout; at 1.5 s of
                        // 3 it is 0.3 + 0.2 × 0.5 = 0.4.
                        float normTime = stateTime / OutroSequence.TIME_MAGIC_HANGOUT;
                        magic.SetScale(0.3f + 0.19999999f * normTime);
                    }
                    break;

                case OutroSequenceState.HANGOUT_2:
                    if (stateTime >= OutroSequence.TIME_MAGIC_HANGOUT) {
                        NextState(OutroSequenceState.HANGOUT_3);
                    } else if (magic != null) {
                        // Normalised time from 0 to 1 drives the red transition across the state,
                        // for example 0.5 at 1.5 s.
                        float normTime = stateTime / OutroSequence.TIME_MAGIC_HANGOUT;
                        magic.SetRedTransition(normTime);
                    }
                    break;

                case OutroSequenceState.HANGOUT_3:
                    // HANGOUT_3 only waits here; its work is done on entry in NextState.
                    if (stateTime >= OutroSequence.TIME_MAGIC_HANGOUT) {
                        NextState(OutroSequenceState.FOURTH_BREAK);
                    } 
                    break;

                case OutroSequenceState.FOURTH_BREAK:
                    if (stateTime >= OutroSequence.TIME_FOURTH_BREAK) {
                        NextState(OutroSequenceState.MOVE_FORWARD);
                    }
                    break;

                case OutroSequenceState.MOVE_FORWARD:
                    if (stateTime >= OutroSequence.MOVE_FORWARD_TIME) {
                        NextState(OutroSequenceState.TURN_AROUND);
                    } else {
                        // Once stateTime passes 0.1 s, the graffiti entity with id "thecake" is
                        // switched to texture index 7 on every update; any exception from the
                        // lookup is swallowed, so the walk continues.
                        if (stateTime > OutroSequence.SHAKE_CAM_RESHAKE_TTL) {
                            try {
                                GraffitiEntity cakeEnt = GameManager.Scene.GetFirstEntityWithId("thecake") as GraffitiEntity;
                                if (cakeEnt != null) {
                                    cakeEnt.SetTextureIndex(7);
                                }
                            } catch (System.Exception) { }
                        }
                        // The player is moved directly along a straight line from basePos to
                        // PLAYER_TARGET_POS; at 4 s of 8 it is halfway.
                        float normTime = stateTime / OutroSequence.MOVE_FORWARD_TIME;
                        pl.SetPosition(Vector3.Lerp(basePos, PLAYER_TARGET_POS, normTime));
                    }
                    break;

                case OutroSequenceState.TURN_AROUND:
                    // TURN_AROUND and FIFTH_BREAK only wait here; Update applies no turn.
                    if (stateTime >= OutroSequence.TURN_AROUND_TIME) {
                        NextState(OutroSequenceState.FIFTH_BREAK);
                    }
                    break;

                case OutroSequenceState.FIFTH_BREAK:
                    if (stateTime >= OutroSequence.TIME_FIFTH_BREAK) {
                        NextState(OutroSequenceState.FADE_OUT);
                    }
                    break;

                case OutroSequenceState.FADE_OUT:
                {
                    if (stateTime >= OutroSequence.FADE_OUT_TIME) {
                        NextState(OutroSequenceState.END_SPLASH);
                    } else {
                        // A clamped fade factor from 0 to 1 drives both desaturation and blur, for
                        // example 0.5 at 1.5 s; PostDraw darkens the screen with the same factor.
                        float ef = Math.Min(1, Math.Max(0, stateTime / OutroSequence.FADE_OUT_TIME));
                        GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Desaturation, ef);
                        GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Blur, ef);
                    }
                    break;
                }

                case OutroSequenceState.END_SPLASH:
                    // Waits indefinitely for Start or Accept; either one hands control to the
                    // credits game state.
                    if (dad.MenuInputManager.ConsumeStart() || dad.MenuInputManager.ConsumeAccept()) {
                        dad.NextState(GameState.CREDITS);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws screen-space overlays after the scene; only FADE_OUT and END_SPLASH draw anything.
        /// </summary>
        public void PostDraw() {
            SpriteBatch batch = dad.Batch;
            Viewport v = GameManager.Renderer.GraphicsDevice.Viewport;

            switch (state) {
                case OutroSequenceState.FADE_OUT:
                    float ef = Math.Min(1, Math.Max(0, stateTime / OutroSequence.FADE_OUT_TIME));
                    // Black with alpha equal to the fade factor, so the scene darkens as blur and
                    // desaturation increase.
                    dad.ClearScreenToColorNoPresent(new Color(0, 0, 0, ef));
                    break;

                case OutroSequenceState.END_SPLASH:
                    Texture2D splashTex = GameManager.TextureManager.LoadNoAsync<Texture2D>("splash_outro");
                    // Opaque black is cleared first, so no scene shows behind the splash while it
                    // fades in.
                    dad.ClearScreenToColorNoPresent(new Color(0f, 0f, 0f, 1f));
                    batch.Begin(SpriteSortMode.Deferred, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp,
                        DepthStencilState.None, RasterizerState.CullNone);
                    // The splash texture fills the viewport, and its tint alpha rises from 0 to 1
                    // over FADE_OUT_TIME.
                    batch.Draw(splashTex, new Rectangle(0, 0, v.Width, v.Height), new Color(1, 1, 1, Math.Min(1f, Math.Max(0f, stateTime / OutroSequence.FADE_OUT_TIME))));
                    // The prompt appears after 6 s, 260 pixels left of centre and 150 pixels above
                    // the bottom edge.
                    if (stateTime > OutroSequence.SPLASH_STAY_WITHOUT_CONTINUE_MESSAGE_TIME) {
                        batch.DrawString(font, "Press [Enter] to continue", new Vector2(v.Width / 2f - 260, v.Height-150), new Color(0.7f,0.7f,0.7f,1f));
                    }
                    batch.End();
                    break;
            }
        }

        /// <summary>
        /// Resets the timer, switches state and runs one-time entry actions; states without a case
        /// here rely only on the timing in Update.
        /// </summary>
        public void NextState(OutroSequenceState newState) {
            stateTime = 0f;
            this.state = newState;

            GameManager.Logger.LogInformation("IntroSequence: " + newState.ToString());

            switch (state) {
                case OutroSequenceState.FIRST_THUNDERBOLTS:
                    // The player is pinned from here until MOVE_FORWARD; pausing and settings
                    // input are disabled, and pausing is re-enabled at END_SPLASH.
                    this.positionFixed = true;
                    
                    GameManager.NoPausePossible = true;
                    GameManager.GameSettingsTbl.RespondToInput = false;
                    magic.ThunderboltToPlayer(true);
                    magic.QuickplaySparkSound(1, 0);
                    // Pitch starts at 0.8 on entry; Update overwrites it with the 0.5-to-0 ramp
                    // from the first frame on.
                    magic.ExtraSoundPitch = 0.8f;
                    shakeCam = true;

                    Entity ent = null;
                    // Each extra magic entity is looked up only if not already held, named via
                    // NameMagic with 19 to 22, and hidden until THIRD_BREAK.
                    if (magic2 == null && scene.TryGetFirstEntityWithId(MagicFluidEntity.NameMagic(19), out ent)) {
                        magic2 = ent as MagicFluidEntity;
                        magic2.Show(false);
                    }
                    if (magic3 == null && scene.TryGetFirstEntityWithId(MagicFluidEntity.NameMagic(20), out ent)) {
                        magic3 = ent as MagicFluidEntity;
                        magic3.Show(false);
                    }
                    if (magic4 == null && scene.TryGetFirstEntityWithId(MagicFluidEntity.NameMagic(21), out ent)) {
                        magic4 = ent as MagicFluidEntity;
                        magic4.Show(false);
                    }
                    if (magic5 == null && scene.TryGetFirstEntityWithId(MagicFluidEntity.NameMagic(22), out ent)) {
                        magic5 = ent as MagicFluidEntity;
                        magic5.Show(false);
                    }
                    break;

                case OutroSequenceState.SECOND_THUNDERBOLTS:
                    magic.ThunderboltToPlayer(true);
                    magic.QuickplaySparkSound(1, 0);
                    magic.ExtraSoundPitch = 0.8f;
                    shakeCam = true;
                    break;

                case OutroSequenceState.THIRD_BREAK:
                    if (magic2 != null) {
                        magic2.Show(true);
                        magic2.SlowMove();
                    }
                    if (magic3 != null) {
                        magic3.Show(true);
                        magic3.SlowMove();
                    }
                    if (magic4 != null) {
                        magic4.Show(true);
                        magic4.SlowMove();
                    }
                    if (magic5 != null) {
                        magic5.Show(true);
                        magic5.SlowMove();
                    }
                    break;

                case OutroSequenceState.HANGOUT_1:
                    // The main magic entity starts moving, and magic3 targets it with a
                    // thunderbolt and a spark sound; HANGOUT_3 later turns that bolt off and
                    // clears the target.
                    if (magic != null) {
                        magic.SlowMove();
                    }
                    if (magic3 != null) {
                        magic3.SetTarget(magic);
                        magic3.ThunderboltToTarget(true);
                        magic3.QuickplaySparkSound(1f, 0f);
                    }
                    break;

                case OutroSequenceState.HANGOUT_2:
                    if (magic != null) {
                        magic.SlowMove();
                    }
                    break;

                case OutroSequenceState.HANGOUT_3:
                    if (magic != null) {
                        magic.SetNoFearOfPlayer();
                    }
                    if (magic3 != null) {
                        magic3.ThunderboltToTarget(false);
                        magic3.SetTarget(null);
                    }
                    // Creating the cube from the main magic entity makes DrawHook start queuing
                    // this sequence for drawing.
                    drawBlock = new SolidCubeComp(magic, 25);
                    break;

                case OutroSequenceState.MOVE_FORWARD:
                    // Releases the pin, records the start of the walk and disables physics; from
                    // here the position is set directly on each update by the lerp.
                    this.positionFixed = false;
                    this.basePos = pl.Position;
                    GameManager.PhysicsEnabled = false;
                    break;

                case OutroSequenceState.END_SPLASH:
                    // God mode and pausing are restored on reaching the splash.
                    GameManager.SystemSettings.GodMode = false;
                    GameManager.NoPausePossible = false;
                    break;
            }
        }

        /// <summary>
        /// On every update, disables gravity on the player body, pins the player while
        /// positionFixed is set, and points the view from the player toward a fixed world point,
        /// with world up as the up vector.
        /// </summary>
        private void UpdateCamera(float delta) {
            // control the camera.
            pl.PlayerBody.AffectedByGravity = false;
            if (positionFixed) {
                pl.SetPosition(new Vector3(29.55683f, 44.00648f, 7.299312f)); 
            }
            Vector3 toDir = new Vector3(29.5327f, 43.932156f, 8.296509f) - pl.Position;
            Vector3 toUp = new Vector3(0, 1, 0);

            Vector3 toRight = Vector3.Cross(toDir, toUp);
            // The rotation is the identity, so the transformed look and up vectors equal toDir and
            // toUp.
            this.cameraRotMat = Matrix.Identity;

            // While shaking, a new random offset, scaled by 0.05 and a random factor in [0, 1), is
            // picked whenever shakeCamTTL is below zero; it is added to the look direction.
            if (shakeCam) {
                shakeCamTTL -= delta;
                if(shakeCamTTL < 0f) {
                    shakeCamOffsetVector = GeoUtils.RandomVec3() * 0.05f * (float)GameManager.rand.NextDouble();
                }
                toDir += shakeCamOffsetVector;
            }

            pl.lookDir = Vector3.TransformNormal(toDir, cameraRotMat);
            pl.lookDir_Up = Vector3.TransformNormal(toUp, cameraRotMat);

            Camera_PlayerView cam = GameManager.GetPlayerCam();
            // The camera sits at the eye position plus the zero offset and looks along the
            // player's look direction.
            cam.SetPlayerView(pl.EyePosition + eyeOffset, pl.EyePosition + pl.LookDir + eyeOffset, pl.lookDir_Up);
        }
    }
}
