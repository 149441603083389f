/*
 * Drives a fluid thrower that holds one fluid entity as its only child, grows restless as the
 * current player comes near and finally flings that fluid at the player. UpdateVisualization,
 * which runs only while the thrower is shown and not Dead, derives a smoothed nervosity from the
 * player's distance, holds and grows the fluid, picks render stages and tunes three looping
 * sounds. UpdateState reads that nervosity to shake Position toward the player and to move a
 * three-state machine from Sleeping through a two-second PrepareThrow to Dead, where DoThrowAction
 * launches the child. OnBeginDraw and DrawGeometry render a shared sphere mesh, and
 * SaveLogicStates and SetLogicStates store and restore state, timer and nervosity so playback can
 * go back in time, even reviving a thrower after it threw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Sounds;

namespace ProjectFluid
{
    /// <summary>
    /// Contains a Acid- or LavaFluidEntity. It shoots it in a straight line with a constant speed at a player near him.
    /// The nearer the player is, the more the Entity begins to shake and vibrate, until it finally throws the fluid.
    /// </summary>
    public class FluidThrowEntity : OrientedEntity, IDynBodyEntity, IMagicChainTarget
    {
        /// <summary>
        /// Builds the thrower centred in its block cell and creates the held fluid at 0.6 of the
        /// tile's FluidScale. The held fluid's size is then grown back to the full scale during
        /// PrepareThrow. Throws if the tile's ThrowType is none of the four known kinds.
        /// </summary>
        public FluidThrowEntity(Vector3 pos, FluidScene scene, short blockID, FluidThrowTile _creatingTile, int _LevelStatisticsID, bool _LevelStatisticsIgnore)
            : base(pos + new Vector3(0.5f, 0.5f, 0.5f), scene, GameManager.EffectManager.Get("Magic"), 1.0f, null, -1, blockID)
        {
            DrawOrder = DRAWORDER;
            ActiveRenderStages = 0;
            creatingTile = _creatingTile;
            this.LevelStatisticsID = _LevelStatisticsID;
            this.LevelStatisticsIgnore = _LevelStatisticsIgnore;

            // The shake offsets in CalcNervosityPos and the decay in UpdateState are measured from
            // this resting point, so it must hold the centred position before anything moves the
            // entity.
            NervosityBasePos = Position;
            
            float effScale = creatingTile.FluidScale * FLUID_SCALE_FACTOR_SLEEP;
            // colorIndex selects the entry in LIGHT_COLOR, LIGHTNING_COLOR and DIFFUSE_COLOR, in
            // the order Water 0, Acid 1, Stone 2, Lava 3. Water and Acid hold an AcidFluidEntity
            // and Stone and Lava a LavaFluidEntity. The fifth argument is 0 for Water and Stone
            // and 1 for Acid and Lava.
            switch (_creatingTile.ThrowType)
            {
                default:
                    throw new Exception("Unsupprted FluidThrowType");
                case FluidThrowType.Water:
                    colorIndex = 0;
                    ThrowActionEntity = new AcidFluidEntity(Position, scene, effScale, false, 0.0f, false, false, true);
                    break;
                case FluidThrowType.Acid:
                    colorIndex = 1;
                    ThrowActionEntity = new AcidFluidEntity(Position, scene, effScale, false, 1.0f, false, false, true);
                    break;
                case FluidThrowType.Stone:
                    colorIndex = 2;
                    ThrowActionEntity = new LavaFluidEntity(Position, scene, effScale, false, 0.0f, false, false, true);
                    break;
                case FluidThrowType.Lava:
                    colorIndex = 3;
                    ThrowActionEntity = new LavaFluidEntity(Position, scene, effScale, false, 1.0f, false, false, true);
                    break;
            }
            // Returned by GetChildrenEntities, so the held fluid is handled as this entity's only
            // child.
            childEntities = new Entity[] { ThrowActionEntity };

            connEffect = GameManager.EffectManager.Get("MagicString");
            connEffect.Parameters["RANDTEX"].SetValue(
                GameManager.TextureManager.LoadNoAsync<Texture2D>("random_normals", null));

            // meshes is static and shared by every thrower, so only the first instance allocates
            // it. CreateSphere fills it later.
            if (meshes == null)
            {
                meshes = new Model[GameManager.GameGraphics.FluidMeshMaximumQualityLevel+1];
                
            }
            Scale = (creatingTile.FluidScale);

            // UpdateBB has to run after Scale is set, because the box takes its side length from
            // the scale.
            UpdateBB();
            dirtyTransform = true;
            timeSinceNervosityBegin = -1.0f;
            show = true;

            // Thunder and PrepareThrow are registered muted and are only made audible by the
            // prepare logic. Sparks gets its volume here but is started only in InitializeEntity.
            sound_Thunder = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.BuildBlockFragmenting,
                                                                        Position, Forward, Up);
            GameManager.SoundManager.AddSound(sound_Thunder);
            // randomPitch lies in (-0.1, 0.1]. Each instance draws its own, so nearby throwers do
            // not sound identical.
            sound_Thunder.Pitch = -0.5f + randomPitch;
            sound_Thunder.Volume = 0.0f;

            sound_PrepareThrow = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.BuildBlockFragmenting,
                                                                        Position, Forward, Up);
            GameManager.SoundManager.AddSound(sound_PrepareThrow);
            sound_PrepareThrow.Pitch = 0.0f;
            sound_PrepareThrow.Volume = 0.0f;

            sound_Sparks = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.MagicThrowerNervous,
                                                                        Position, Forward, Up);
            GameManager.SoundManager.AddSound(sound_Sparks);
            sound_Sparks.Pitch = -0.70f + randomPitch;
            sound_Sparks.Volume = 0.96f;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // The sparks loop runs from initialization until DisposeEntity stops it.
            // UpdateVisualization also stops it while the thrower is hidden or Dead and restarts
            // it once it is shown again.
            sound_Sparks.Start();
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
        }

        public override void DisposePhysics()
        {
            base.DisposePhysics();
        }

        public override Entity[] GetChildrenEntities()
        {
            return childEntities;
        }

        public override void DisposeEntity()
        {
            base.DisposeEntity();

            sound_Sparks.Stop(true);
        }

        /// <summary>
        /// Fire-and-forget spark cue at the thrower's position. It does not touch the three stored
        /// emitters.
        /// </summary>
        public void QuickplaySparkSound(float strength = 1.0f, float pitch = 0.0f)
        {
            GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.ElectSpark, Position, Forward, Up, strength, pitch);
        }

        /// <summary>
        /// Shows or hides the throw mechanism.
        /// </summary>
        public void Show(bool doit)
        {
            show = doit;
        }

        public const int DRAWORDER = 1112;
        
        public const float LIGHT_INTENSITY = 2.0f;
        public const float LIGHT_RANGE = 10.0f;
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0.0f, 0.3f, 0.1f);

        /// <summary>
        /// Indexed by GameManager.GameGraphics.FluidMeshQualityLevel in DrawGeometry. CreateSphere
        /// loads slots 0 to 2.
        /// </summary>
        protected static Model[] meshes = null;
        protected static Model cubeMesh = null;

        private readonly FluidThrowTile creatingTile;
        /// <summary>
        /// Index 0 to 3 into the colour tables, set once in the constructor from the throw type.
        /// </summary>
        private int colorIndex;

        protected override EntityType _type { get { return EntityType.FluidThrowEntity; } }

        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return true; } }
        protected override bool _causesCollisions { get { return false; } }

        /// <summary>
        /// Chain target overridable variables
        /// </summary>
        public Vector3 MagicColor
        {
            // Used as the particle tint for both the prepare and the throw effects.
            get { return DIFFUSE_COLOR[colorIndex]; }
        }

        public static Vector3[] LIGHT_COLOR = new Vector3[]{
            new Vector3(0.25f, 0.25f, 0.9f),
            new Vector3(0.6f, 0.7f, 0),
            new Vector3(1f, 1f, 1f) * 0.5f,
            new Vector3(1f, 0.2f, 0) * 0.9f
        };

        public static Vector3[] LIGHTNING_COLOR = new Vector3[]{
            new Vector3(0.5f, 0.5f, 2.0f),
            new Vector3(1.2f, 1.5f, 0.2f),
            new Vector3(1f, 1f, 1f) * 0.8f,
            new Vector3(2f, 0.7f, 0.2f)
        };

        public static Vector3[] DIFFUSE_COLOR = new Vector3[]{
            new Vector3(0.2f, 0.2f, 0.8f),
            new Vector3(0.9f, 1f, 0),
            new Vector3(1f, 1f, 1f) * 0.4f,
            new Vector3(1f, 0.2f, 0) * 0.9f
        };

        private static float EXTRA_COLOR_SCALE = 1.1f;

        public bool dirtyTransform { get; private set; }

        private float nervosity = 0.0f;
        private float absTime = 0.0f;

        public float ExtraSoundPitch = 0.0f;
        /// <summary>
        /// 0.1 minus 0.2 times a value in [0, 1) gives a per-instance offset in (-0.1, 0.1], added
        /// to the thunder and sparks pitch.
        /// </summary>
        private readonly float randomPitch = 0.1f - 0.2f * (float)GameManager.rand.NextDouble();

        // frequency for nervosity = nervoffset + time*(1 + mu*nervosity),
        // so we adjust nervoffset when the nervosity changes
        private float nervOffset = 0;

        /// <summary>
        /// Above this nervosity the entity starts shaking. At or above NERVOSITY_THROW_TRESHOLD a
        /// sleeping thrower begins its throw.
        /// </summary>
        public const float NERVOSITY_TRESHOLD = 0.06f;
        public const float NERVOSITY_THROW_TRESHOLD = 0.4f;
        public const float NERVOSITY_MOVE_SPEED = 3.0f;
        public const float NERVOSITY_MOVE_DISTANCE = 0.3f;
        public const float NERVOSITY_THROW_MOVE_SPEED = 10.0f;
        public const float NERVOSITY_THROW_MOVE_DISTANCE = 0.5f;
        public const float NERVOSITY_FREQUENCY_SCALE = 4.0f;
        public const float NERVOSITY_AMPLITUDE_SCALE = 0.2f;

        public const float BASE_INNER_SCALE = 0.8f;

        private const float SPHERE_ALPHA_FACTOR = 0.4f;
        /// <summary>
        /// Resting position set once in the constructor. Every shake offset is added to it rather
        /// than to the current Position.
        /// </summary>
        public Vector3 NervosityBasePos;

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }
        
        /// <summary>
        /// Axis-aligned cube of side scale centred on the position at the time of the call. The
        /// only call shown is in the constructor.
        /// </summary>
        private void UpdateBB()
        {
            boundingBox = new BoundingBox(_pos - new Vector3(scale / 2.0f),
                                          _pos + new Vector3(scale/2.0f));
        }
        
        /// <summary>
        /// Rebuilds the matrix whenever dirtyTransform is set, which the constructor does.
        /// </summary>
        public override Matrix Transform
        {
            get
            {
                if (dirtyTransform)
                {
                    UpdateTransform();
                }
                return transform;
            }
        }

        public Matrix transform;
        private BoundingBox boundingBox;

        public override Vector3 Center
        {
            get { return Position; }
        }

        private const float soundNervRange = 21f, soundNervAttDist = 3f, soundNervFactor = 0.9f;

        /// <summary>
        /// Copies the orientation, multiplies each of its nine rotation entries by Scale, then
        /// writes Position into the translation row. The result is the world matrix passed to the
        /// effect in OnBeginDraw.
        /// </summary>
        public void UpdateTransform()
        {
            transform = orient;
            float s = Scale;

            transform.M11 *= s; transform.M12 *= s; transform.M13 *= s;
            transform.M21 *= s; transform.M22 *= s; transform.M23 *= s;
            transform.M31 *= s; transform.M32 *= s; transform.M33 *= s;
            Vector3 pos = Position;
            transform.M41 = pos.X; transform.M42 = pos.Y; transform.M43 = pos.Z;
        }

        /// <summary>
        /// Writes the scale field directly, so unlike the constructor it does not refresh the
        /// bounding box.
        /// </summary>
        public void SetScale(float f)
        {
            scale = f;
        }

        public float Nervosity
        {
            get { return nervosity; }
        }

        public const float MAX_PLAYER_DISTANCE = 6.0f; // in m
        public const float MAX_PLAYER_DISTANCE_SQR = MAX_PLAYER_DISTANCE * MAX_PLAYER_DISTANCE;

        public const float TIME_BEFORE_ATTACK = 2.0f;
        public const float ATTACK_TIME = 2.0f;
        public const float PULLOUT_TIME = 2.0f;
        public const float FREEPREPARE_TIME = 1.0f;
        public const float FOLLOWWAIT_TIME = 1.0f;
        public const float MAKESTATIC_TIME = 2.0f;
        public const float PUSHING_UP_TIME = 2.0f;
        public const float PUSHING_IN_TIME = 2.0f;
        public const float DYING_TIME = 0.5f;
        public const float PREPARE_THROW_TIME = 2.0f;

        /// <summary>
        /// Sleeping waits for the player, PrepareThrow counts throwStateTTL down from
        /// PREPARE_THROW_TIME, and Dead has thrown. Only SetLogicStates leaves Dead.
        /// </summary>
        private enum FluidThrowState
        {
            Sleeping,
            PrepareThrow,
            Dead
        };
        /// <summary>
        /// Seconds left in the current state. It starts at -1 and is clamped to 0 on the first
        /// tick.
        /// </summary>
        private float throwStateTTL = -1.0f;
        /// <summary>
        /// Ramps from 0 to 1 over one second of continuous nervosity. It scales the phase of the
        /// sleeping shake so the motion starts slowly.
        /// </summary>
        private float nervosityAccel = 0.0f;

        private FluidThrowState throwState = FluidThrowState.Sleeping;
        public readonly FluidEntity ThrowActionEntity;
        /// <summary>
        /// Exposed to the scene through GetChildrenEntities and holds only ThrowActionEntity.
        /// </summary>
        public Entity[] childEntities;

        public readonly int LevelStatisticsID;
        public readonly bool LevelStatisticsIgnore;

        public enum FluidThrowType
        {
            Water = 2,
            Acid = 3,
            Stone = 4,
            Lava = 5
        };

        public const float FLUID_SCALE_FACTOR_SLEEP = 0.6f;

        /// <summary>
        /// Counts the timer down, never below 0. When PrepareThrow runs out, it stops the pulsing
        /// sound, moves to Dead, plays the throw effects with mini fluids and launches the fluid.
        /// Setting Dead first makes the next UpdateState return before reaching this method again.
        /// </summary>
        private void UpdateStateMachine(float f)
        {
            throwStateTTL = Math.Max(0, throwStateTTL - f);

            switch (throwState)
            {
                case FluidThrowState.Sleeping:
                    // do nothing
                    break;
                case FluidThrowState.PrepareThrow:
                    if (throwStateTTL <= 0)
                    {
                        sound_PrepareThrow.Stop(true);

                        throwState = FluidThrowState.Dead;
                        PlayThrowEffects(true);
                        DoThrowAction();
                    }
                    break;
                case FluidThrowState.Dead:
                    // well. can't revive.
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false);
                    break;
            }
        }

        /// <summary>
        /// Plays the throw particles and two 3D cues whose pitch is shifted by type. For example
        /// Stone plays both cues at -0.4. throwMinifluids is false on the resurrect path in
        /// SetLogicStates, so a rewind replays sound and particles without spawning fragments.
        /// </summary>
        private void PlayThrowEffects(bool throwMinifluids)
        {
            GameManager.ParticleManager.QuickPlayParticles(GameManager.ParticleManager.CreateThrowAction(MagicColor, this, ZoneBits), NERVOSITY_AMPLITUDE_SCALE, false, 2.0f);

            bool lava; // make sound lower if so
            float throwSoundOffset;
            float minifluidFactor;

            switch (creatingTile.ThrowType)
            {
                // lava chooses the pool the mini fluids come from. minifluidFactor is 1 for Lava
                // and Acid and 0 for Water and Stone, and it raises both the fragment speed and
                // the factor passed to the pool.
                case FluidThrowType.Lava:
                    lava = true;
                    throwSoundOffset = -0.3f;
                    minifluidFactor = 1;
                    break;
                case FluidThrowType.Acid:
                    lava = false;
                    throwSoundOffset = 0;
                    minifluidFactor = 1;
                    break;
                case FluidThrowType.Water:
                    lava = false;
                    throwSoundOffset = 0.1f;
                    minifluidFactor = 0;
                    break;
                case FluidThrowType.Stone:
                    lava = true;
                    throwSoundOffset = -0.4f;
                    minifluidFactor = 0;
                    break;
                default:
                    lava = false;
                    throwSoundOffset = 0;
                    minifluidFactor = 0;
                    break;
            }

            GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.BuildBlockDetonation, Position, Forward, Up,
                                                            1.0f, throwSoundOffset);
            GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.Magic_Explode, Position, Forward, Up,
                                                            1.0f, throwSoundOffset);

            if (throwMinifluids)
            {
                // Ten fragments per throw. Each call may spawn nothing, either when the zone is
                // invisible or when the pool has no free entry.
                for (int i = 0; i < 10; i++)
                {
                    SpawnMiniFluid(lava, minifluidFactor);
                }
            }
        }

        /// <summary>
        /// Spawns one short-lived fragment from the lava or acid mini-fluid pool, with a random
        /// velocity direction and a random facing whose Y component is never negative. It skips the
        /// spawn when the entity has zone bits and none of them are currently visible. Zero zone
        /// bits always spawn.
        /// </summary>
        protected void SpawnMiniFluid(bool lava, float factor)
        {
            if (ZoneBits != 0 && ((ZoneBits & GameManager.Scene.VisibleZoneBits) == 0)) return;
            Vector3 randVel = new Vector3((float)rand.NextDouble() - 0.5f,
                                          (float)rand.NextDouble() - 0.5f,
                                          (float)rand.NextDouble() - 0.5f);
            randVel.Normalize();
            // The magnitude is (2.2 + factor) * 2.5. That gives 5.5 for Water and Stone and 8 for
            // Acid and Lava.
            randVel *= 2.2f + factor;
            randVel *= 2.5f;
            Vector3 randDir = new Vector3((float)rand.NextDouble() - 0.5f, (float)rand.NextDouble(), (float)rand.NextDouble() - 0.5f);
            randDir.Normalize();
            FluidEntity fEnt = (lava ? scene.LavaMiniFluidPool : scene.AcidMiniFluidPool).GetFreeMiniFluid(Position, randDir, Scale, randVel, factor);
            // GetFreeMiniFluid can return null, so the fragment settings are applied only to a
            // returned entity.
            if (fEnt != null)
            {
                fEnt.IsMiniFluid = true;
                fEnt.miniFluidTTL = 10.0f;
                fEnt.Scale = (lava) ? 0.03f : 0.04f; 
                fEnt.DoNotBatchEffectLight = true;
            }
        }

        /// <summary>
        /// Restores the held fluid to the tile's full scale and launches it from Center with a
        /// velocity of length 10 aimed at the player's centre at this moment. If there is no
        /// current player, nothing is launched even though the state is already Dead.
        /// </summary>
        private void DoThrowAction()
        {
            if (ThrowActionEntity != null)
            {
                if (scene.CurrentPlayer != null)
                {
                    Vector3 dir = Vector3.Normalize(scene.CurrentPlayer.Center - Center) * 10.0f;
                    ThrowActionEntity.Scale = creatingTile.FluidScale;
                    ThrowActionEntity.StartThrowFluid(Center, dir);

                    // Lava throwers count toward level statistics only if this ID is listed as
                    // triggerable and has not yet been recorded. Each thrower is therefore counted
                    // at most once per recording.
                    if (creatingTile.ThrowType == FluidThrowType.Lava &&
                        !LevelStatisticsIgnore && scene.LevelStatsMgr.BestPossibleStatistics.TriggerableLavaThrowers.Contains(LevelStatisticsID) &&
                        !scene.LevelStatsMgr.RecordingStatistics.TriggeredLavaThrowers.Contains(LevelStatisticsID))
                    {
                        scene.LevelStatsMgr.OnLavathrowerTriggered(LevelStatisticsID);
                        scene.OnLavashotTrigger();
                    }
                }
            }
        }

        private bool show;
        private float timeSinceNervosityBegin;

        private SoundEmitter sound_Sparks;
        private SoundEmitter sound_Thunder;
        private SoundEmitter sound_PrepareThrow;

        private Effect connEffect;
        /// <summary>
        /// Sent as CENTER_UV in the refraction stages.
        /// </summary>
        private Vector3 UVCenterEffectParam;

        /// <summary>
        /// Per-frame visual update. Hidden or Dead throwers only stop the sparks loop. Visible ones
        /// refresh nervosity, hold and grow the fluid, choose render stages, load meshes and drive
        /// the sounds.
        /// </summary>
        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);

            // absTime only grows, so the nervosity sine phase keeps advancing even when a negative
            // deltaSec is passed in.
            deltaSec = Math.Abs(deltaSec);

            if ((!show) || (throwState == FluidThrowState.Dead))
            {
                if (sound_Sparks.IsStarted)
                {
                    sound_Sparks.Stop(true);
                }
            }
            else
            {
                if (throwState != FluidThrowState.Dead && ThrowActionEntity != null)
                {
                    ThrowActionEntity.UpdateSphereParticles();
                }

                PlayerEntity player = GameManager.Scene.CurrentPlayer;

                if (player != null)
                {
                    UpdateNervosity(player);
                }

                // Keeps the held fluid at the shaking entity's position with no velocity until the
                // throw sets it free.
                if (throwState == FluidThrowState.Sleeping || throwState == FluidThrowState.PrepareThrow)
                {
                    ThrowActionEntity.SetBodyPosVel(Position, Vector3.Zero);
                }

                if (throwState == FluidThrowState.PrepareThrow)
                {
                    // Goes from 0 to 1 as the two-second timer runs out. At TTL 1 it is 0.5, which
                    // gives a scale factor of 0.6 + 0.5 * 0.4 = 0.8 of FluidScale.
                    float frac = (2.0f - Math.Max(0, throwStateTTL)) / 2.0f;

                    float preThrowScale = FLUID_SCALE_FACTOR_SLEEP + frac * (1.0f - FLUID_SCALE_FACTOR_SLEEP);
                    ThrowActionEntity.Scale = creatingTile.FluidScale * Math.Max(0.0f, Math.Min(1.0f, preThrowScale));
                }

                absTime += deltaSec;
                // Fills the shared mesh slots before any draw, because DrawGeometry indexes them
                // without a check.
                CreateSphere();
                switch (GameManager.GameGraphics.FluidQualityLevel)
                {
                    // LOW
                    case 0:
                        ActiveRenderStages = Renderer.RS_EMISSIVE;
                        break;
                    // MEDIUM
                    case 1:
                        ActiveRenderStages = Renderer.RS_ALPHA_BLEND_POST_FOG;
                        break;
                    // HIGH, ULTRA
                    default:
                        ActiveRenderStages = Renderer.RS_ZPRE | Renderer.RS_NORMAL_NOALBEDO | Renderer.RS_ALPHA_BLEND_POST_FOG;
                        break;
                }
                // Refraction is added on top of the quality-based stages. Water and Acid use the
                // post-alpha-blend refraction stage and Stone and Lava the plain one.
                if (creatingTile.ThrowType == FluidThrowType.Acid || creatingTile.ThrowType == FluidThrowType.Water)
                {
                    ActiveRenderStages |= Renderer.RS_REFRACT_POST_AB;
                }
                else
                {
                    // Stone and Lava are always bright, so they always have to be drawn as extra
                    ActiveRenderStages |= Renderer.RS_REFRACT;
                }
                #region sound
                float preThrowFrac = 0f;
                if (throwState == FluidThrowState.PrepareThrow)
                {
                    if(!sound_PrepareThrow.IsStarted)
                        sound_PrepareThrow.Start();
                    // Same 0-to-1 fraction as the scale growth. It sweeps the pulsing sound's
                    // pitch from -0.5 up to 0.5.
                    preThrowFrac = ( 2.0f - Math.Max(0, throwStateTTL) ) / 2.0f;
                    sound_PrepareThrow.Pitch = -0.5f + 1.0f * preThrowFrac;
                    sound_PrepareThrow.Volume = 1;
                }
                else
                {
                    sound_Thunder.Volume = 0;
                    sound_PrepareThrow.Volume = 0;
                    if (sound_Thunder.IsStarted)
                        sound_Thunder.Stop(false);
                    if (sound_PrepareThrow.IsStarted)
                        sound_PrepareThrow.Stop(false);
                }
                if (sound_Thunder.IsStarted)
                    sound_Thunder.SetOrientation(deltaSec, Center, Forward, Up);
                if (!sound_Sparks.IsStarted)
                    sound_Sparks.Start();
                // Sparks rise in pitch with nervosity. During PrepareThrow the pitch is lowered by
                // the same fraction that raises the pulse.
                sound_Sparks.Pitch = -0.4f + Nervosity + ExtraSoundPitch + randomPitch - (throwState == FluidThrowState.PrepareThrow ? preThrowFrac : 0);
                // Outside PrepareThrow the volume is 0.9 + nervosity * 0.2, which runs from 0.9
                // when calm to 1.1 at full nervosity.
                sound_Sparks.Volume = throwState == FluidThrowState.PrepareThrow ? 1 : soundNervFactor + Nervosity*NERVOSITY_AMPLITUDE_SCALE;
                sound_Sparks.SetOrientation(deltaSec, Position, Forward, Up);
                #endregion
            }
        }

        /// <summary>
        /// Target nervosity falls linearly from 1 at the player's position to 0 at the tile's
        /// NervosityRadius. The stored value moves 10% of the way toward it each call. For example,
        /// with radius 10 and the player 4 away the target is 0.6, and from 0 the value becomes
        /// 0.06, then 0.114.
        /// </summary>
        private void UpdateNervosity(PlayerEntity player)
        {
            System.Diagnostics.Debug.Assert(player != null);

            float oldNervosity = nervosity;

            // Update Nervosity
            float deltaToPlayer = (player.Position - Position).Length();
            float newNervosity = 1.0f - (deltaToPlayer / creatingTile.NervosityRadius);
            newNervosity = Math.Max(0, Math.Min(1.0f, newNervosity));
            nervosity += ((newNervosity - nervosity) * 0.1f);

            // Update nervosity offset frequency to keep sine smooth
            // find out what the sine of the old node is
            float sin1 = SineForNervosity(oldNervosity);
            float asin1 = (float)Math.Asin(sin1);
            float t1 = FrequencyForNervosity(oldNervosity);
            float t1mod = t1 % MathHelper.TwoPi;
            // nervOffset is set to the old phase minus the new phase, each taken modulo 2π. This
            // way a change in nervosity changes the sine's speed rather than making it jump. For
            // example, at absTime 1 with offset 0, going from 0 to 0.1 gives phases 1 and 1.4 and
            // a new offset of -0.4.
            float t2 = FrequencyForNervosity(nervosity);
            float t2mod = t2 % MathHelper.TwoPi;
            nervOffset = -(t2mod - t1mod);
        }

        public void Flash()
        {
        }

        /// <summary>
        /// Only a sleeping thrower can begin. It starts the two-second prepare countdown that
        /// UpdateStateMachine ends by throwing.
        /// </summary>
        private void BeginThrowAction()
        {
            if (throwState != FluidThrowState.Sleeping)
            {
                // Already attacking!
                return;
            }
            throwState = FluidThrowState.PrepareThrow;
            throwStateTTL = PREPARE_THROW_TIME;

            PlayBeginThrowEffects();
        }

        /// <summary>
        /// The particle effect is told the prepare duration so it lasts as long as the countdown.
        /// The pulse sound restarts at its lowest pitch, which UpdateVisualization then raises.
        /// </summary>
        private void PlayBeginThrowEffects()
        {
            GameManager.ParticleManager.QuickPlayParticles(GameManager.ParticleManager.CreateThrowPrepare(MagicColor, this, ZoneBits, PREPARE_THROW_TIME), 2.0f, false, 1.0f);

            // Start pulsing sound
            sound_PrepareThrow.Volume = 1.0f;
            sound_PrepareThrow.Pitch = -0.5f;
            sound_PrepareThrow.Start();
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
        }

        private float lastDrawTime = 0;

        /// <summary>
        /// Nothing is drawn while hidden or Dead. The fluid itself, a separate child entity, draws
        /// the thrown shot.
        /// </summary>
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if ((!show) || (throwState == FluidThrowState.Dead))
            {
                return;
            }

            lastDrawTime = absTime;
            base.Draw(deltaSec, stage, ents, whoami);
        }

        /// <summary>
        /// Delivers the current light intensity.
        /// </summary>
        public float CurrentLightIntensity
        {
            get { return LIGHT_INTENSITY; }
        }

        private float SineForNervosity(float n)
        {
            return (float)Math.Sin(FrequencyForNervosity(n));
        }

        /// <summary>
        /// Phase of the shake sine. It grows with absTime at a rate from 1 at nervosity 0 to 5 at
        /// nervosity 1, shifted by nervOffset.
        /// </summary>
        private float FrequencyForNervosity(float n)
        {
            return nervOffset + absTime * (1 + NERVOSITY_FREQUENCY_SCALE * n);
        }

        /// <summary>
        /// Stays at 0.8 when calm. At nervosity 1 it swings between 0.6 and 1.0.
        /// </summary>
        public float CurrentInnerScale
        {
            get
            {
                return BASE_INNER_SCALE + (SineForNervosity(nervosity) * nervosity * NERVOSITY_AMPLITUDE_SCALE);
            }
        }

        /// <summary>
        /// Returns early once Dead, so after the throw the position no longer shakes or decays.
        /// Otherwise it advances the timer and then either shakes the entity or eases it back to
        /// rest.
        /// </summary>
        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);
            if (throwState == FluidThrowState.Dead)
            {
                return; // Ignore further modifications
            }

            UpdateStateMachine(deltaSec);

            if (nervosity > NERVOSITY_TRESHOLD)
            {
                // A negative timeSinceNervosityBegin marks that shaking has stopped. Re-entering
                // the shake restarts both the time and the ramp at 0.
                if (timeSinceNervosityBegin < 0)
                {
                    timeSinceNervosityBegin = 0;
                    nervosityAccel = 0;
                }
                else
                {
                    timeSinceNervosityBegin += deltaSec;
                    nervosityAccel = Math.Min(1.0f, nervosityAccel + deltaSec);
                }
                Position = CalcNervosityPos();

                if (nervosity >= NERVOSITY_THROW_TRESHOLD && throwState == FluidThrowState.Sleeping && ThrowActionEntity != null)
                {
                    // Begin Nervosity Action
                    BeginThrowAction();
                }
            }
            else
            {
                timeSinceNervosityBegin = -1;

                // Push movement towards base
                Position = NervosityBasePos + ((Position - NervosityBasePos) * 0.95f);
            }
        }

        /// <summary>
        /// Offset along the direction from the resting point to the player, or straight up without
        /// a player. The sleeping shake is (1 - cos) * 0.3, which lies between 0 and 0.6 and is 0
        /// when shaking begins.
        /// </summary>
        private Vector3 CalcNervosityPos()
        {
            Vector3 nervDir;

            if (scene.CurrentPlayer != null)
            {
                nervDir = Vector3.Normalize(scene.CurrentPlayer.Position - NervosityBasePos);
            }
            else
            {
                nervDir = Vector3.Up;
            }

            float moveSpeed;
            float moveDistance;
            if (throwState == FluidThrowState.PrepareThrow)
            {
                moveSpeed = NERVOSITY_MOVE_SPEED;
                moveDistance = NERVOSITY_MOVE_DISTANCE;

                // In prepare, timeFraction runs from 0 to 2 seconds while firstPhaseFraction runs
                // from 1 to -1. At timeFraction 1 the amplitude is 0.5 and the frequency 10. At 2
                // they are 0.7 and 17, so the shake widens and speeds up toward the throw.
                float timeFraction = PREPARE_THROW_TIME - Math.Max(0, throwStateTTL);
                float firstPhaseFraction = 1 - timeFraction;
                float amplitude = NERVOSITY_MOVE_DISTANCE * firstPhaseFraction + NERVOSITY_THROW_MOVE_DISTANCE * timeFraction;
                float sinusFrequency = NERVOSITY_MOVE_SPEED * firstPhaseFraction + NERVOSITY_THROW_MOVE_SPEED * timeFraction;

                return NervosityBasePos + (nervDir + nervDir * (float)Math.Sin(timeFraction * sinusFrequency)) * amplitude;
            }
            else
            {
                moveSpeed = NERVOSITY_MOVE_SPEED;
                moveDistance = NERVOSITY_MOVE_DISTANCE;
                return NervosityBasePos + (nervDir + nervDir * (float)(-Math.Cos(this.timeSinceNervosityBegin * moveSpeed * nervosityAccel))) * moveDistance;
            }
        }

        /// <summary>
        /// In the lighting stage, Water and Acid throwers register a point light in their
        /// LIGHT_COLOR and a shadow sphere of radius Scale. Stone and Lava throwers register
        /// neither. Every other stage goes through OnBeginDraw_High, and a returned effect gets the
        /// current world matrix.
        /// </summary>
        protected override Effect OnBeginDraw(int stage)
        {
            if (stage == Renderer.RS_LIGHTING)
            {
                DeferredLighting lighting = GameManager.Renderer.Lighting;
                float intensity = CurrentLightIntensity;

                Vector3 diffCol = LIGHT_COLOR[colorIndex];

                if (ThrowActionEntity != null)
                {
                    if (ThrowActionEntity is LavaFluidEntity)
                    {
                        return null; // No lights needing it
                    }
                }
                lighting.EffectLights.Set(this, LIGHT_RANGE, LIGHT_ATTENUATION, diffCol, intensity, true, true);
                lighting.ShadowRaytracer.SetSphere(new Vector4(Center, Scale));
                return null;
            }
            System.Diagnostics.Debug.Assert(GameManager.GameGraphics.FluidQualityLevel >= 2);

            Effect eff = OnBeginDraw_High(stage);
            if (eff != null)
            {
                if (dirtyTransform)
                    UpdateTransform();

                EffectParameters.SetupStandardEffectParameters(eff, ref transform);
            }

            return eff;
        }

        /// <summary>
        /// Draws nothing in the depth pre-pass. In either refraction stage it sets up a refracting
        /// alpha technique, choosing the HDR variant above HDR quality 1, tinted by DIFFUSE_COLOR.
        /// Any other stage returns null.
        /// </summary>
        private Effect OnBeginDraw_High(int stage)
        {
            if (stage == Renderer.RS_ZPRE)
            {
                return null; // only draw the transparent outer walls
            }
            else if (stage == Renderer.RS_REFRACT || stage == Renderer.RS_REFRACT_POST_AB)
            {
                // Draw normally but mix refracted color with internal color
                RenderTarget2D scene = GameManager.Renderer.SemanticTargetCache["RefractionSource"];

                effect.Parameters["ALPHA_FADE"].SetValue(SPHERE_ALPHA_FACTOR);
                effect.CurrentTechnique = effect.Techniques[GameManager.Renderer.HDRQualityLevel > 1 ? "TechniqueColorRefract_HDR_Alpha" : "TechniqueColorRefract_Alpha"];
                effect.Parameters["CENTER_UV"].SetValue(UVCenterEffectParam);
                effect.Parameters["HDR_INTENSITY_SCALE"].SetValue(GameManager.Renderer.HDRHighLuminanceScale);
                effect.Parameters["SCENETEX"].SetValue(scene);

                Vector3 diffCol = DIFFUSE_COLOR[colorIndex];

                effect.Parameters["EXTRA_SCALE"].SetValue(EXTRA_COLOR_SCALE);
                effect.Parameters["DIFFUSE"].SetValue(diffCol);
            }
            else return null;

            return effect;
        }

        /// <summary>
        /// Issues the draw directly from the first part of the first mesh, picked by the current
        /// mesh quality level, and then reports it to the renderer's draw-call count.
        /// </summary>
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            Model model = meshes[GameManager.GameGraphics.FluidMeshQualityLevel];

            // This is a tad dirty, but I can't help it: 
            // This is the only really valid way to issue a draw call for the mesh
            // No support to check it there
            var mesh = model.Meshes[0];
            ModelMeshPart mmp = mesh.MeshParts[0];

            GraphicsDevice gd = GameManager.GraphicsDevice;
            gd.SetVertexBuffer(mmp.VertexBuffer);
            gd.Indices = mmp.IndexBuffer;
            gd.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                                     mmp.VertexOffset, 0, mmp.NumVertices,
                                     mmp.StartIndex, mmp.PrimitiveCount);

            GameManager.Renderer.PushDrawCall();
        }

        /// <summary>
        /// Loads three sphere resolutions into slots 0 to 2 and an icosphere into cubeMesh. It
        /// writes into the static array, so the constructor must already have allocated it.
        /// </summary>
        protected static void CreateSphere()
        {
            meshes[0] = GameManager.GameContentManager.Load<Model>("sphere2_inv");
            meshes[1] = GameManager.GameContentManager.Load<Model>("sphere_midres_inv");
            meshes[2] = GameManager.GameContentManager.Load<Model>("sphere_highres");
            
            cubeMesh = GameManager.GameContentManager.Load<Model>("icosphere");
        }

        protected override short GetBoolLogicStateCount()
        {
            return 0;
        }

        /// <summary>
        /// One short slot for throwState and two float slots for throwStateTTL and nervosity.
        /// SetLogicStates reads the slots in the same order.
        /// </summary>
        protected override short GetShortLogicStateCount()
        {
            return 1;
        }

        protected override short GetFloatLogicStateCount()
        {
            return 2;
        }

        /// <summary>
        /// Writes state, timer and nervosity into this entity's slots, then lets the base class
        /// save its own. A failed write is logged and does not stop the base call.
        /// </summary>
        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            try
            {
                shortStates[shortOffset + 0] = (short)throwState;
                floatStates[floatOffset + 0] = throwStateTTL;
                floatStates[floatOffset + 1] = nervosity;
            }
            catch (Exception e)
            {
                GameManager.Logger.LogException(this.ToString(), "SaveLogicStates(6)", e);
            }
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        /// <summary>
        /// Restores the state from frame 1. The timer is blended between both frames only if they
        /// share a state; otherwise frame 1's timer is used. For example, frame 1 in PrepareThrow
        /// with TTL 0.1 and frame 2 Dead with TTL 0 gives 0.1, not a mix. Nervosity is always
        /// blended, and Position is recomputed from it.
        /// </summary>
        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            try
            {
                FluidThrowState f1State = (FluidThrowState)shortStates[shortOffsetF1 + 0];
                FluidThrowState f2State = (FluidThrowState)shortStates[shortOffsetF2 + 0];


                // Check first whether this state was terminated. If it was, we don't inerpolate
                // Would lead to killer bugs otherwise.
                float tempStateTTL;
                if (f1State == f2State)
                {
                    tempStateTTL = Entity.Interpolate(floatStates[floatOffsetF1 + 0], floatStates[floatOffsetF2 + 0], frame2Weight);
                }
                else
                {
                    tempStateTTL = floatStates[floatOffsetF1 + 0];
                }
                throwStateTTL = (Math.Max(tempStateTTL, 0));

                if (f1State != throwState)
                {
                    // We need to manually resurrect sometimes!!!
                    if ((throwState == FluidThrowState.Dead) && (f1State == FluidThrowState.PrepareThrow))
                    {
                        ThrowActionEntity.SleepThrowFluid();
                        PlayThrowEffects(false);
                        PlayBeginThrowEffects();

                        // Untrigger level achievement
                        if (!LevelStatisticsIgnore && scene.LevelStatsMgr.RecordingStatistics.TriggeredLavaThrowers.Contains(LevelStatisticsID))
                        {
                            scene.LevelStatsMgr.OnLavathrowerTriggeredReversed (LevelStatisticsID);
                        }
                    }
                }
                // Assigned after the resurrect check, because that check compares the old state
                // with the restored one.
                throwState = f1State;

                nervosity = Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight);

                Position = CalcNervosityPos();
            }
            catch (Exception e)
            {
                GameManager.Logger.LogException(this.ToString(), "SetLogicStates(10)", e);
            }
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
    }
}
