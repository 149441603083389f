/*
 * Simulates a heat-carrying lava sphere as a physics fluid entity. Each frame, UpdateVisualization
 * scrolls the texture offsets, picks render stages and the light flag from the effect factor and
 * camera distance, and drives the rolling and bubbling sounds and the dust and spark emitters.
 * PrePhysics turns sudden velocity changes into impact sounds, mini-fluid spawns and falling-stone
 * damage to touching players. UpdateFluid exchanges heat with nearby acid, other lava and grass.
 * Draw groups runs of adjacent lava entities into shared static instancers, and OnBeginDraw
 * chooses the effect and technique for each render stage.
 */
namespace ProjectFluid
{
    using System;

    using System.Collections.Generic;

    using Jitter.LinearMath;

    using Util;

    using Microsoft.Xna.Framework;

    using Microsoft.Xna.Framework.Graphics;

    using QUARAREN;

    using Jitter.Dynamics;

    using Sounds;

    using Particles;

    using Jitter.Collision;

    using Jitter.Collision.Shapes;

    /// <summary>
    /// Lava fluid entity. Its heat is the inherited Factor, kept in the 0..1 range by
    /// TryBalanceHeat, and most visual and audio behaviour is derived from FluidEffectFactor.
    /// </summary>
    public class LavaFluidEntity : FluidEntity
    {
        /// <summary>
        /// Draw uses this value to detect where a run of consecutive lava entities in the draw list
        /// starts and ends, so the run can be batched.
        /// </summary>
        public const int DRAWORDER = 1100;

        /// <summary>
        /// Orange colour passed to the effect light in the lighting stage.
        /// </summary>
        public static Vector3 LIGHT_COLOR = new Vector3(1.0f, 0.4f, 0.0f);

        /// <summary>
        /// Attenuation vector passed to the effect light together with LIGHT_COLOR.
        /// </summary>
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0.0f, 0.3f, 1.05f);

        /// <summary>
        /// The constructor strips Collidable from this for mini fluids, and _type then reports the
        /// stripped value.
        /// </summary>
        private readonly EntityType entityType = EntityType.LavaFluidEntity | EntityType.Collidable;

        public const float MinHeat = 0.1f;

        public const float MinDamageHeat = 0.15f;

        /// <summary>
        /// Factor must exceed this before UpdateFluid sets nearby grass on fire. The same 0.2 value
        /// also serves as a time limit, a dust offset multiplier and a sound volume term elsewhere
        /// in this class.
        /// </summary>
        public const float MinGrassBurnHeat = 0.2f;

        /// <summary>
        /// Factor must exceed this before this lava heats nearby acid in UpdateFluid.
        /// </summary>
        public const float MinCooldownHeat = 0.080000006f;

        /// <summary>
        /// Peak value of CurrentLightIntensity.
        /// </summary>
        public const float LIGHT_INTENSITY = 7.9f;

        public const float LIGHT_RANGE = 4.0f;

        public const float LIGHT_INTENSITY_COEFF_0 = 3.0f;

        public const float LIGHT_INTENSITY_COEFF_1 = 5.0f;

        /// <summary>
        /// FluidEffectFactor must exceed this for drawLight to be set.
        /// </summary>
        public const float LIGHTING_TRESHOLD = 0.35f;

        /// <summary>
        /// Compared against Random.NextDouble, which returns values below 1.0, so with 1.0 every
        /// instance becomes a light holder.
        /// </summary>
        public const float LIGHTING_PROBABILITY = 1.0f;

        /// <summary>
        /// FluidEffectFactor must exceed this, with the camera closer than LOD2_DISTANCE, to add
        /// the heat-distortion refraction stage.
        /// </summary>
        public const float REFRACTION_TRESHOLD = 0.3f;

        /// <summary>
        /// Serves as the effect-factor threshold for texture scrolling and the lava sound, and as
        /// the angular-velocity threshold for the rolling effects.
        /// </summary>
        public const float ROTATION_TRESHOLD = 0.25f;

        public const float EMISSION_TRESHOLD = 0.1f;

        public const float LOD2_DISTANCE = 50f;

        /// <summary>
        /// Squared form, compared against lastDistanceSqr to avoid a square root per frame.
        /// </summary>
        public const float LOD2_DISTANCE_SQR = LOD2_DISTANCE * LOD2_DISTANCE;

        public const float LOD2_TRANSITION_RANGE_PCT = 0.3f;

        public const float LOD1_DISTANCE = 5.0f;

        /// <summary>
        /// Squared 5-unit radius: inside it, fluid quality level 2 forces the light on, and
        /// non-holder lights fade with distance.
        /// </summary>
        public const float LOD1_DISTANCE_SQR = LOD1_DISTANCE * LOD1_DISTANCE;

        /// <summary>
        /// Recomputed each frame from the collision buffer in UpdateVisualization.
        /// </summary>
        private bool touchingGround = false;

        /// <summary>
        /// Seconds since ground contact was last seen. Rolling dust and sound only play while this
        /// is under 0.2.
        /// </summary>
        private float notTouchGrdTime = 0;

        /// <summary>
        /// Velocity change from the previous physics step. PrePhysics adds it to the current
        /// change, so an impact spread over two steps still counts.
        /// </summary>
        private float lastVelDiff = 0;

        /// <summary>
        /// Starts at 1 so the very first qualifying hit can deal damage; PrePhysics allows at most
        /// one hit per second.
        /// </summary>
        private float timeSinceLastStonefallDamage = 1f;

        private readonly SoundEmitter sound_Roll;

        private readonly SoundEmitter sound_Lava;

        /// <summary>
        /// Random pitch offset in -0.1..0.1, so that separate lava spheres do not sound identical.
        /// </summary>
        private readonly float soundLavaRandomPitch;

        /// <summary>
        /// Dust and spark emitters are created together, only when PcQualityLevel &gt; 0, so a null
        /// dustEmitter also means there is no sparkEmitter.
        /// </summary>
        private readonly ParticleDustSpot dustEmitter;

        private readonly ParticleSparkSphere sparkEmitter;

        /// <summary>
        /// Reused across frames to avoid allocation. UpdateFluid refreshes it only on some frames
        /// and otherwise works on the previous result.
        /// </summary>
        private readonly List<Entity> dynNeighbours = new List<Entity>(16);

        /// <summary>
        /// Shared by every lava entity and created lazily by the first constructor, which lets Draw
        /// batch all lava into one buffer.
        /// </summary>
        public static FluidInstancer DefaultInstancer;

        public static BillboardInstancer DefaultHeatInstancer;

        /// <summary>
        /// Body velocity at the end of the previous physics step, used by PrePhysics to measure
        /// velocity change.
        /// </summary>
        private JVector lastVel;

        /// <summary>
        /// Random start in 0..4 seconds, so the first mini-fluid spawn happens 4 to 8 seconds in
        /// and spheres do not spawn in step.
        /// </summary>
        private float lastMiniFluidSpawnTime = (float)(Entity.rand.NextDouble() * 4.0);

        /// <summary>
        /// Default instancing buffer size. Single buffers are used on a global basis.
        /// </summary>
        public const int DEFAULT_CACHE_SIZE = 50;

        /// <summary>
        /// Computed in UpdateVisualization and read by OnBeginDraw in the lighting stage, so the
        /// update must run before drawing.
        /// </summary>
        private bool drawLight;

        /// <summary>
        /// Squared camera distance captured in UpdateVisualization, reused for LOD tests in the
        /// update and the lighting stage.
        /// </summary>
        private float lastDistanceSqr;

        /// <summary>
        /// The last instanced stage of the frame. Instance buffers are cleared only after this
        /// stage has been dispatched.
        /// </summary>
        private int lastInstancedStage;

        /// <summary>
        /// Set once this entity has been added to the instancer, so later stages in the same frame
        /// reuse the buffer without adding it again. UpdateVisualization resets it each frame.
        /// </summary>
        private bool inInstancer = false;

        /// <summary>
        /// Same role as inInstancer, but for the heat billboard instancer.
        /// </summary>
        private bool inHeatInstancer = false;

        /// <summary>
        /// Accumulated visualization time, driving the light flicker and the mini-fluid spawn
        /// timer.
        /// </summary>
        private float absTime = 0;

        //Linear movement for matlib lava
        private float moveSpeed;

        //Linear movement for heat distortion

        private float heatMoveSpeed;

        /// <summary>
        /// Random 2D direction chosen per instance; it sets the UV scroll direction and the flicker
        /// frequencies.
        /// </summary>
        private Vector2 distortionDirection;

        /// <summary>
        /// Lava surface UV offset. It only scrolls while the effect factor is above
        /// ROTATION_TRESHOLD.
        /// </summary>
        private Vector2 textureUV;

        private Vector2 heatTextureUV;

        private Effect heatEffect;

        private Effect stoneEffect;

        private bool isLightHolder;

        /// <summary>
        /// Set in Draw during the refraction stage when this entity starts a lava run or falls back
        /// to a single draw.
        /// </summary>
        private bool isFirstRefractive;

        /// <summary>
        /// Points to DefaultHeatInstancer after construction. Draw falls back to single drawing
        /// when it is null.
        /// </summary>
        private BillboardInstancer HeatInstancer
        {
            get;
            set;
        }

        /// <summary>
        /// Factors below this are passed to the base as zero, and mini fluids only spawn or query
        /// grass above it.
        /// </summary>
        private const float MinimumFactorForMiniFluids = 0.1f;
        
        /// <summary>
        /// Maps heat-distortion variation bit sets to technique names, so GetCachedTechnique builds
        /// each name only once.
        /// </summary>
        private static Dictionary<int, string> cachedTechniques = new Dictionary<int, string>(16);

        /// <summary>
        /// Squared grass ignition reach, 1.4 blocks, measured beyond this sphere's own radius in
        /// UpdateFluid.
        /// </summary>
        private static readonly float _GrassBurnRangeSq = (float)Math.Pow(1.4f * GameConstants.BlockSize, 2.0);

        protected override EntityType _type
        {
            get
            {
                return this.entityType;
            }
        }

        protected override bool _needUpdate
        {
            get
            {
                return true;
            }
        }

        protected override bool _isStatic
        {
            get
            {
                return false;
            }
        }

        protected override bool _causesCollisions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Piecewise-linear remap of Factor: 0..0.7 maps linearly onto 0..0.6, and above that it
        /// rises from 0.6 by MiniFluidLightIntensityScale across the last 0.3. For example, Factor
        /// 0.35 gives 0.6*0.5 = 0.3. Both branches give 0.6 at Factor 0.7, so there is no jump.
        /// </summary>
        public override float FluidEffectFactor
        {
            get
            {
                if (Factor > 0.7f)
                {
                    return 0.6f + MiniFluidLightIntensityScale * (Factor - 0.7f) / 0.3f;
                }

                return 0.6f * (Factor / 0.7f);
            }
        }

        /// <summary>
        /// Flicker: multiplies |sin(3t·dx)| by |cos(5t·dy)| using the random direction, keeps the
        /// product at least MiniFluidLightIntensityScale and at most 1, then scales it by 7.9.
        /// </summary>
        public float CurrentLightIntensity
        {
            get
            {
                float x = (float)Math.Abs(Math.Sin(absTime * 3 * distortionDirection.X));
                float y = (float)Math.Abs(Math.Cos(absTime * 5 * distortionDirection.Y));

                return LIGHT_INTENSITY * Math.Min(1, Math.Max(MiniFluidLightIntensityScale, x * y));
            }
        }

        /// <summary>
        /// Multiplier on both UV scroll rates in UpdateVisualization; the constructor starts it at
        /// 0.1.
        /// </summary>
        public float EffectMovementSpeed
        {
            get
            {
                return moveSpeed;
            }
            set
            {
                moveSpeed = value;
            }
        }

        public float HeatEffectMovementSpeed
        {
            get
            {
                return heatMoveSpeed;
            }
            set
            {
                heatMoveSpeed = value;
            }
        }

        public Vector2 LavaTextureUVOffset
        {
            get => textureUV;

            private set => textureUV = value;
        }

        public Vector2 HeatTextureUVOffset
        {
            get => heatTextureUV;

            private set => heatTextureUV = value;
        }

        /// <summary>
        /// Creates an entity that starts with no render stages; UpdateVisualization chooses them
        /// each frame. Sounds are created only for non-mini fluids, and particle emitters only
        /// above the lowest PC quality level. Emitters are registered later, in InitializeEntity.
        /// </summary>
        public LavaFluidEntity(
            Vector3 pos,
            FluidScene scene,
            float scale,
            bool startFrozen,
            float factor = 1f,
            bool DoNotBatchEffectLight = false,
            bool isMiniFluid = false,
            bool startSleeping = false,
            string id = null) :
        base(pos,
        scene,
        factor >= MinimumFactorForMiniFluids ? factor : 0f,
        scale,
        GameConstants.LAVA_BASE_WEIGHT,
        GameConstants.MATERIAL_STONE,
        GameManager.EffectManager.Get("Lava"),
        DoNotBatchEffectLight,
        true,
        startFrozen,
        startSleeping,
        id)
        {
            DrawOrder = DRAWORDER;

            ActiveRenderStages = 0;

            moveSpeed = 0.1f;

            heatMoveSpeed = MinGrassBurnHeat;

            IsMiniFluid = isMiniFluid;
            // Mini fluids lose Collidable; the Type assignment below publishes the adjusted flags.
            if (IsMiniFluid)
            {
                entityType = entityType & ~EntityType.Collidable;
            }

            Type = entityType;

            heatEffect = GameManager.EffectManager.Get("HeatDistortion");
            stoneEffect = GameManager.EffectManager.Get("Stone");

            distortionDirection = GeoUtils.RandomVec2();

            // Lazily creates the shared instancers; every later entity reuses the same ones.
            if (DefaultInstancer == null)
            {
                DefaultInstancer = new FluidInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE);
            }

            if (DefaultHeatInstancer == null)
            {
                DefaultHeatInstancer = new BillboardInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE);
            }

            this.Instancer = DefaultInstancer;
            this.HeatInstancer = DefaultHeatInstancer;

            this.isLightHolder = Entity.rand.NextDouble() < LIGHTING_PROBABILITY;

            // Mini fluids get no sound emitters, so every later access to sound_Roll or sound_Lava
            // is guarded by !IsMiniFluid.
            if (!IsMiniFluid)
            {
                this.sound_Roll = GameManager.SoundManager.CreateGeneralSound(
                    SoundManager.GeneralSound.StoneRolling,
                    Position,
                    Forward,
                    Up,
                    false);

                this.sound_Lava = GameManager.SoundManager.CreateGeneralSound(
                    SoundManager.GeneralSound.Lava,
                    Position,
                    Forward,
                    Up,
                    false);

                GameManager.SoundManager.AddSound(this.sound_Roll);
                GameManager.SoundManager.AddSound(this.sound_Lava);

                this.soundLavaRandomPitch = QUARAREN.Helper.GetRandomSingle(-0.1f, 0.1f);
            }

            if (GameManager.PcQualityLevel > 0)
            {
                // Dust sits just above the sphere's bottom (Y - scale + 0.07). It starts with zero
                // force, so it emits nothing until the sphere rolls.
                this.dustEmitter = GameManager.ParticleManager.CreateDustSpot(
                    new Vector3(Position.X, Position.Y - scale + 0.07f, Position.Z),
                    0,
                    ZoneBits);

                this.sparkEmitter = GameManager.ParticleManager.CreateSparkSphere(
                    Position,
                    FluidEffectFactor,
                    this.scale,
                    ZoneBits);
            }
        }

        public override void InitializeEntity()
        {
            // One null check covers both emitters, since the constructor creates them together.
            if (this.dustEmitter != null)
            {
                GameManager.ParticleManager.AddSpot(this.dustEmitter, true);
                GameManager.ParticleManager.AddSpot(this.sparkEmitter, true);
            }

            base.InitializeEntity();
        }

        /// <summary>
        /// Seeds lastVel from the new body so the first PrePhysics does not see a velocity jump
        /// from zero and fire a false impact.
        /// </summary>
        public override void InitializePhysics()
        {
            base.InitializePhysics();

            if (this.body != null)
            {
                lastVel = body.LinearVelocity;
            }
            else
            {
                lastVel = JVector.Zero;
            }

            lastVelDiff = 0f;
        }

        public override void DisposeEntity()
        {
            // Removes the emitters and stops any running sounds before base disposal.
            if (this.dustEmitter != null)
            {
                GameManager.ParticleManager.RemoveSpot(this.dustEmitter, 0f);
                GameManager.ParticleManager.RemoveSpot(this.sparkEmitter, 0f);
            }

            if (this.sound_Roll != null && this.sound_Roll.IsStarted)
            {
                this.sound_Roll.Stop(false);
            }

            if (this.sound_Lava != null && this.sound_Lava.IsStarted)
            {
                this.sound_Lava.Stop(false);
            }

            base.DisposeEntity();
        }

        /// <summary>
        /// Heat billboard size. Mini fluids use 0.75; otherwise it is min((f - 0.3)*10, 1)*1.5, so
        /// an effect factor of 0.35 gives 0.75 and 0.4 or more gives 1.5.
        /// </summary>
        private float HeatBBScale
        {
            get
            {
                if (IsMiniFluid)
                {
                    return 0.75f;
                }
                else
                {
                    return Math.Min((FluidEffectFactor - 0.3f) * 10f, 1f) * 1.5f;
                }
            }
        }
        /// <summary>
        /// Heat strength for the billboard, (f - 0.3)*12 clamped to 0..1; effect factor 0.35 gives
        /// 0.6, and 0.3 or less gives 0.
        /// </summary>
        private float HeatAmountForBB
        {
            get
            {
                if (IsMiniFluid)
                {
                    return 1f;
                }
                else
                {
                    return Math.Max(0f, Math.Min((FluidEffectFactor - 0.3f) * 12f, 1f));
                }
            }
        }

        /// <summary>
        /// Per-frame visual update. It sets ActiveRenderStages and drawLight, which Draw and
        /// OnBeginDraw read, and clears the instancer flags for the new frame.
        /// </summary>
        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);

            this.absTime += deltaSec;

            // A non-mini fluid found outside its octree is logged and re-added to the scene
            // octree.
            if (!IsMiniFluid && !IsInContaintingOctree)
            {
                GameManager.Logger.LogWarning(ToString(), "UpdateVisualization", "Entity in no more octree - readding it");
                scene.ReAddToOctree(this);
            }
            if (this.dustEmitter != null)
            {
                this.dustEmitter.Zones = this.ZoneBits;
                this.sparkEmitter.Zones = this.ZoneBits;
            }
            float factor = FluidEffectFactor;

            // The lava surface scrolls only above 0.25 and speeds up with the excess: at factor
            // 0.5 it moves 0.1*0.25 = 0.025 UV per second along the direction. The heat offset
            // below scrolls at the full factor.
            if (factor > ROTATION_TRESHOLD)
            {
                this.LavaTextureUVOffset += deltaSec * distortionDirection * moveSpeed * (factor - ROTATION_TRESHOLD);
            }
            HeatTextureUVOffset += deltaSec * distortionDirection * moveSpeed * factor;
            this.UVOffset = this.LavaTextureUVOffset;

            this.lastDistanceSqr = this.DistanceToCameraSqr(GameManager.Camera);

            int fqlevel = GameManager.GameGraphics.FluidQualityLevel;

            // Levels 0 and 1 draw only z-prepass and normal, so the normal stage is the last one
            // instanced. Higher levels add emissive, which then becomes the clearing stage, and
            // close, hot spheres also get refraction.
            switch (fqlevel)
            {
                case 0:
                case 1:
                    this.ActiveRenderStages = Renderer.RS_ZPRE | Renderer.RS_NORMAL;

                    this.lastInstancedStage = Renderer.RS_NORMAL;
                    break;
                default:
                    this.ActiveRenderStages = Renderer.RS_ZPRE | Renderer.RS_NORMAL | Renderer.RS_EMISSIVE;

                    this.lastInstancedStage = Renderer.RS_EMISSIVE;
                    if (factor > REFRACTION_TRESHOLD && lastDistanceSqr < LOD2_DISTANCE_SQR)
                    {
                        this.ActiveRenderStages |= Renderer.RS_REFRACT_POST_AB;
                    }
                    break;
            }

            this.ActiveRenderStages |= Renderer.RS_LIGHTING | Renderer.RS_ZPRE_NEWAGE;

            // With SSAO off and a very hot sphere (factor above 0.9), the normal stage is skipped.
            if (GameManager.Renderer.SSAOQualityLevel == 0 && factor > 0.9f)
            {
                this.ActiveRenderStages &= ~Renderer.RS_NORMAL;
            }

            // Light is emitted when hot enough and either a light holder within 50 units, or at
            // fluid quality 2 within 5 units.
            if (FluidEffectFactor > LIGHTING_TRESHOLD && ((isLightHolder && lastDistanceSqr < LOD2_DISTANCE_SQR) || (fqlevel == 2 && lastDistanceSqr < LOD1_DISTANCE_SQR)))
            {
                drawLight = true;
            }
            else
            {
                drawLight = false;
            }

            this.inInstancer = false;
            this.inHeatInstancer = false;

            if (!IsMiniFluid)
            {
                // Sound pitch term rises from 0 at factor 0.25 to 1 at 0.75. At factor 0.5, for
                // example, it is 0.5, so volume is 0.8 + 0.2*0.5 = 0.9 and pitch is -scale + 0.125
                // + the random offset.
                if (FluidEffectFactor >= ROTATION_TRESHOLD)
                {
                    float pitch = FluidEffectFactor < (ROTATION_TRESHOLD + 0.5) ? (FluidEffectFactor - ROTATION_TRESHOLD) * 2 : 1;
                    sound_Lava.Pitch = -scale + pitch * ROTATION_TRESHOLD + soundLavaRandomPitch;
                    sound_Lava.Volume = 0.8f + MinGrassBurnHeat * pitch;
                    if (!sound_Lava.IsStarted)
                    {
                        sound_Lava.Start();
                    }
                    sound_Lava.SetOrientation(deltaSec, Position, Forward, Up);
                }
                else if (sound_Lava.IsStarted)
                {
                    sound_Lava.Volume = 0;
                    sound_Lava.Pitch = -1;
                    sound_Lava.Stop(false);
                }
            }

            this.touchingGround = false;
            // Ground contact is recognised by an exact tag match on the other body's parent; the
            // first match ends the scan and resets the off-ground timer.
            for (int i = 0; i < collisionCount; i++)
            {
                if (this.collisionBuffer[i].OtherBody != null && this.collisionBuffer[i].OtherBody.Parent != null)
                {
                    if (this.collisionBuffer[i].OtherBody.Parent.CollidableBodyTag == 131072)
                    {
                        this.touchingGround = true;
                        this.notTouchGrdTime = 0;
                        break;
                    }
                }
            }

            if (!this.touchingGround)
            {
                this.notTouchGrdTime += deltaSec;
            }

            if (this.body != null)
            {
                float angularVelo = this.body.AngularVelocity.Length();
                // Rolling effects need angular speed of at least 0.25 and ground contact within
                // the last 0.2 seconds. Dust force and roll volume follow the angular speed,
                // capped at 1.
                if (angularVelo >= ROTATION_TRESHOLD && this.notTouchGrdTime < MinGrassBurnHeat)
                {
                    if (this.dustEmitter != null)
                    {
                        this.dustEmitter.Force = angularVelo < 1 ? angularVelo : 1;
                    }

                    if (!IsMiniFluid)
                    {
                        this.sound_Roll.Volume = angularVelo < 1 ? angularVelo : 1;
                        // For example, angular speed 2 gives 2*0.25 - 1 = -0.5, which is kept
                        // between -0.7 and MiniFluidLightIntensityScale.
                        this.sound_Roll.Pitch = Math.Min(Math.Max(-0.7f, angularVelo * ROTATION_TRESHOLD - 1), MiniFluidLightIntensityScale);

                        if (!this.sound_Roll.IsStarted)
                        {
                            this.sound_Roll.Start();
                        }

                        this.sound_Roll.SetOrientation(deltaSec, Position, Forward, Up);
                    }
                }
                else
                {
                    if (this.dustEmitter != null)
                    {
                        this.dustEmitter.Force = 0;
                    }

                    if (!IsMiniFluid)
                    {
                        this.sound_Roll.Volume = 0;
                        this.sound_Roll.Pitch = -1;
                        if (this.sound_Roll.IsStarted)
                        {
                            this.sound_Roll.Stop(false);
                        }
                    }

                }

                JVector lastVelo;
                if (this.dustEmitter != null)
                {
                    if (this.body != null)
                    {
                        lastVelo = this.body.LinearVelocity;
                    }
                    else
                    {
                        lastVelo = JVector.Zero;
                    }
                    // Moves the dust spot under the sphere and back along its velocity, scaled by
                    // 0.2 for non-negative deltaSec, then syncs the sphere emitters.
                    if (deltaSec >= 0)
                    {
                        this.dustEmitter.Position = new Vector3(Position.X, Position.Y - this.scale + 0.07f + FakeYShift, Position.Z) - JitterConvert.Convert(lastVelo) * MinGrassBurnHeat;
                    }
                    else
                    {
                        this.dustEmitter.Position = new Vector3(Position.X, Position.Y - this.scale + 0.07f + FakeYShift, Position.Z) - JitterConvert.Convert(lastVelo) * MiniFluidLightIntensityScale;
                    }

                    this.UpdateSphereParticles();
                }
            }
        }

        /// <summary>
        /// Keeps the spark emitter on the drawn centre (including FakeYShift) with force equal to
        /// the effect factor, and updates both emitters' zone masks.
        /// </summary>
        public override void UpdateSphereParticles()
        {
            if (this.sparkEmitter != null)
            {
                this.sparkEmitter.Position = Position + Vector3.Up * FakeYShift;
                this.sparkEmitter.Force = FluidEffectFactor;
                this.sparkEmitter.Zones = this.ZoneBits;
            }
            if (this.dustEmitter != null)
            {
                this.dustEmitter.Zones = this.ZoneBits;
            }
        }

        /// <summary>
        /// The refraction stage draws one renderer billboard instead of the sphere mesh; every
        /// other stage uses the base geometry.
        /// </summary>
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            if (stage == Renderer.RS_REFRACT_POST_AB)//billboard rendering
            {
                var bb = GameManager.Renderer.Billboard;

                bb.Setup();

                bb.Draw();

                GameManager.Renderer.PushDrawCall();
            }
            else
            {
                base.DrawGeometry(stage, pass);
            }
        }

        /// <summary>
        /// The lighting stage, and any stage whose instancer is missing, go through the base draw.
        /// Other stages batch: each entity adds itself once, and the last entity in a run of
        /// consecutive DRAWORDER entries dispatches the batch. If adding fails, that entity is
        /// drawn on its own.
        /// </summary>
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            bool useDefaultPipeline = stage == Renderer.RS_LIGHTING ||
                stage == Renderer.RS_REFRACT_POST_AB && this.HeatInstancer == null ||
                this.Instancer == null;

            if (useDefaultPipeline)
            {
                if (stage == Renderer.RS_REFRACT_POST_AB)
                {
                    // Marks whether this entity opens a refraction run: it is first in the list,
                    // or the previous entry has a different draw order.
                    this.isFirstRefractive =
                        whoami == 0 || (ents[whoami - 1].DrawOrder != DRAWORDER);
                }

                base.Draw(deltaSec, stage, ents, whoami);
            }
            else if (stage == Renderer.RS_REFRACT_POST_AB)
            {
                if (!this.inHeatInstancer)
                {
                    // Heat instances are stored in view space, raised by FakeYShift to match the
                    // drawn position.
                    Vector3 viewSpacePos = new Vector3();
                    var p = this._pos;
                    p.Y += this.FakeYShift;
                    Vector3.Transform(ref p,ref CameraStrategy.View,out viewSpacePos);

                    // Packs the current UV offset, heat amount and billboard scale, in that order,
                    // as the per-instance data.
                    Vector4 instanceData = new Vector4(UVOffset, HeatAmountForBB, HeatBBScale);

                    if (!this.HeatInstancer.Add(ref viewSpacePos, ref instanceData))
                    {
                        this.isFirstRefractive = true;
                        base.Draw(deltaSec, stage, ents, whoami);
                    }
                    else
                    {
                        this.inHeatInstancer = true;
                    }
                }

                // The last lava entry in the run dispatches the heat billboards;
                // DrawInstancedBillboardGeometry clears the buffer by default.
                if (whoami == ents.Count - 1 || ents[whoami + 1].DrawOrder != DRAWORDER)
                {
                    this.DrawInstancedBillboardGeometry(stage);
                }
            }
            else
            {
                if (!this.inInstancer)
                {
                    if (!this.Instancer.Add(this))
                    {
                        base.Draw(deltaSec, stage, ents, whoami);
                    }
                    else
                    {
                        this.inInstancer = true;
                    }
                }

                if (whoami == ents.Count - 1 || ents[whoami + 1].DrawOrder != DRAWORDER)
                {
                    // Buffers built during the earlier stages are kept and reused for the later
                    // ones. They are cleared only when dispatching lastInstancedStage, which also
                    // lets the dispatching entity be added again next frame.
                    bool clearInstanceBuffers = stage == this.lastInstancedStage;

                    this.DrawInstancedGeometry(stage, clearInstanceBuffers);

                    if (clearInstanceBuffers)
                    {
                        this.inInstancer = false;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches all queued heat billboards with the renderer's billboard buffers. It draws
        /// nothing when OnBeginDraw returns no effect for the stage.
        /// </summary>
        protected void DrawInstancedBillboardGeometry(int stage, bool clear = true)
        {
            Effect effect = this.OnBeginDraw(stage, true);

            if (effect == null)
            {
                return;
            }

            effect.CurrentTechnique.Passes[0].Apply();

            var renderer = GameManager.Renderer;
            var bb = GameManager.Renderer.Billboard;

            this.HeatInstancer.Dispatch(bb.VB, bb.IB, clear);

            renderer.PushDrawCall();
        }

        /// <summary>
        /// Builds a heat-distortion technique name from bits: 1 adds "_ManualLinear", 2 selects
        /// "_Point" instead of "_Linear", and 4 adds "_Instanced". For example, 5 gives
        /// "TechniqueHeatDistortion_ManualLinear_Linear_Instanced" and 6 gives
        /// "TechniqueHeatDistortion_Point_Instanced". Results are kept in the static cache.
        /// </summary>
        public static string GetCachedTechnique(int stringhash)
        {
            String tech;

            if (cachedTechniques.TryGetValue(stringhash, out tech))
            {
                return tech;
            }

            tech = "TechniqueHeatDistortion";

            if ((stringhash & 1) != 0)
            {
                tech += "_ManualLinear";
            }

            if ((stringhash & 2) != 0)
            {
                tech += "_Point";
            }
            else
            {
                tech += "_Linear";
            }

            if ((stringhash & 4) != 0)
            {
                tech += "_Instanced";
            }

            cachedTechniques[stringhash] = tech;

            return tech;
        }

        /// <summary>
        /// Selects and configures the effect for a stage. Normal and z-prepass-new-age use the
        /// stone effect, emissive uses the lava effect, and refraction uses heat distortion.
        /// Lighting only registers the light and shadow sphere and returns null, and unknown stages
        /// also return null. Instanced draws skip the world transform.
        /// </summary>
        protected override Effect OnBeginDraw(int stage, bool instanced)
        {
            Effect effect = this.effect;
            int fqlevel = GameManager.GameGraphics.FluidQualityLevel;
            if (stage == Renderer.RS_ZPRE)
            {
                return base.OnBeginDraw(stage);
            }
            if (stage == Renderer.RS_NORMAL)
            {
                effect = stoneEffect;
                effect.CurrentTechnique = effect.Techniques[instanced ? "TechniqueColor_Instanced" : "TechniqueColor"];
            }
            else if (stage == Renderer.RS_ZPRE_NEWAGE)
            {
                effect = stoneEffect;
                effect.CurrentTechnique = effect.Techniques[instanced ? "TechniqueColor_Instanced_ZPre" : "TechniqueColor_ZPre"];
            }
            else if (stage == Renderer.RS_EMISSIVE)
            {
                if (!instanced)
                {
                    // Hotness maps effect factor f > 0 to f*0.9 + 0.1, so f = 0.5 gives 0.55,
                    // while 0 stays 0. It is set only for single draws.
                    effect.Parameters["UV_OFFSET_HOTNESS"].SetValue(
                        new Vector3(
                        LavaTextureUVOffset,
                        FluidEffectFactor > 0f ? FluidEffectFactor * 0.9f + 0.1f : 0f));
                }

                float hdrIScale = 1.0f;

                // HDR quality 2 uses the renderer's high-luminance scale; lower levels keep 1.
                if (GameManager.Renderer.HDRQualityLevel == 2)
                {
                    hdrIScale = GameManager.Renderer.HDRHighLuminanceScale;
                }

                effect.Parameters["HDR_INTENSITY_SCALE"].SetValue(hdrIScale);

                string tech;
                if (GameManager.Renderer.HDRQualityLevel >= 1)
                {
                    if (instanced)
                    {
                        tech = "TechniqueColor_HDR_Instanced";
                    }
                    else
                    {
                        tech = "TechniqueColor_HDR";
                    }
                }
                else
                {
                    if (instanced)
                    {
                        tech = "TechniqueColor_Instanced";
                    }
                    else
                    {
                        tech = "TechniqueColor";
                    }
                }

                effect.CurrentTechnique = this.effect.Techniques[tech];
            }
            else if (stage == Renderer.RS_REFRACT_POST_AB)
            {
                effect = heatEffect;
                int instanceVariation = 0;
                float amountForBB = HeatAmountForBB;
                RenderTarget2D t;
                t = GameManager.Renderer.SemanticTargetCache["RefractionSource"];

                // A floating-point refraction source selects bit 1 (manual linear) above fluid
                // quality 2, and bit 2 (point) otherwise. Non-float sources use plain linear
                // filtering.
                bool fpTexture = Renderer.IsFPFormat(t.Format);

                if (fpTexture && fqlevel > 2)
                {
                    instanceVariation |= 1 << 0;
                }
                else if (fpTexture)
                {
                    instanceVariation |= 1 << 1;
                }

                if (instanced)
                {
                    instanceVariation |= 1 << 2;
                }

                effect.CurrentTechnique = effect.Techniques[GetCachedTechnique(instanceVariation)];
                if (!instanced)
                {
                    effect.Parameters["UV_OFFSET_HOTNESS"].SetValue(new Vector4(HeatTextureUVOffset, amountForBB, HeatBBScale));
                }
                effect.Parameters["SCENETEX"].SetValue(t);
            }
            else if (stage == Renderer.RS_LIGHTING)
            {
                System.Diagnostics.Debug.Assert(!instanced);
                var lighting = GameManager.Renderer.Lighting;
                if (drawLight)
                {
                    // Mini fluids scale the flickering intensity by MiniFluidLightIntensityScale.
                    // Non-holders within 5 units fade linearly with distance: at 2.5 units the
                    // intensity is halved.
                    var lightIntensity = CurrentLightIntensity * (IsMiniFluid ? MiniFluidLightIntensityScale : 1);
                    if (!isLightHolder && lastDistanceSqr < LOD1_DISTANCE_SQR)
                    {
                        lightIntensity = lightIntensity * (1 - (float)Math.Sqrt(lastDistanceSqr) / LOD1_DISTANCE);
                    }

                    lighting.EffectLights.Set(
                        this,
                        4f,
                        LIGHT_ATTENUATION,
                        LIGHT_COLOR,
                        lightIntensity,
                        DoNotBatchEffectLight);
                }

                // Registers this sphere with the shadow raytracer at its drawn position and scale,
                // whether or not a light is set.
                lighting.ShadowRaytracer.SetSphere(new Vector4(this.DrawPosition, Scale));
                return null;
            }
            else
            {
                return null;
            }

            if (instanced)
            {
                EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
            }
            else
            {
                // Rebuilds the transform only when it is marked dirty, before passing it to the
                // standard parameters.
                if (dirtyTransform)
                {
                    UpdateTransform();
                }

                EffectParameters.SetupStandardEffectParameters(effect, ref transform);
            }

            return effect;
        }

        /// <summary>
        /// Runs before each physics step. It measures the velocity change since the last step,
        /// applies falling-stone damage to touching players, and turns large changes into impact
        /// sounds and mini fluids. At the end it stores the current velocity for the next step.
        /// </summary>
        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);

            float velDiff;

            if (this.body != null)
            {
                velDiff = (body.LinearVelocity - lastVel).Length();
            }
            else
            {
                velDiff = 0f;
            }

            this.timeSinceLastStonefallDamage += deltaSec;

            // Damage applies only to a full-size, awake lava sphere with a body. It checks
            // colliding bodies whose parent tag has bit 4, which the code treats as PlayerEntity.
            if (!IsMiniFluid && !IsSleepingFluid && this.body != null)
            {
                for (int i = 0; i < this.collisionCount; i++)
                {
                    var t = this.collisionBuffer[i];

                    if (t.OtherBody != null && t.OtherBody.Parent != null && (t.OtherBody.Parent.CollidableBodyTag & 4) != 0)
                    {
                        var player = (PlayerEntity)t.OtherBody.Parent;
                        var vt = (body.LinearVelocity - player.LastBodyLinearVelocity).Length();
                        // Damage requires distinct positions, a non-zero previous velocity, and
                        // the player not dragging this sphere. Both own speed and relative speed
                        // must reach the minimum delta, and at least one second must have passed
                        // since the last hit.
                        if (player.Body.Position != this.body.Position && this.lastVel != JVector.Zero && player.GetDraggingEntity() != this &&
                            this.body.LinearVelocity.Length() >= GameConstants.INFLICTDAMAGE_FALLINGSTONE_MIN_DELTA_VELOCITY &&
                            vt >= GameConstants.INFLICTDAMAGE_FALLINGSTONE_MIN_DELTA_VELOCITY &&
                            this.timeSinceLastStonefallDamage >= 1f)
                        {
                            // Damage scales with relative speed and mass, times the cosine between
                            // the previous velocity and the direction to the player. It is clamped
                            // at 0, so a sphere moving away deals none.
                            player.HealthController.InflictDamageByFallingStone(vt * this.body.Mass * 0.1f * GameConstants.INFLICTDAMAGE_FALLINGSTONE_WEIGHTDAMAGE * Math.Max(0, JVector.Dot(JVector.Normalize(player.Body.Position - this.body.Position), JVector.Normalize(this.lastVel))));
                            this.timeSinceLastStonefallDamage = 0;
                        }
                    }
                }
            }

            // An impact is the sum of the last two velocity changes exceeding 3. Resetting
            // lastVelDiff afterwards stops the same change from triggering again next step.
            if (this.lastVelDiff + velDiff > 3)
            {
                float f = this.lastVelDiff + velDiff;
                if (!IsMiniFluid)
                {
                    // Volume is f/10*0.23 + 0.77 below 10 and 1 above, so f = 5 gives 0.885.
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.StoneFall, Position, Forward, Up, f < 10 ? f / 10 * 0.23f + 0.77f : 1, -0.3f + (0.5f - scale) * MiniFluidExtraVelocity);

                    // Mini-fluid count is (f - 2)/2 truncated, and each amount is 0.2 + 0.02f. For
                    // example, f = 5 spawns 1 mini fluid of amount 0.3, and f = 8 spawns 3.
                    int rest = (int)((f - 2) / 2);
                    float amount = (MinGrassBurnHeat) + (MinGrassBurnHeat) * (f / 10);
                    for (int i = rest; i > 0; i--)
                    {
                        SpawnMiniFluidForImpact(
                            true, Factor, amount);
                    }
                }
                this.lastVelDiff = 0;
            }
            else
            {
                this.lastVelDiff = velDiff;
            }

            if (this.body != null)
            {
                lastVel = body.LinearVelocity;
            }
            else
            {
                lastVel = JVector.Zero;
            }
        }

        /// <summary>
        /// Extends the base fluid update with timed mini-fluid spawning and with heat exchange
        /// against acid, other lava and grass in range. Any exception here is logged and not
        /// rethrown.
        /// </summary>
        protected override void UpdateFluid(float deltaSecs)
        {
            base.UpdateFluid(deltaSecs);

            if (!IsMiniFluid)
            {
                // After more than 4 seconds, the next spawn time is pushed to now plus a random
                // 0..15 s at PC quality 1 (0..5 s otherwise). The following spawn therefore comes
                // 4 to 19 (or 4 to 9) seconds later.
                if (absTime - lastMiniFluidSpawnTime > 4.0f)
                {
                    this.lastMiniFluidSpawnTime = absTime +
                    (float)Entity.rand.NextDouble() * ((GameManager.PCQualityLevel == 1) ? 3.0f : 1.0f) * 5.0f;
                    if (Factor > MinimumFactorForMiniFluids)
                    {
                        SpawnMiniFluid(Factor, true);
                    }
                }
            }
            try
            {
                float maximumDist = GameConstants.LAVA_FLUID_HEAT_RANGE;

                // Mini fluids reach only half the heat range.
                if (IsMiniFluid)
                {
                    maximumDist *= 0.5f;
                }
                // The neighbour list is refreshed on about 20% of calls; the other calls reuse the
                // previous list. Grass is queried only when Factor exceeds 0.1.
                if (GameManager.rand.NextDouble() > 0.8)
                {
                    this.dynNeighbours.Clear();
                    GameManager.Scene.GetDynamicEntitiesInRadius(
                        this.dynNeighbours,
                        Position,
                        maximumDist + scale + GameConstants.BlockSize,
                        EntityType.AcidFluidEntity | EntityType.LavaFluidEntity | (Factor > MinimumFactorForMiniFluids ? EntityType.Grass : 0));
                }

                for (int i = 0; i < this.dynNeighbours.Count; i++)
                {
                    var t = this.dynNeighbours[i];

                    if ((t.Type & EntityType.AcidFluidEntity) != 0 && this.Factor > MinCooldownHeat)
                    {
                        var acFluid = (AcidFluidEntity)t;
                        bool bothMiniFluids = acFluid.IsMiniFluid && this.IsMiniFluid;
                        float dist = FluidEntity.CalcFluidDistace(this, acFluid);

                        if (dist <= maximumDist)
                        {
                            if (!acFluid.IsEvaporated && !acFluid.IsSleepingFluid)
                            {
                                // Heat passed to acid falls off linearly with distance over the
                                // full range. For example, at half range with Factor 0.8 it is
                                // 0.4·deltaSecs.
                                float factor =
                                    (1 - dist / GameConstants.LAVA_FLUID_HEAT_RANGE) * Factor * deltaSecs;

                                // Lava heats acid only when both are mini fluids or this lava is
                                // full size. A mini lava near full-size acid loses all its heat
                                // instead.
                                if (bothMiniFluids || !IsMiniFluid)
                                {
                                    double overheated = acFluid.Heated(this, factor);

                                    if (!acFluid.IsMiniFluid)
                                    {
                                        // Heat lost from evaporating full-size acid is divided by
                                        // this sphere's scale cubed, so larger spheres cool more
                                        // slowly; Factor is floored at 0.
                                        double coeff = 1f / (float)Math.Pow(scale, 3);

                                        float fctr = Factor - (float)(overheated * GameConstants.LAVA_COOLDOWN_FACTOR *
                                        GameConstants.ACID_LAVA_EVAPORATE_FACTOR * 0.705f
                                        * 0.064f * coeff);
                                        Factor = fctr > 0 ? fctr : 0;
                                    }
                                }
                                else
                                {
                                    if (IsMiniFluid && !acFluid.IsMiniFluid)
                                    {
                                        Factor = 0;
                                    }
                                }
                            }
                        }
                    }
                    else if ((t.Type & EntityType.LavaFluidEntity) != 0)
                    {
                        if (t != this)
                        {
                            // Balances heat only with other lava of the same mini or full kind
                            // that is not sleeping.
                            if (((LavaFluidEntity)t).IsMiniFluid == this.IsMiniFluid && !((LavaFluidEntity)t).IsSleepingFluid)
                            {
                                this.TryBalanceHeat((LavaFluidEntity)t, deltaSecs);
                            }
                        }
                    }
                    else if ((t.Type & EntityType.Grass) != 0 && this.Factor > MinGrassBurnHeat)
                    {
                        var gEnt = (GrassEntity)t;

                        // Ignites grass that is not yet burning when the squared centre distance,
                        // minus this sphere's squared radius, is under (1.4 blocks)^2.
                        if (!gEnt.IsBurning &&

                            Vector3.DistanceSquared(gEnt.Center, this.Center) - this.RadiusSquared < _GrassBurnRangeSq)
                        {
                            gEnt.Burn();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GameManager.Logger.LogException(ToString(), "UpdateFluid(1)", ex);
            }
        }

        /// <summary>
        /// Moves heat between two lava spheres in range toward equality, weighted by distance (at
        /// least 10%) and by their RadiusCubic values. Spheres whose heat differs by 0.001 or less
        /// are left alone.
        /// </summary>
        private void TryBalanceHeat(LavaFluidEntity otherLava, float deltaSecs)
        {
            float dist = FluidEntity.CalcFluidDistace(this, otherLava);

            if (this.RadiusCubic > 0 && otherLava.RadiusCubic > 0 &&
                dist <= GameConstants.LAVA_FLUID_HEAT_RANGE
                && Math.Abs(this.Factor - otherLava.Factor) > 0.001f)
            {
                double distFactorAbs = Math.Max(0.1, 1 - dist / GameConstants.LAVA_FLUID_HEAT_RANGE);
                double offset = distFactorAbs * (otherLava.Factor - this.Factor) * deltaSecs * (GameConstants.LAVA_HEATBALANCE_FACTOR / 2f) / this.RadiusCubic * otherLava.RadiusCubic * (double)0.06f;

                // Both values are divided by the same constant, so the ratio is (this.Scale /
                // other.Scale)^3, the volume ratio. The other sphere's change is offset times this
                // ratio, so a larger sphere changes less.
                double scaleCubed = Math.Pow(this.Scale / MiniFluidLightIntensityScale, 3);
                double oScaleCubed = Math.Pow(otherLava.Scale / MiniFluidLightIntensityScale, 3);

                double scaleCubedFactor = scaleCubed / oScaleCubed;

                double zF;
                double oZF;

                // When this sphere gains heat, the gain is capped so this stays at or below 1, and
                // the loss is capped so the other stays at or above 0. For example, Scale 1
                // against Scale 2 gives a ratio of 0.125: a gain of 0.08 here costs the other
                // 0.01.
                if (offset >= 0)
                {
                    zF = offset;
                    oZF = offset * scaleCubedFactor;

                    if (this.Factor + zF > 1)
                    {
                        zF = 1 - this.Factor;
                    }

                    if (otherLava.Factor - oZF < 0)
                    {
                        oZF = (otherLava.Factor - 0);
                    }
                }
                else
                {
                    zF = offset;
                    oZF = offset * scaleCubedFactor;

                    if (this.Factor + zF < 0)
                    {
                        zF = 0 - this.Factor;
                    }

                    if (otherLava.Factor - oZF > 1)
                    {
                        oZF = (otherLava.Factor - 1);
                    }
                }

                // Applies one common delta to both spheres, with the ratio applied to the other,
                // and clamps each result to 0..1.
                double deltaFactor = Math.Min(zF, oZF / scaleCubedFactor);

                this.Factor = Math.Max(0, Math.Min(1, this.Factor + (float)(deltaFactor)));
                otherLava.Factor = Math.Max(0, Math.Min(1, otherLava.Factor - (float)(deltaFactor * scaleCubedFactor)));
            }
        }

        /// <summary>
        /// Two floats are saved per state: Factor and scale.
        /// </summary>
        protected override short GetFloatLogicStateCount()
        {
            return 2;
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            // Slot order is Factor, then scale; SetLogicStates reads the same two slots in the
            // same order.
            floatStates[floatOffset] = this.Factor;
            floatStates[floatOffset + 1] = this.scale;

            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            // Interpolates heat and size between two saved frames by frame2Weight.
            this.Factor = Entity.Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight);
            this.Scale = Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight);

            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }

        protected override void SetPhysicsStates(float frame2Weight, bool[] boolStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            base.SetPhysicsStates(frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2);

            // Resyncs lastVel and clears lastVelDiff after a restored physics state, so the next
            // PrePhysics does not treat the jump as an impact.
            if (this.body != null)
            {
                lastVel = body.LinearVelocity;
            }
            else
            {
                lastVel = JVector.Zero;
            }

            lastVelDiff = 0;
        }
    }
}
