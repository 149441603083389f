/*
 * Runs a spherical gravity tilter that the player steps into, as the state machine Out, Entering,
 * Tilting, Leaving. Each frame UpdateVisualization measures the player's distance to set the
 * in-range and inside flags. It then reads action presses on their rising edge, advances timed
 * transitions and the hint overlay, and sets sound pitch and whether pausing is blocked.
 * SetTiltMode carries out transitions and records undo delegates on reaching Tilting or Out. The
 * Undo_ methods restore those states directly, and negative deltaSecs run the transition timers
 * back up. PrePhysics disables the player's body and pins it to playerStaticPos in every mode
 * except Out.
 */
namespace ProjectFluid
{
    #region Using Statements
    using System;
    using System.Diagnostics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Jitter.Collision.Shapes;
    using ProjectFluid.Particles;
    using ProjectFluid.Sounds;

    #endregion

    public class GraviTiltEntity : OrientedEntity
    {
        public const int DRAWORDER = 1099;
        /// <summary>
        /// Seconds a hint takes to fade in or out.
        /// </summary>
        public const float OVERLAY_TIME = 0.8f;
        public const float TILT_TRANSITION_TIME = 1f;
        private const float OVERLAY_ALPHA = 0.6f;

        public enum TiltMode : int
        {
            Out = 0,
            Entering = 1,
            Tilting = 2,
            Leaving = 3,
        }

        /// <summary>
        /// Scaled by absTime to form the renderer's webble offset, so the offset drifts steadily
        /// along one random direction.
        /// </summary>
        private Vector2 webbleDir;
        private float absTime;
        private bool show_overlay;
        /// <summary>
        /// Counts down during a fade; -1 after ClearOverlays. A positive value means a fade is
        /// still running.
        /// </summary>
        private float overlay_timer;
        private bool overlay_accepted;
        private int overlayIndex;
        protected BoundingBox boundingBox;
        private Vector3 _center;
        public readonly Direction MajorAxis;
        private readonly Vector3 PlayerEjectionPoint;
        private readonly Matrix orientRot;
        public readonly Vector3 TiltCenter;
        /// <summary>
        /// Captured once in InitializeEntity. The range test in UpdateVisualization reads the
        /// scene's current player each frame instead.
        /// </summary>
        private PlayerEntity scenePlayer;
        /// <summary>
        /// Position the player is held at while playerFixed is set; PrePhysics reapplies it.
        /// </summary>
        private Vector3 playerStaticPos;
        private Vector3 transitionStart;
        /// <summary>
        /// During a transition the player sits at transitionStart + transitionDelta * progress.
        /// </summary>
        private Vector3 transitionDelta;
        private TiltMode tiltMode;
        private readonly ParticleGraviTilt pEmitter;
        private readonly SoundEmitter tiltSoundEmitter;
        protected DepthStencilState ds;
        protected Effect transparentEffect;
        protected StaticBodyComp bodyComp;
        protected EffectMeshComp effectMesh;
        protected EffectMeshComp sphereMesh;
        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;
        protected string borderColorMapName;
        protected string borderNormalMapName;

        private bool playerInRange = false;
        private bool playerInside = false;
        private bool playerFixed = false;
        private bool wasActionKeyPressed = false;
        /// <summary>
        /// -1 when idle. During Entering and Leaving it runs from TILT_TRANSITION_TIME down to 0.
        /// </summary>
        private float transitionToTiltTimer = -1f;
        /// <summary>
        /// Records whether this entity set NoPausePossible, so it only clears the flag it set
        /// itself.
        /// </summary>
        private bool pauseDisabled = false;

        protected override EntityType _type
        {
            get { return EntityType.GraviTilt; }
        }

        protected override bool _needUpdate
        {
            get { return true; }
        }

        protected override bool _isStatic
        {
            get { return false; }
        }

        protected override bool _isCollidableBodyParent
        {
            get { return false; }
        }

        protected override bool _causesCollisions
        {
            get { return true; }
        }

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public Vector3 CenterTop
        {
            // Half the box height above Center; with Scale 2 the box is 4 high, so this is Center
            // + (0, 2, 0).
            get { return Center + new Vector3(0, (boundingBox.Max.Y - boundingBox.Min.Y) * 0.5f, 0); }
        }

        public override Vector3 Center
        {
            get { return _center; }
        }

        public TiltMode CurrentTiltMode
        {
            get { return tiltMode; }
        }

        public GraviTiltEntity(
            Vector3 pos,
            FluidScene scene,
            Direction _MajorAxis,
            float _Scale = 2f,
            Effect eSolid = null)
            : base(pos + new Vector3(0, -0.2f, 0), scene, eSolid ?? GameManager.EffectManager.Get("SolidBumpEffectReloaded"), 1.0f)
        {
            DrawOrder = DRAWORDER;
            MajorAxis = _MajorAxis;
            // For pos (10,0,10) and Scale 2 this gives (11,1,11), the middle of the footprint one
            // unit up.
            _center = pos + new Vector3(0.5f * _Scale, 1, 0.5f * _Scale);

            float angle = 0;
            switch (MajorAxis)
            {
                // UP and DOWN fall through to LEFT: the player is ejected along -X and the mesh is
                // turned by -90 degrees.
                case Direction.UP:
                case Direction.DOWN:
                case Direction.LEFT:
                    PlayerEjectionPoint = _center + new Vector3(-2 * scale, 0.25f, 0);
                    angle = -MathHelper.PiOver2;
                    break;
                case Direction.RIGHT:
                    PlayerEjectionPoint = _center + new Vector3(2 * scale, 0.25f, 0);
                    angle = MathHelper.PiOver2;
                    break;
                case Direction.FORWARD:
                    PlayerEjectionPoint = _center + new Vector3(0, 0.25f, -2 * scale);
                    angle = 0;
                    break;
                case Direction.BACKWARD:
                    PlayerEjectionPoint = _center + new Vector3(0, 0.25f, 2 * scale);
                    angle = MathHelper.Pi;
                    break;
            }

            // Moves the unit footprint's centre (0.5,0,0.5) to the origin, rotates, then moves it
            // back, so the mesh turns in place instead of swinging around its corner.
            orientRot = Matrix.CreateTranslation(-0.5f, 0, -0.5f) * Matrix.CreateRotationY(angle) * Matrix.CreateTranslation(0.5f, 0, 0.5f);
            // The player is held here while tilting, 0.8 above _center.
            TiltCenter = _center + new Vector3(0, 0.8f, 0);

            borderColorMapName = "textures/button_plate";
            borderNormalMapName = "textures/button_plate_NM";
            transparentEffect = GameManager.EffectManager.Get("GravityTilt");

            sphereMesh = new EffectMeshComp(this, "sphere_highres", 0, 0);
            effectMesh = new EffectMeshComp(this, "gravitilt", 0, 0);

            ActiveRenderStages = Renderer.RS_NORMAL | Renderer.RS_REFRACT | Renderer.RS_ZPRE_NEWAGE;
            Scale = _Scale;
            // A cube of half-size _Scale around TiltCenter, used for culling and queries.
            boundingBox = new BoundingBox(TiltCenter - new Vector3(_Scale), TiltCenter + new Vector3(_Scale));
            // A sphere of radius Scale, raised by half of Scale.
            bodyComp = new StaticBodyComp(this, new Vector3(0, Scale * 0.5f, 0), new SphereShape(Scale), GameConstants.MATERIAL_GRAVYTILT_SURFACE);

            webbleDir = GeoUtils.RandomVec2();
            pEmitter = GameManager.ParticleManager.CreateGraviTilt(_center, _Scale, this, ZoneBits);
            tiltSoundEmitter = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.Tilter, Position, Forward, Up, false);
        }

        protected void PrefetchTextures()
        {
            GameManager.TextureManager.GetSetTexture<Texture2D>(ref borderColorMap, borderColorMapName);
            GameManager.TextureManager.GetSetTexture<Texture2D>(ref borderNormalMap, borderNormalMapName);
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // A player must exist at initialization; every later pin, release and gravity call
            // goes to this instance.
            Debug.Assert(scene.CurrentPlayer != null);
            scenePlayer = scene.CurrentPlayer;

            sphereMesh.Initialize();
            effectMesh.Initialize();

            GameManager.ParticleManager.AddSpot(pEmitter, true);
            GameManager.SoundManager.AddSound(tiltSoundEmitter);
            tiltSoundEmitter.Volume = 0.95f;
            tiltSoundEmitter.Pitch = 0;
            tiltSoundEmitter.Start();
        }

        public override void DisposeEntity()
        {
            // Resets both flags so the hint fade is scheduled and the renderer's tilt overlay is
            // switched off if it was on, then removes the hint at once.
            SetPlayerInRange(false);
            SetPlayerInside(false);
            ClearOverlays();

            GameManager.ParticleManager.RemoveSpot(pEmitter, 0);
            if (tiltSoundEmitter.IsStarted)
                tiltSoundEmitter.Stop(true);

            base.DisposeEntity();
        }

        public override void DisposePhysics()
        {
            // Gives the player its body back if this entity still holds it pinned.
            if (playerFixed)
            {
                scenePlayer.EnableBody();
                playerFixed = false;
            }
            base.DisposePhysics();
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
            // A zero step syncs the static body once when physics comes up.
            bodyComp.PrePhysics(0);
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);

            // Any mode but Out pins the player. DisableBody and EnableBody run only when this
            // changes, not every step.
            bool shouldFix = tiltMode != TiltMode.Out;
            if (shouldFix != playerFixed)
            {
                if (shouldFix)
                {
                    scenePlayer.DisableBody();
                    playerFixed = true;
                }
                else
                {
                    scenePlayer.EnableBody();
                    playerFixed = false;
                }
            }

            // Resets the position only when it has drifted from the target.
            if (playerFixed && scenePlayer.Position != playerStaticPos)
                scenePlayer.SetPosition(playerStaticPos);
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            sphereMesh.Update(deltaSecs);
            effectMesh.Update(deltaSecs);
            bodyComp.Update(deltaSecs);
            pEmitter.Zones = ZoneBits;
            absTime += deltaSecs;

            PlayerEntity player = GameManager.Scene.CurrentPlayer;
            if (player != null)
            {
                // Distance is measured from Position + (Scale/2, Scale, Scale/2). With Scale 2 the
                // player is in range under 3 units and inside under 2. Both flags receive the
                // distance divided by the 1.5 * Scale range.
                float range = Scale * 1.5f;
                float distSq = (player.Position - Position - new Vector3(Scale * 0.5f, Scale, Scale * 0.5f)).LengthSquared();

                if (distSq < range * range)
                    SetPlayerInRange(true, (float)Math.Sqrt(distSq) / range);
                else
                    SetPlayerInRange(false);

                if (distSq < Scale * Scale)
                    SetPlayerInside(true, (float)Math.Sqrt(distSq) / range);
                else
                    SetPlayerInside(false);
            }
            else
            {
                SetPlayerInRange(false);
                SetPlayerInside(false);
            }

            GameManager.Renderer.GraviTiltWebbleOffset = webbleDir * absTime;

            // True only on the frame the key goes down, so holding it does not retrigger.
            bool actionPressed = !wasActionKeyPressed && GameManager.InputManager.KeyDown_PlayerAction;
            wasActionKeyPressed = GameManager.InputManager.KeyDown_PlayerAction;

            // Entering needs the player in range, the tilter idle and no transition timer running.
            if (playerInRange && tiltMode == TiltMode.Out && transitionToTiltTimer <= 0 && actionPressed)
            {
                SetTiltMode(TiltMode.Entering);
            }
            else if (tiltMode == TiltMode.Tilting && actionPressed)
            {
                SetTiltMode(TiltMode.Leaving);
            }
            else if (tiltMode == TiltMode.Entering)
            {
                transitionToTiltTimer -= deltaSecs;
                // Progress is 1 - timer / TILT_TRANSITION_TIME; timer 0.5 puts the player halfway.
                // Negative deltaSecs raise the timer and move the player back.
                playerStaticPos = transitionStart + transitionDelta * (1 - transitionToTiltTimer / TILT_TRANSITION_TIME);

                // Completes only while time moves forward. When the timer climbs back to its full
                // value under negative deltas, the entry is undone instead.
                if (transitionToTiltTimer <= 0 && deltaSecs > 0)
                    SetTiltMode(TiltMode.Tilting);
                else if (transitionToTiltTimer >= TILT_TRANSITION_TIME && deltaSecs < 0)
                    Undo_StartEntering();
            }
            else if (tiltMode == TiltMode.Leaving)
            {
                transitionToTiltTimer -= deltaSecs;
                playerStaticPos = transitionStart + transitionDelta * (1 - transitionToTiltTimer / TILT_TRANSITION_TIME);

                if (transitionToTiltTimer <= 0 && deltaSecs > 0)
                    SetTiltMode(TiltMode.Out);
                else if (transitionToTiltTimer >= TILT_TRANSITION_TIME && deltaSecs < 0)
                    Undo_StartLeaving();
            }

            // The hint is requested again whenever the player is in range and no transition runs;
            // InitOverlays ignores this while a hint is shown or fading.
            if (playerInRange && transitionToTiltTimer <= 0)
                InitOverlays();
            UpdateOverlay(deltaSecs);

            if (tiltMode == TiltMode.Tilting)
            {
                tiltSoundEmitter.Volume = 0.95f;
                // Pitch drops as the tilt grows; tilt X and Z of 0.4 each give -0.2.
                tiltSoundEmitter.Pitch = 0 - 0.25f * scene.FlPhysics.GetGravityTiltZ() - 0.25f * scene.FlPhysics.GetGravityTiltX();
            }
            else if (tiltMode == TiltMode.Out)
            {
                tiltSoundEmitter.Volume = 0.95f;
                tiltSoundEmitter.Pitch = 0;
            }
            else
            {
                tiltSoundEmitter.Volume = 0.95f;
                tiltSoundEmitter.Pitch = 0;
            }

            // Pausing is blocked only during Entering and Leaving. The flag makes sure
            // NoPausePossible is written only when this changes.
            if (tiltMode == TiltMode.Out || tiltMode == TiltMode.Tilting)
            {
                if (pauseDisabled)
                {
                    GameManager.NoPausePossible = false;
                    pauseDisabled = false;
                }
            }
            else if (!pauseDisabled)
            {
                GameManager.NoPausePossible = true;
                pauseDisabled = true;
            }

            base.UpdateVisualization(deltaSecs);
        }

        private void SetTiltMode(TiltMode mode)
        {
            // Repeating the current mode does nothing, so undo records and sound cues are not
            // duplicated.
            if (tiltMode == mode)
                return;

            switch (mode)
            {
                case TiltMode.Out:
                    // Undoing Out returns to the end of Leaving.
                    GameManager.Scene.Undo.Record(new UndoDelegate(() => Undo_LeavingFinished()));
                    scenePlayer.enable_movements = true;
                    playerStaticPos = PlayerEjectionPoint;
                    transitionToTiltTimer = -1;
                    break;
                case TiltMode.Entering:
                    // The current hint fades out tinted as accepted, and the next hint will be the
                    // tilt controls.
                    ScheduleClearOverlays(true);
                    overlayIndex = 1;
                    scenePlayer.enable_movements = false;
                    playerStaticPos = scenePlayer.Position;
                    transitionToTiltTimer = TILT_TRANSITION_TIME;
                    transitionStart = scenePlayer.Position;
                    // The path runs from wherever the player stood to TiltCenter.
                    transitionDelta = TiltCenter - scenePlayer.Position;
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.TilterEnter, Position, Forward, Up, 1, 0, false);
                    break;
                case TiltMode.Tilting:
                    // Copied into a local so the undo delegate keeps this entry's start point
                    // after the field is overwritten by a later transition.
                    Vector3 enterStart = transitionStart;
                    // Undoing Tilting returns to the end of Entering.
                    GameManager.Scene.Undo.Record(new UndoDelegate(() => Undo_EnterFinished(enterStart)));
                    playerStaticPos = TiltCenter;
                    transitionToTiltTimer = -1;
                    scenePlayer.StartTiltingGravity(this);
                    break;
                case TiltMode.Leaving:
                    ScheduleClearOverlays(true);
                    overlayIndex = 0;
                    playerStaticPos = scenePlayer.Position;
                    transitionToTiltTimer = TILT_TRANSITION_TIME;
                    transitionStart = TiltCenter;
                    transitionDelta = PlayerEjectionPoint - TiltCenter;
                    // Gravity tilting stops as soon as leaving starts, not when the player reaches
                    // the ejection point.
                    scenePlayer.EndTiltingGravity();
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.TilterEnter, Position, Forward, Up, 1, 0, false);
                    break;
            }
            tiltMode = mode;
        }

        /// <summary>
        /// Drops back to Out without going through SetTiltMode, so no undo record or sound is
        /// produced, and movement is given back.
        /// </summary>
        private void Undo_StartEntering()
        {
            ScheduleClearOverlays(true);
            overlayIndex = 0;
            scenePlayer.enable_movements = true;
            transitionToTiltTimer = -1;
            tiltMode = TiltMode.Out;
        }

        /// <summary>
        /// Restores Entering with the timer at 0. Under negative deltas the timer rises, which
        /// moves the player from TiltCenter back toward playerPos.
        /// </summary>
        private void Undo_EnterFinished(Vector3 playerPos)
        {
            scenePlayer.enable_movements = false;
            playerStaticPos = scenePlayer.Position;
            transitionToTiltTimer = 0;
            transitionStart = playerPos;
            transitionDelta = TiltCenter - playerPos;
            scenePlayer.EndTiltingGravity();
            tiltMode = TiltMode.Entering;
        }

        /// <summary>
        /// Returns to Tilting from the start of Leaving and restarts gravity tilting, again without
        /// an undo record.
        /// </summary>
        private void Undo_StartLeaving()
        {
            ScheduleClearOverlays(true);
            overlayIndex = 1;
            playerStaticPos = TiltCenter;
            transitionToTiltTimer = -1;
            scenePlayer.StartTiltingGravity(this);
            tiltMode = TiltMode.Tilting;
        }

        /// <summary>
        /// Restores the end of Leaving; a rising timer then carries the player back toward
        /// TiltCenter.
        /// </summary>
        private void Undo_LeavingFinished()
        {
            playerStaticPos = scenePlayer.Position;
            transitionToTiltTimer = 0;
            transitionStart = TiltCenter;
            transitionDelta = PlayerEjectionPoint - TiltCenter;
            tiltMode = TiltMode.Leaving;
        }

        private void UpdateOverlay(float dt)
        {
            OverlayManager overlays = GameManager.OverlayManager;
            TextOverlay hint = overlays.Get("tilt_hint") as TextOverlay;

            // On player death the hint is removed at once instead of fading.
            if (GameManager.Scene.CurrentPlayer != null && GameManager.Scene.CurrentPlayer.HealthController.DeathSignaled)
            {
                ClearOverlays();
            }
            else if (show_overlay || overlay_timer > 0)
            {
                // Math.Abs keeps fades running when dt is negative.
                overlay_timer -= Math.Abs(dt);
                if (!show_overlay)
                {
                    if (overlay_timer < 0)
                    {
                        ClearOverlays();
                    }
                    else if (hint != null)
                    {
                        hint.col.R = 255;
                        // An accepted hint fades out red; a dismissed one fades out white.
                        hint.col.G = (byte)(overlay_accepted ? 0 : 255);
                        hint.col.B = (byte)(overlay_accepted ? 0 : 255);
                        // 153 is OVERLAY_ALPHA * 255; with timer 0.4 of 0.8 the alpha is 76.
                        hint.col.A = (byte)(153 * overlay_timer / OVERLAY_TIME);
                    }
                }
                else if (overlay_timer > 0 && hint != null)
                {
                    hint.col.R = 255;
                    hint.col.G = 255;
                    hint.col.B = 255;
                    // Fade-in: with timer 0.4 the alpha is 0.6 * (255 - 127.5), about 76, rising
                    // to 153.
                    hint.col.A = (byte)(OVERLAY_ALPHA * (255 - 255 * overlay_timer / OVERLAY_TIME));
                }
                else
                {
                    // The fade-in has finished, so the hint holds at full hint alpha.
                    hint.col.A = 153;
                }
            }
        }

        private void InitOverlays()
        {
            // Does nothing while a hint is shown or still fading out.
            if (show_overlay || overlay_timer > 0)
                return;

            OverlayManager overlays = GameManager.OverlayManager;
            SpriteFont font = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayInfoText");

            // Index 0 is the entry prompt and index 1 the tilt controls; SetTiltMode and the undo
            // methods choose which comes next.
            switch (overlayIndex)
            {
                case 0:
                    overlays.Set("tilt_hint", new TextOverlay(
                        "Press [" + KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyAction) + "] to enter tilter.",
                        new Vector2(0.5f, 0.65f), new Color(1, 1, 1, OVERLAY_ALPHA), true, font, true, -1, 1, 0));
                    break;
                case 1:
                    overlays.Set("tilt_hint", new TextOverlay(
                        string.Format("Use [{0}],[{1}],[{2}],[{3}] to tilt\nPress [{4}] to leave",
                            KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyForward),
                            KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyLeft),
                            KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyBack),
                            KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyRight),
                            KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyAction)),
                        new Vector2(0.5f, 0.65f), new Color(1, 1, 1, OVERLAY_ALPHA), true, font, true, -1, 1, 0.5f));
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }

            show_overlay = true;
            overlay_timer = OVERLAY_TIME;
        }

        /// <summary>
        /// Starts a fade-out rather than removing the hint; UpdateOverlay clears it once the timer
        /// runs out.
        /// </summary>
        private void ScheduleClearOverlays(bool accepted = false)
        {
            overlay_timer = OVERLAY_TIME;
            show_overlay = false;
            overlay_accepted = accepted;
        }

        private void ClearOverlays()
        {
            OverlayManager overlays = GameManager.OverlayManager;
            // Setting null removes the hint from the overlay manager.
            overlays.Set("tilt_hint", null);
            show_overlay = false;
            overlay_timer = -1;
        }

        private void SetPlayerInRange(bool doit, float distance = -1)
        {
            // Acts only on a change; leaving range fades the hint out as not accepted.
            if (doit == playerInRange)
                return;

            playerInRange = doit;
            if (!doit)
                ScheduleClearOverlays(false);
        }

        private void SetPlayerInside(bool doit, float distance = -1)
        {
            if (doit == playerInside)
                return;

            playerInside = doit;
            GameManager.Renderer.EnableGravTiltOverlay = doit;
            // X is distance + 0.1 capped at 1, and Y is 0.4 while tilting, otherwise 0.05. It is
            // set only when the inside flag changes.
            GameManager.Renderer.GraviTiltWebbleIntensity = new Vector2(Math.Min(1, distance + 0.1f), tiltMode == TiltMode.Tilting ? 0.4f : 0.05f);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            Effect fx = effect;

            // Nothing is drawn in the plain z-prepass.
            if (stage == Renderer.RS_ZPRE)
                return null;

            if (stage == Renderer.RS_NORMAL)
            {
                string technique = BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];
                // The technique name is the block quality technique plus optional "_Instanced" and
                // "_TanIn" suffixes.
                fx.CurrentTechnique = fx.Techniques[technique + (instanced ? "_Instanced" : "") + (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];
                fx.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture<Texture2D>(ref borderColorMap, borderColorMapName));
                fx.Parameters["NORMALSTEX"].SetValue(GameManager.TextureManager.GetSetTexture<Texture2D>(ref borderNormalMap, borderNormalMapName));
            }
            else if (stage == Renderer.RS_ZPRE_NEWAGE)
            {
                fx.CurrentTechnique = fx.Techniques["Technique_ZPre"];
            }
            else if (stage == Renderer.RS_REFRACT)
            {
                // The refraction sphere is skipped while the player is inside it.
                if (playerInside)
                    return null;

                fx = transparentEffect;
                DebugRenderer renderer = GameManager.Renderer;
                RenderTarget2D refraction = renderer.SemanticTargetCache["RefractionSource"];
                fx.Parameters["SCENETEX"].SetValue(refraction);

                GraphicsDevice device = renderer.GraphicsDevice;
                // Keeps the current depth-stencil state; OnEndDraw asserts it was taken for this
                // stage.
                ds = device.DepthStencilState;

                // The sphere is offset by (Scale/2, Scale, Scale/2), the same point the range test
                // measures from.
                EffectParameters.SetupStandardEffectParameters(fx, Transform * Matrix.CreateTranslation(Scale * 0.5f, Scale, Scale * 0.5f));
                return fx;
            }

            // For the normal and z stages, orientRot turns the mesh toward the major axis before
            // the world transform.
            EffectParameters.SetupStandardEffectParameters(fx, orientRot * Transform);
            return fx;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // The tilter mesh serves the normal and depth stages; the sphere serves only
            // refraction.
            if (stage == Renderer.RS_NORMAL || stage == Renderer.RS_ZPRE_NEWAGE)
                effectMesh.DrawGeometry(stage, pass);
            else if (stage == Renderer.RS_REFRACT)
                sphereMesh.DrawGeometry(stage, pass);
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
            if (stage == Renderer.RS_REFRACT)
                Debug.Assert(ds != null);
        }
    }
}
