using System;
using Microsoft.Xna.Framework;
using Jitter.Dynamics;

namespace ProjectFluid
{
    /// <summary>
    /// Holds the game's tuning values. Fields marked const or readonly are fixed at compile time or
    /// type load. Properties with private setters stay at their type default until
    /// InitializeFromStream has run, so code that reads them earlier sees zero or null.
    /// </summary>
    public static class GameConstants
    {
        /// <summary>
        /// Maximum width of a level
        /// </summary>
        public static uint MaxLevelWidth { get; private set; }

        /// <summary>
        /// Maximum layer count of a level.
        /// </summary>
        public static uint MaxLevelLayerCount { get; private set; }

        /// <summary>
        /// Maximum Depth of a level.
        /// </summary>
        public static uint MaxLevelDepth { get; private set; }

        /// <summary>
        /// Minimum width of a level
        /// </summary>
        public static uint MinLevelWidth { get; private set; }

        /// <summary>
        /// Minimum layer count of a level.
        /// </summary>
        public static uint MinLevelLayerCount { get; private set; }

        /// <summary>
        /// Minimum Depth of a level.
        /// </summary>
        public static uint MinLevelDepth { get; private set; }

        /// <summary>
        /// Size of a cubic block with width, height and depth being this property in each axis
        /// </summary>
        public static uint BlockSize { get; private set; }

        /// <summary>
        /// The half block size
        /// </summary>
        public static float HalfBlockSize { get; private set; }

        /// <summary>
        /// The Quarter block size
        /// </summary>
        public static float QuarterBlockSize { get; private set; }

        /// <summary>
        /// The ResourceName of the default font
        /// </summary>
        public static string DefaultFontResName { get; private set; }

        #region Physics
        /// <summary>
        /// Basic gravity direction.
        /// </summary>
        public static readonly Vector3 BASE_GRAVITY_DIR = Vector3.Down;

        #endregion

        #region Materials

        /// <summary>
        /// Default block material.
        /// </summary>
        public static readonly Material MATERIAL_BLOCK_SURFACE = new Material(0.1f, 0.00f, 0.00f);

        /// <summary>
        /// Default freeblock material.
        /// </summary>
        public static readonly Material MATERIAL_FREEBLOCK_SURFACE = new Material(0.20f, 0.50f, 0.30f);

        /// <summary>
        /// Default player material.
        /// </summary>
        public static readonly Material MATERIAL_PLAYER_SURFACE = new Material(0.15f, 0.00f, 0.00f);

        /// <summary>
        /// Water material
        /// </summary>
        public static readonly Material MATERIAL_WATER = new Material(0.25f, 0.50f, 0.30f);

        /// <summary>
        /// Stone material
        /// </summary>
        public static readonly Material MATERIAL_STONE = new Material(0.30f, 0.60f, 0.40f);

        /// <summary>
        /// Gravyless material
        /// </summary>
        public static readonly Material MATERIAL_GRAVYTILT_SURFACE = new Material(2.00f, 0.00f, 0.00f);

        /// <summary>
        /// Bouncy block surface material
        /// </summary>
        public static readonly Material MATERIAL_BOUNCYBLOCK_SURFACE = new Material(2.00f, 0.50f, 0.30f);

        #endregion

        #region Acid

        /// <summary>
        /// Basic acid weight
        /// </summary>
        public static float ACID_BASE_WEIGHT { get; private set; }

        /// <summary>
        /// Evaporaterate of acid against lava
        /// </summary>
        public static float ACID_LAVA_EVAPORATE_FACTOR = 4;

        /// <summary>
        /// Factor describing the strengthness of the mini acid hit to the player
        /// </summary>
        public static float ACID_ACIDNESSBALANCE_FACTOR { get; private set; }

        /// <summary>
        /// Range of gettinf acidness from mini acid hit
        /// </summary>
        public static float ACID_EVAPORATE_FACTOR { get; private set; }

        /// <summary>
        /// Max distance in mini fluid hit to get score 0
        /// </summary>
        public static float ACID_MAXBALANCE_DISTANCE { get; private set; }

        #endregion

        #region Lava

        /// <summary>
        /// Basic lava weight
        /// </summary>
        public static float LAVA_BASE_WEIGHT { get; private set; }

        /// <summary>
        /// Cooldown factor of lava
        /// </summary>
        public static float LAVA_COOLDOWN_FACTOR { get; private set; }

        /// <summary>
        /// Factor describing the strengthness of the mini lava hit to the player
        /// </summary>
        public static float LAVA_HEATBALANCE_FACTOR { get; private set; }

        /// <summary>
        /// Range of getting heat from mini lava hit
        /// </summary>
        public static float LAVA_FLUID_HEAT_RANGE { get; private set; }

        #endregion

        #region Conductive

        /// <summary>
        /// Time needed to charge a conductive block.
        /// </summary>
        public static float CONDUCTIVE_CHARGE_TIME { get; private set; }

        /// <summary>
        /// Time needed to uncharge a conductive block.
        /// </summary>
        public static float CONDUCTIVE_UNCHARGE_TIME { get; private set; }

        /// <summary>
        /// Charge distance of acid.
        /// </summary>
        public static float CONDUCTIVE_ACID_CHARGE_DIST { get; private set; }

        /// <summary>
        /// Charge distance of a source.
        /// </summary>
        public static float CONDUCTIVE_SOURCE_CHARGE_DIST { get; private set; }

        /// <summary>
        /// Charge distance between blocks.
        /// </summary>
        public static float CONDUCTIVE_BLOCK_CHARGE_DIST { get; private set; }

        /// <summary>
        /// Softness of the conductive constraint.
        /// </summary>
        public static float CONDUCTIVE_CONSTRAINT_SOFTNESS { get; private set; }

        #endregion

        #region Regeneration

        /// <summary>
        /// Delay of the regeneration after receiving damage.
        /// </summary>
        public static float REGENERATION_DELAY_ON_DAMAGE { get; private set; }

        /// <summary>
        /// Strength of the regeneration.
        /// </summary>
        public static float REGENERATION_STRENGTH { get; private set; }

        #endregion

        #region Player Movement

        /// <summary>
        /// Base speed of walk and run mode
        /// </summary>
        public static float PLAYER_WALK_SPEED { get; private set; }

        /// <summary>
        /// Base speed of run mode
        /// </summary>
        public static float PLAYER_RUN_SPEED { get; private set; }

        /// <summary>
        /// Base upright force
        /// </summary>
        public static float PLAYER_JUMP_FORCE { get; private set; }

        /// <summary>
        /// Movment behaviour normally
        /// </summary>
        public static float PLAYER_MOVE_INERTIA { get; private set; }

        /// <summary>
        /// Movment behaviour in air
        /// </summary>
        public static float PLAYER_MOVE_INERTIA_InAir { get; private set; }

        /// <summary>
        /// The max tilt angle for gravitychange in gravitywarps
        /// </summary>
        public const float GRAVI_TILT_MAX_ANGLE = 0.07f;

        /// <summary>
        /// Speed of the weapon bubble moving along the eye ray
        /// </summary>
        public const float GRAVI_BUBBLE_MOVE_RAY_EYE_SPEED = 3.0f;

        /// <summary>
        /// Force pow of the weapon bubble
        /// </summary>
        public const float GRAVI_BUBBLE_FORCE_POW = 2.5f;
     
        /// <summary>
        /// Maximal speed for the weapon bubble to move
        /// </summary>
        public const float GRAVI_BUBBLE_MOVE_MAXSPEED = 5.0f;

        /// <summary>
        /// Maximal speed for the weapon bubble to move while not accepted
        /// </summary>
        public const float GRAVI_BUBBLE_MOVE_NONACCEPT_MAXSPEED = 1.6f;

        /// <summary>
        /// Maximal distance of the weapon bubble [0..1]
        /// </summary>
        public const float GRAVI_BUBBLE_MOVE_ACCELERATE_DIST = 3.0f;

        /// <summary>
        /// Move pow of the bubble distance
        /// </summary>
        public const float GRAVI_BUBBLE_MOVE_POW = 0.6f;

        /// <summary>
        /// Maximum time the non accept is
        /// </summary>
        public const float GRAVI_BUBBLE_NON_ACCEPT_MAX_TIME = 0.9f;

        /// <summary>
        /// The hold angle threshold for the ray gun act
        /// </summary>
        public const float GRAVI_BUBBLE_HOLD_ANGLE_THRESHOLD = -0.2f;

        /// <summary>
        /// The max moving rate of the bubble on a new axis
        /// </summary>
        public const float GRAVI_BUBBLE_MAX_MOVE_RATE = 0.001f;

        /// <summary>
        /// Base gravity force between two object
        /// </summary>
        public const float BASE_GRAVITY_FORCE = 10.0f;

        /// <summary>
        /// The rotate speed for gravitychange in gravitywarps
        /// </summary>
        public const float GRAVI_TILT_ROTATE_SPEED = 5;

        /// <summary>
        /// Factor for enlarging/small the force of a single gravity point with the use of the players brightness
        /// </summary>
        public static float GRAVYSPOT_GRAVITYFORCE_FACTOR { get; private set; }

        /// <summary>
        /// The counter force damping rate
        /// </summary>
        public static float GRAVYSPOT_DAMPING_FACTOR { get; private set; }

        /// <summary>
        /// The force that is used to affect gravityboxes
        /// </summary>
        public const float GRAVYSPOT_ANTIGRAVITYFORCE_FACTOR = 0.05f;

        /// <summary>
        /// maxium force factor
        /// </summary>
        public const float GRAVYSHOT_MAX_FORCE_FACTOR = 1.5f;

        /// <summary>
        /// minium force factor
        /// </summary>
        public const float GRAVYSHOT_MIN_FORCE_FACTOR = 0.8f;

        /// <summary>
        /// Gravity force of the energy gun
        /// </summary>
        public static float GRAVYSHOT_GRAVITY_FORCE { get; private set; }

        /// <summary>
        /// the size that is affected from the energy gun
        /// </summary>
        public static float GRAVYSHOT_FIELD_RADIUS { get; private set; }

        /// <summary>
        /// Minimum delta velocity the object must have in order to receive fallen damage.
        /// </summary>
        public static float INFLICTDAMAGE_FALLINGSTONE_MIN_DELTA_VELOCITY { get; private set; }

        /// <summary>
        /// Damage dealed to the player:
        /// How is calculated:
        /// I(objectWeight) * INFLICTDAMAGE_FALLINGSTONE_WEIGHTDAMAGE * StampDeltaVelocity
        /// </summary>
        public static float INFLICTDAMAGE_FALLINGSTONE_WEIGHTDAMAGE { get; private set; }

        /// <summary>
        /// Falling damage threshold.
        /// </summary>
        public static float INFLICTDAMAGE_FALL_DAMAGETHRESHOLD { get; private set; }

        /// <summary>
        /// Falling death threshold.
        /// </summary>
        public static float INFLICTDAMAGE_FALL_DEATHTHRESHOLD { get; private set; }
        /// <summary>
        /// Cooldown of dealing damage below min border
        /// </summary>
        public const float INFLICTDAMAGE_FALLINGSTONE_COOLDOWN = 1;

        /// <summary>
        /// The instant death heat treshold. If the player is closer than INFLICTDAMAGE_HEAT_INSTANTDEATH_DIST
        /// and the heat is above INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT then instantly die.
        /// </summary>
        public static float INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT { get; private set; }

        /// <summary>
        /// The instant death heat treshold.
        /// </summary>
        public const float INFLICTDAMAGE_HEAT_INSTANTDEATH_DIST = 0.1f;

        /// <summary>
        /// The minimal distance for heat damage
        /// </summary>
        public static float INFLICTDAMAGE_HEAT_DANGERDISTANCE { get; private set; }

        /// <summary>
        /// The minimum distance that makes a flame deal damage.
        /// </summary>
        public const float INFLICTDAMAGE_HEAT_DEATHDISTANCE = 0.65f;

        /// <summary>
        /// Heat damage
        /// </summary>
        public static float INFLICT_DAMAGE_HEAT { get; private set; }

        /// <summary>
        /// Damage dealed per second by missing to fluid.
        /// </summary>
        public static float INFLICT_DAMAGE_ACID_CONTINOUS { get; private set; }

        /// <summary>
        /// Cooldown between each fluid damage (if missed)
        /// </summary>
        public const float ACID_DAMAGE_HIT_FREQUENCY = 0.5f;

        /// <summary>
        /// The threshold for object penetration of the player.
        /// </summary>
        public const float OBJECT_PENETRATION_DAMAGE_THRESHOLD = 0.5f;

        /// <summary>
        /// The death threshold for object penetration of the player.
        /// </summary>
        public const float OBJECT_PENETRATION_DEATH_THRESHOLD = 0.9f;

        /// <summary>
        /// The threshold for ground penetration of the player.
        /// </summary>
        public const float GROUND_PENETRATION_DAMAGE_THRESHOLD = 0.5f;

        /// <summary>
        /// The death threshold for ground penetration of the player.
        /// </summary>
        public const float GROUND_PENETRATION_DEATH_THRESHOLD = 0.7f;

        /// <summary>
        /// The width of the player body.
        /// </summary>
        public const float PLAYER_BODY_WIDTH = 0.6f;

        /// <summary>
        /// The height of the player body.
        /// </summary>
        public const float PLAYER_BODY_HEIGHT = 1.2f;

        /// <summary>
        /// The distance from the body to the camera below the head.
        /// </summary>
        public const float PLAYER_BODY_CAM_UNDER_HEAD = 0.2f;

        /// <summary>
        /// Damage of the acid hit.
        /// </summary>
        public const float INFLICT_DAMAGE_ACID_HIT = 0.4f;

        /// <summary>
        /// Damage of the mini acid hit.
        /// </summary>
        public const float INFLICT_DAMAGE_MINI_ACID_HIT = 0.4f;

        /// <summary>
        /// Damage of the mini lava hit.
        /// </summary>
        public const float INFLICT_DAMAGE_MINI_LAVA_HIT = 0.6f;

        /// <summary>
        /// How long does the player is pushed back after its hit.
        /// </summary>
        public const float PUSHBACK_PUSH_DIST = 0.2f;

        /// <summary>
        /// The heat veloctiy that the player gets when hitting a fluid.
        /// </summary>
        public const float PUSHBACK_PUSH_VELCOITY = 4f;

        /// <summary>
        /// The min Heat to get PushBack
        /// </summary>
        public const float PUSHBACK_HEAT_THRESHHOLD = 0.2f;

        /// <summary>
        /// The damage dealed when he falls in stairs.
        /// </summary>
        public const float INFLICT_DAMAGE_PUSHBACK_HIT = 0.3f;

        /// <summary>
        /// The damage dealed when he hit a gravi bubble
        /// </summary>
        public const float INFLICT_DAMAGE_PUSHBACK_GRAVIBUBBLE_HIT = 0.5f;

        /// <summary>
        /// Amount of damage per sec that the hit from a fluid minipartical does.
        /// </summary>
        public const float MINI_DAMAGE_HIT_FREQUENCY = 0.5f;

        /// <summary>
        /// Damage dealt when using a conductive block uploaded with charge.
        /// </summary>
        public static float INFLICTDAMAGE_LOADED_CONDUCTIVE { get; private set; }
        #endregion

        #region Player Physics

        /// <summary>
        /// The mass of the player.
        /// </summary>
        public const float PLAYER_MASS = 40f;

        /// <summary>
        /// The maximal vertical velocity of the player.
        /// </summary>
        public const float MAX_PLAYER_BODY_VERTICAL_VELOCITY = 14f;

        /// <summary>
        /// The maximal total velocity of the player.
        /// </summary>
        public const float MAX_PLAYERBODY_TOTAL_VELOCITY = 20f;

        /// <summary>
        /// The maximal velocity of a fluid body.
        /// </summary>
        public const float MAX_FLUID_BODY_VELOCITY = 14.0f;

        /// <summary>
        /// The maximal velocity of a freeblock body.
        /// </summary>
        public const float MAX_FREEBLOCK_BODY_VELOCITY = 8.0f;

        /// <summary>
        /// Constraint y offset.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_Y_OFFSET = -1.2f;

        /// <summary>
        /// Constraint length.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_LENGTH = 1f;

        /// <summary>
        /// Constraint softness.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_SOFTNESS = 0.008f;

        /// <summary>
        /// Constraint bias
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_BIAS_FACTOR = 0.3f;

        /// <summary>
        /// Constraint dulness.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_DULLNESS = 0.3f;

        /// <summary>
        /// Constraint dulness when far.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_DULLNESS_FAR = 0.0f;

        /// <summary>
        /// Constraint far distance.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_FAR_DIST = 3f;

        /// <summary>
        /// Constraint dulness on the xz plane.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_DULLNESS_XZ = 1f;

        /// <summary>
        /// Constraint dulness on the y axis.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_DULLNESS_Y = 1f;

        /// <summary>
        /// Constraint maximal velocity.
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_MAXVEL = 30f;

        /// <summary>
        /// Player magic constraint normal vector masking multiplier
        /// </summary>
        public const float PLAYER_MAGIC_CONSTRAINT_DIR_MASKING = 0.01f;

        /// <summary>
        /// Maximal distance allowed from the drag start point to the dragpoint.
        /// </summary>
        public const float MAX_DRAG_START_DIST = 2f;

        /// <summary>
        /// Distance of the player to the player drag point.
        /// </summary>
        public const float PLAYER_DRAG_POINT_DISTANCE = 1.5f;

        /// <summary>
        /// Counters the drag force if the drag point is too low.
        /// </summary>
        public const float PLAYER_DRAG_COUNTER_FORCE_FACTOR = 0.9f;

        /// <summary>
        /// Counters the drag force if the its ort velocity adds the drag point.
        /// </summary>
        public const float PLAYER_DRAG_COUNTER_FORCE_VELORTH_FACTOR = 0.7f;

        /// <summary>
        /// Height of the players drag point
        /// </summary>
        public const float PLAYER_DRAG_POINT_HEIGHT = 1f;

        /// <summary>
        /// Strength of the player drag point.
        /// </summary>
        public const float PLAYER_DRAG_FORCE = 3500f;

        /// <summary>
        /// side way multiplication factor for to get the force depentent on the weight
        /// </summary>
        public const float PLAYER_DRAG_FORCE_WEIGHTDEPEND = 4f;

        /// <summary>
        /// The maximal distance that keeps the force strength maximal.
        /// </summary>
        public const float PLAYER_DRAG_MAX_FORCE_DIST = 1f;

        /// <summary>
        /// The maximal distance of the drag ray from the player.
        /// </summary>
        public const float PLAYER_DRAG_MAXDIST = 4f;

        /// <summary>
        /// dest point from the player towards the block to append the force to
        /// </summary>
        public const float PLAYER_DRAG_COUNTER_ORTH_POW = 0.8f;
        #endregion

        #region Explosions

        /// <summary>
        /// The size (edge width) of a giant block.
        /// </summary>
        public const int GIANT_BLOCK_SIZE = 1000;

        /// <summary>
        /// The size of an exploded freeblock edge.
        /// </summary>
        public const float EXPLODED_FREEBLOCK_SIZE = 0.125f;

        /// <summary>
        /// The exploded freeobject texture.
        /// </summary>
        public const int EXPLODED_FREEBLOCK_TEXTURE = 0;

        /// <summary>
        /// Maximum number of down scaled free blocks that are allowed in the physics manager.
        /// </summary>
        public const int EXPLODED_FREEBLOCK_MAX_COUNT = 64;

        /// <summary>
        /// Probability of placing an exploded freeblock into a slot (excluding surface).
        /// </summary>
        public const float EXPLODED_FREEBLOCK_PROPABILITY = 0.3f;

        /// <summary>
        /// The starting velocity of a down scaled free block.
        /// </summary>
        public const float EXPLODED_FREEBLOCK_VELOCITY = 2f;

        /// <summary>
        /// Minimum lifetime of an exploded spot.
        /// </summary>
        public const float EXPLODED_FREEBLOCK_MIN_TTL = 2f;

        /// <summary>
        /// Maximum lifetime of an exploded spot.
        /// </summary>
        public const float EXPLODED_FREEBLOCK_MAX_TTL = 8f;

        /// <summary>
        /// Whether the weapon movement is enabled.
        /// </summary>
        public const bool WEAPON_MOVEMENT_ENABLED = true;

        /// <summary>
        /// Speed of the weapon bobbing.
        /// </summary>
        public const float WEAPON_BOBBING_SPEED = 1.05f;

        /// <summary>
        /// Intensity of the weapon bobbing.
        /// </summary>
        public const float WEAPON_BOBBING_INTENSITY = 0.02f;

        /// <summary>
        /// Y threshold of the weapon bobbing.
        /// </summary>
        public const float WEAPON_BOBBING_Y_THRESHOLD = 3.5f;

        /// <summary>
        /// Intensity of the weapon recoil.
        /// </summary>
        public const float WEAPON_RECOIL_INTENSITY = 0.25f;

        /// <summary>
        /// Interpolation speed of the weapon recoil.
        /// </summary>
        public const float WEAPON_RECOIL_INTERPOLATE_SPEED = 5f;

        /// <summary>
        /// Intensity of the y velocity effect on the weapon.
        /// </summary>
        public const float WEAPON_Y_VELO_EFFECT_INTENSITY = 0.02f;

        /// <summary>
        /// Interpolation speed of the y velocity effect on the weapon.
        /// </summary>
        public const float WEAPON_Y_VELO_EFFECT_INTERPOLATE_SPEED = 1f;

        /// <summary>
        /// Whether the weapon beam shaking is enabled.
        /// </summary>
        public const bool WEAPON_BEAM_SHAKING_ENABLED = false;

        /// <summary>
        /// Speed of the weapon beam shaking.
        /// </summary>
        public const float WEAPON_BEAM_SHAKING_SPEED = 30f;

        /// <summary>
        /// Intensity of the weapon beam shaking.
        /// </summary>
        public const float WEAPON_BEAM_SHAKING_INTENSITY = 0.00125f;

        #endregion

        #region Connections

        /// <summary>
        /// Elasticity of a current connection.
        /// </summary>
        public const float CURRENT_CONNECTION_ELASTICITY = 0.8f;

        /// <summary>
        /// Maximal elasticity of a current connection.
        /// </summary>
        public const float CURRENT_CONNECTION_ELASTICITY_MAX = 1.6f;

        /// <summary>
        /// Minimal softness of a current connection.
        /// </summary>
        public const float CURRENT_CONNECTION_MIN_SOFTNESS = 0.006f;

        /// <summary>
        /// First maximal softness of a current connection.
        /// </summary>
        public const float CURRENT_CONNECTION_MAX1_SOFTNESS = 0.02f;

        /// <summary>
        /// Second maximal softness of a current connection.
        /// </summary>
        public const float CURRENT_CONNECTION_MAX2_SOFTNESS = 0.001f;

        /// <summary>
        /// Break time of a current connection.
        /// </summary>
        public const float CURRENT_BREAK_TIME = 0.5f;

        /// <summary>
        /// Speed of a thrown fluid.
        /// </summary>
        public const float FLUID_THROW_SPEED = 10f;

        /// <summary>
        /// Trigger threshold.
        /// </summary>
        public const float TRIGGER_TRESHOLD = 0.9f;

        /// <summary>
        /// Softness of the magic block constraint.
        /// </summary>
        public const float MAGICBLOCK_CONSTRAINT_SOFTNESS = 0.005f;

        /// <summary>
        /// Bias of the magic block constraint.
        /// </summary>
        public const float MAGICBLOCK_CONSTRAINT_BIAS = 20f;

        /// <summary>
        /// Damping of the magic block constraint.
        /// </summary>
        public const float MAGICBLOCK_CONSTRAINT_DAMP = 0.8f;

        #endregion

        #region Frame Limits

        /// <summary>
        /// Maximum number of sounds started per frame.
        /// </summary>
        public const int MAX_SOUNDS_START_PER_FRAME = 10;

        /// <summary>
        /// Maximum number of particle emitters created per frame.
        /// </summary>
        public const int MAX_PARTICLE_EMITS_CREATED_PER_FRAME = 15;

        /// <summary>
        /// Maximum number of particle emitters started per frame.
        /// </summary>
        public const int MAX_PARTICLE_EMITS_STARTED_PER_FRAME = 15;

        /// <summary>
        /// Maximum number of exploded blocks per frame.
        /// </summary>
        public const int MAX_EXPL_BLOCKS_PER_FRAME = 20;

        /// <summary>
        /// Maximum number of mini fluids per pool per frame.
        /// </summary>
        public const int MAX_MINIFLUIDS_PERPOOL_PER_FRAME = 10;

        /// <summary>
        /// Time span of the mini fluids per pool limit.
        /// </summary>
        public const float MAX_MINIFLUIDS_PERPOOL_TIME = 3f;

        /// <summary>
        /// Maximum number of mini fluids per pool.
        /// </summary>
        public const int MAX_MINIFLUIDS_PERPOOL_COUNT = 20;

        /// <summary>
        /// Time span of the mini fluids per fluid limit.
        /// </summary>
        public const float MAX_MINIFLUIDS_PERFLUID_TIME = 5f;

        /// <summary>
        /// Maximum number of mini fluids per fluid.
        /// </summary>
        public const int MAX_MINIFLUIDS_PERFLUID_COUNT = 3;

        #endregion

        #region Free Blocks

        /// <summary>
        /// Basic freeblock weight
        /// </summary>
        public static float FREE_BLOCK_BASE_WEIGHT { get; private set; }

        #endregion

        #region Materials

        /// <summary>
        /// The Pipe Radius
        /// </summary>
        public static float PIPE_RADIUS { get; private set; }

        /// <summary>
        /// The I-Beam Size
        /// </summary>
        public static float IBEAM_SIZE { get; private set; }

        /// <summary>
        /// The gravity change factor
        /// </summary>
        public static float GRAVI_CHANGE_FACTOR { get; private set; }

        #endregion
        #region Methods

        /// <summary>
        /// Initializes the constants from stream.
        /// </summary>
        public static void InitializeFromStream()
        {
            // Any failure while reading is logged and then raised again. Properties assigned
            // before the failure keep their new values, and the rest keep their old ones or the
            // type default. Callers cannot assume the constants are either all loaded or all
            // unchanged.
            try
            {
                // Every value below is read one after another with no field names or count, so the
                // reads must match the stream's layout exactly. Inserting, removing or reordering
                // a read shifts every later value, and any value read too early or too late gets
                // misread. A stream that ends early throws, and the catch below logs that and
                // raises it again.
                var StreamOperator = GameManager.FileStreamProvider.GetGameConstantsStream();
                // Read the header stuff.
                int clsVer = StreamOperator.ReadInt32();

                // Read the level stuff.
                MaxLevelWidth = StreamOperator.ReadUInt32();
                // The maximum width, layer count and depth are read first, then the three
                // minimums. Nothing here checks that each minimum is at most its maximum; that
                // ordering comes from the stream data alone.
                MaxLevelLayerCount = StreamOperator.ReadUInt32();
                // Read as an unsigned 32-bit value, so the stream cannot give a negative depth.
                // Zero is still accepted.
                MaxLevelDepth = StreamOperator.ReadUInt32();
                // The minimum bounds start here. They are read in the same width, layer count and
                // depth order as the maximums above.
                MinLevelWidth = StreamOperator.ReadUInt32();
                // Still part of the fixed level block of the layout; it must stay between the
                // minimum width and minimum depth reads.
                MinLevelLayerCount = StreamOperator.ReadUInt32();
                // This is the last of the six level bounds. The block size follows it directly in
                // the stream.
                MinLevelDepth = StreamOperator.ReadUInt32();
                // Both half and quarter block sizes below are computed from this value. A
                // BlockSize of zero makes both of them zero as well.
                BlockSize = StreamOperator.ReadUInt32();
                // Derived from BlockSize rather than read, so it must come after the BlockSize
                // read. It is float, so an odd size keeps its fraction: a BlockSize of 3 gives
                // 1.5.
                HalfBlockSize = BlockSize * 0.5f;
                // QuarterBlockSize is BlockSize times WEAPON_RECOIL_INTENSITY, which is 0.25, so a
                // BlockSize of 2 gives 0.5. Changing that recoil constant also changes this value.
                // It must run after BlockSize is read.
                QuarterBlockSize = BlockSize * WEAPON_RECOIL_INTENSITY;
                // The only string in the layout. Its length comes from the stream itself, so the
                // position of every float after it depends on this string being read correctly.
                DefaultFontResName = StreamOperator.ReadString();

                // Read the fluid stuff.
                ACID_BASE_WEIGHT = StreamOperator.ReadSingle();
                // Acid values are read in this order: base weight, acidness balance, evaporate
                // factor, max balance distance. ACID_LAVA_EVAPORATE_FACTOR is not in the stream;
                // it keeps its in-code value of 4.
                ACID_ACIDNESSBALANCE_FACTOR = StreamOperator.ReadSingle();
                // Taken from the stream, separate from the fixed ACID_LAVA_EVAPORATE_FACTOR field.
                ACID_EVAPORATE_FACTOR = StreamOperator.ReadSingle();
                // This is the last acid value. The lava block follows it directly.
                ACID_MAXBALANCE_DISTANCE = StreamOperator.ReadSingle();

                // Lava values are read in this order: base weight, cooldown factor, heat balance
                // factor, heat range.
                LAVA_BASE_WEIGHT = StreamOperator.ReadSingle();
                // The second value in the lava block.
                LAVA_COOLDOWN_FACTOR = StreamOperator.ReadSingle();
                // The third value in the lava block.
                LAVA_HEATBALANCE_FACTOR = StreamOperator.ReadSingle();
                // This closes the fluid section. Player movement values follow it directly.
                LAVA_FLUID_HEAT_RANGE = StreamOperator.ReadSingle();

                // Player movement stuff.
                PLAYER_WALK_SPEED = StreamOperator.ReadSingle();
                // Read separately from the walk speed above it. No relation between walk and run
                // speed is enforced here.
                PLAYER_RUN_SPEED = StreamOperator.ReadSingle();
                // The jump force is read after both speeds and before the two inertia values.
                PLAYER_JUMP_FORCE = StreamOperator.ReadSingle();
                // The ground inertia is read here; the in-air inertia follows it directly.
                PLAYER_MOVE_INERTIA = StreamOperator.ReadSingle();
                // This is the last player movement value before the conductive block.
                PLAYER_MOVE_INERTIA_InAir = StreamOperator.ReadSingle();

                // Conductive stuff.
                CONDUCTIVE_CHARGE_TIME = StreamOperator.ReadSingle();
                // The charge time and uncharge time are independent values. Neither is derived
                // from the other.
                CONDUCTIVE_UNCHARGE_TIME = StreamOperator.ReadSingle();
                // The three charge distances are read in this order: acid, source, block.
                CONDUCTIVE_ACID_CHARGE_DIST = StreamOperator.ReadSingle();
                // The second of the three charge distances.
                CONDUCTIVE_SOURCE_CHARGE_DIST = StreamOperator.ReadSingle();
                // The third of the three charge distances.
                CONDUCTIVE_BLOCK_CHARGE_DIST = StreamOperator.ReadSingle();
                // The constraint softness closes the conductive block.
                CONDUCTIVE_CONSTRAINT_SOFTNESS = StreamOperator.ReadSingle();

                // Gravity stuff.
                GRAVYSPOT_GRAVITYFORCE_FACTOR = StreamOperator.ReadSingle();
                // Only the gravity spot force and damping come from the stream. The other gravity
                // spot and bubble values are compile-time constants.
                GRAVYSPOT_DAMPING_FACTOR = StreamOperator.ReadSingle();

                // Energy Gun stuff.
                GRAVYSHOT_GRAVITY_FORCE = StreamOperator.ReadSingle();
                // The energy gun's force and field radius are loaded here. Its minimum and maximum
                // force factors are fixed constants.
                GRAVYSHOT_FIELD_RADIUS = StreamOperator.ReadSingle();

                // Fall damage stuff.
                INFLICTDAMAGE_FALLINGSTONE_MIN_DELTA_VELOCITY = StreamOperator.ReadSingle();
                // The summary on this property shows how it is used: object weight times this
                // factor times the delta velocity.
                INFLICTDAMAGE_FALLINGSTONE_WEIGHTDAMAGE = StreamOperator.ReadSingle();
                // The fall damage and fall death thresholds are read as a pair, damage first.
                // Nothing here checks that the death threshold lies above the damage threshold.
                INFLICTDAMAGE_FALL_DAMAGETHRESHOLD = StreamOperator.ReadSingle();
                // This ends the fall damage block. The heat values follow it.
                INFLICTDAMAGE_FALL_DEATHTHRESHOLD = StreamOperator.ReadSingle();

                // Heat damage stuff.
                INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT = StreamOperator.ReadSingle();
                // Only the instant-death heat and the danger distance are loaded here. The
                // instant-death distance and the death distance are constants.
                INFLICTDAMAGE_HEAT_DANGERDISTANCE = StreamOperator.ReadSingle();

                // Infliction of damage.
                INFLICT_DAMAGE_ACID_CONTINOUS = StreamOperator.ReadSingle();
                // The continuous acid damage is read before the heat damage, even though the
                // properties are declared in the opposite order. The stream order is what counts.
                INFLICT_DAMAGE_HEAT = StreamOperator.ReadSingle();
                // The loaded-conductive damage is read here, in the damage block, and not with the
                // conductive values further up.
                INFLICTDAMAGE_LOADED_CONDUCTIVE = StreamOperator.ReadSingle();

                // Regeneration.
                REGENERATION_DELAY_ON_DAMAGE = StreamOperator.ReadSingle();
                // The delay is read before the strength. Both belong to regeneration after damage.
                REGENERATION_STRENGTH = StreamOperator.ReadSingle();

                // Free blocks.
                FREE_BLOCK_BASE_WEIGHT = StreamOperator.ReadSingle();

                // Connection materials.
                PIPE_RADIUS = StreamOperator.ReadSingle();
                // The I-beam size follows the pipe radius. The gravity change factor is the final
                // value in the stream; any extra bytes after it are left unread.
                IBEAM_SIZE = StreamOperator.ReadSingle();
                // This is the last read. Adding a new loaded value means appending it here, at the
                // end, in step with the data file.
                GRAVI_CHANGE_FACTOR = StreamOperator.ReadSingle();
            }
            catch (Exception exc)
            {
                // The exception is logged under this class and method name before it is raised
                // again. Startup does not continue quietly with partly loaded constants.
                GameManager.Logger.LogException("Constants", "InitializeFromStream()", exc, 0);
                throw exc;
            }

        }
        #endregion
    }
}
