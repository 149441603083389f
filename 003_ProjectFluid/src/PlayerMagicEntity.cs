using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

using ProjectFluid.Sounds;

namespace ProjectFluid
{
    /// <summary>
    /// Magic fluid ball that appears at magic hangout entities
    /// </summary>
    public class PlayerMagicEntity : OrientedEntity, IDynBodyEntity, IMagicEntity, IMagicChainTarget
    {
        public static string MAGIC_ENTITY_ID_PREFIX = "$$MagicFluid";
        public static string MAGIC_ENTITY_ID = "$$MagicFluid_0";

        public static string NameMagic(int path)
        {
            // Builds the scene id for a path, for example "$$MagicFluid_3" for path 3.
            return MAGIC_ENTITY_ID_PREFIX + "_"  + path.ToString();
        }

        // the number of lightnings
        public const int MAX_LIGHTNING = 0;
        // the time for a lightning
        public const float LIGHTNING_TTL = 0.05f;
        // spawn a lightning every N seconds if possible
        public const float LIGHTNING_SPAWN_TTL = 0.05f;
        // spawn a lightning every N seconds if possible when thunderbolt
        public const float THUNDERBOLT_LIGHTNING_SPAWN_TTL = 0.06f;
        // number of line segments per lightning
        public const int LIGHTNING_SEGMENT_COUNT = 1;
        // number of line segments per player lightning
        public const int PLAYER_LIGHTNING_SEGMENT_COUNT = 3;
        // maximal length of lightnings
        public const float PLAYER_LIGHTNING_LENGTH = 0.25f;
        // thickness of the lightnings
        public const float PLAYER_LIGHTNING_THICKNESS = 0.01f;
        // the nervosity treshold the differs whether the magic is spawning lightning
        public const float NERVOSITY_TRESHOLD = 0.06f;
        // the nervosity from which on the magic will start to move away
        public const float NERVOSITY_MOVE_AWAY_TRESHOLD = 0.4f;
        // speed of magic when moving away because of nervosity
        public const float NERVOSITY_MOVE_SPEED = 3.0f;
        // gauss standard deviation of magic when moving away because of nervosity
        public const float NERVOSITY_MOVE_DISTANCE = 0.3f;
        // the distance from which on nearby player the magic will react to the player
        public const float NERVOSITY_DISTANCE = 4.8f;
        // distortion factor of the magic regarding nervosity
        public const float NERVOSITY_FREQUENCY_SCALE = 4.0f;
        // amplitude of the sine wave
        public const float NERVOSITY_AMPLITUDE_SCALE = 0.2f;
        // base scale of the inner ball
        public const float BASE_INNER_SCALE = 0.75f;
        // color of the magic
        private static Vector3 LIGHT_COLOR = new Vector3(1.0f, 0.1f, 1);
        private static Vector3 LIGHTNING_COLOR = new Vector3(5.9f, 5.9f, 7.5f);
        public Vector3 MagicColor { get { return DIFFUSE_COLOR; } }
        
        private static Vector3 DIFFUSE_COLOR = new Vector3(0.5f, 0.2f, 0.9f);
        private static float EXTRA_COLOR_SCALE = 2.0f;
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0, 0.3f, 0.1f);
        // the scale multiplier of magics when they start to die
        public const float PINK_MAGIC_SCALE = 0.27f;
        // distance to start transition of the model from gelso to clean
        public const float DIE_TRANSITION_DISTANCE = 3.0f;
        // extra spherical volume around the model box for removing the magic fluid
        public const float EXTRA_BB_SCALE = 12;
        // the draw order of the magic
        public const int DRAWORDER = 1112;
        // light intensity
        public const float LIGHT_INTENSITY = 1.5f;
        // the light range (in meter)
        public const float LIGHT_RANGE = 10.0f;
        /// the time used for dissolving the magic
        public const float DYING_TIME = 0.5f;
        /// time span of the thunderbolt animation
        public const float THUNDERBOLTS_ANIM_TIME = 1f;
        /// time after magic is not "bound" to a target anymore to clear the chain
        public const float TARGET_BIND_TIME = 2.0f;
        /// range in which the nervous sound is audible
        private const float soundNervRange = 21f;
        /// distance before the end of the sound range over which the nervous sound fades out
        private const float soundNervAttDist = 3f;
        /// volume factor of the nervous sound
        private const float soundNervFactor = 0.9f;
        /// maximal distance between player and magic for a visible chain
        public const float MAX_PLAYER_DISTANCE = 6f;
        /// squared maximal distance between player and magic for a visible chain
        public const float MAX_PLAYER_DISTANCE_SQR = 36f;
        protected override EntityType _type { get { return EntityType.MagicFluidEntity; } }
        protected override bool _needUpdate { get { return true; } }
        /// whether this entity is completely static
        protected override bool _isStatic { get { return false; } }
        /// whether this entitiy is a manager entity on its own
        protected override bool _isCollidableBodyParent { get { return true; } }
        /// whether this entity is blocking
        protected override bool _causesCollisions { get { return false; } }

        /// the path this magic is following
        public readonly int Path;

        /// the meshes used for drawing in the different quality levels
        protected static Model[] meshes = null;
        /// the low detail sphere mesh
        protected static Model cubeMesh = null;

        // the number we have that are used for lightning drawing (for spawning new lightning)
        private int lightning_slots_used = 0;
        // array containing the current lightning (------- slots)
        private int[] lightning = new int[0];
        // the corresponding lightning ttl timeings (------- many)
        private float[] lightning_ttl = new float[0];
        /// ttl until next lightning spawn
        private float lightningSpawnTTL;
        // the effect used to draw the connection
        private Effect connEffect;
        // the current nervosity
        private float nervosity = 0;
        // the acceleration of the nervous movement
        private float nervosityAccel = 0;

        public bool dirtyTransform { get; private set; }
        public Matrix transform;

        // the absolute time the magic is playchanging
        private float absTime = 0;
        // the time when the magic was drawn last
        private float lastDrawTime;
        /// the current magic state TTL (time to live)
        private float magicStateTTL = -1.0f;
        /// the pausing state TTL
        private float pausingTTL = -1.0f;
        // the usual alpha value while rendering
        private float currentAlpha;
        private MagicFluidEntityEvent onDied;
        public event MagicFluidEntityEvent OnDied
        {
            // Lock-free subscription. The combined delegate is published only if onDied still
            // holds the value it was built from; otherwise the loop retries with the newer value,
            // so concurrent adds are not lost.
            add
            {
                MagicFluidEntityEvent magicFluidEntityEvent = this.onDied;
                MagicFluidEntityEvent magicFluidEntityEvent2;
                do
                {
                    magicFluidEntityEvent2 = magicFluidEntityEvent;
                    MagicFluidEntityEvent value2 = (MagicFluidEntityEvent)System.Delegate.Combine(magicFluidEntityEvent2, value);
                    magicFluidEntityEvent = System.Threading.Interlocked.CompareExchange<MagicFluidEntityEvent>(ref this.onDied, value2, magicFluidEntityEvent2);
                }
                while (magicFluidEntityEvent != magicFluidEntityEvent2);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove.
            remove
            {
                MagicFluidEntityEvent magicFluidEntityEvent = this.onDied;
                MagicFluidEntityEvent magicFluidEntityEvent2;
                do
                {
                    magicFluidEntityEvent2 = magicFluidEntityEvent;
                    MagicFluidEntityEvent value2 = (MagicFluidEntityEvent)System.Delegate.Remove(magicFluidEntityEvent2, value);
                    magicFluidEntityEvent = System.Threading.Interlocked.CompareExchange<MagicFluidEntityEvent>(ref this.onDied, value2, magicFluidEntityEvent2);
                }
                while (magicFluidEntityEvent != magicFluidEntityEvent2);
            }
        }

        /// randomized pitch addition
        private readonly float randomPitch = 0.1f - 0.2f * (float)GameManager.rand.NextDouble();
        /// offset of nervosity sinus wave
        private float nervOffset = 0;
        /// inner scale of magic
        public float CurrentInnerScale
        {
            get
            {
                // The inner scale oscillates around 0.75 with an amplitude of nervosity × 0.2. At
                // nervosity 1 it ranges from 0.55 to 0.95; at rest it is fixed at 0.75.
                return BASE_INNER_SCALE + SineForNervosity(nervosity) * nervosity * NERVOSITY_AMPLITUDE_SCALE;
            }
        }
        /// the nervosity base position of the magics before move
        public Vector3 NervosityBasePos;
        /// current move transition time value
        private float moveTransitionTTL;

        // whether we're currently moving
        private bool isMoving = false;
        // update the move transition position
        private bool needUpdateMovePos = false;
        // if we're currently moving, that's the hangout we are moving away from, otherwise null
        private MagicHangoutEntity pausingHangout = null;
        // if we're currently moving out of a source hangout (moveStart) and ino a target hangout (moveTarget),
        // this entry is NOT NULL
        private MagicHangoutEntity moveStartHangout = null;
        private MagicHangoutEntity moveTargetHangout = null;
        /// the position we're moving away to if we are still waiting for a new hangout to come
        private Vector3 pausingPos;
        /// if we're currently moving out of a source hangout (moveStart) and ino a target hangout (moveTarget),
        /// this entry is NOT NULL
        private Vector3 moveStartPos;
        /// the position we're moving into
        private Vector3 moveTargetPos;
        /// the time in seconds the magic will take until it's in the next hangout
        private float nextHangoutTransitionTime;
        /// the current transition smoothness of the magic
        private float nextHangoutTransitionSmoothness = 0;
        /// the max elevator speed the magic supports when resting at a build block
        private float nextHangoutMaxBuildblockSpeed = 3;

        /// current magic state
        private PlayerMagicState magicState;
        /// the magic state enum
        public enum PlayerMagicState : int
        {
            Free            = 0,            // magic is normal state but player isn't touching it
            Dying           = 10,           // magic is dying
            Dead            = 12,           // magic is dead and will be removed from scene
        };
        /// current magic state property
        public PlayerMagicState CurrentMagicState { get { return magicState; } }

        /// whether we should draw lightning to particular player
        private bool thunderbolt;
        /// the time since last thunderbolt state changed (begin/end)
        private float thunderbolts_time;
        /// the time magic is in nervous "bind" state
        private float timeSinceNervosityBegin;
        /// start position for the block used to carry magic on an elevator
        private Vector3 buildBlockBlockMoveStart;
        /// relative move direction for the block used to carry magic on an elevator
        private Vector3 buildBlockBlockMoveDelta;
        /// target block for magic elevator movement
        private Entity targetBlockEntity;

        /// usual show state
        private bool show = true;

        /// the chain track between the magic and a magetarget (most kinda magicbuildblocks)
        private MagicChain chain;
        /// the target to carry
        private IMagicChainTarget Target { get; set; }
        /// the time until target bind is cleared
        private float targetBindTTL = -1.0f;
        /// whether the magic is actually able to be pulled
        private bool beamVisible = true;

        /// extra pitch added to the magic sounds
        public float ExtraSoundPitch { get; set; }

        /// sound emitter for open magic nervous sounds
        private SoundEmitter sound_Nervous;
        /// sound emitter for close magic nervous sounds
        private SoundEmitter sound_Sparks;
        /// whether the magic is currently carrying the player
        public bool IsCarryingPlayer { get; set; }

        /// projected center of the magic
        private Vector4 UVCenter;
        /// projected center of the magic as effect parameter (uv and radius)
        private Vector3 UVCenterEffectParam;

        /// creation constructor
        public PlayerMagicEntity(Vector3 pos, FluidScene scene, int _Path, short blockID,
            PlayerMagicState startState)
            : base(
                pos + new Vector3(0.5f, 0.5f, 0.5f), scene, GameManager.EffectManager.Get("Magic"),
                1.0f, null, -1, blockID)
        {
            // The magic does not render until UpdateVisualization sets its render stages.
            this.DrawOrder = DRAWORDER;
            this.ActiveRenderStages = EntityDrawStages.None;
            // Path is still 0 here because it is readonly and is assigned only on the next line.
            Debug.Assert(Path == 0);
            Path = _Path;
            connEffect = GameManager.EffectManager.Get("MagicString");
            connEffect.Parameters["RANDTEX"].SetValue(GameManager.TextureManager.LoadNoAsync<Texture2D>("random_normals"));
            if (meshes == null)
            {
                // There is one slot per fluid mesh quality level, and the array is shared by all
                // instances.
                meshes = new Model[GameManager.GameGraphics.FluidMeshMaximumQualityLevel + 1];
            }

            sizePitchAddon = 0;

            this.Scale = PlayerMagicEntity.PINK_MAGIC_SCALE;
            UpdateBB();

            dirtyTransform = true;

            magicState = startState;
            pausingHangout = null;
            moveStartHangout = null;
            moveTargetHangout = null;
            isMoving = false;
            this.timeSinceNervosityBegin = -1;
            this.currentAlpha = 1.0f;
            this.show = true;

            // Registered under NameMagic(Path), for example "$$MagicFluid_3" for path 3.
            scene.RegisterEntityWithId(PlayerMagicEntity.NameMagic(this.Path), this);

            sound_Nervous = GameManager.SoundManager.CreateGeneralSound(ProjectFluid.Sounds.SoundManager.GeneralSound.MagicNervous, Position, Forward, Up, false);
            GameManager.SoundManager.AddSound(sound_Nervous);
            sound_Nervous.Pitch = -0.5f + randomPitch + sizePitchAddon;
            sound_Nervous.Volume = 0;
            sound_Nervous.ForceUpdate = true;

            sound_Sparks = GameManager.SoundManager.CreateGeneralSound(ProjectFluid.Sounds.SoundManager.GeneralSound.MagicElect, Position, Forward, Up, false);
            GameManager.SoundManager.AddSound(sound_Sparks);
            sound_Sparks.Pitch = -0.4f + randomPitch + sizePitchAddon;
            sound_Sparks.Volume = 0.96f;

            // The most recently constructed magic becomes the scene's current player magic.
            scene.CurrentPlayerMagic = this;
        }

        /// additional height addon for player related pitching
        private readonly float sizePitchAddon;
        /// extra large boundingbox used for find the players effecting magic fluid
        private BoundingBox boundingBox;
        /// whther this magic isn't effected by play distance
        private bool noFear;
        /// bored bind offset
        private float boredOffset = 0;
        private float boredAmplitude = 0.3f;
        private float boredSpeed = 2.2f;

        public override BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }

        private void UpdateBB()
        {
            // The box extends half the scale times 12 on every axis. For example, at scale 0.27
            // that is 1.62 units in each direction from the center.
            boundingBox = new BoundingBox(
                this._pos - new Vector3(this.scale / 2.0f) * EXTRA_BB_SCALE,
                this._pos + new Vector3(this.scale / 2.0f) * EXTRA_BB_SCALE);
        }

        /// the transform used for drawing in non-lightning drawstate - also here the orientation
        /// while drawing the player fluid
        public override Matrix Transform
        {
            get
            {
                if (dirtyTransform) UpdateTransform();
                return transform;
            }
        }
        /// whether this magic entity is registered in the entity manager
        public bool IsSpawned { get; private set; }
        /// method called after it is spawned in the entity manager
        public void OnSpawned()
        {
            IsSpawned = true;
            this.magicState = PlayerMagicState.Free;
        }

        /// center of this entity
        public override Vector3 Center
        {
            get
            {
                return Position;
            }
        }
        /// calculates the transform when something changed
        public void UpdateTransform()
        {
            transform = orient;
            float sc = this.Scale;
            transform.M11 *= sc;
            transform.M12 *= sc;
            transform.M13 *= sc;
            transform.M21 *= sc;
            transform.M22 *= sc;
            transform.M23 *= sc;
            transform.M31 *= sc;
            transform.M32 *= sc;
            transform.M33 *= sc;
            Vector3 Position = this.Position;
            transform.M41 = Position.X;
            transform.M42 = Position.Y;
            transform.M43 = Position.Z;
        }
        /// updates the scale of this magic
        public void SetScale(float f)
        {
            this.scale = f;
        }
        /// calling with will disable distance playerness detection
        public void SetNoFearOfPlayer()
        {
            this.noFear = true;
        }
        /// this will reset the magic states for a new wave (called in game restart)
        public void Reset(Vector3 startPos)
        {
            // Restores the state for a restart. The hangouts are cleared, so the next UpdateState
            // attaches to the first hangout of the path again.
            magicState = PlayerMagicState.Free;
            nervosity = 0;
            absTime = 0;
            this.Position = startPos;
            pausingHangout = null;
            moveStartHangout = null;
            moveTargetHangout = null;
            isMoving = false;
            this.targetBlockEntity = null;
            // The state TTL is set to 1 rather than -1, but the Free state does not read it.
            this.magicStateTTL = 1;
            this.pausingTTL = -1;
            this.buildBlockBlockMoveStart = Vector3.Zero;
            this.buildBlockBlockMoveDelta = Vector3.Zero;
        }
        /// Inits the entity after loaded into entity manager
        public override void InitializeEntity()
        {
            base.InitializeEntity();
            sound_Nervous.Start();
            sound_Sparks.Start();
        }
        /// not used - removed the body during pre-physics phase
        public override void InitializePhysics() { base.InitializePhysics(); }
        public override void DisposePhysics() { base.DisposePhysics(); }
        /// Clear entity before removing from entity manager
        public override void DisposeEntity()
        {
            base.DisposeEntity();
            if (this.chain != null)
            {
                GameManager.MagicChainManager.Remove(chain);
            }
            ClearLightning();
            sound_Nervous.Stop(true);
            sound_Sparks.Stop(true);
        }

        /// Sets a new target for this magic - will be replaced by new targets without asking
        /// if user needs to be asked, catch this before calling
        public void SetTarget(IMagicChainTarget target)
        {
            if (this.Target != target || (target != null && this.chain == null))
            {
                if (this.chain != null)
                {
                    GameManager.MagicChainManager.Remove(chain);
                    chain.SetVisible(false);
                    chain = null;
                }
                // A new chain is created only after the previous bind TTL has run out (it is
                // negative). Before that, switching targets only removes the old chain.
                if (target != null && this.targetBindTTL < 0)
                {
                    this.Target = target;
                    this.targetBindTTL = TARGET_BIND_TIME;
                    this.chain = new MagicChain(this, PlayerMagicEntity.DIFFUSE_COLOR, target);
                    GameManager.MagicChainManager.Add(chain);
                    // Only build block targets show the chain immediately; other targets rely on
                    // the distance check in UpdatePlayerMagic.
                    if (target is MagicBuildBlockEntity)
                    {
                        chain.SetVisible(true);
                    }
                }
            }
        }

        /// whether the magic should draw lightnings to the target
        public void ThunderboltToTarget(bool doit)
        {
            // Requires that a target has already been set, for example through SetTarget.
            Debug.Assert(this.Target != null);
            this.thunderbolt = doit;
            this.thunderbolts_time = 0;
        }
        public void QuickplaySparkSound(float strength = 1, float pitch = 0)
        {
            GameManager.SoundManager.QuickStartGeneral3DCue(
                SoundManager.GeneralSound.ElectSpark, this.Position, this.Forward,
                this.Up, strength, pitch, true);
        }
        public void ThunderboltToPlayer(bool doit)
        {
            // The player becomes the chain target, subject to the same bind TTL rule as SetTarget.
            SetTarget(GameManager.Scene.CurrentPlayer);
            ThunderboltToTarget(doit);
        }

        /// whether usually draw the magic
        public void Show(bool doit)
        {
            show = doit;
        }

        /// current light intensity (for deferred synamic raytracing lights)
        public float CurrentLightIntensity
        {
            get
            {
                return LIGHT_INTENSITY;
            }
        }

        /// sine for nervosity
        private float SineForNervosity(float n)
        {
            return (float)Math.Sin(
                this.FrequencyForNervosity(n)
                );
        }
        /// frequency for nervosity
        private float FrequencyForNervosity(float n)
        {
            return this.nervOffset + this.absTime * (1f + NERVOSITY_FREQUENCY_SCALE * n);
        }

        /// update state
        public override void UpdateState(float deltaSec)
        {
            if (this.magicState == PlayerMagicState.Dead)
                return;
            base.UpdateState(deltaSec);

            // The state machine runs first because it can switch to Dead, and nothing after that
            // check may move or re-register a dead magic.
            UpdateMagicStateMachine(deltaSec);
            if (this.magicState == PlayerMagicState.Dead)
                return;

            if (this.isMoving)
            {
                moveTransitionTTL -= deltaSec;
                if (moveTransitionTTL <= 0)
                {
                    OnMoveFinished();
                }
            }
            else
            {
                if (this.pausingHangout != null)
                {
                    // Hangouts flagged NoAutoMove keep the magic until something else asks it to
                    // move.
                    if (!this.pausingHangout.NoAutoMove)
                    {
                        pausingTTL -= deltaSec;
                        if (pausingTTL <= 0)
                            StartMoveToNext();
                    }
                }
                else
                {
                    // While it has neither a move nor a pause, the magic attaches to the first
                    // hangout on its path. If no hangout exists, it goes straight to Dead without
                    // firing OnDied.
                    MagicHangoutEntity nextH = MagicHangoutEntity.GetNextHangout(this.Path, int.MinValue, MagicHangoutEntity.HangoutFindMode.Next, scene);
                    if (nextH != null)
                    {
                        this.pausingHangout = nextH;
                        this.pausingPos = nextH.GetMagicPositionRegisterMagic(this);
                        this.Position = this.NervosityBasePos = this.pausingPos;
                        this.UpdateBB();
                        this.pausingTTL = nextH.Duration;
                        this.needUpdateMovePos = true;
                        HandleVisitingHangout();
                    }
                    else
                    {
                        this.magicState = PlayerMagicState.Dead;
                        return;
                    }
                }
            }
            // Above 0.4 nervosity a free magic leaves for the next hangout. MakeNervousNow ignores
            // the request while a move is already running.
            if (nervosity > NERVOSITY_MOVE_AWAY_TRESHOLD && this.magicState == PlayerMagicState.Free)
            {
                MakeNervousNow();
            }
        }

        public void MakeNervousNow()
        {
            if (!isMoving)
            {
                StartMoveToNext();
            }
        }

        /// position the magic has because of nervosity
        private Vector3 CalcNervosityPos()
        {
            // acceptance like with cos(2/3*pi)
            Vector3 dir;
            // in menu, for example
            if (this.scene.CurrentPlayer != null)
            {
                dir = Vector3.Normalize(scene.CurrentPlayer.Position - NervosityBasePos);
            }
            else
            {
                dir = Vector3.Up;
            }
            // The offset points toward the player and equals dir × (1 − cos(t)) × 0.3, so it
            // swings between 0 and 0.6 units from the base position. nervosityAccel ramps from 0
            // to 1 over about one second, which slows the first swing down.
            return NervosityBasePos + (dir + dir * (float)(-Math.Cos(timeSinceNervosityBegin * NERVOSITY_MOVE_SPEED * nervosityAccel))) * NERVOSITY_MOVE_DISTANCE;
        }

        private Vector3 CalcBoredOffset()
        {
            // This offset traces a horizontal circle of radius 0.3 that turns at boredSpeed
            // radians per unit of boredOffset.
            return new Vector3((float)Math.Cos(boredOffset * boredSpeed), 0, (float)Math.Sin(boredOffset * boredSpeed)) * boredAmplitude;
        }        

        /// one state machine step doing the state engine thing
        private void UpdateMagicStateMachine(float f)
        {
            this.magicStateTTL -= f;
            switch (magicState)
            {
                case PlayerMagicState.Free:
                    // NOOP
                    break;
                // Dying ends when the state TTL set in StartDie runs out.
                case PlayerMagicState.Dying:
                    // this must be controlled by player - camera animation has to be synchron
                    if (magicStateTTL <= 0)
                    {
                        DieNow();
                    }
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }
        }
        /// <summary>
        /// Unregisters the magic from whichever hangouts it currently holds: start and target while
        /// moving, or the pausing hangout otherwise. It then fires OnDied.
        /// </summary>
        private void DieNow()
        {
            if (this.isMoving)
            {
                if (this.moveStartHangout != null)
                {
                    this.moveStartHangout.UnregisterMagic(this);
                }
                if (this.moveTargetHangout != null)
                {
                    this.moveTargetHangout.UnregisterMagic(this);
                }
            }
            else
            {
                if (this.pausingHangout != null)
                {
                    this.pausingHangout.UnregisterMagic(this);
                }
            }
            magicState = PlayerMagicState.Dead;
            if (this.onDied != null)
                this.onDied(this);
            sound_Sparks.Stop(true);
            this.IsSpawned = false;
            GameManager.Logger.LogInformation("MagicEntity path " + this.Path.ToString() + ": died", 6);
        }

        /// filters out the dominant axis move direction for magic elevator movement calculation
        private void FilterBuildBlockMoveDir()
        {
            if (Math.Abs(this.buildBlockBlockMoveDelta.X) > Math.Abs(this.buildBlockBlockMoveDelta.Y) &&
                Math.Abs(this.buildBlockBlockMoveDelta.X) > Math.Abs(this.buildBlockBlockMoveDelta.Z))
            {
                if (this.buildBlockBlockMoveDelta.X > 0)
                {
                    this.buildBlockBlockMoveDelta = new Vector3(1.5f, 0, 0);
                }
                else
                {
                    this.buildBlockBlockMoveDelta = new Vector3(-1.5f, 0, 0);
                }
            }
            else if (Math.Abs(this.buildBlockBlockMoveDelta.Y) > Math.Abs(this.buildBlockBlockMoveDelta.Z))
            {
                if (this.buildBlockBlockMoveDelta.Y > 0)
                {
                    this.buildBlockBlockMoveDelta = new Vector3(0, 1.5f, 0);
                }
                else
                {
                    this.buildBlockBlockMoveDelta = new Vector3(0, -1.5f, 0);
                }
            }
            else
            {
                if (this.buildBlockBlockMoveDelta.Z > 0)
                {
                    this.buildBlockBlockMoveDelta = new Vector3(0, 0, 1.5f);
                }
                else
                {
                    this.buildBlockBlockMoveDelta = new Vector3(0, 0,  -1.5f);
                }
            }
        }

        /// update visualization of this magic fluid
        public override void UpdateVisualization(float deltaSec)
        {
            if (this.magicState == PlayerMagicState.Dead)
                return;
            // magnify the time for add/decrement nervosity
            base.UpdateVisualization(deltaSec);
            // Negative time steps, for example during replay, are treated as forward time so that
            // nervosity and timers always advance.
            deltaSec = Math.Abs(deltaSec); // no backwards gameplay as we have realtime commands and nervosity values
            if ((!this.isMoving && this.pausingHangout == null) || !this.show)
            {
                return;
            }

            PlayerEntity p = GameManager.Scene.CurrentPlayer;
            if (p != null && !this.noFear)
            {
                UpdateNervosity(p);
            }

            // alrrady moving position is changed in UpdateState
            Vector3 offset;
            if (isMoving || this.needUpdateMovePos)
            {
                offset = UpdateVisualization_UpdateMagicBasePosition();
            }
            else
            {
                // already set in UpdateState
                offset = Vector3.Zero;
            }

            if (this.nervosity > NERVOSITY_TRESHOLD && !this.IsCarryingPlayer)
            {
                // A negative value marks "not nervous"; on the first nervous frame the swing timer
                // and its ramp are restarted.
                if (timeSinceNervosityBegin < 0)
                {
                    this.timeSinceNervosityBegin = 0;
                    this.nervosityAccel = 0;
                }
                else
                {
                    this.timeSinceNervosityBegin += deltaSec;
                    this.nervosityAccel = Math.Min(1, nervosityAccel + deltaSec);
                }
                this.Position = CalcNervosityPos();
            }
            else
            {
                timeSinceNervosityBegin = -1;
                // Pulls the position 5% of the way toward the base position each frame, while the
                // move offset carries it along with a moving base.
                this.Position = NervosityBasePos + (this.Position + offset - NervosityBasePos)*0.95f;
            }

            // update player carried things
            UpdatePlayerMagic();


            // add some inertion for the bored bind
            Vector3 boredOffs = CalcBoredOffset();
            this.Position -= boredOffs;
            NervosityBasePos -= boredOffs;

            // The circle turns faster as nervosity rises, at max(1, nervosity / 0.06) times its
            // normal rate, and stops while the magic carries the player. For example, nervosity
            // 0.3 gives 5 times the normal rate.
            this.boredOffset += deltaSec * (IsCarryingPlayer ? 0 : Math.Max(1, this.nervosity / NERVOSITY_TRESHOLD));
            boredOffs = CalcBoredOffset();
            this.Position += boredOffs;
            NervosityBasePos += boredOffs;

            // update alpha - nothing else to do with alpha during update here
            if (magicState == PlayerMagicState.Dying)
            {
                // While dying, alpha follows the remaining state TTL over DYING_TIME. For example,
                // 0.25 s left gives an alpha of 0.5, and the value is clamped to the range 0..1.
                this.currentAlpha = Math.Max(0, Math.Min(1, magicStateTTL / DYING_TIME));
            }
            else
            {
                this.currentAlpha = 1.0f;
            }

            // update TTLs
            this.absTime += deltaSec;
            this.targetBindTTL -= deltaSec;
            if (this.Target != null && this.chain != null)
            {
                UpdateChain();
            }

            // update lightning
            if (absTime - lastDrawTime > 5)
            {
                this.ClearLightning();
            }
            else
            {
                UpdateLightning(deltaSec);
            }


            CreateSphere();
            // Quality levels 0 and 1 draw only one geometry stage. Level 2 and above adds the
            // after-HUD, refraction and forward stages, and the lighting stage is always enabled.
            switch (GameManager.GameGraphics.FluidQualityLevel)
            {
                case 0:
                    this.ActiveRenderStages = EntityDrawStages.DrawDeferredGeometry;
                    break;
                case 1:
                    this.ActiveRenderStages = EntityDrawStages.DrawDeferredForwardGeometry;
                    break;
                default:
                    this.ActiveRenderStages = EntityDrawStages.DrawDeferredForwardGeometry |
                        EntityDrawStages.DrawAfterHud |
                        EntityDrawStages.DrawRefr |
                        EntityDrawStages.DrawForwardRenderer;
                    break;
            }
            this.ActiveRenderStages |= EntityDrawStages.DrawDeferredLighting;


            // update dist for sound
            float dist = this.scene.CurrentPlayer != null ? Vector3.Distance(this.Position, this.scene.CurrentPlayer.Position) : float.MaxValue;
            sound_Nervous.Pitch = -0.5f + nervosity * 0.5f + this.ExtraSoundPitch + this.randomPitch - (scale - PINK_MAGIC_SCALE) + sizePitchAddon;
            if (!IsCarryingPlayer && GameManager.Scene.Index != 35)
            {
                // Volume is full up to 18 units (21 minus 3). Over the last 3 units it falls
                // linearly from 1 to 0.5, and beyond 21 it is silent, with everything scaled by
                // 0.9. For example, at a distance of 19.5 the volume is (0.5 + 0.5 × 0.5) × 0.9 =
                // 0.675.
                sound_Nervous.Volume =
                (dist > soundNervRange ? 0f : (
                dist <= soundNervRange - soundNervAttDist ? 1 :
                0.5f + 0.5f * (1 - (dist - (soundNervRange - soundNervAttDist)) / soundNervAttDist))) * soundNervFactor;
            }
            else
            {
                sound_Nervous.Volume = 0;
            }
            sound_Nervous.SetOrientation(deltaSec, this.Position, this.Forward, this.Up);
            sound_Sparks.Pitch = -0.4f + nervosity * 0.6f + this.ExtraSoundPitch + this.randomPitch + sizePitchAddon;
            sound_Sparks.Volume = 0;
            sound_Sparks.SetOrientation(deltaSec, this.Position, this.Forward, this.Up);
            // Once the thunderbolt animation has finished, a timed effect layer is set on each
            // update while the thunderbolt is active.
            if (thunderbolt && thunderbolts_time > THUNDERBOLTS_ANIM_TIME)
            {
                GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(
                    EffectLayer.GamePadVibrationLeft,
                    new TimedPostEffectLayer(THUNDERBOLTS_ANIM_TIME, NERVOSITY_MOVE_DISTANCE, false, true, false));
            }
        }
        
        /// central calculation for magic visual pos
        private Vector3 UpdateVisualization_UpdateMagicBasePosition()
        {
            Vector3 oldPos = this.NervosityBasePos;
            // "base" position - no effects of nervosity or movement
            if (this.isMoving)
            {
                Debug.Assert((moveStartHangout != null && moveTargetHangout != null) || this.magicState == PlayerMagicState.Dying);
                // already moving
                // "transition" value is 1 (begin) at max and 0 (end) at zero and stops there
                float transition = Math.Max(0, Math.Min(this.nextHangoutTransitionTime, moveTransitionTTL));
                // distance moved
                float currentMove = 1 - (transition / this.nextHangoutTransitionTime);
                // now make the progress polynomial by using a gaussian function
                float gaussinFactor = (1 - (float)Math.Cos(Math.PI * currentMove)) / 2;
                currentMove = (currentMove) * (1.0f - this.nextHangoutTransitionSmoothness) +
                    gaussinFactor * nextHangoutTransitionSmoothness;

                Vector3 targSub;
                // While dying there is no target hangout. The ball instead travels
                // DIE_TRANSITION_DISTANCE (3) along the start hangout's direction, or straight up
                // if there is no start hangout.
                if (this.magicState != PlayerMagicState.Dying)
                {
                    targSub = this.moveTargetPos - this.moveStartPos;
                }
                else
                {
                    if (this.moveStartHangout != null)
                        targSub = Vector3.Normalize(GeoUtils.DirectionVector(this.moveStartHangout.Direction)) * DIE_TRANSITION_DISTANCE;
                    else
                        targSub = Vector3.Up * DIE_TRANSITION_DISTANCE;
                }
                Vector3 targSubNorm = Vector3.Normalize(targSub);
                float targSubDist = targSub.Length();

                this.NervosityBasePos = moveStartPos + targSubNorm * (currentMove * targSubDist) + CalcBoredOffset();

                this.currentAlpha = 1.0f;
            }
            else
            {
                Debug.Assert(this.pausingHangout != null);
                // pausing at current hangout
                if (pausingHangout != null)
                {
                    NervosityBasePos = pausingHangout.GetMagicPositionRegisterMagic(this) + CalcBoredOffset();
                }
            }

            UpdateBB();

            needUpdateMovePos = false;

            // Only during movement is the base-position change returned as an offset. A pausing
            // magic snaps to its base position through the damping step in UpdateVisualization.
            if (this.isMoving)
            {
                return NervosityBasePos - oldPos;
            }
            else
            {
                return Vector3.Zero;
            }
        }

        /// udate player stuff
        private void UpdatePlayerMagic()
        {
            // Without a target the beam is reset to visible, so a new chain starts out shown.
            if (this.Target == null)
            {
                this.beamVisible = true;
            }
            if (this.chain != null)
            {
                Vector3 diff = GameManager.Scene.CurrentPlayer.Center - this.Center;
                float sqrlen = diff.LengthSquared();
                // Hysteresis around 6 units, compared using squared lengths. Coming back into
                // range restarts the bind TTL, so the chain strength builds up again from zero. At
                // exactly 36 neither branch changes anything.
                if (sqrlen > MAX_PLAYER_DISTANCE_SQR && this.beamVisible)
                {
                    this.beamVisible = false;
                }
                else if (sqrlen < MAX_PLAYER_DISTANCE_SQR && !this.beamVisible)
                {
                    this.beamVisible = true;
                    this.targetBindTTL = TARGET_BIND_TIME;
                }

                this.chain.SetVisible(this.beamVisible);
            }
        }

        /// clear lightning
        private void ClearLightning()
        {
            LightningManager lm = GameManager.CurrentDrawManager.LightningManager;
            for (int i = 0; i < lightning_slots_used; i++)
            {
                lightning_ttl[i]--;
                lm.FreeSlot(lightning[i]);
            }
            lightning_slots_used = 0;
        }

        /// update lightning infos
        private void UpdateLightning(float deltaSec)
        {
            QUARAREN.ThreadSafeRandom rand = GameManager.rand;
            LightningManager lm = GameManager.CurrentDrawManager.LightningManager;
            thunderbolts_time += deltaSec;
            // Removing an expired slot shifts the later slots down by one, and i-- revisits the
            // same index so the element shifted into it is not skipped.
            for (int i = 0; i < lightning_slots_used; i++)
            {
                lightning_ttl[i] -= deltaSec;
                float num = lightning_ttl[i];
                if (num < 0f)
                {
                    lm.FreeSlot(lightning[i]);
                    for (int j = i; j < lightning_slots_used - 1; j++)
                    {
                        this.lightning[j] = lightning[j + 1];
                        this.lightning_ttl[j] = lightning_ttl[j + 1];
                    }
                    lightning_slots_used--;
                    i--;
                }
            }
            lightningSpawnTTL -= deltaSec;
            if (lightningSpawnTTL < 0)
            {
                lightningSpawnTTL = this.thunderbolt ?
                    THUNDERBOLT_LIGHTNING_SPAWN_TTL : LIGHTNING_SPAWN_TTL;
                // lightning and lightning_ttl have zero length and MAX_LIGHTNING is 0, so this
                // check fails and no slot is indexed. Raising MAX_LIGHTNING requires allocating
                // both arrays to that size.
                if (lightning_slots_used < MAX_LIGHTNING)
                {
                    Lightning lightningEffect = lm.GetSlot(out lightning[lightning_slots_used]);
                    if (lightningEffect != null)
                    {
                        lightningEffect.SetBaseThickness(PLAYER_LIGHTNING_THICKNESS);
                        lightning_ttl[lightning_slots_used] = LIGHTNING_TTL;
                        Vector3 myPos;
                        if (thunderbolt)
                        {
                            if (this.Target != null)
                            {
                                myPos = Center + GeoUtils.RandomVec3() * 0.1f;
                                Vector3 otherPos = myPos + (this.Target.Center - (myPos)) * BASE_INNER_SCALE;
                                // During the first THUNDERBOLTS_ANIM_TIME seconds, the bolt's end
                                // grows linearly from the ball toward the target. The end point
                                // stops at BASE_INNER_SCALE (75%) of the way to the target.
                                if (thunderbolts_time < THUNDERBOLTS_ANIM_TIME)
                                {
                                    float transPer = (thunderbolts_time) / THUNDERBOLTS_ANIM_TIME;
                                    otherPos = myPos + (otherPos - myPos) * transPer;
                                }
                                lightningEffect.GenerateToTargetNoRandom(
                                    ref myPos,
                                    ref otherPos,
                                    LIGHTNING_SEGMENT_COUNT, false);
                            }
                        }
                        else
                        {
                            myPos = Center;
                            lightningEffect.Generate(
                                ref myPos,
                                ref myPos,
                                PLAYER_LIGHTNING_LENGTH * (float)rand.NextDouble(),
                                PLAYER_LIGHTNING_SEGMENT_COUNT,
                                true,
                                false);
                        }
                        lightning_slots_used++;
                    }
                }
            }
        }

        /// updates the nervosity level based of the player distance
        private void UpdateNervosity(PlayerEntity player)
        {
            Debug.Assert(player != null);
            // calc target nervosity and nervosity diff
            float lastNervosity = nervosity;
            float dist = (player.Position - this.Position).Length();
            float targ = 1 - dist / NERVOSITY_DISTANCE;
            float targClamp = Math.Max(0, Math.Min(1, targ));
            nervosity += (targClamp - nervosity) * 0.1f;
            float sine = this.SineForNervosity(lastNervosity);
            // calc absTime required for same value in new nervosity value
            float neededTime = (float)Math.Asin(sine);
            float oldFreq = this.FrequencyForNervosity(lastNervosity);
            // Both phases are reduced modulo 2π before comparison, and nervOffset is set from the
            // difference between the phase at the new nervosity and the phase at the old one.
            float oldDistortedAbsTime = (oldFreq) % MathHelper.TwoPi;
            float newFreq = this.FrequencyForNervosity(nervosity);
            float newDistortedAbsTime = (newFreq) % MathHelper.TwoPi;
            nervOffset = -(newDistortedAbsTime - oldDistortedAbsTime);
        }

        /// request moving to the next hangout
        public void RequestMoveToNext()
        {
            // Moves only when the magic is free and idle. Unlike StartMoveTo, this method never
            // fires the start-move sound for an ignored request.
            if (this.magicState == PlayerMagicState.Free && !this.isMoving)
            {
                StartMoveToNext();
            }
        }
        /// move to the next spawned hangout
        private void StartMoveToNext()
        {
            // Requires a pausing hangout, because its Index + 1 is where the search for the next
            // hangout starts. Reaching the end of the path starts dying instead of moving.
            MagicHangoutEntity nextHangout =
                MagicHangoutEntity.GetNextHangout(this.Path, this.pausingHangout.Index+1, MagicHangoutEntity.HangoutFindMode.Next, this.scene);
            if (nextHangout != null)
            {
                StartMoveTo(nextHangout);
            }
            else
            {
                StartDie();
            }
        }
        /// start moving to specified hangout entity
        public void StartMoveTo(MagicHangoutEntity nextHangout)
        {
            // A move that is already running, or a magic that is not Free, silently ignores new
            // move requests.
            if (isMoving || this.magicState != PlayerMagicState.Free)
                return;
            Debug.Assert(this.pausingHangout != null && nextHangout != null);
            if (nextHangout != null)
            {
                GameManager.Logger.LogInformation("MagicEntity path " + this.Path.ToString() + ": leaving hangout " + pausingHangout.Index.ToString()
                    + " to " + nextHangout.Index.ToString(), 7);
                // Registers the magic at both the start and the target hangout for the whole move;
                // OnMoveFinished later releases the start hangout.
                moveStartHangout = pausingHangout;
                moveStartPos = moveStartHangout.GetMagicPositionRegisterMagic(this);

                moveTargetHangout = nextHangout;
                moveTargetPos = nextHangout.GetMagicPositionRegisterMagic(this);

                isMoving = true;
                nextHangoutTransitionTime =
                    moveStartHangout.MoveNextTime;
                nextHangoutTransitionSmoothness = moveStartHangout.MoveNextSmoothness;
                nextHangoutMaxBuildblockSpeed = moveStartHangout.MaxBuildBlockSpeed;
                this.moveTransitionTTL = moveStartHangout.MoveNextTime;
                this.NervosityBasePos = this.moveStartPos;
                this.UpdateBB();
				// The bounding box was moved to the start position, so the octree entries must be
				// refreshed to match it.
				UpdateEntityOctreeEntries();
            }
            else
            {
                GameManager.Logger.LogInformation("MagicEntity path " + this.Path.ToString() + ": leaving hangout " + pausingHangout.Index.ToString()
                    + " , last hangout", 7);
            }
            PlayStartMoveEffect();
        }
        /// if magic reached final hangout it will die
        private void StartDie()
        {
            // Dying reuses the move machinery. The ball moves from the current hangout with no
            // target, and both the move and the state TTL run for DYING_TIME (0.5 s), so the fade
            // and the motion end together.
            this.moveStartHangout = this.pausingHangout;
            this.moveStartPos = this.moveStartHangout.GetMagicPositionRegisterMagic(this);
            this.moveTargetHangout = null;
            this.moveTargetPos = Vector3.Up;
            this.magicState = PlayerMagicState.Dying;
            this.moveTransitionTTL = DYING_TIME;
            this.magicStateTTL = DYING_TIME;
            this.nextHangoutTransitionTime = DYING_TIME;
            this.nextHangoutTransitionSmoothness = 0;
            isMoving = true;
            PlayStartMoveEffect();
        }
        /// start move sound
        private void PlayStartMoveEffect()
        {
            GameManager.SoundManager.QuickStartGeneral3DCue(
                SoundManager.GeneralSound.Magic_Disturbed,
                this.Position,
                this.Forward,
                this.Up,
                1,
                (scale == PlayerMagicEntity.PINK_MAGIC_SCALE ? NERVOSITY_MOVE_DISTANCE : -0.2f) + this.sizePitchAddon,
                true);
        }
        /// hangout reached
        private void OnMoveFinished()
        {
            Debug.Assert(isMoving);
            // The start hangout is released only if it differs from the target hangout, because in
            // that case the registration is still needed.
            if (moveStartHangout != null && moveStartHangout != moveTargetHangout)
            {
                moveStartHangout.UnregisterMagic(this);
            }
            pausingHangout = moveTargetHangout;
            pausingPos = moveTargetHangout.GetMagicPositionRegisterMagic(this);
            isMoving = false;
            GameManager.Logger.LogInformation("MagicEntity path " + this.Path.ToString() + ": reached hangout " +
                pausingHangout.Index.ToString(), 7);
            HandleVisitingHangout();
        }
        /// do some handling when a hangout is reached
        private void HandleVisitingHangout()
        {
            this.needUpdateMovePos = true;
            UpdateBB();
            // A negative duration on a hangout becomes a pausing TTL of -1, so the magic leaves on
            // the first timed update unless the hangout is NoAutoMove.
            if (pausingHangout.Duration >= 0)
            {
                pausingTTL = pausingHangout.Duration;
            }
            else
            {
                pausingTTL = -1;
            }
        }
        /// pre-physics body update
        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
        }


        /// draw this entity if it is visible
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if (this.magicState == PlayerMagicState.Dead)
                return;
            if ((!this.isMoving && this.pausingHangout == null) || !this.show)
            {
                return;
            }
            // Records the draw time that UpdateVisualization uses to free idle lightning.
            lastDrawTime = absTime;

            base.Draw(deltaSec, stage, ents, whoami);
        }

        /// we changed the effect for magics
        protected override Effect OnBeginDraw(int stage)
        {
            if (stage == EntityDrawStages.DrawDeferredLighting)
            {
                DeferredLighting li = GameManager.Renderer.Lighting;
                float intensity = this.CurrentLightIntensity;
                Vector3 col = LIGHT_COLOR;
                // Lighting is registered here and no geometry is drawn, so this stage returns
                // null.
                li.EffectLights.Set(this, LIGHT_RANGE, LIGHT_ATTENUATION, col, intensity, true, true, null, true);
                li.ShadowRaytracer.SetSphere(new Vector4(Center, Scale));
                return null;
            }

            // Stages other than deferred lighting assume fluid quality level 2 or higher, since
            // only the high-quality path is implemented.
            Debug.Assert(GameManager.GameGraphics.FluidQualityLevel >= 2);
            {
                Effect returnEffect = this.OnBeginDraw_High(stage);
                if (returnEffect != null)
                {
                    if (this.dirtyTransform)
                        this.UpdateTransform();
                    EffectParameters.SetupStandardEffectParameters(returnEffect, ref transform);
                }
                return returnEffect;
            }
        }
        /// return the effect used for drawing - in the high fluid quality path
        private Effect OnBeginDraw_High(int stage)
        {
            if (stage == EntityDrawStages.DrawForwardRenderer)
            {
                // we dont need this
                return null;
            }
            Vector3 oldDiffuse;
            if (stage == EntityDrawStages.DrawDeferredForwardGeometry)
            {
                Vector3 col = LIGHTNING_COLOR;
                LightningManager lightningMan = GameManager.CurrentDrawManager.LightningManager;
                GameManager.CurrentDrawManager.Begin(col, false, true);
                int count;
                Lightning l;
                if (this.thunderbolt)
                {
                    for (count = 0; count < lightning_slots_used; count++)
                    {
                        l = lightningMan.cache[lightning[count]];
                        // While a thunderbolt is active, bolts never fade below 35% intensity;
                        // otherwise they fade fully with their TTL and the magic's alpha.
                        l.Draw(Math.Max(0.35f, lightning_ttl[count] * currentAlpha / LIGHTNING_TTL), true, -1);
                    }

                }
                else
                {
                    for (count = 0; count < lightning_slots_used; count++)
                    {
                        l = lightningMan.cache[lightning[count]];
                        l.Draw(Math.Max(0f, lightning_ttl[count] * currentAlpha / LIGHTNING_TTL), true, -1);
                    }
                }





                // Perspective divide, then mapping of x and y from the -1..1 range to 0..1 for the
                // shader. The radius shrinks with depth, as 0.5 / z.
                UVCenter = Vector4.Transform(this.Position, GameManager.Camera.ViewProjection);
                UVCenter.X /= UVCenter.W;
                UVCenter.Y /= UVCenter.W;
                UVCenter.Z /= UVCenter.W;
                float radius = 0.5f / UVCenter.Z;
                this.UVCenterEffectParam = new Vector3(
                    (UVCenter.X + 1) * 0.5f,
                    (UVCenter.Y + 1) * 0.5f,
                    radius);

                effect.CurrentTechnique = effect.Techniques[GameManager.Renderer.HDRQualityLevel > 1 ? "TechniqueColorInner_HDR" : "TechniqueColorInner"];
                effect.Parameters["CENTER_UV"].SetValue(UVCenterEffectParam);
                effect.Parameters["INNER_SCALE"].SetValue(this.CurrentInnerScale);
                effect.Parameters["ALPHA_FADE"].SetValue(currentAlpha);
                oldDiffuse = DIFFUSE_COLOR;
                effect.Parameters["DIFFUSE"].SetValue(oldDiffuse);
                effect.Parameters["EXTRA_SCALE"].SetValue(EXTRA_COLOR_SCALE);
            }
            // refraction phase
            // can use the same technique as gelso fluids do
            // we've got additional fadeout though
            else if (stage == EntityDrawStages.DrawRefr)
            {
                RenderTarget2D refrBuffer = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
                // Above 0.995 alpha the ball counts as opaque and uses the technique without alpha
                // fade. Only then is ALPHA_FADE left unset in this stage.
                if (currentAlpha > 0.995f)
                {
                    effect.CurrentTechnique = effect.Techniques[GameManager.Renderer.HDRQualityLevel > 1 ? "TechniqueColorRefract_HDR" : "TechniqueColorRefract"];
                }
                else
                {
                    effect.Parameters["ALPHA_FADE"].SetValue(currentAlpha);
                    effect.CurrentTechnique = effect.Techniques[GameManager.Renderer.HDRQualityLevel > 1 ? "TechniqueColorRefract_HDR_Alpha" : "TechniqueColorRefract_Alpha"];
                }
                effect.Parameters["CENTER_UV"].SetValue(this.UVCenterEffectParam);
                effect.Parameters["HDR_INTENSITY_SCALE"].SetValue(GameManager.Renderer.HDRHighLuminanceScale);
                effect.Parameters["SCENETEX"].SetValue(refrBuffer);
                oldDiffuse = DIFFUSE_COLOR;
                effect.Parameters["DIFFUSE"].SetValue(oldDiffuse);
                effect.Parameters["EXTRA_SCALE"].SetValue(EXTRA_COLOR_SCALE);
            }
            else
            {
                return null;
            }
            return effect;
        }

        /// update the string that is seen between magic fluid and target objects
        private void UpdateChain()
        {
            Debug.Assert(this.Target != null);
            Debug.Assert(this.chain != null);
            // Strength rises as the bind TTL runs down. A TTL of 2 gives strength 0, a TTL of 1
            // gives 0.5, and a TTL of 0 or below gives 1.
            chain.SetStrength(Math.Min(1.0f, 1.0f - targetBindTTL / TARGET_BIND_TIME));
        }

        /// draw the model mesh
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Uses the first part of the first mesh at the current quality level, which
            // CreateSphere must have loaded.
            Model model = meshes[GameManager.GameGraphics.FluidMeshQualityLevel];
            ModelMesh mesh = model.Meshes[0];

            ModelMeshPart part = mesh.MeshParts[0];

            GraphicsDevice device = GameManager.GraphicsDevice;
            device.SetVertexBuffer(part.VertexBuffer);
            device.Indices = part.IndexBuffer;

            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);

            GameManager.Renderer.PushDrawCall();
        }

        /// load meshes
        protected static void CreateSphere()
        {
            meshes[0] = GameManager.GameContentManager.Load<Model>("sphere2_inv");
            meshes[1] = GameManager.GameContentManager.Load<Model>("sphere_midres_inv");
            meshes[2] = GameManager.GameContentManager.Load<Model>("sphere_highres");
            cubeMesh = GameManager.GameContentManager.Load<Model>("icosphere");
        }


        /// <summary>
        /// Must match the number of bool slots written in SaveLogicStates.
        /// </summary>
        protected override short GetBoolLogicStateCount()
        {
            return 2;
        }
        /// <summary>
        /// Must match the number of short slots reserved in SaveLogicStates; slot +4 is reserved
        /// but not written.
        /// </summary>
        protected override short GetShortLogicStateCount()
        {
            return 6;
        }
        /// <summary>
        /// Must match the number of float slots reserved per frame.
        /// </summary>
        protected override short GetFloatLogicStateCount()
        {
            return 4;
        }
        /// <summary>
        /// Layout of the saved values. Bools: spawned, moving. Shorts: state, pausing, start and
        /// target hangout ids, an unwritten slot at +4, and the build block id at +5. Floats: state
        /// TTL, move TTL and pausing TTL, plus a fourth slot. These counts must match the
        /// Get*LogicStateCount overrides.
        /// </summary>
        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            try
            {
                boolStates[boolOffset] = this.IsSpawned;
                boolStates[boolOffset + 1] = this.isMoving;
                shortStates[shortOffset] = (short)this.magicState;
                // -1 is the "no entity" marker that SetLogicStates checks for.
                shortStates[shortOffset + 1] = (this.pausingHangout != null) ? this.pausingHangout.UniqueID : (short)(-1);
                shortStates[shortOffset + 2] = (this.moveStartHangout != null) ? this.moveStartHangout.UniqueID : (short)(-1);
                shortStates[shortOffset + 3] = (this.moveTargetHangout != null) ? this.moveTargetHangout.UniqueID : (short)(-1);
                shortStates[shortOffset + 5] = (this.targetBlockEntity != null) ? this.targetBlockEntity.UniqueID : (short)(-1);
                floatStates[floatOffset] = this.magicStateTTL;
                floatStates[floatOffset + 1] = this.moveTransitionTTL;
                floatStates[floatOffset + 2] = this.pausingTTL;
            }
            catch (Exception e)
            {
                GameManager.Logger.LogException(this.ToString(), "SaveLogicStates(6)", e);
            }
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }
        /// <summary>
        /// Blends two saved frames into the current state, with frame2Weight as the weight of the
        /// second frame. A stored hangout id of -1 means "none", so most ids are taken from frame 1
        /// and fall back to frame 2 only where frame 1 holds -1.
        /// </summary>
        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            try
            {
                this.IsSpawned = boolStates[boolOffsetF1] && boolStates[boolOffsetF2];
                PlayerMagicState scF1 = (PlayerMagicState)shortStates[shortOffsetF1];
                PlayerMagicState scF2 = (PlayerMagicState)shortStates[shortOffsetF2];
                float f = floatStates[floatOffsetF1 + 3];
                float fw = floatStates[floatOffsetF2 + 3];
                float f1WeightStat = (f != -1) ? f : fw;
                // if both frames are dead, don't take over the other stats
                if (scF1 == PlayerMagicState.Dead && scF2 == PlayerMagicState.Dead)
                {
                    this.magicState = scF1;
                    return;
                }

                short pausingHangoutID = (shortStates[shortOffsetF1 + 1] != -1) ? shortStates[shortOffsetF1 + 1] : shortStates[shortOffsetF2 + 1];
                short moveStartHangoutID = (shortStates[shortOffsetF1 + 2] != -1) ? shortStates[shortOffsetF1 + 2] : shortStates[shortOffsetF2 + 2];
                short buildBlockID = (shortStates[shortOffsetF1 + 5] != -1) ? shortStates[shortOffsetF1 + 5] : shortStates[shortOffsetF2 + 5];
                short moveStartHangoutIDRaw0 = shortStates[shortOffsetF1 + 2];
                short moveStartHangoutIDRaw1 = shortStates[shortOffsetF2 + 2];

                short moveTargetHangoutIDRaw0 = shortStates[shortOffsetF1 + 3];
                short moveTargetHangoutIDRaw1 = shortStates[shortOffsetF2 + 3];

                short startHid;
                short targHid;
                // The move TTL is interpolated only when both frames agree on the start and target
                // hangouts. If the frames are in different moves, blending their TTLs would mix
                // two unrelated transitions, so frame 2's values are used as they are.
                if (moveStartHangoutIDRaw0 == moveStartHangoutIDRaw1 && moveTargetHangoutIDRaw0 == moveTargetHangoutIDRaw1)
                {
                    this.moveTransitionTTL = Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight);
                    startHid = shortStates[shortOffsetF1 + 2];
                    targHid = shortStates[shortOffsetF1 + 3];
                }
                else
                {
                    this.moveTransitionTTL = floatStates[floatOffsetF2 + 1];
                    startHid = shortStates[shortOffsetF2 + 2];
                    targHid = shortStates[shortOffsetF2 + 3];
                }
                // The pausing TTL is never interpolated; it is always taken from frame 1.
                this.pausingTTL = floatStates[floatOffsetF1 + 2];


                MagicHangoutEntity oldStartH = this.moveStartHangout;
                // A hangout is looked up again only when its id actually changed. This keeps the
                // existing reference, and its registration, when the id is unchanged.
                if (startHid != -1
                    && (this.moveStartHangout == null || this.moveStartHangout.UniqueID != startHid))
                {
                    this.moveStartHangout = (MagicHangoutEntity)this.scene.GetEntityByUniqueID(startHid);
                    // The transition parameters are copied from the new start hangout, just as
                    // StartMoveTo does. Without this, the eased movement would keep using timing
                    // from the previous hangout.
                    this.nextHangoutTransitionTime = moveStartHangout.MoveNextTime;
                    this.nextHangoutTransitionSmoothness = moveStartHangout.MoveNextSmoothness;
                    this.nextHangoutMaxBuildblockSpeed = moveStartHangout.MaxBuildBlockSpeed;
                }
                else if (startHid == -1 && this.moveStartHangout != null)
                {
                    this.moveStartHangout = null;
                }

                MagicHangoutEntity oldTargetH = this.moveTargetHangout;
                if (targHid != -1
                    && (this.moveTargetHangout == null || this.moveTargetHangout.UniqueID != targHid))
                {
                    this.moveTargetHangout = (MagicHangoutEntity)this.scene.GetEntityByUniqueID(targHid);
                }
                else if (targHid == -1 && this.moveTargetHangout != null)
                {
                    this.moveTargetHangout = null;
                }

                bool oldMovingState = this.isMoving;
                bool movingState = boolStates[boolOffsetF1 + 1]; bool movingState2 = boolStates[boolOffsetF2 + 1];
                // Moving is restored only when both frames were moving and both hangouts resolved.
                // This prevents the position code from running while isMoving is set and a hangout
                // is null.
                this.isMoving = movingState && movingState2 && this.moveStartHangout != null && this.moveTargetHangout != null;

                MagicHangoutEntity oldPausingH = this.pausingHangout;
                if (pausingHangoutID != -1
                    && (this.pausingHangout == null || this.pausingHangout.UniqueID != pausingHangoutID))
                {
                    this.pausingHangout = (MagicHangoutEntity)this.scene.GetEntityByUniqueID(pausingHangoutID);
                }
                else if (pausingHangoutID == -1 && this.pausingHangout != null)
                {
                    this.pausingHangout = null;
                }

                if (buildBlockID != -1
                    && (this.targetBlockEntity == null || this.targetBlockEntity.UniqueID != buildBlockID))
                {
                    this.targetBlockEntity = this.scene.GetEntityByUniqueID(buildBlockID);
                }
                else if (buildBlockID == -1 && this.targetBlockEntity != null)
                {
                    this.targetBlockEntity = null;
                }

                // A hangout that is dropped from one role is unregistered only if it does not
                // still fill another role, such as target or pausing hangout. Unregistering it
                // while it is still referenced would leave this magic unregistered at a hangout it
                // still uses.
                if (oldStartH != this.moveStartHangout)
                {
                    if (oldStartH != null && (oldStartH != this.moveTargetHangout && oldStartH != this.pausingHangout))
                    {
                        oldStartH.UnregisterMagic(this);
                    }
                    if (this.moveStartHangout != null)
                    {
                        this.moveStartPos = this.moveStartHangout.GetMagicPositionRegisterMagic(this);
                    }
                }
                if (oldTargetH != this.moveTargetHangout)
                {
                    if (oldTargetH != null && (oldTargetH != this.moveStartHangout && oldTargetH != this.pausingHangout))
                    {
                        oldTargetH.UnregisterMagic(this);
                    }
                    if (this.moveTargetHangout != null)
                    {
                        this.moveTargetPos = this.moveTargetHangout.GetMagicPositionRegisterMagic(this);
                    }
                }
                if (oldPausingH != this.pausingHangout)
                {
                    // The old pausing hangout is released only on a change from not moving to
                    // moving, which matches what a real departure does.
                    if (!oldMovingState && movingState)
                    {
                        if (oldPausingH != null && (oldPausingH != this.moveStartHangout && oldPausingH != this.moveTargetHangout))
                        {
                            oldPausingH.UnregisterMagic(this);
                        }
                        if (this.pausingHangout != null)
                        {
                            this.needUpdateMovePos = true;
                        }
                    }
                }
                // Forces the next visual update to recompute the base position from the restored
                // hangouts and TTL.
                if (this.isMoving && this.moveStartHangout != null && this.moveTargetHangout != null)
                {
                    this.needUpdateMovePos = true;
                }

                // The state TTL is blended only when both frames are in the same state. Otherwise
                // frame 1's value is kept, so a Dying countdown never mixes with a Free one.
                if (scF1 == scF2)
                    this.magicStateTTL = Entity.Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
                else
                    this.magicStateTTL = floatStates[floatOffsetF1];
                // A state change is applied only when both frames agree on the new state. Going
                // from Dying back to Free drops the chain target.
                if (scF1 == scF2 && scF1 != this.magicState)
                {
                    switch (scF1)
                    {
                        case PlayerMagicState.Free:
                            if (this.magicState == PlayerMagicState.Dying)
                            {
                                this.SetTarget(null);
                            }
                            break;
                        case PlayerMagicState.Dying:
                            break;
                        default:
                            Debug.Assert(false);
                            break;
                    }
                    this.magicState = scF1;
                }
                switch (this.magicState)
                {
                    case PlayerMagicState.Free:
                        break;
                    case PlayerMagicState.Dying:
                        break;
                    case PlayerMagicState.Dead:
                        break;
                    default:
                        Debug.Assert(false);
                        break;
                }
            }
            catch (Exception e)
            {
                GameManager.Logger.LogException(this.ToString(), "SetLogicStates(10)", e);
            }
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
    }
}
