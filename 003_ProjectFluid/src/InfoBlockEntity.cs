/*
 * Implements a monitor block that shows a series of text pages as screen overlays once the player,
 * standing within TRIGGER_DISTANCE, has looked at it for LOOKING_AT_TIME_BEFORE_TRIGGER seconds.
 * The action key then pages through the texts. UpdateState runs the gaze countdown, switches the
 * display from question mark to progress bar to code, keeps the overlays in step with the game
 * state and turns the monitor. UpdateVisualization handles paging and player death. The static
 * currentlyShowingEntity lets only one block show text at a time. The monitor angle is saved as a
 * logic state, and the display state and page go to the observation stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using ProjectFluid.Particles;
using ProjectFluid.Sounds;
using Jitter.LinearMath;
using Jitter.Dynamics;
using Jitter.Collision.Shapes;
using System.Diagnostics;
using Jitter.Collision;

namespace ProjectFluid
{
    /// <summary>
    /// 
    /// Represents the info block entity: a monitor that shows info texts
    /// when the player looks at it long enough.
    /// 
    /// </summary>
    public class InfoBlockEntity : OrientedEntity
    {
        #region Overlay-Keys

        /// <summary>
        /// These overlay slots are shared by every info block, so all blocks write to the same
        /// overlay.
        /// </summary>
        public const string OVERLAY_KEY = "infoblock_message";
        public const string OVERLAY_CONTINUE_INFO_KEY = "infoblock_continueinfo_message";

        #endregion

        public const float TRIGGER_DISTANCE = 4.0f;
        public const float FINAL_FADE_OUT_TTL = 0.8f;

        /// <summary>
        /// Seconds after HideInfoText during which UpdateState skips gaze detection entirely.
        /// </summary>
        private const float COOLDOWN_AFTER_DISAPPEAR = 0.0001f;
        /// <summary>
        /// Length of the gaze countdown. It also drives the progress bar, which shows 1 -
        /// lookingAtThreshold / this value.
        /// </summary>
        private const float LOOKING_AT_TIME_BEFORE_TRIGGER = 0.65f;
        private const float OFFSET = 0.35f;
        /// <summary>
        /// Idle sweep: monitorRotBase advances 0.8 rad/s and the angle is sin(base) * PiOver4. The
        /// monitor therefore swings ±45 degrees once every 2π/0.8 ≈ 7.85 s.
        /// </summary>
        private const float SCAN_ROT_SPEED = 0.8f;
        /// <summary>
        /// Rate in rad/s at which the angle is brought back to 0 while the player looks or text is
        /// shown.
        /// </summary>
        private const float SCAN_CENTER_PLAYER = 2.0f;
        private const float SCAN_ROT_ANGLE = MathHelper.PiOver4;
        private const float CLOSE_CONTINUE_KEY_SIZE_FACTOR = 1.0f;

        public enum DisplayState
        {
            QUESTIONMARK = 0,
            PROGRESSBAR = 1,
            CODE = 2,
        }

        /// <summary>
        /// Static, so it is shared by all info blocks: a hide on any block delays gaze detection on
        /// every block.
        /// </summary>
        private static DateTime earliestNextAllowedMessage = DateTime.Now;
        /// <summary>
        /// The block whose text is on screen. ShowInfoText kills the previous holder before taking
        /// the slot.
        /// </summary>
        private static InfoBlockEntity currentlyShowingEntity = null;

        private BumpMappedEffectMeshComp mesh;
        private SolidCubeComp socketMesh;
        private readonly BoundingBox boundingBox;
        private SoundEmitter monitorSound;
        private SoundEmitter monitorStartingSound;
        private Vector3 _center;
        protected StaticBodyComp bodyComp;
        private string[] infoText;
        private PlayerEntity currentPlayer;
        private EffectMeshComp meshDisplay;
        private Effect effectDisplay;
        /// <summary>
        /// Edge detection for the action key, so one press advances one page. It is cleared only
        /// while text is shown and the key is up, so a press held through a hide does not page the
        /// next showing.
        /// </summary>
        private bool continueKeyDown = false;
        /// <summary>
        /// Set when the text closes while the player still looks at the monitor. It blocks a new
        /// countdown until the gaze has left once.
        /// </summary>
        private bool stillLookingAtAfterClose = false;
        private int currentInfoIndex = 0;

        private Texture2D questionMarkMap;
        private Texture2D codeMap;
        private String questionMarkMapName = "infoblock_questionmark";
        private String codeMapName = "infoblock_code";

        private BoundingBox monitorBoundingBox;
        /// <summary>
        /// Recomputed only in OnBeginDraw's Ghost stage, then reused by the display and the mesh in
        /// the other stages.
        /// </summary>
        private Matrix displayTransform;
        private readonly Matrix fixedMeshOrientation = Matrix.CreateScale(0.75f) * Matrix.CreateTranslation(new Vector3(0.5f, 1f, 0.5f));
        private float monitorRotBase = 0f;
        private float monitorRot = 0f;
        private Vector3 oldEye = Vector3.Zero;
        /// <summary>
        /// Countdown in seconds. It is clamped at -1 while looking and reset to
        /// LOOKING_AT_TIME_BEFORE_TRIGGER when the gaze is lost; a negative value means the block
        /// has triggered.
        /// </summary>
        private float lookingAtThreshold;
        private bool lookingAt = false;

        private float distanceToPlayer = 0.0f;
        private DisplayState displayState = DisplayState.QUESTIONMARK;

        protected override EntityType _type
        {
            get { return EntityType.Info; }
        }

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        protected override bool _isCollidableBodyParent
        {
            get { return true; }
        }

        protected override bool _isStatic
        {
            get { return false; }
        }

        protected override bool _causesCollisions
        {
            get { return true; }
        }

        protected override bool _needUpdate
        {
            get { return true; }
        }

        public override Vector3 Center
        {
            get { return _center; }
        }

        public override RigidBody Body
        {
            get { return bodyComp.Body; }
        }

        public bool InfoVisible
        {
            get { return currentPlayer != null; }
        }

        public InfoBlockEntity(Vector3 pos, FluidScene scene, string[] _infoTexts)
            : base(pos, scene, GameManager.EffectManager.Get("SolidBumpEffectReloaded"), 1.0f)
        {
            // Lowers the entity by OFFSET; the socket drawing adds OFFSET back on top of
            // Transform.
            _pos.Y -= OFFSET;

            boundingBox = new BoundingBox(_pos, _pos + new Vector3(GameConstants.BlockSize) * new Vector3(1, 1.5f, 1));
            infoText = _infoTexts;
            socketMesh = new SolidCubeComp(this, 15);
            mesh = new BumpMappedEffectMeshComp(this, "monitor", effect, "monitor_tex", "monitor_tex_NM");
            meshDisplay = new EffectMeshComp(this, "monitor_display");
            effectDisplay = GameManager.EffectManager.Get("InfoBlockDisplay");
            // Comb puts this entity into the Ghost, SolidBumpMapped and
            // StandardDrawOrSrcColorScreenRT lists, which are the stages that DrawGeometry and
            // OnBeginDraw handle.
            ActiveRenderStages = (int)(GameRenderStages.SolidBumpMapped | GameRenderStages.StandardDrawOrSrcColorScreenRT | GameRenderStages.Ghost);

            DrawOrder = 2;

            GameSettingsTable settings = GameManager.GameSettingsTbl;
            // Placeholders such as {Jump} in the texts are replaced with the bound key in
            // brackets. For example, Press {Jump} becomes Press [ +
            // KeyNameFormatter.Format(settings.KeyJump) + ]. The replacement writes into infoText,
            // which is the caller's array, so the caller's strings change too.
            var implKeyBindings = new Dictionary<string, Microsoft.Xna.Framework.Input.Keys>()
            {
                { "Action", settings.KeyAction },
                { "MoveBack", settings.KeyBack },
                { "MoveForward", settings.KeyForward },
                { "FastReverse", settings.KeyFastReverse },
                { "Jump", settings.KeyJump },
                { "MoveLeft", settings.KeyLeft },
                { "MoveRight", settings.KeyRight },
                { "Shoot", settings.KeyShootAlternative },
                { "Timepad", settings.KeyTimepadAlternative },
            };
            foreach (var kvp in implKeyBindings)
            {
                for (int i = 0; i < infoText.Length; i++)
                {
                    infoText[i] = infoText[i].Replace("{" + kvp.Key + "}", "[" + KeyNameFormatter.Format(kvp.Value) + "]");
                }
            }

            _center = pos + new Vector3(GameConstants.HalfBlockSize);
            // Replaces the box set above. This one starts at the unshifted pos and spans one block
            // wide and deep and two blocks high.
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize, 2 * GameConstants.BlockSize, GameConstants.BlockSize));
            // The box used by the gaze ray test. It starts half a block up, is inset by 0.15 of a
            // block on each axis and is 0.7 of a block wide.
            var monitorPos = pos + new Vector3(0, GameConstants.HalfBlockSize, 0);
            monitorPos += new Vector3(GameConstants.BlockSize * 0.15f);
            monitorBoundingBox = new BoundingBox(monitorPos, monitorPos + new Vector3(GameConstants.BlockSize) * 0.7f);
            bodyComp = new StaticBodyComp(this, new Vector3(0.0f), new BoxShape(Util.JitterConvert.Convert(new Vector3(GameConstants.BlockSize))), GameConstants.MATERIAL_BLOCK_SURFACE);

            monitorSound = GameManager.SoundManager.CreateGeneralSound(ProjectFluid.Sounds.SoundManager.GeneralSound.ComputerSound, Position, Forward, Up, false);
            GameManager.SoundManager.AddSound(monitorSound);
            monitorSound.Volume = 1.0f;
            monitorSound.ForceUpdate = true;
            monitorStartingSound = startSound();

            GameManager.TextureManager.GetSetTexture(ref codeMap, codeMapName);
            GameManager.TextureManager.GetSetTexture(ref questionMarkMap, questionMarkMapName);
        }

        /// <summary>
        /// Creates and registers a new, unstarted emitter for the starting sound. Every place that
        /// stops the starting sound disposes it and stores a new one from here, so the next gaze
        /// begins with an emitter that has not been started.
        /// </summary>
        public SoundEmitter startSound()
        {
            SoundEmitter result = GameManager.SoundManager.CreateGeneralSound(ProjectFluid.Sounds.SoundManager.GeneralSound.ComputerStarting, Position, Forward, Up, false);
            GameManager.SoundManager.AddSound(result);
            result.Volume = 1.0f;
            result.ForceUpdate = true;
            return result;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            bodyComp.Initialize();
            mesh.Initialize();
            socketMesh.Initialize();
            meshDisplay.Initialize();

            /*! Start Monitor Sound immediately */
            monitorSound.Start();
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
            bodyComp.PrePhysics(0);
        }

        /// <summary>
        /// Kill runs first to drop the overlays and the shared slot. If the starting sound was
        /// playing, Kill has already swapped in a fresh emitter, and that fresh emitter is the one
        /// disposed below.
        /// </summary>
        public override void DisposeEntity()
        {
            Kill();
            base.DisposeEntity();
            monitorSound.Stop(true);
            monitorStartingSound.Dispose();
        }

        /// <summary>
        /// Does nothing if this block already shows text. Otherwise it kills the block currently
        /// showing, which clears the shared slot, and only then claims the slot and shows page 0.
        /// </summary>
        public void ShowInfoText(PlayerEntity player)
        {
            if (InfoVisible)
            {
                return;
            }

            if (currentlyShowingEntity != null)
            {
                currentlyShowingEntity.Kill();
            }

            currentPlayer = player;
            currentInfoIndex = 0;
            SetOverlays(currentInfoIndex);
            currentlyShowingEntity = this;
        }

        public void HideInfoText()
        {
            Debug.Assert(InfoVisible);

            currentPlayer = null;
            currentlyShowingEntity = null;
            displayState = DisplayState.QUESTIONMARK;
            // Shows the last page again with FINAL_FADE_OUT_TTL instead of the default -1. From
            // UpdateVisualization this is reached with currentInfoIndex equal to infoText.Length,
            // so index - 1 is the last page.
            SetOverlays(currentInfoIndex - 1, FINAL_FADE_OUT_TTL);
            earliestNextAllowedMessage = DateTime.Now.AddSeconds(COOLDOWN_AFTER_DISAPPEAR);
            GameManager.SoundManager.QuickStartGeneral3DCue(ProjectFluid.Sounds.SoundManager.GeneralSound.ComputerOff, Position, Forward, Up);
            // If the player is still looking, the countdown is held off until the gaze leaves, so
            // the text does not reopen at once.
            if (lookingAt)
            {
                stillLookingAtAfterClose = true;
            }
        }

        /// <summary>
        /// Draws the shadow through the SolidBumpMapped geometry path, so the monitor, the display
        /// and the socket all cast shadows.
        /// </summary>
        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            defaultEffect.Parameters["W"].SetValue(Transform);

            EffectPass effectpass = defaultEffect.CurrentTechnique.Passes[0];
            effectpass.Apply();
            DrawGeometry((int)GameRenderStages.SolidBumpMapped, effectpass);
        }

        /// <summary>
        /// In the solid and ghost stages it draws the monitor mesh, the display with its own
        /// effect, and the socket scaled and lifted under Transform. In the
        /// StandardDrawOrSrcColorScreenRT stage only the display mesh is drawn. Culling is turned
        /// off in both branches.
        /// </summary>
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            if (stage == (int)GameRenderStages.SolidBumpMapped || stage == (int)GameRenderStages.Ghost)
            {
                GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                mesh.DrawGeometry(stage, pass);

                var displayEffect = BeginDrawDisplay(stage);
                displayEffect.CurrentTechnique.Passes[0].Apply();
                meshDisplay.DrawGeometry(stage, pass);

                var passSocket = socketMesh.OnBeginDraw(stage, Matrix.CreateScale(0.9f, LOOKING_AT_TIME_BEFORE_TRIGGER, 0.9f) 
                    * Matrix.CreateTranslation(0.05f, OFFSET, 0.05f)
                    * Transform).CurrentTechnique.Passes[0];
                passSocket.Apply();
                socketMesh.DrawGeometry(stage, passSocket);
            }
            else if (stage == (int)GameRenderStages.StandardDrawOrSrcColorScreenRT)
            {
                GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                meshDisplay.DrawGeometry(stage, pass);
            }
        }

        /// <summary>
        /// Selects the display technique per stage; only the StandardDrawOrSrcColorScreenRT stage
        /// depends on displayState. Progress example: a lookingAtThreshold of 0.65 gives 0, 0.325
        /// gives 0.5 and 0 gives 1.
        /// </summary>
        private Effect BeginDrawDisplay(int stage)
        {
            Effect effect = effectDisplay;

            if (stage == (int)GameRenderStages.Ghost)
            {
                effect.CurrentTechnique = effect.Techniques["Technique_ZPre"];
            }
            else if (stage == (int)GameRenderStages.SolidBumpMapped)
            {
                effect.CurrentTechnique = effect.Techniques["Technique_High"];
            }
            else if (stage == (int)GameRenderStages.StandardDrawOrSrcColorScreenRT)
            {
                switch (displayState)
                {
                    case DisplayState.CODE:
                        effect.CurrentTechnique = effect.Techniques["Technique_EmissiveCode"];
                        effect.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref codeMap, codeMapName));
                        break;
                    case DisplayState.PROGRESSBAR:
                        effect.CurrentTechnique = effect.Techniques["Technique_EmissiveProgressBar"];
                        effect.Parameters["PROGRESS_VALUE"].SetValue(1.0f - lookingAtThreshold / LOOKING_AT_TIME_BEFORE_TRIGGER);
                        break;
                    case DisplayState.QUESTIONMARK:
                        effect.CurrentTechnique = effect.Techniques["Technique_EmissiveQuestionMark"];
                        effect.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref questionMarkMap, questionMarkMapName));
                        break;
                }
            }

            // Uses the displayTransform from the most recent Ghost stage. If Ghost has not been
            // drawn since the camera moved, the previous transform is used.
            EffectParameters.SetupStandardEffectParameters(effect, displayTransform);

            return effect;
        }

        protected override Effect OnBeginDraw(int stage)
        {
            if (stage == (int)GameRenderStages.Ghost)
            {
                // The two cross products with UnitY turn the normalized direction (x, y, z) into
                // (-x, 0, -z), the horizontal direction from the camera towards the block. The
                // display is therefore turned only around the vertical axis.
                Vector3 eye = GameManager.Camera.Position - Center;
                eye.Normalize();
                Vector3 right = Vector3.Cross(eye, Vector3.UnitY);
                eye = Vector3.Cross(right, Vector3.UnitY);
                var randlerotation = Matrix.CreateRotationY(monitorRot);
                
                // Applies the camera-based orientation first, then the monitorRot turn, then the
                // fixed scale and offset, and finally the entity Transform.
                var mat = Matrix.CreateWorld(Vector3.Zero, eye, Vector3.Up) * randlerotation;
                displayTransform = mat * fixedMeshOrientation * Transform;
                oldEye = eye;
            }

            // The monitor mesh also gets displayTransform, so it turns together with the display.
            // Stages other than the three in ActiveRenderStages return null.
            if (stage == (int)GameRenderStages.SolidBumpMapped || stage == (int)GameRenderStages.Ghost)
            {
                Effect meshEffect = mesh.OnBeginDraw(stage);
                EffectParameters.SetupStandardEffectParameters(meshEffect, displayTransform);
                return meshEffect;
            }
            else if(stage == (int)GameRenderStages.StandardDrawOrSrcColorScreenRT)
            {
                return BeginDrawDisplay(stage);
            }

            return null;
        }

        /// <summary>
        /// While text is shown, a player death kills the text at once. Otherwise a fresh action
        /// press advances one page with a click and hides the text after the last page. Example
        /// with 3 pages: presses move the index 0→1→2, and the third press makes it 3, which hides
        /// the text.
        /// </summary>
        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);
            mesh.Update(deltaSecs);
            socketMesh.Update(deltaSecs);
            if (InfoVisible)
            {
                if (currentPlayer.HealthController.DeathSignaled)
                {
                    Kill();
                }
                else if (GameManager.InputManager.KeyDown_PlayerAction)
                {
                    if (!continueKeyDown)
                    {
                        continueKeyDown = true;
                        currentInfoIndex++;
                        GameManager.SoundManager.QuickStartGeneral3DCue(ProjectFluid.Sounds.SoundManager.GeneralSound.ComputerClick, Position, Forward, Up);

                        if (currentInfoIndex >= infoText.Length)
                        {
                            HideInfoText();
                        }
                        else
                        {
                            SetOverlays(currentInfoIndex);
                        }
                    }
                }
                else
                {
                    continueKeyDown = false;
                }
            }
        }

        /// <summary>
        /// Gaze handling runs only after the shared cooldown. While the gaze holds,
        /// lookingAtThreshold drops by deltaSecs. With 0.2 s frames, 0.65 falls to 0.45, 0.25, 0.05
        /// and -0.15, so the text opens on the fourth looking frame. Losing the gaze resets the
        /// countdown. If the starting sound had begun, it is replaced and the display returns to
        /// the question mark unless text is shown.
        /// </summary>
        public override void UpdateState(float deltaSecs)
        {
            base.UpdateState(deltaSecs);
            DateTime now = DateTime.Now;

            if (now > earliestNextAllowedMessage)
            {
                lookingAt = PlayerLooksAtMonitor();
                // Once the gaze leaves after a close, the block may trigger again.
                stillLookingAtAfterClose = stillLookingAtAfterClose && lookingAt;
                if (lookingAt && !stillLookingAtAfterClose)
                {
                    lookingAtThreshold = Math.Max(-1, lookingAtThreshold - deltaSecs);
                    // The starting sound and the progress bar begin once per gaze, and not on the
                    // block whose text is already on screen.
                    if (!monitorStartingSound.IsStarted && currentlyShowingEntity != this)
                    {
                        monitorStartingSound.Start();
                        displayState = DisplayState.PROGRESSBAR;
                    }
                }
                else
                {
                    lookingAtThreshold = LOOKING_AT_TIME_BEFORE_TRIGGER;
                    if (monitorStartingSound.IsStarted)
                    {
                        monitorStartingSound.Stop(true);
                        monitorStartingSound.Dispose();
                        monitorStartingSound = startSound();
                        if (!InfoVisible)
                        {
                            displayState = DisplayState.QUESTIONMARK;
                        }
                    }
                }

                // The threshold stays negative while the player keeps looking, so this runs every
                // frame; ShowInfoText returns early while the text is visible.
                if (lookingAtThreshold < 0)
                {
                    displayState = DisplayState.CODE;

                    ShowInfoText(GameManager.Scene.CurrentPlayer);
                }
            }

            // Outside INGAME the overlays are removed. Back in INGAME they are set again every
            // frame while text is shown, which also restores them.
            if (!(GameManager.CurrentGameState == GameState.INGAME)) {
                HideOverlays();
            }
            else if (InfoVisible) {
                SetOverlays(currentInfoIndex);
            }

            // While the player looks or text is shown, the angle eases back to 0 at
            // SCAN_CENTER_PLAYER rad/s. The sweep phase restarts at 0, so the next idle sweep
            // starts from the centre. Example: a monitorRot of 0.5 with 0.1 s frames goes to 0.3,
            // then 0.1, then 0.
            bool lookingOrShowing = InfoVisible || lookingAt || lookingAtThreshold < 0;
            if (lookingOrShowing)
            {
                // Rotate Monitor towards the player
                if (monitorRot < 0)
                {
                    monitorRot = Math.Min(MathHelper.TwoPi, monitorRot + deltaSecs * SCAN_CENTER_PLAYER);
                    monitorRotBase = 0;
                }
                else
                {
                    monitorRot = Math.Max(0, monitorRot - deltaSecs * SCAN_CENTER_PLAYER);
                    monitorRotBase = 0;
                }
            }
            else
            {
                // Example: after about 1.96 s of idling from 0, monitorRotBase is π/2 and the
                // angle is π/4.
                monitorRotBase = (monitorRotBase + deltaSecs * SCAN_ROT_SPEED) % (MathHelper.TwoPi);
                monitorRot = (float)Math.Sin(monitorRotBase) * SCAN_ROT_ANGLE;
            }
        }

        /// <summary>
        /// 
        /// Checks if the player looks at the monitor. However this function 
        /// effiency can be improved...
        /// 
        /// </summary>
        /// <returns>true if yes</returns>
        private bool PlayerLooksAtMonitor()
        {
            Debug.Assert(GameManager.Scene.CurrentPlayer != null);
            if ((this.Center - GameManager.Scene.CurrentPlayer.Position).Length() > TRIGGER_DISTANCE)
                return false;

            Ray ray = new Ray(GameManager.Scene.CurrentPlayer.EyePosition, GameManager.Scene.CurrentPlayer.LookDir);
            return ray.Intersects(monitorBoundingBox) != null;
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);
        }

        /// <summary>
        /// indexToDisplay must lie in 0..infoText.Length - 1, so a block with no texts fails on its
        /// first show. The overlay also receives the page index and the last index.
        /// </summary>
        private void SetOverlays(int indexToDisplay, float ttl = -1)
        {
            OverlayManager om = GameManager.OverlayManager;
            var fontInfo = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayInfoText");
            var fontTiny = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayTiny");
            om.Set(OVERLAY_KEY, new InfoTextOverlay(infoText[indexToDisplay],
                new Vector2(0.05f, 0.83f), new Color(1.0f, 1.0f, 1.0f, 1.0f),
                 indexToDisplay, infoText.Length - 1, fontInfo, ttl));
        }

        private void HideOverlays()
        {
            OverlayManager om = GameManager.OverlayManager;
            om.Set(OVERLAY_KEY, null);
            om.Set(OVERLAY_CONTINUE_INFO_KEY, null);
        }

        /// <summary>
        /// Unlike HideInfoText, this removes the overlays at once, with no fade, cooldown, sound or
        /// display state change.
        /// </summary>
        private void Kill()
        {
            currentPlayer = null;
            HideOverlays();
            currentlyShowingEntity = null;
            // Like UpdateState, swaps in a fresh emitter after stopping and disposing the
            // starting sound.
            if (monitorStartingSound.IsStarted)
            {
                monitorStartingSound.Stop(true);
                monitorStartingSound.Dispose();
                monitorStartingSound = startSound();
            }
        }

        #region Logic-State handling

        /// <summary>
        /// The one float state is monitorRot. SaveLogicStates stores it and SetLogicStates blends
        /// it back between two saved frames by frame2Weight.
        /// </summary>
        protected override short GetFloatLogicStateCount()
        {
            return 1;
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
            floatStates[floatOffset] = monitorRot;
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
            monitorRot = Entity.Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
        }

        /// <summary>
        /// Decoded form of the observation data written by WriteObservStats.
        /// </summary>
        public class InfoBlockDetailedStats : EntityDetailedStats
        {
            public readonly DisplayState State;
            public readonly int CurrentInfoIndex;

            public override EntityType EntType
            {
                get
                {
                    return EntityType.Info;
                }
            }

            public InfoBlockDetailedStats(DisplayState state, int currentInfoIndex)
            {
                State = state;
                CurrentInfoIndex = currentInfoIndex;
            }
        }

        public override bool DetailedStatsObserve
        {
            get { return true; }
        }

        /// <summary>
        /// Writes the display state as one byte and, only in the CODE state, the page index as an
        /// int. ReadInfoblockObserveStats mirrors this layout, so both must change together.
        /// </summary>
        public override void WriteObservStats(QUARAREN.StreamOperator stream)
        {
            stream.WriteByte((byte)displayState);
            if (displayState == DisplayState.CODE)
            {
                stream.Write(currentInfoIndex);
            }
        }

        public static InfoBlockDetailedStats ReadInfoblockObserveStats(QUARAREN.StreamOperator stream)
        {
            DisplayState state = (DisplayState)stream.ReadByte();
            if (state == DisplayState.CODE)
            {
                return new InfoBlockDetailedStats(state, stream.ReadInt32());
            }
            // States other than CODE carry no index in the stream and report page 0.
            return new InfoBlockDetailedStats(state, 0);
        }

        #endregion
    }
}
