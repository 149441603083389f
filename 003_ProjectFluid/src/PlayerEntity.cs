/*
 * Drives the first-person player: it reads input, moves a Jitter physics body, fires pooled
 * gravity shots, drags acid or lava fluids, animates and draws the held weapon with its lasers,
 * and saves or blends its state from stored frames. In each frame, UpdateState picks a drag
 * candidate from what the scene reports the player is looking at. HandleInput turns button presses
 * into a drag or a pending shot, and PrePhysics fires that shot and applies the drag forces.
 * UpdateVisualization counts down timers, places the camera and records the time step. The
 * Transform getter then uses that time step on every read to advance the weapon bobbing and recoil
 * animation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;
using ProjectFluid;
using ProjectFluid.Sounds;
using Microsoft.Xna.Framework.Input;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace ProjectFluid
{
    /// <summary>
    /// Exposes PlayerBody as its rigid body, and gets its weapon effect from the base constructor.
    /// Only one instance may exist per scene, because the constructor registers itself as the
    /// scene's CurrentPlayer.
    /// </summary>
    public class PlayerEntity : OrientedEntity, IDynBodyEntity, IMagicChainTarget
    {
        //---------------------- Static -----------------------//
        public static Vector3 weaponOffset = new Vector3(0.500f+0.29f, -0.45f, -0.25f);
        /// <summary>
        /// Small yaw applied after the weapon is translated and before the camera world matrix.
        /// </summary>
        public static Matrix weaponRotation = Matrix.CreateRotationY(MathHelper.ToRadians(3.0f));
        /// <summary>
        /// Point in weapon-model space where the shot laser and grab laser begin; Transform turns
        /// it into world space.
        /// </summary>
        private static Vector3 weaponAnchorPointLocalCoords = new Vector3(0.0f, 0.0f, 0.57f);
        public enum StartDir { Forward, Left, Right, Backward }
        //---------------------- Public Constants -----------------------//
        public const float PLAYER_SHOOT_BLUR_TIME = 1.6f;
        /// <summary>
        /// Upper bound and reset value of bubblePolBlurTtl; UpdateVisualization divides by it to
        /// get a 0..1 fade.
        /// </summary>
        private const float BUBBLE_POP_BLUR_MAX_TIME = 3f;
        public const float PLAYER_SHOOT_WARP_TIME = 10f;
        public const float PLAYER_SHOOT_WARP_STRENGTH = 0.75f;
        public const float gravFadeDuration = 0.5f;
        /// <summary>
        /// Set as RemainingCoolDownTime on every shot; Transform divides the remaining time by it
        /// to get a recoil fraction from 1 down to 0.
        /// </summary>
        public const float ShotCoolDownTime = 1.3f;
        /// <summary>
        /// Minimum cooldown after a drag starts. Draw also reuses it as the red and green parts of
        /// the weapon's effect light colour.
        /// </summary>
        public const float DragCoolDownTime = 0.9f;
        /// <summary>
        /// Minimum cooldown applied when the "cannot drag" warning cue starts.
        /// </summary>
        public const float DragFailCoolDownTime = 0.82f;
        /// <summary>
        /// Seconds of idle time after a shot before the shot stub is hidden.
        /// </summary>
        public const float TimeToShowIdleShotStub = 6f;
        /// <summary>
        /// Size of the shot pool, so at most eight shots can be active at once; Shoot does nothing
        /// more when every entry is active.
        /// </summary>
        private const int ShotBufferSize = 8;
        /// <summary>
        /// Seconds without any input before HandleInput requests the pause state.
        /// </summary>
        public const float NO_INPUT_PAUSE_TRESHOLD = 60f;
        //---------------------- Constants -----------------------//
        private const float avatarSize = 0.5f;
        /// <summary>
        /// Multiplier on the bright indicator colours; at 1.0 it leaves them unchanged.
        /// </summary>
        private const float INDICATOR_COLOR_INTENSITY_SCALE = 1.0f;
        //---------------------- Components -----------------------//
        public readonly PlayerHealthController HealthController;
        //---------------------- Fields -----------------------//
        public bool HasGravyGun { get { return hasGravyGun; } set { hasGravyGun = value; justPickedUpWeapon = true; } }
        public bool CanShootWithGravigun { get { return canShootWithGravigun; } set { canShootWithGravigun = value; } }
        public bool HasTimePad { get { return hasTimePad; } set { hasTimePad = value; } }
        protected bool hasGravyGun = false; //don't use property because we need the inner value at the first frames of first scene
        protected bool canShootWithGravigun = false;
        protected bool hasTimePad = false;
        //
        protected override EntityType _type { get { return EntityType.PlayerEntity; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _causesCollisions { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return true; } }
        /// <summary>
        /// Created in the constructor and owned by this entity; EnableBody and DisableBody add it
        /// to and remove it from the scene's physics system.
        /// </summary>
        public PlayerBody PlayerBody;
        public override RigidBody Body { get { return PlayerBody; } }
        /// <summary>
        /// Written at the end of PrePhysics, after the base class has run.
        /// </summary>
        public JVector LastBodyLinearVelocity { get; set; }
        public override BoundingBox BoundingBox { get { return JitterConvert.Convert(PlayerBody.BoundingBox); } }
        public override bool AlwaysVisible { get { return true; } }
        /// <summary>
        /// Returns the frame index of the last SetFakeYShift call, or -1 if it was never called.
        /// </summary>
        public int GetFakeYShiftAge() 
        {
            return fakeYAge;
        }
        /// <summary>
        /// fakeY is added only to the camera eye and target in UpdateVisualization, so the view
        /// shifts vertically while the body stays put.
        /// </summary>
        public void SetFakeYShift(float f)
        {
            fakeY = f;
            fakeYAge = GameManager.FrameIndex;
        }

        /// <summary>
        /// Start position moved by half a block in X and Z, which centres it in the start block;
        /// ResetPlayer returns here.
        /// </summary>
        private Vector3 startPosition;
        /// <summary>
        /// Yaw offset in radians chosen from StartDir, added to the look yaw wherever the look and
        /// move matrices are built.
        /// </summary>
        private float startRotation;
        private Texture2D colorTexture;
        private Texture2D normalTexture;
        private Effect indicatorEffect;
        private Model indicatorMesh;
        public override Vector3 Position { get { return JitterConvert.Convert(PlayerBody.Position); } }
        public void SetPosition(Vector3 pos)
        {
            PlayerBody.Position = JitterConvert.Convert(pos);
        }
        public override Vector3 Center { get { return JitterConvert.Convert(PlayerBody.Position); } }
        private readonly Vector3 avatarCenterPos = new Vector3(0f, 0.1f, 0f);
        //
        public bool had_movement = false;
        public bool had_jump = false;
        public bool had_rotation = false;
        /// <summary>
        /// Seconds since the last frame with movement, look, jump or shot input, counted by
        /// HandleInput.
        /// </summary>
        public float no_input_time = 0f;

        /// <summary>
        /// The drag candidate is chosen each frame in UpdateState; this reports whether one exists.
        /// </summary>
        public bool HasDragableEntity()
        {
            return dragAimEntity != null;
        }

        public Entity GetDragableEntity()
        {
            return dragAimEntity;
        }

        /// <summary>
        /// Non-null only between the fire press that grabbed an entity and its release, loss or
        /// push-back.
        /// </summary>
        public bool HasDraggingEntity()
        {
            return draggingEntity != null;
        }

        public Entity GetDraggingEntity()
        {
            return draggingEntity;
        }

        //---------------------- EYE DATA -----------------------//
        private const float eyeHeight = 0.77000004f;
        public float EyeHeight { get { return eyeHeight; } }
        /// <summary>
        /// Orientation_Up is always Vector3.Up, so this is the body position raised by 0.77.
        /// </summary>
        public Vector3 EyePosition { get { return Position + Orientation_Up * eyeHeight; } }
        /// <summary>
        /// Moves the eye 0.35 along the look direction after the world gravity tilt has been undone
        /// on it.
        /// </summary>
        public Vector3 GetTiltedEyePosition() { return EyePosition + LookDirTiltedWorld * 0.35f; }
        public Vector3 Velocity { get { return JitterConvert.Convert(PlayerBody.LinearVelocity); } }
        /// <summary>
        /// Pitch-then-yaw look rotation, rebuilt in UpdateVisualization when a player camera is
        /// active.
        /// </summary>
        public Matrix PlayerLookMatrix { get; private set; }
        public override Matrix Orientation { get { return JitterConvert.Convert(PlayerBody.Orientation); } }
        /// <summary>
        /// Builds the weapon world matrix. It is not a pure getter: each read advances the bobbing
        /// phase, moves the smoothed vertical offset by one step and consumes the pickup dip.
        /// UpdateVisualization, the laser draw stage and OnBeginDraw all read it, so the animation
        /// advances once per read.
        /// </summary>
        public override Matrix Transform
        {
            get
            {
                Matrix view = CameraStrategy.View;
                // CreateWorld from the camera's position, forward and up gives the camera-to-world
                // matrix, so the camera-space weapon offset ends up in world space.
                view = Matrix.CreateWorld(CameraStrategy.Position, CameraStrategy.Forward, CameraStrategy.Up);

                // Bob speed is the larger horizontal velocity component, capped at 1.05 so fast
                // movement does not speed up the bobbing further.
                float speed = Math.Max(Math.Abs(Velocity.X), Math.Abs(Velocity.Z));
                float speed2 = Math.Min(speed, 1.05f);

                // Bobbing advances only while standing or walking: not jumping, not tilting
                // gravity, vertical speed below 3.5, not dead and not carried by magic. The phase
                // wraps at 4π because the X sway uses cos(phase/2), whose period is 4π.
                if (!PlayerBody.IsJumping && graviTiltEntity == null && System.Math.Abs(Velocity.Y) < 3.5f && !HealthController.DeathSignaled && !PlayerBody.isBeeingTransportedByMagic())
				{
                    weaponBobbingPeriod = (float)((weaponBobbingPeriod + speed2 * lastTimeDelta) % (4.0 * Math.PI));
                }
                // Both branches work out to yVeloLast + (target - yVeloLast)·|dt|, which eases
                // toward the inverted vertical velocity. For example, last 0, target 10 and dt
                // 0.016 give 0.16.
                float playerYVelocity = -Velocity.Y;
                float diffYVelo = Math.Abs(playerYVelocity - yVeloLast);

                float yVelo;
                if (playerYVelocity > yVeloLast)
                {
                    yVelo = yVeloLast + diffYVelo * Math.Abs(lastTimeDelta) * 1.0f;
                }
                else
                {
                    yVelo = yVeloLast - diffYVelo * Math.Abs(lastTimeDelta) * 1.0f;
                }

                // A one-time dip of -20 lowers the weapon by 0.02·20 = 0.4 units, and the easing
                // above then brings it back.
                if(justPickedUpWeapon)
                {
                    justPickedUpWeapon = false;
                    yVelo -= 20f;
                }
                yVeloLast = yVelo;

                // The fraction is 1 right after a shot and falls to 0 as the cooldown runs out.
                float recoil = Math.Max(0f, Math.Min(1f, RemainingCoolDownTime / ShotCoolDownTime));
                float recoilYInit = 0f;
                float wpnRecoilY;
                float recoilTransitionDuration = .07f;
                float recoilBounceDuration = .35f;
                float recoilBouncePower = .8f;
                float recoilBounceAmplitude = 3f;

                // The curve has three phases. While recoil is above 0.93, x goes 0→1 and the kick
                // rises as x^0.8. From 0.93 to 0.58, x = (recoil-0.58)/0.35 goes 1→0 and the value
                // x·tanh(3x) eases back, for example about 0.995 at x=1 and 0.45 at x=0.5. Below
                // that the kick is 0. With a 1.3 s cooldown the kick ends about 0.55 s after the
                // shot.
                if (recoil > 1f - recoilTransitionDuration)
                {
                    float x = (1f - recoil) / recoilTransitionDuration;
                    wpnRecoilY = recoilYInit + (float)Math.Pow(x, recoilBouncePower);
                }
                else if (recoil > (1f - recoilTransitionDuration - recoilBounceDuration))
                {
                    float x = (recoil - (1f - recoilTransitionDuration - recoilBounceDuration)) / recoilBounceDuration;
                    wpnRecoilY = recoilYInit + x * (float)Math.Tanh(x * recoilBounceAmplitude);
                }
                else
                {
                    wpnRecoilY = recoilYInit;
                }

                float wpnBobY = 0;
                float wpnBobX = 0;
                float wpnY = 0;

                // X uses half the phase rate of Y, so the weapon traces a figure-eight; vertical
                // speed also shifts Y by 0.02 per unit of smoothed velocity.
                float wpnOffsetBobX = (float)(0.02f * Math.Cos(weaponBobbingPeriod / 2.0f)) + wpnBobX;
                float wpnOffsetBobY = (float)(0.02f * Math.Sin(weaponBobbingPeriod)) + 0.02f * yVelo + wpnBobY;
                // The recoil kick moves the weapon along local Z by up to 0.25, on top of a fixed
                // 0.15.
                float wpnOffsetZ_Recoil = (wpnRecoilY) * 0.25f + wpnY + 0.15f;

                Vector3 weaponBobOffset = new Vector3(
                    wpnOffsetBobX,
                    wpnOffsetBobY,
                    wpnOffsetZ_Recoil
                );

                // The model is scaled by 2, turned 180° about Y and then placed at its
                // camera-space offset. It is yawed slightly and finally taken into world space by
                // the camera matrix.
                return Matrix.CreateScale(2.0f) *
                    Matrix.CreateRotationY(MathHelper.Pi) *
                    Matrix.CreateTranslation(weaponOffset + weaponBobOffset) *
                    weaponRotation *
                    view;
            }
        }

        /// <summary>
        /// Phase in radians, kept within [0, 4π) by the wrap in Transform.
        /// </summary>
        private float weaponBobbingPeriod = 0f;
        /// <summary>
        /// Set by HandleInput on a fire press and consumed by PrePhysics, which calls Shoot and
        /// clears it.
        /// </summary>
        private bool shotRequested = false;
        /// <summary>
        /// True while fire stays held after a shot; PrePhysics then steers the last shot, and
        /// releasing fire clears it in HandleInput.
        /// </summary>
        private bool shotMovingPressed = false;
        /// <summary>
        /// Shoot sets it to every buffer entry it examines, so when all entries are active it ends
        /// on the last one.
        /// </summary>
        private ShotFluidEntity lastShot = null;
        /// <summary>
        /// Starts at -1 until SetFakeYShift stores a frame index.
        /// </summary>
        private int fakeYAge = -1;
        //
        public Vector3 lookDir = Vector3.Forward;
        public Vector3 LookDir { get { return lookDir; } }
        public Vector3 lookDir_Up = Vector3.Up;
        public Vector3 LookDir_Up { get { return lookDir_Up; } }

        public float gravFadeProgress = 1f;

        public Vector3 Orientation_Up { get { return Vector3.Up; } }
        //
        private Vector2 playerLookRotation = Vector2.Zero;
        public Vector2 PlayerLookRotation { get { return playerLookRotation; } }
        public void SetPlayerLookRotation(Vector2 rot)
        {
            playerLookRotation = rot;
        }
        //
        public float rotSpeedFactor = 1f;
        //
        private readonly ShotFluidEntity[] ShotBuffer = new ShotFluidEntity[ShotBufferSize];
        /// <summary>
        /// Created and registered with the sound manager in the constructor; UpdateSound
        /// repositions the started ones every frame.
        /// </summary>
        private readonly SoundEmitter sound_Shoot = null;
        private readonly SoundEmitter sound_Recharge = null;
        private readonly SoundEmitter sound_StartDrag = null;
        private readonly SoundEmitter sound_Dragging = null;
        //
        public bool enable_movements = true;

        /// <summary>
        /// Guards against adding the body to the physics system twice or removing it when absent.
        /// </summary>
        private bool bodyEnabled = false;
        /// <summary>
        /// Set by DropShot and never cleared in this class; while set, the shot stub is not drawn
        /// in the 8-bit shadow stage.
        /// </summary>
        private bool renderNoShot = false;
        //
        public GameStateManager stateManager { get; private set; }
        //
        private SoundEmitter soundDragFail = null;
        //

        //----------------------- Magic Zone -------------------------------------
        private readonly List<Entity> dragableEntities = new List<Entity>(8);
        //----------------------- Magic Zone -------------------------------------
        private Entity dragAimEntity = null;
        private Entity draggingEntity = null;
        /// <summary>
        /// Set when the dragged entity pushes the player back; it blocks new drags and shots until
        /// fire is released.
        /// </summary>
        private bool dragPushedback = false;
        /// <summary>
        /// Set by Shoot and consumed by the next HandleInput, which restarts the recharge sound.
        /// </summary>
        private bool weaponNeedsRechargeSound = false;
        /// <summary>
        /// Consumed by the next Transform read.
        /// </summary>
        private bool justPickedUpWeapon = false;
        //
        public void InjectGameStateManager(GameStateManager state)
        {
            stateManager = state;
        }

        /// <summary>
        /// Decreased in UpdateVisualization and clamped there at 0; shooting needs it at 0, and
        /// drags and failed drags only raise it.
        /// </summary>
        public float RemainingCoolDownTime { get; private set; }
        /// <summary>
        /// Counts down without a clamp; once it is at or below 0 the stub is hidden. Shoot refills
        /// it.
        /// </summary>
        public float RemainingTimeToShowIdleShotStub { get; private set; }

        public void DropShot()
        {
            renderNoShot = true;
        }

        //

        /// <summary>
        /// Creates a new PlayerEntity.
        /// </summary>
        /// <param name="startPos">The start pos of the scene.</param>
        /// <param name="startDir">The start dir of the scene</param>
        public PlayerEntity(Vector3 startPos, StartDir startDir, FluidScene scene) : base(startPos, scene, GameManager.EffectManager.Get("Weapon"))
        {
            // Throws if the scene already has a player, then registers this one as the scene's
            // player.
            if (scene.CurrentPlayer != null) throw new InvalidOperationException("Player already created in this scene");
            scene.CurrentPlayer = this;
            //
            indicatorEffect = GameManager.EffectManager.Get("Indicator");
            indicatorMesh = GameManager.GameContentManager.Load<Model>("indicator");
            PlayerLookMatrix = Matrix.Identity;
            // Offsets by half a block in X and Z so the player starts in the middle of the start
            // block.
            startPosition = startPos + new Vector3(GameConstants.HalfBlockSize, 0f, GameConstants.HalfBlockSize);
            hasGravyGun = scene.StartWithGravyGun;
            canShootWithGravigun = scene.CanShootWithGravyGun;
            hasTimePad = scene.StartWithTimePad;
            //setup physics
            PlayerBody = PlayerBody.CreatePlayerBody(avatarSize * 2.4f, avatarSize * 1.2f, this);
            PlayerBody.Position = JitterConvert.Convert(startPosition + new Vector3(0f, 0.23f, 0f));
            PlayerBody.Orientation = JMatrix.Identity;
            //
            switch (startDir)
            {
                case StartDir.Forward:
                    startRotation = 0f;
                    break;
                case StartDir.Backward:
                    startRotation = MathHelper.Pi;
                    break;
                case StartDir.Right:
                    startRotation = 3.0f * MathHelper.PiOver2;
                    break;
                case StartDir.Left:
                    startRotation = MathHelper.PiOver2;
                    break;
            }
            // For scene index 35 or 65536 the start yaw is replaced by a fixed value, whatever
            // StartDir says.
            switch(scene.Index)
            {
                case 35://templehack1
                case 65536://templehack2
                    startRotation = 4.08407f;
                    break;
            }
            DrawOrder = 0;
            RemainingCoolDownTime = 0f;
            // The idle timer starts full, so a stub created before any shot stays visible for 6 s.
            RemainingTimeToShowIdleShotStub = TimeToShowIdleShotStub;
            // The health controller is created after the body and start data, since it is handed
            // this entity.
            HealthController = new PlayerHealthController(this);
            //
            for (int i = 0; i < ShotBuffer.Length; i++)
            {
                ShotBuffer[i] = new ShotFluidEntity(scene);
            }
            //
            sound_Shoot = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GravyShooting, EyePosition, Forward, Up, false);
            sound_Recharge = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GravigunRecharge, EyePosition, Forward, Up, false);
            sound_StartDrag = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GravyShooting, EyePosition, Forward, Up, false);
            sound_Dragging = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.Dragging, EyePosition, Forward, Up, false);
            sound_StartDrag.Pitch = -.5f;
            sound_Dragging.Pitch = -.5f;
            GameManager.SoundManager.AddSound(sound_Shoot);
            GameManager.SoundManager.AddSound(sound_Recharge);
            GameManager.SoundManager.AddSound(sound_StartDrag);
            GameManager.SoundManager.AddSound(sound_Dragging);
            //
            laser = new Laser();
            // Loads the weapon textures at once rather than asynchronously; OnBeginDraw binds them
            // in non-ZPre stages.
            colorTexture = GameManager.TextureManager.LoadNoAsync<Texture2D>("shotdevice_color");
            
            grabLaser = new GrabLaser();
            normalTexture = GameManager.TextureManager.LoadNoAsync<Texture2D>("shotdevice_nm");
        }
        
        /// <summary>
        /// Returns the pooled shots, including the ones not yet fired.
        /// </summary>
        public override Entity[] GetChildrenEntities()
        {
            return ShotBuffer;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            //
            soundDragFail = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.GravigunCannotDrag, JitterConvert.Convert(PlayerBody.Position), Forward, Up,false);
        }

        /// <summary>
        /// Adding the body here is idempotent through EnableBody.
        /// </summary>
        public override void InitializePhysics()
        {
            base.InitializePhysics();
            EnableBody();
        }

        public override void DisposePhysics()
        {
            //
            GameManager.Scene.PhysicsSystem.RemoveBody(PlayerBody);
            soundDragFail.Dispose();
            base.DisposePhysics();
        }

        public override void DisposeEntity()
        {
            //
            HealthController.ClearEffects();
            HealthController.ClearSounds();
            //
            base.DisposeEntity();
        }
        
        /// <summary>
        /// Each time the body is added again, its controller is initialised again with the scene's
        /// StartWithMagicConstraint setting.
        /// </summary>
        public void EnableBody()
        {
            if (!bodyEnabled)
            {
                GameManager.Scene.PhysicsSystem.AddBody(PlayerBody);
                PlayerBody.InitializePlayerBodyController(scene.StartWithMagicConstraint);
                bodyEnabled = true;
            }
        }

        /// <summary>
        /// Removes the body from physics but keeps bodyEnabled consistent, so a later EnableBody
        /// adds it back.
        /// </summary>
        public void DisableBody()
        {
            if (bodyEnabled)
            {
                GameManager.Scene.PhysicsSystem.RemoveBody(PlayerBody);
                bodyEnabled = false;
            }
        }

        /// <summary>
        /// Runs the health controller first. Once death is signalled it only zeroes the walking
        /// target; aiming, drag checks and sound updates stop.
        /// </summary>
        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);
            //
            HealthController.Update(deltaSec);
            //
            if (HealthController.DeathSignaled)
            {
                PlayerBody.TargetVelocity = Vector3.Zero;
            }
            else
            {
                // A new drag candidate is chosen only while nothing is being dragged.
                if (draggingEntity == null)
                {
                    // Only non-mini acid or lava fluids within 2 units of their surface qualify;
                    // the distance is between centres minus the fluid's Scale. For example,
                    // centres 2.8 apart and Scale 1 give 1.8, so the fluid qualifies.
                    if (scene.BodyPlayerLookingOn is AcidFluidEntity || scene.BodyPlayerLookingOn is LavaFluidEntity)
                    {
                        FluidEntity fl = (FluidEntity)scene.BodyPlayerLookingOn;
                        var dist = Vector3.Distance(Center, fl.Center) - fl.Scale;
                        if (!fl.IsMiniFluid && dist <= 2.0f)
                        {
                            dragAimEntity = fl;
                        }
                        else
                        {
                            dragAimEntity = null;
                        }
                    }
                    else
                    {
                        dragAimEntity = null;
                    }
                }
                //
                if (draggingEntity != null)
                {
                    // An acid fluid that has evaporated is let go of, and it also stops being the
                    // candidate.
                    if (draggingEntity is AcidFluidEntity)
                    {
                        AcidFluidEntity fl = (AcidFluidEntity)draggingEntity;
                        if (fl.IsEvaporated)
                        {
                            draggingEntity = null;
                            dragAimEntity = null;
                        }
                    }
                }
                UpdateSound(deltaSec);
            }
        }

        /// <summary>
        /// Started shot and recharge cues follow the eye. The drag loop is stopped when nothing is
        /// dragged, and otherwise follows the dragged entity.
        /// </summary>
        private void UpdateSound(float deltaSecs)
        {
            //
            if (sound_Shoot.IsStarted) sound_Shoot.SetOrientation(deltaSecs, EyePosition, Forward, Up);
            if (sound_Recharge.IsStarted) sound_Recharge.SetOrientation(deltaSecs, EyePosition, Forward, Up);
            //

            if (draggingEntity == null)
            {
                if (sound_Dragging.IsStarted) sound_Dragging.Stop(false);
            }
            //
            if (sound_Dragging.IsStarted && draggingEntity != null)
            {
                sound_Dragging.SetOrientation(deltaSecs, draggingEntity.Position, draggingEntity.Forward, draggingEntity.Up);
            }
        }

        /// <summary>
        /// Puts the player back into the scene octree if it has dropped out, and logs a warning
        /// when it does.
        /// </summary>
        public override void UpdateVisualization(float deltaSec)
        {
            if(!IsInContaintingOctree)
            {
                GameManager.Logger.LogWarning( ToString(),"UpdateVisualization", "Entity in no more octree - readding it");
                scene.ReAddToOctree(this);
            }
            //
            lastTimeDelta = deltaSec;
            //
            RemainingCoolDownTime = Math.Max(0, RemainingCoolDownTime - deltaSec);
            RemainingTimeToShowIdleShotStub -= deltaSec;
            HealthController.UpdateVisualization(deltaSec);
            //
            bubblePolBlurTtl -= Math.Abs(deltaSec);
            bubblePolBlurTtl = Math.Max(0f, Math.Min(BUBBLE_POP_BLUR_MAX_TIME, bubblePolBlurTtl));
            float fadeFactor = bubblePolBlurTtl / BUBBLE_POP_BLUR_MAX_TIME;
            if (fadeFactor > 0.0001f)
            {
                GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Blur, (float)Math.Tanh(fadeFactor * BUBBLE_POP_BLUR_MAX_TIME));
            }
            //
            if (mesh == null)
                mesh = GameManager.GameContentManager.Load<Model>("shotdevice_clipped");
            //
            if (RemainingCoolDownTime <= 0f && !shotRequested) UpdateShotStub();
            if (RemainingTimeToShowIdleShotStub <= 0f) HideShotStub();
            //
            ActiveRenderStages = StandardRenderPipelineStages.HightQualityAlphaBlending
                + StandardRenderPipelineStages.ZPre
                + StandardRenderPipelineStages.DistortionRelevant
                + StandardRenderPipelineStages.Minimap;
            //
            if (shotStub != null)
            {
                shotStub.UpdateVisualization(deltaSec);
                ActiveRenderStages |= shotStub.ActiveRenderStages;
            }
            ActiveRenderStages |= StandardRenderPipelineStages.LaserRelated;
            //
            if ((GameManager.CamType == CameraManager.CameraStrategyType.PlayerView &&
                GameManager.GameSettingsTbl.RespondToInput) ||
                GameManager.CamType == CameraManager.CameraStrategyType.PassivePlayerView)
            {
                Matrix rotMatrix = Matrix.CreateRotationX(playerLookRotation.Y) * Matrix.CreateRotationY(-playerLookRotation.X + startRotation);
                lookDir = Vector3.TransformNormal(Vector3.Forward, rotMatrix);
                lookDir_Up = Vector3.TransformNormal(Vector3.Up, rotMatrix);
                PlayerLookMatrix = rotMatrix;
                // The fake vertical shift moves only the eye and target passed to the camera, not
                // the body.
                var fakeYV3 = new Vector3(0f, fakeY, 0f);
                if (GameManager.CamType == CameraManager.CameraStrategyType.PlayerView)
                {
                    GameManager.GetPlayerCam().SetPlayerView(EyePosition + fakeYV3, EyePosition + fakeYV3 + LookDir, lookDir_Up);
                }
                else if (GameManager.CamType == CameraManager.CameraStrategyType.PassivePlayerView)
                {
                    GameManager.GetPassivePlayerCam().SetPlayerView(EyePosition + fakeYV3, EyePosition + fakeYV3 + LookDir, lookDir_Up);
                }
            }

            // This Transform read advances the weapon animation once for this update.
            currentWeaponAnchorPoint = Vector3.Transform(weaponAnchorPointLocalCoords, Transform);

            base.UpdateVisualization(deltaSec);
        }

        /// <summary>
        /// Removes the stub when shooting is not allowed, calling its InitializePhysics before
        /// removing it from the scene. Otherwise it creates one disabled stub when none exists.
        /// </summary>
        private void UpdateShotStub()
        {
            if (!canShootWithGravigun)
            {
                if (shotStub != null)
                {
                    shotStub.InitializePhysics();
                    scene.RemoveEntity(shotStub);
                    shotStub = null;
                }
            }
            else
            {
                // Only creates a stub once RemainingCoolDownTime has run out; the caller clamps
                // it to at least 0.
                if (RemainingCoolDownTime > 0f) return;
                if (shotStub == null)
                {
                    shotStub = new ShotStubEntity(this, scene, 0.093f, 0.5f);
                    shotStub.InitializeEntity();
                    shotStub.Disabled = true;
                }
            }
        }

        /// <summary>
        /// Only flags the existing stub hidden; it is not recreated until Shoot disposes it and the
        /// cooldown ends again.
        /// </summary>
        private void HideShotStub()
        {
            if (shotStub != null)
            {
                shotStub.IsHidden = true;
            }
        }

        /// <summary>
        /// In XNA's row-vector order the look direction goes into the camera's XZ frame, has the
        /// world gravity tilt undone and returns to world space.
        /// </summary>
        private Vector3 LookDirTiltedWorld
        {
            get
            {
                GameManager.Scene.FlPhysics.GetGraviTiltMatrixWorld(out Matrix tiltMatrix);
                tiltMatrix = Matrix.Invert(GameManager.Camera.GetCameraXZ_World()) * Matrix.Invert(tiltMatrix) * GameManager.Camera.GetCameraXZ_World();
                Vector3 tiltedLookDir = LookDir;
                Vector3.TransformNormal(ref tiltedLookDir, ref tiltMatrix, out tiltedLookDir);
                return tiltedLookDir;
            }
        }

        /// <summary>
        /// Same steps as the world variant, but with the player gravity-tilt matrix.
        /// </summary>
        private Vector3 LookDirTiltedPlayer
        {
            get
            {
                GameManager.Scene.FlPhysics.GetGraviTiltMatrixPlayer(out Matrix tiltMatrix);
                tiltMatrix = Matrix.Invert(GameManager.Camera.GetCameraXZ_World()) * Matrix.Invert(tiltMatrix) * GameManager.Camera.GetCameraXZ_World();
                Vector3 tiltedLookDir = LookDir;
                Vector3.TransformNormal(ref tiltedLookDir, ref tiltMatrix, out tiltedLookDir);
                return tiltedLookDir;
            }
        }

        public Vector3 GetTiltedLookDirWorld()
        {
            return LookDirTiltedWorld;
        }
        public Vector3 GetTiltedLookDirPlayer()
        {
            return LookDirTiltedPlayer;
        }
        //
        private void Shoot()
        {
            if (!canShootWithGravigun && !GameManager.SystemSettings.GodMode) return;

            weaponNeedsRechargeSound = true;
            RemainingCoolDownTime = ShotCoolDownTime;
            RemainingTimeToShowIdleShotStub = TimeToShowIdleShotStub;
            for (int i = 0; i < ShotBuffer.Length; i++)
            {
                ShotFluidEntity element = ShotBuffer[i];
                lastShot = element;
                if (!element.IsActive)
                {
                    // The first inactive entry is started toward the scene's current target and
                    // point, and then added to the scene.
                    element.ShotStart(scene.GravyGunTarget, scene.GravyGunTargetPoint);
                    scene.AddEntity(element, false);
                    //
                    WarpSafeTimedPostEffectLayer t = new WarpSafeTimedPostEffectLayer(1f, PLAYER_SHOOT_BLUR_TIME,false, true, true);
                    GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(EffectLayer.Blur, t);
                    //
                    if (shotStub != null)
                    {
                        // The field is cleared before disposal, so the stub is no longer
                        // referenced while it is torn down.
                        ShotStubEntity tmpStub = shotStub;
                        shotStub = null;
                        tmpStub.DisposeEntity();
                    }
                    //
                    sound_Shoot.Start();
                    // Reports whether the new shot will anchor, then returns so only one pooled
                    // shot fires.
                    GameManager.Scene.LevelStatsMgr.OnGravishotFired(element.WillAnchor);
                    //
                    return;
                }
            }
        }

        /// <summary>
        /// Does nothing without a body, outside PlayerView, or while the game ignores input.
        /// </summary>
        public void HandleInput(float deltaSec)
        {
            if (PlayerBody == null) return;
            if (GameManager.CamType != CameraManager.CameraStrategyType.PlayerView)return;
            if (!GameManager.GameSettingsTbl.RespondToInput) return;
            //Recharge sound
            if (weaponNeedsRechargeSound)
            {
                weaponNeedsRechargeSound = false;
                sound_Recharge.Stop(true);
                sound_Recharge.Start();
            }
            //
            bool had_data_at_all = false;
            // shoot or drag
            if (GameManager.InputManager.KeyDown_PlayerShoot)
            {
                if (!dragPushedback)
                {
                    //try to shoot or drag or warning...
                    var enShooting = canShootWithGravigun && !shotRequested && !shotMovingPressed && RemainingCoolDownTime <= 0;
                    var enDraggable = hasGravyGun && draggingEntity == null && dragAimEntity != null;
                    var isDragging = draggingEntity != null;
                    var IsShotRequested = shotRequested;
                    // A drag starts only with no pending shot and no shot still drawing its laser.
                    if (enDraggable && !IsShotRequested && (lastShot == null || !lastShot.IsActive || !lastShot.MustDrawLaser()))
                    {
                        wasDragging = true;
                        draggingEntity = dragAimEntity;
                        Debug.Assert(dragAimEntity is FluidEntity);
                        //We ensure here that dragged entities not resting on an anchor can't resting indefinly...
                        (dragAimEntity as FluidEntity).WakeUp();
                        RemainingCoolDownTime = Math.Max(RemainingCoolDownTime, DragCoolDownTime);
                        //dragging
                        GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.GravigunCanDrag, JitterConvert.Convert(PlayerBody.Position), Vector3.Forward, Vector3.Up, 1f, 0f, false);
                        //
                    }
                    else if (enShooting && !isDragging && !wasDragging && (lastShot == null || !lastShot.IsActive || !lastShot.KeepMoveModeAlive))
                    {
                        shotRequested = true;
                        wasShotmoving = true;
                        had_data_at_all = true;
                    }
                    else if (hasGravyGun && !enDraggable && !canShootWithGravigun && !isDragging && !IsShotRequested)
                    {
                        //warning
                        soundDragFail.SetOrientation(deltaSec, JitterConvert.Convert(PlayerBody.Position), Vector3.Forward, Vector3.Up);
                        if (!soundDragFail.CheckCuePlaying())
                        {
                            soundDragFail.Start();
                            RemainingCoolDownTime = Math.Max(RemainingCoolDownTime, DragFailCoolDownTime);
                        }
                    }
                }
            }
            else
            {
                // Release handling is skipped while the scene runs time in reverse, so drag and
                // shot state stay as restored.
                if (!scene.TimeReverse)
                {
                    if (wasDragging)
                    {
                        GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.GravigunStopDrag, JitterConvert.Convert(PlayerBody.Position), Vector3.Forward, Vector3.Up, 1f, 0f, false);
                    }
                    var isDragging = draggingEntity != null;
                    dragPushedback = false;
                    wasDragging = false;
                    wasShotmoving = false;
                    // keep last entity to drag
                    if (isDragging)
                    {
                        // The released entity becomes the drag candidate again.
                        dragAimEntity = draggingEntity;
                        draggingEntity = null;
                    }
                    shotMovingPressed = false;
                }
            }
            // look
            Vector2 rot = (GameManager.InputManager.PlayerRotate);
            // The 0.01 threshold only decides whether this counts as input; smaller look values
            // are still applied.
            if (Math.Abs(rot.X) > 0.01f || Math.Abs(rot.Y) > 0.01f)
            {
                had_data_at_all = true;
                had_rotation = true;
            }
            if (GameManager.GameSettingsTbl.YInverted) rot.Y = -rot.Y;
            playerLookRotation += (rot * deltaSec) * rotSpeedFactor;
            // Pitch is clamped to ±1.42 rad, which keeps the horizontal part of lookDir non-zero
            // for drag targeting. Yaw beyond ±2π is wrapped, for example 6.4 becomes about 0.117.
            playerLookRotation.Y = MathHelper.Clamp(playerLookRotation.Y, -1.42f, 1.42f);
            while (playerLookRotation.X > MathHelper.TwoPi) playerLookRotation.X -= MathHelper.TwoPi;
            while (playerLookRotation.X < -MathHelper.TwoPi) playerLookRotation.X += MathHelper.TwoPi;
            // move
            if (enable_movements && GameManager.Camera.CamStrategy == CameraManager.CameraStrategyType.PlayerView)
            {
                // Stick Y maps to -Z, XNA's forward, so pushing forward walks along the look yaw.
                Vector3 playerLocalMove = new Vector3(GameManager.InputManager.PlayerMove.X, 0, -GameManager.InputManager.PlayerMove.Y);
                if (Math.Abs(playerLocalMove.X) > 0.001f || Math.Abs(playerLocalMove.Z) > 0.001f)
                {
                    had_data_at_all = true;
                    had_movement = true;
                }
                float length = GameManager.InputManager.PlayerMove.Length();
                Matrix rotMatrix = Matrix.CreateRotationY(-playerLookRotation.X + startRotation);
                if (playerLocalMove != Vector3.Zero)
                {
                    // Direction comes from the normalised stick and speed from its length. For
                    // example, stick (0, 0.5) gives local (0, 0, -1) scaled by 0.5 and then
                    // rotated by the yaw.
                    PlayerBody.TargetVelocity = Vector3.TransformNormal(Vector3.Normalize(playerLocalMove), rotMatrix) * length;
                }
                else
                {
                    PlayerBody.TargetVelocity = Vector3.Zero;
                }
            }
            else
            {
                PlayerBody.TargetVelocity = Vector3.Zero;
            }
            //
            if (!GameManager.PhysicsEnabled)
            {
                Vector3 playerLocalMove = new Vector3(GameManager.InputManager.PlayerMove.X, 0, -GameManager.InputManager.PlayerMove.Y);
                float length = GameManager.InputManager.PlayerMove.Length();
                Matrix rotMatrix = Matrix.CreateRotationY(-playerLookRotation.X + startRotation);
                if (playerLocalMove != Vector3.Zero)
                {
                    PlayerBody.Position += JitterConvert.Convert(Vector3.TransformNormal(Vector3.Normalize(playerLocalMove), rotMatrix) * ((3f + 5f * GameManager.InputManager.PlayerRun) * length) * deltaSec);
                }
                KeyboardState keyboard = Keyboard.GetState();
                if (keyboard.IsKeyDown(Keys.PageUp) || GameManager.InputManager.KeyDown_PlayerJump)
                {
                    PlayerBody.Position += new JVector(0f, 3f * deltaSec, 0f);
                }
                if (keyboard.IsKeyDown(Keys.PageDown) || GameManager.InputManager.KeyDown_PlayerAction)
                {
                    PlayerBody.Position -= new JVector(0f, 3f * deltaSec, 0f);
                }
            }
            //jump
            if (enable_movements && GameManager.InputManager.KeyDown_PlayerJump)
            {
                PlayerBody.Jump();
                had_data_at_all = true;
                had_jump = true;
            }
            // AFK
            if (had_data_at_all)
            {
                no_input_time = 0f;
            }
            else
            {
                no_input_time += deltaSec;
                if (no_input_time > NO_INPUT_PAUSE_TRESHOLD)
                {
                    no_input_time = 0f;
                    SwitchToPause();
                }
            }
            // stuff
            PlayerBody.RunningSpeed = GameManager.InputManager.PlayerRun;
            //
            if (graviTiltEntity != null)
            {
                scene.FlPhysics.TargetGravyTiltZ = GameManager.InputManager.PlayerMove.X;
                scene.FlPhysics.TargetGravyTiltX = GameManager.InputManager.PlayerMove.Y;
                Camera_PlayerView cam = GameManager.GetPlayerCam();
                Debug.Assert(cam != null);
            }
        }

        /// <summary>
        /// Does nothing without an injected state manager or when the game is already paused.
        /// </summary>
        private void SwitchToPause()
        {
            if (stateManager == null) return;
            //
            if (stateManager.GameState == GameState.INGAME_PAUSED) return;
            stateManager.NextState(GameState.INGAME_PAUSED);
        }

        public void ResetPlayer()
        {
            Position = startPosition;
        }

        /// <summary>
        /// Order matters here: the body update, falling below y=0, steering or firing the shot,
        /// drag forces, push checks and then the base class. Shots requested in HandleInput are
        /// fired here rather than when the input is read.
        /// </summary>
        public override void PrePhysics(float deltaSec)
        {
            if (PlayerBody != null)
                PlayerBody.Update(deltaSec, Collisions, CollisionCount);
            //
            if (Position.Y < 0f)
                HealthController.InflictDamagePlayerOutOfOctree();
            //
            if (!shotMovingPressed && lastShot != null && lastShot.IsActive && lastShot.KeepMoveModeAlive && GameManager.InputManager.KeyDown_PlayerShoot)
                shotMovingPressed = true;
            if (shotMovingPressed)
            {
                if (lastShot != null && lastShot.IsActive)
                    lastShot.UpdateBubbleMove(scene.GravyGunTarget, scene.GravyGunTargetPoint, deltaSec);
            }
            else
            {
                // Firing here and then setting shotMovingPressed lets a fire button held after the
                // shot steer it straight away.
                if (shotRequested)
                {
                    Shoot();
                    shotRequested = false;
                    shotMovingPressed = true;
                }
            }
            //drag
            if (draggingEntity != null)
            {
                RigidBody draggingBody = draggingEntity.Body;
                Debug.Assert(draggingBody != null);
                //
                JVector vel = JVector.Normalize(new JVector(lookDir.X, 0, lookDir.Z)) * 1.5f;
                JVector desire = new JVector(Center.X, Position.Y + 1f, Center.Z) + vel;
                JVector dist = desire - draggingBody.Position;
                if (dist.Length() < 4f)
                {
                    dist.Y = 0;
                    float distLength = dist.Length();
                    JVector force = dist;

                    force.Normalize();
                    //
                    if (!draggingBody.IsActive)
                    {
                        draggingBody.IsActive = true;
                    }
                    //
                    float forceMagnitude = Math.Min(1, distLength) * (3500f + draggingBody.Mass * 4f);
                    //
                    draggingBody.AddForce(force * forceMagnitude);
                    //
                    float angleFactor = Vector3.Dot(Vector3.Normalize(JitterConvert.Convert(force)), Vector3.Normalize(JitterConvert.Convert(vel)));
                    //
                    float angleSlower = (float)Math.Pow(Math.Abs(angleFactor), 0.8f);
                    //
                    Vector3 targetVelocity = JitterConvert.Convert(PlayerBody.PlayerBodyController.TargetVelocity);
                    float dirMoving = targetVelocity == Vector3.Zero ? 0f : Vector3.Dot(Vector3.Normalize(JitterConvert.Convert(force)),
                         Vector3.Normalize(targetVelocity));
                    var dragFactor = dirMoving * 0.7f + 0.3f;
                    //
                    PlayerBody.AddForce(force * (-forceMagnitude)
                        * 0.9f
                        * angleSlower
                        * dragFactor
                        );
                }
                else
                {
                    draggingEntity = null;
                    dragAimEntity = null;
                }
            }
            // A dragged entity that would push the player, such as hot lava or a charged part, is
            // let go of and blocks further input until fire is released.
            if (draggingEntity != null)
            {
                if (CheckPushPlayer(draggingEntity))
                {
                    dragPushedback = true;
                    draggingEntity = null;
                }
            }
            //
            for (int i = 0; i < collisionCount; i++)
            {
                RigidBody body = collisionBuffer[i].OtherBody;
                if (body != null && body.Parent is Entity)
                {
                    CheckPushPlayer(((Entity)body.Parent));
                }
            }
            //
            base.PrePhysics(deltaSec);
            LastBodyLinearVelocity = PlayerBody.LinearVelocity;
        }

        /// <summary>
        /// Returns true only when a push happened. Non-mini lava above the instant-death heat kills
        /// without pushing and then falls through to the current check. Lava above 0.2 pushes and
        /// damages. A charged connection end pushes unless it is an insulated conductive block.
        /// </summary>
        private bool CheckPushPlayer(Entity pushingFrom)
        {
            Debug.Assert(!(pushingFrom == null));
            //
            if (pushingFrom is LavaFluidEntity && !(pushingFrom as LavaFluidEntity).IsMiniFluid)
            {
                if ((pushingFrom as LavaFluidEntity).Factor > GameConstants.INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT)
                {
                    HealthController.InflictDamageLavaDeath();
                }
                else if ((pushingFrom as LavaFluidEntity).Factor > 0.2f)
                {
                    PushPlayer(pushingFrom);
                    HealthController.InflictDamagePushBack(DamageKind.Lava);
                    return true;
                }
            }
            if (pushingFrom is ICurrentConnectionEnd && (pushingFrom as ICurrentConnectionEnd).IsCharged && (!(pushingFrom is ConductiveBlockEntity) || !(pushingFrom as ConductiveBlockEntity).IsInsulated))
            {
                PushPlayer(pushingFrom);
                HealthController.InflictDamagePushBack(DamageKind.Current);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skipped in god mode, or when centres are within 0.01. The horizontal direction away gets
        /// a Y of 0.3 and is normalised again; away (1,0,0) becomes about (0.958, 0.287, 0). The
        /// body jumps 0.2 along it and gets speed 4.
        /// </summary>
        private void PushPlayer(Entity pushingFrom)
        {
            //
            if (!GameManager.SystemSettings.GodMode)
            {
                Vector3 pushAway = Center - pushingFrom.Center;
                if (pushAway.Length() > 0.01f)
                {
                    pushAway.Normalize();
                    pushAway.Y = 0.3f;
                    pushAway.Normalize();
                    PlayerBody.Position += JitterConvert.Convert(pushAway * 0.2f);
                    PlayerBody.LinearVelocity = JitterConvert.Convert(pushAway * 4f);
                }
            }
        }
        //
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if (stage == StandardRenderPipelineStages.DistortionRelevant)
            {
                HealthController.UpdateHealthEffect();
            }
            else if (stage == StandardRenderPipelineStages.ShadowRelevant8bit)
            {
                if (shotStub != null && !renderNoShot) shotStub.Draw(deltaSec, stage, ents, -1);
            }
            else if (stage == StandardRenderPipelineStages.HightQualityAlphaBlending)
            {
                // Sets an effect light for this entity; its colour reuses DragCoolDownTime as red
                // and green.
                GameManager.Renderer.Lighting.EffectLights.Set(this, 4.5f,
                       new Vector3(0f, 0f, 1f), new Vector3(DragCoolDownTime, DragCoolDownTime, 1f), 1f, true, false, null, true);
            }
            else if(stage == StandardRenderPipelineStages.LaserRelated)
            {
                // Another Transform read, so the laser anchor matches the weapon position it draws
                // from.
                Vector3 gunAnchor = Vector3.Transform(weaponAnchorPointLocalCoords, Transform);
                laser.SetWeaponAnchorPos(gunAnchor);
                grabLaser.SetWeaponAnchorPos(gunAnchor);
                //register current shot
                if (lastShot != null)
                {
                    // A shot that must draw its laser gets full strength. An active, anchored shot
                    // in move mode uses its keep-alive progress, and anything else clears the
                    // laser.
                    if (lastShot.MustDrawLaser())
                    {
                        laser.SetCurrentShot(lastShot, 1);
                    }
                    else
                    {
                        if(lastShot.IsActive && lastShot.KeepMoveModeAlive && lastShot.Anchored)
                            laser.SetCurrentShot(lastShot, lastShot.KeepMoveModeAliveProgress);
                        else
                            laser.SetCurrentShot(null, 0);
                    }
                }
                else
                {
                    laser.SetCurrentShot(null, 0);
                }
                if (draggingEntity != null)
                {
                    Vector3 target = draggingEntity.Center;
                    FluidEntity draggingFluidEntity = draggingEntity as FluidEntity;
                    // Fluids add their fake vertical shift so the grab laser meets the fluid where
                    // it is shown.
                    if (draggingFluidEntity != null) target += new Vector3(0f, draggingFluidEntity.FakeYShift, 0f);
                    grabLaser.SetCurrentShot(draggingEntity == null ? null : new GrabLaser.Target(0.5f, target, 1.0f, draggingEntity));
                }
                else
                {
                    grabLaser.SetCurrentShot(null);
                }
                // Both lasers are updated and drawn only in the laser stage.
                laser.Update(deltaSec);
                grabLaser.Update(deltaSec);
                laser.Draw(deltaSec);
                grabLaser.Draw(deltaSec);
            }
            //
            if (stage == StandardRenderPipelineStages.DistortionRelevant
                || stage == StandardRenderPipelineStages.ZPre
                || stage == StandardRenderPipelineStages.Minimap
                || stage == StandardRenderPipelineStages.LaserRelated)
            {
                base.Draw(deltaSec, stage, ents, whoami);
            }
        }
        //
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            Model drawMesh = (stage == StandardRenderPipelineStages.Minimap || stage == StandardRenderPipelineStages.LaserRelated) ? indicatorMesh : mesh;
            if (drawMesh != null && drawMesh.Meshes != null)
            {
                foreach (ModelMesh mesh in drawMesh.Meshes)
                {
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        GraphicsDevice device = GameManager.GraphicsDevice;
                        device.SetVertexBuffer(part.VertexBuffer);
                        device.Indices = part.IndexBuffer;
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                        GameManager.Renderer.PushDrawCall();
                    }
                }
            }
        }

        private float fakeY = 0f;
        private bool wasDragging;
        private bool wasShotmoving;
        private Model mesh;
        public Laser laser;
        private GrabLaser grabLaser;
        private ShotStubEntity shotStub;

        /// <summary>
        /// Blue when a drag target exists, pink when a shootable target accepts a shot, and
        /// otherwise a dark grey that is not scaled.
        /// </summary>
        private Vector3 GetWeaponIndicatorColor()
        {
            if (dragAimEntity != null)
                return new Vector3(0.1f, 0.6f, 1f) * INDICATOR_COLOR_INTENSITY_SCALE;
            if (CanShootWithGravigun && scene.GravyGunTarget is BatchedBlockBodyParent && (scene.GravyGunTarget as BatchedBlockBodyParent).AcceptShot)
                return new Vector3(0.95f, 0.44f, 0.54f) * INDICATOR_COLOR_INTENSITY_SCALE;
            return new Vector3(0.07f, 0.07f, 0.07f);
        }

        private Vector3 lastWeaponIndicatorColor;

        /// <summary>
        /// Exponential easing: progress is 1 - exp(-5·max(1/120, dt)), about 0.080 at 60 fps. A
        /// negative dt falls back to 1/120, about 0.041. It starts from black and steps once per
        /// call, and both the minimap and laser stages call it.
        /// </summary>
        private Vector3 GetSmoothedWeaponIndicatorColor() {
            Vector3 currentWeaponIndicatorColor = GetWeaponIndicatorColor();
            float transProgress = (float)(1 - Math.Exp(-Math.Abs(Math.Max(1.0 / 120.0, lastTimeDelta) * 5.0)));
            Vector3 smoothedWeaponIndicatorColor = Vector3.Lerp(lastWeaponIndicatorColor, currentWeaponIndicatorColor, transProgress);
            lastWeaponIndicatorColor = smoothedWeaponIndicatorColor;
            return smoothedWeaponIndicatorColor;
        }

        private float lastTimeDelta;
        private float recoilLast;
        private float yVeloLast;
        private float weaponBeamPeriod;

        /// <summary>
        /// Returns null in place of an effect when the gun is not held or the camera is not the
        /// player view.
        /// </summary>
        protected override Effect OnBeginDraw(int stage)
        {
            if (!HasGravyGun || GameManager.Camera.CamStrategy != CameraManager.CameraStrategyType.PlayerView)return null;
            //
            Effect drawEffect = effect;
            if (stage == StandardRenderPipelineStages.Minimap || stage == StandardRenderPipelineStages.LaserRelated)
            {
                // The laser-stage indicator pass, which occludes the laser, is skipped when
                // neither laser has a target.
                if (!laser.HasCurrentShot() && !grabLaser.HasCurrentShot() && stage == StandardRenderPipelineStages.LaserRelated) return null;
                drawEffect = indicatorEffect;
                drawEffect.CurrentTechnique = stage == StandardRenderPipelineStages.Minimap ?
                                            indicatorEffect.Techniques["Technique_Normal"] :
                                            indicatorEffect.Techniques["Technique_LaserPassToOccludeLaser"];
                drawEffect.Parameters["INDICATOR_COLOR"].SetValue(GetSmoothedWeaponIndicatorColor());
            }
            else
            {
                // ZPre does not bind textures and uses the ZPre technique; other weapon stages
                // bind colour and normal maps and use the tangent-space technique.
                if (stage != StandardRenderPipelineStages.ZPre)
                {
                    drawEffect.Parameters["COLORTEX"].SetValue(colorTexture);
                    drawEffect.Parameters["NORMALSTEX"].SetValue(normalTexture);
                    drawEffect.Parameters["WEAPON_COLOR_TILT"].SetValue(new Vector3(0.16f, 0.16f, 0.16f));
                }
                drawEffect.CurrentTechnique = drawEffect.Techniques[stage == StandardRenderPipelineStages.ZPre ?
                                                                "Technique_ZPre" :
                                                                "Technique_High_TanIn"];
            }

            // Standard parameters use Transform, which again advances the weapon animation.
            EffectParameters.SetupStandardEffectParameters(drawEffect, Transform);
            return drawEffect;
        }
        //
        protected override void OnEndDraw(int stage)
        {
        }
        //
        private GraviTiltEntity graviTiltEntity = null;
        /// <summary>
        /// While set, bobbing stops and HandleInput drives the gravity tilt from the stick.
        /// </summary>
        public void StartTiltingGravity(GraviTiltEntity tiltEntity)
        {
            graviTiltEntity = tiltEntity;
        }

        /// <summary>
        /// Resets both target tilts to 0 as well as clearing the entity.
        /// </summary>
        public void EndTiltingGravity()
        {
            graviTiltEntity = null;
            scene.FlPhysics.TargetGravyTiltZ = 0f;
            scene.FlPhysics.TargetGravyTiltX = 0f;
        }
        //

        protected override short GetBoolLogicStateCount() { return 1; }
        protected override short GetShortLogicStateCount() { return 3; }
        protected override short GetFloatLogicStateCount() { return 7; }
        protected override short GetFloatPhysicsStateCount() { return 15; }

        /// <summary>
        /// Entity references are stored as unique IDs, with -1 for none; a missing stub stores -1
        /// as its scale time.
        /// </summary>
        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            boolStates[boolOffset] = shotMovingPressed;
            shortStates[shortOffset] = dragAimEntity != null ? dragAimEntity.UniqueID : (short)-1;
            shortStates[shortOffset + 1] = draggingEntity != null ? draggingEntity.UniqueID : (short)-1;
            shortStates[shortOffset + 2] = lastShot != null ? lastShot.UniqueID : (short)-1;
            floatStates[floatOffset] = HealthController.Health;
            floatStates[floatOffset + 1] = playerLookRotation.X;
            floatStates[floatOffset + 2] = playerLookRotation.Y;
            floatStates[floatOffset + 3] = RemainingCoolDownTime;
            floatStates[floatOffset + 4] = shotStub != null ? shotStub.RemainingScaleTime : -1f;
            floatStates[floatOffset + 5] = RemainingTimeToShowIdleShotStub;
            floatStates[floatOffset + 6] = HealthController.timeSinceLastAcidTouch;
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        /// <summary>
        /// Layout: position at 0-2, linear velocity at 3-5, angular velocity at 6-8, orientation
        /// quaternion x, y, z, w at 9-12, and gravity tilt X and Z at 13-14.
        /// </summary>
        protected override void SavePhysicsStates(bool[] boolStates, float[] floatStates, int boolOffset, int floatOffset)
        {
            floatStates[floatOffset + 0] = PlayerBody.Position.X;
            floatStates[floatOffset + 1] = PlayerBody.Position.Y;
            floatStates[floatOffset + 2] = PlayerBody.Position.Z;
            floatStates[floatOffset + 3] = PlayerBody.LinearVelocity.X;
            floatStates[floatOffset + 4] = PlayerBody.LinearVelocity.Y;
            floatStates[floatOffset + 5] = PlayerBody.LinearVelocity.Z;
            floatStates[floatOffset + 6] = PlayerBody.AngularVelocity.X;
            floatStates[floatOffset + 7] = PlayerBody.AngularVelocity.Y;
            floatStates[floatOffset + 8] = PlayerBody.AngularVelocity.Z;
            //
            JQuaternion body_quaternion = JQuaternion.CreateFromMatrix(PlayerBody.Orientation);
            floatStates[floatOffset + 9] = body_quaternion.X;
            floatStates[floatOffset + 10] = body_quaternion.Y;
            floatStates[floatOffset + 11] = body_quaternion.Z;
            floatStates[floatOffset + 12] = body_quaternion.W;
            //
            floatStates[floatOffset + 13] = scene.FlPhysics.GetGravityTiltX();
            floatStates[floatOffset + 14] = scene.FlPhysics.GetGravityTiltZ();
            //
            base.SavePhysicsStates(boolStates, floatStates, boolOffset, floatOffset);
        }

        /// <summary>
        /// Blends two stored frames with frame2Weight. Entity references come only from the first
        /// frame and are looked up only when the ID changed. A pending shot is dropped, and
        /// steering stays on only if both frames had it.
        /// </summary>
        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            //
            short draggableId = shortStates[shortOffsetF1];
            short draggingId = shortStates[shortOffsetF1 + 1];
            short lastShotID = shortStates[shortOffsetF1 + 2];
            //
            shotRequested = false;
            shotMovingPressed = boolStates[boolOffsetF1] && boolStates[boolOffsetF2];
            //
            if (draggableId == -1)
            {
                dragAimEntity = null;
            }
            else if (dragAimEntity == null || dragAimEntity.UniqueID != draggableId)
            {
                dragAimEntity = GameManager.Scene.GetEntityByUniqueID(draggableId);
            }
            //
            if (draggingId == -1)
            {
                draggingEntity = null;
            }
            else if (draggingEntity == null || draggingEntity.UniqueID != draggingId)
            {
                draggingEntity = GameManager.Scene.GetEntityByUniqueID(draggingId);
            }
            //
            if (lastShotID == -1)
            {
                lastShot = null;
            }
            else if (lastShot == null || lastShot.UniqueID != lastShotID)
            {
                lastShot = (ShotFluidEntity)GameManager.Scene.GetEntityByUniqueID(lastShotID);
            }
            //
            float newHealth = Entity.Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
            HealthController.timeSinceLastAcidTouch = Entity.Interpolate(floatStates[floatOffsetF1 + 6], floatStates[floatOffsetF2 + 6], frame2Weight);
            // Fires the reincarnation event the first time restored health goes from at or below 0
            // to above 0; the flag is not reset in this class.
            if (!achReincarnTriggered && HealthController.Health <= 0f && newHealth > 0f)
            {
                achReincarnTriggered = true;
                if (GameManager.GameStatsMgr != null)
                {
                    GameManager.GameStatsMgr.OnEvent_Reincarn();
                }
            }
            HealthController.Health = newHealth;
            //
            playerLookRotation = new Vector2(Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight),
                Entity.Interpolate(floatStates[floatOffsetF1 + 2], floatStates[floatOffsetF2 + 2], frame2Weight));
            //
            RemainingCoolDownTime = Entity.Interpolate(floatStates[floatOffsetF1 + 3], floatStates[floatOffsetF2 + 3], frame2Weight);
            // Stub scale is blended only when a stub exists and both frames recorded one.
            if (shotStub != null && floatStates[floatOffsetF1 + 4] != -1f && floatStates[floatOffsetF2 + 4] != -1f)
            {
                shotStub.RemainingScaleTime = Entity.Interpolate(floatStates[floatOffsetF1 + 4], floatStates[floatOffsetF2 + 4], frame2Weight);
            }
            RemainingTimeToShowIdleShotStub = Entity.Interpolate(floatStates[floatOffsetF1 + 5], floatStates[floatOffsetF2 + 5], frame2Weight);
            //
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }

        /// <summary>
        /// Position, angular velocity and tilt are interpolated and orientation is slerped. Linear
        /// velocity is not blended: the faster frame's vector is taken whole, so speeds 2 and 5
        /// give the 5 vector.
        /// </summary>
        protected override void SetPhysicsStates(float frame2Weight, bool[] boolStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            PlayerBody.Position = new JVector(Entity.Interpolate(floatStates[floatOffsetF1 + 0], floatStates[floatOffsetF2 + 0], frame2Weight),
                                                                Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight),
                                                                Entity.Interpolate(floatStates[floatOffsetF1 + 2], floatStates[floatOffsetF2 + 2], frame2Weight));
            //
            JVector linearVelocityF1 = new JVector(floatStates[floatOffsetF1 + 3], floatStates[floatOffsetF1 + 4], floatStates[floatOffsetF1 + 5]);
            JVector linearVelocityF2 = new JVector(floatStates[floatOffsetF2 + 3], floatStates[floatOffsetF2 + 4], floatStates[floatOffsetF2 + 5]);

            if (linearVelocityF1.LengthSquared() > linearVelocityF2.LengthSquared())
            {
                PlayerBody.LinearVelocity = linearVelocityF1;
            }
            else
            {
                PlayerBody.LinearVelocity = linearVelocityF2;
            }

            // Tells the health controller that state is being restored from stored frames.
            HealthController.UsingTimePad();
            //
            PlayerBody.AngularVelocity = new JVector(Entity.Interpolate(floatStates[floatOffsetF1 + 6], floatStates[floatOffsetF2 + 6], frame2Weight),
                                                                Entity.Interpolate(floatStates[floatOffsetF1 + 7], floatStates[floatOffsetF2 + 7], frame2Weight),
                                                                Entity.Interpolate(floatStates[floatOffsetF1 + 8], floatStates[floatOffsetF2 + 8], frame2Weight));
            //
            Quaternion body_quaternionF1 = new Quaternion(floatStates[floatOffsetF1 + 9], floatStates[floatOffsetF1 + 10],
                floatStates[floatOffsetF1 + 11], floatStates[floatOffsetF1 + 12]);
            Quaternion body_quaternionF2 = new Quaternion(floatStates[floatOffsetF2 + 9], floatStates[floatOffsetF2 + 10],
                floatStates[floatOffsetF2 + 11], floatStates[floatOffsetF2 + 12]);
            PlayerBody.Orientation = JitterConvert.Convert(Matrix.CreateFromQuaternion(Quaternion.Slerp(body_quaternionF1, body_quaternionF2, frame2Weight)));
            //
            float gravX = Entity.Interpolate(floatStates[floatOffsetF1 + 13], floatStates[floatOffsetF2 + 13], frame2Weight);
            float gravZ = Entity.Interpolate(floatStates[floatOffsetF1 + 14], floatStates[floatOffsetF2 + 14], frame2Weight);
            // Applied straight to the fluid physics tilt values rather than as targets.
            scene.FlPhysics.SetGravityTiltX(gravX);
            scene.FlPhysics.SetGravityTiltZ(gravZ);
            //
            base.SetPhysicsStates(frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2);
        }

        //---------------------Highlighting-----------------------------------
        public Vector3 currentWeaponAnchorPoint { get; set; }

        //---------------------- Events -----------------------//

        //
        private float bubblePolBlurTtl = 0f;

        /// <summary>
        /// Starts the full 3 s bubble blur and always deals crush damage; the push only happens
        /// below speed 6.
        /// </summary>
        internal void HitByGraviBubble(Entity bubbleHit)
        {
            bubblePolBlurTtl = BUBBLE_POP_BLUR_MAX_TIME;
            if (Velocity.Length() < 6f)
            {
                PushPlayer(bubbleHit);
            }
            HealthController.InflictDamagePushBackGraviBubble(DamageKind.Crushed);
        }
        #region gamestates

        /// <summary>
        /// Keeps the reincarnation event from firing more than once.
        /// </summary>
        private bool achReincarnTriggered = false;

        #endregion
    }
}
