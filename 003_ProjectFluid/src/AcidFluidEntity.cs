/*
 * Simulates one blob of acid fluid. Each frame, UpdateVisualization picks render stages for the
 * fluid quality level and drives the water, steam and acid sounds and the particles from how fast
 * the blob shrinks. UpdateFluid spawns mini fluids, evens out acidity (Factor) with nearby acid
 * and reacts to fire and burning grass. PrePhysics damps motion while the ConductiveComponent is
 * charged or charging, and turns sharp velocity changes into splash sounds and mini fluids.
 * Heating shrinks the blob and removes it below a minimum size. Drawing batches consecutive acid
 * entities through one shared FluidInstancer, and the logic states store evaporation, acidity,
 * scale and conductive state so they can be interpolated, also with negative time steps.
 */
using System;
using Jitter.Collision;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Particles;
using System.Collections.Generic;
using ProjectFluid.Sounds;

namespace ProjectFluid
{
    /// <summary>
    /// Acid is a fluid. It can evaporate by heat and balances its acidity with nearby acid.
    /// </summary>
    public class AcidFluidEntity : FluidEntity, ICurrentConnectionEnd
    {
        #region Constants

        /// <summary>
        /// Draw order shared by all acid entities; Draw compares a neighbour's DrawOrder with this
        /// value to find where a run of acid entities ends.
        /// </summary>
        public const int DRAWORDER = 2100;

        #region LIGHT

        /// <summary>
        /// Base light intensity, multiplied by the flicker term in CurrentLightIntensity.
        /// </summary>
        public const float LIGHT_INTENSITY = 1.5f;
        public const float LIGHT_RANGE = 4.3f;
        public const float LIGHTING_TRESHOLD = 0.00f;
        /// <summary>
        /// Compared against Random.NextDouble, which returns values in [0, 1), so with 1 every
        /// instance becomes a light source.
        /// </summary>
        public const float LIGHTING_PROBABILITY = 1f;
        /// <summary>
        /// Frequency multipliers for the sine and cosine flicker terms in CurrentLightIntensity.
        /// </summary>
        public const float LIGHT_INTENSITY_COEFF_0 = 1.2f;
        public const float LIGHT_INTENSITY_COEFF_1 = 3f;

        /// <summary>
        /// Base light colour, tinted per instance and by acidity in GetAcidLightColor; these are
        /// public static and mutable, so a change affects every acid light.
        /// </summary>
        public static Vector3 LIGHT_COLOR = new Vector3( 0.7f, 1.7f, 0.0f );
        public static Vector3 LIGHT_ATTENUATION = new Vector3( 0.0f, 0.3f, 0.55f );

        #endregion

        #region RENDERING

        /// <summary>
        /// Smallest scale a non-mini blob keeps before it evaporates; it is also used as a
        /// steam-rate step and as a colour and volume base.
        /// </summary>
        const float MinAcidScale = 0.2f;
        /// <summary>
        /// Cache size passed to the shared FluidInstancer when the first acid entity creates it.
        /// </summary>
        public const int DEFAULT_CACHE_SIZE = 200;
        
        #endregion

        #region GAMEPLAY

        /// <summary>
        /// Rates per second at which steamForce moves toward the target steam rate: fast rise, slow
        /// fall.
        /// </summary>
        const float SteamForceIncrSpeed = 3f, SteamForceDecrSpeed = 0.5f;
        /// <summary>
        /// Acidity above which the acid sound plays and mini fluids always spawn.
        /// </summary>
        const float MinimumFactorForMiniFluids = 0.05f;

        #endregion

        #endregion Constants
        #region Types and Classes

        /// <summary>
        /// Flags published through Type and _type; the constructor clears ConductiveEntity for mini
        /// fluids before publishing it.
        /// </summary>
        readonly EntityType entityType = (EntityType) EntityType.FluidResusables | EntityType.AcidFluidEntity;

        #region ICurrentConnectionEnd

        #endregion

        #endregion Types and Classes
        #region Fields

        /// <summary>
        /// Set once the blob has been heated away and removed from the scene; it prevents removing
        /// it a second time.
        /// </summary>
        bool isEvaporated;
        /// <summary>
        /// Acid blobs already balanced with. They keep being balanced each update until they move
        /// out of range, which stops a new blob from being balanced twice in one frame.
        /// </summary>
        readonly List<AcidFluidEntity> oldNeighbours = new List<AcidFluidEntity>();
        /// <summary>
        /// lastSize holds the scale seen on the previous forward step; timeReverseDeltaSize holds
        /// the size change restored by SetLogicStates and is used when deltaSec is negative.
        /// </summary>
        float lastSize = 0, timeReverseDeltaSize = 0;

        /// <summary>
        /// Both are created only for non-mini fluids and stay null for mini fluids.
        /// </summary>
        readonly Sounds.SoundEmitter sound_Water;
        readonly Sounds.SoundEmitter sound_Heated;

        /// <summary>
        /// Acid sound. Created only while the acidity exceeds the mini fluid minimum.
        /// </summary>
        Sounds.SoundEmitter sound_Acid = null;

        /// <summary>
        /// Smoothed steam amount in [0, 1] that follows the target steam rate at
        /// SteamForceIncrSpeed and SteamForceDecrSpeed.
        /// </summary>
        float steamForce = 0;
        bool touchingGround = false;

        /// <summary>
        /// Fixed pitch offsets in [-0.1, 0.1] chosen per instance, so blobs of the same size do not
        /// sound identical.
        /// </summary>
        readonly float soundWaterRandomPitch;
        readonly float soundAcidRandomPitch;

        readonly Particles.ParticleSteamSpot steamSpot;
        readonly Particles.ParticleAcidSphere bubbleEmitter;

        /// <summary>
        /// Velocity at the end of the previous PrePhysics call and the velocity change measured
        /// then; PrePhysics sums two consecutive changes to detect impacts.
        /// </summary>
        JVector lastVel;
        float lastVelDiff = 0;

        #region Charging

        /// <summary>
        /// Per-step multipliers applied to linear velocity in PrePhysics while charging or charged.
        /// </summary>
        float ACID_CHARGING_DAMP_FACTOR = 0.985f;
        float ACID_CHARGED_DAMP_FACTOR = 0.99f;

        #endregion

        #region Mini Fluids

        /// <summary>
        /// Random start in [0, 4) seconds, so blobs created together do not spawn mini fluids in
        /// the same frame.
        /// </summary>
        float lastMiniFluidSpawnTime = (float) (rand.NextDouble() * 4d);

        #endregion

        #region Levels

        #region Levels - T0/3

        #endregion

        #region Levels - T1/3

        #endregion

        #region Levels - T2/3

        #endregion

        #endregion

        #region Rendering

        /// <summary>
        /// Instancer shared by all acid entities; the first constructor creates it.
        /// </summary>
        public static FluidInstancer DefaultInstancer;

        /// <summary>
        /// Float copy of the distortion texture. It is built once for all instances and bound to
        /// the effect's DISTORTIONTEX_VERTEX parameter.
        /// </summary>
        static Texture2D webbleTexFloat;

        /// <summary>
        /// drawLight is recomputed each UpdateVisualization. lastInstancedStage is the final
        /// instanced stage for the current quality level and tells DrawInstancedGeometry which pass
        /// is the last.
        /// </summary>
        bool drawLight;
        int lastInstancedStage;
        bool isLightSource;

        /// <summary>
        /// Random unit vector per instance. It sets the UV scroll direction, the flicker
        /// frequencies and a green tint.
        /// </summary>
        Vector2 distortionDirection;

        /// <summary>
        /// Whether this entity was already handed to the instancer this frame; UpdateVisualization
        /// resets it so the entity is added once per frame.
        /// </summary>
        bool inInstancer = false;

        #endregion

        #endregion Fields
        #region Initialization

        /// <summary>
        /// Mini fluids get no sounds and no ConductiveComponent, so every later use of sound_Water,
        /// sound_Heated or conductiveComp is guarded by IsMiniFluid or a null check.
        /// </summary>
        public AcidFluidEntity( Vector3 pos, FluidScene scene, float scale, bool startFrozen,
            float factor = 0f, bool DoNotBatchEffectLight = false, bool isMiniFluid = false, bool startSleeping = false,
            string id = null )
            : base( pos, scene, factor, scale, GameConstants.ACID_BASE_WEIGHT,
            GameConstants.MATERIAL_WATER, GameManager.EffectManager.Get( "Acid" ), DoNotBatchEffectLight,
            true, startFrozen, startSleeping, id )
        {
            //Entity Type
            DrawOrder = DRAWORDER;
            // No stages until the first UpdateVisualization picks them from the fluid quality
            // level.
            ActiveRenderStages = 0;

            moveSpeed = MiniLavaFluidScale;

            IsMiniFluid = isMiniFluid;
            // The flag must be cleared before assigning Type so mini fluids are published without
            // ConductiveEntity.
            if( IsMiniFluid ) entityType &= (EntityType) ~(EntityType.ConductiveEntity);
            Type = entityType;

            // Only the first constructed acid entity builds the float texture and binds it to the
            // effect.
            if( webbleTexFloat == null )
            {
                Microsoft.Xna.Framework.Graphics.Texture2D texDist = GameManager.TextureManager.LoadNoAsync<Microsoft.Xna.Framework.Graphics.Texture2D>( "distortion_b" );

                Color[] cols = new Color[texDist.Width * texDist.Height];
                texDist.GetData<Color>( cols );
                Vector4[] floatVals = new Vector4[cols.Length];
                for( int i = 0; i < cols.Length; i++ )
                {
                    // Each 8-bit channel is scaled to [0, 1] and stored in a Vector4 surface; for
                    // example R = 255 becomes 1.0.
                    floatVals[i] = new Vector4( cols[i].R / 255f, cols[i].G / 255f, cols[i].B / 255f, cols[i].A / 255f );
                }

                webbleTexFloat = new Texture2D( GameManager.Renderer.GraphicsDevice, texDist.Width, texDist.Height, false, SurfaceFormat.Vector4 );
                webbleTexFloat.SetData<Vector4>( floatVals );

                effect.Parameters["DISTORTIONTEX_VERTEX"].SetValue( webbleTexFloat );
            }

            // x and y are drawn from [-1, 1) and then normalised to length 1.
            float x = (float) rand.NextDouble() * 2f - 1f;
            float y = (float) rand.NextDouble() * 2f - 1f;
            distortionDirection = new Vector2( x, y );
            distortionDirection.Normalize();

            if( DefaultInstancer == null )
            {
                DefaultInstancer = new FluidInstancer( GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE );
            }

            Instancer = DefaultInstancer;

            // Drawn once per instance; with LIGHTING_PROBABILITY at 1 this is always true.
            isLightSource = rand.NextDouble() < LIGHTING_PROBABILITY;

            // Seeds the shrink detection so the first frame does not report a size change.
            lastSize = scale;

            if( !IsMiniFluid )
            {
                //Sounds
                sound_Water = GameManager.SoundManager.CreateGeneralSound( SoundManager.GeneralSound.Water, Position, Forward, Up, false );
                sound_Heated = GameManager.SoundManager.CreateGeneralSound( SoundManager.GeneralSound.WaterEvaporateLoop, Position, Forward, Up, false );

                GameManager.SoundManager.AddSound( sound_Water );
                GameManager.SoundManager.AddSound( sound_Heated );
                soundWaterRandomPitch = QUARAREN.Helper.GetRandomSingle( -0.1f, 0.1f );
                soundAcidRandomPitch = QUARAREN.Helper.GetRandomSingle( -0.1f, 0.1f );

                // Only non-mini fluids get the charge component, with the acid charge distance
                // from GameConstants.
                conductiveComp = new ConductiveComponent( this, JVector.Zero, GameConstants.CONDUCTIVE_ACID_CHARGE_DIST, false );
            }

            steamSpot = GameManager.ParticleManager.CreateSteamSpot( Position, 0f, ZoneBits );
            // The bubble emitter exists only above PC quality level 0, so every use checks it for
            // null.
            if( GameManager.PcQualityLevel > 0 )
                bubbleEmitter = GameManager.ParticleManager.CreateAcidSphere( Position, Factor, this.scale, ZoneBits );
        }

        /// <summary>
        /// Starts the water loop and registers the particle spots created in the constructor before
        /// the base initialisation runs.
        /// </summary>
        public override void InitializeEntity()
        {
            if( !IsMiniFluid )
            {
                sound_Water.Start();
                sound_Water.Volume = 0.88f;
            }
            GameManager.ParticleManager.AddSpot( steamSpot, true );
            if( bubbleEmitter != null ) GameManager.ParticleManager.AddSpot( bubbleEmitter, true );

            base.InitializeEntity();
        }

        /// <summary>
        /// Seeds lastVel from the new body so the first PrePhysics does not read the initial
        /// velocity as an impact.
        /// </summary>
        public override void InitializePhysics()
        {
            base.InitializePhysics();

            //Calc first vel;
            if( body != null ) lastVel = body.LinearVelocity;
            else lastVel = JVector.Zero;
            lastVelDiff = 0f;
        }

        /// <summary>
        /// Stops every started sound and notifies the conductive component; the steam spot and the
        /// bubble emitter are removed with 4f and 0f as the second argument.
        /// </summary>
        public override void DisposeEntity()
        {
            if( !IsMiniFluid )
            {
                if( sound_Water.IsStarted ) sound_Water.Stop( true );
                if( sound_Heated.IsStarted ) sound_Heated.Stop( true );
                if( sound_Acid != null && sound_Acid.IsStarted ) sound_Acid.Stop( true );
                conductiveComp.OwnerDied();
            }
            GameManager.ParticleManager.RemoveSpot( steamSpot, 4f );
            if( bubbleEmitter != null ) GameManager.ParticleManager.RemoveSpot( bubbleEmitter, 0f );

            base.DisposeEntity();
        }

        /// <summary>
        /// The conductive component releases its own physics before the base class disposes the
        /// body.
        /// </summary>
        public override void DisposePhysics()
        {
            if( conductiveComp != null ) conductiveComp.DisposePhysics();
            base.DisposePhysics();
        }

        #endregion Initialization
        #region Properties

        protected override EntityType _type
        {
            get
            {
                return entityType;
            }
        }

        float moveSpeed;
        /// <summary>
        /// Speed at which UVOffset scrolls along distortionDirection in UpdateVisualization; the
        /// constructor sets it from MiniLavaFluidScale.
        /// </summary>
        public float EffectMovementSpeed
        {
            get { return moveSpeed; }
            set { moveSpeed = value; }
        }

        /// <summary>
        /// Always true, so the scene updates acid every frame, even at rest.
        /// </summary>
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

        /// <summary>
        /// Maps acidity to the value used for shader acidity and bubbles. It is piecewise linear:
        /// below 0.3 it returns Factor as is, between 0.3 and 0.9 it maps to 0.3 to 0.6, and above
        /// 0.9 it adds a MiniFluidLightIntensityScale-weighted part; for example Factor 0.6 gives
        /// 0.3 + 0.3 * 0.5 = 0.45.
        /// </summary>
        public override float FluidEffectFactor
        {
            get
            {
                if( Factor > 0.9f )
                {
                    return 0.6f + MiniFluidLightIntensityScale * ( Factor - 0.9f ) / 0.1f;
                }
                else if( Factor > 0.3f )
                {
                    return 0.3f + 0.3f * ( ( Factor - 0.3f ) / 0.6f );
                }
                else
                {
                    return Factor;
                }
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
        /// Flicker built from |sin| + |cos| of absTime with per-instance frequencies, clamped to
        /// [MiniFluidLightIntensityScale, 1] and scaled by LIGHT_INTENSITY, so the result is at
        /// most 1.5.
        /// </summary>
        public float CurrentLightIntensity
        {
            get
            {
                float color0 = (float) Math.Abs( Math.Sin( absTime * LIGHT_INTENSITY_COEFF_0 * distortionDirection.X ) );
                float color1 = (float) Math.Abs( Math.Cos( absTime * LIGHT_INTENSITY_COEFF_1 * distortionDirection.Y ) );
                return LIGHT_INTENSITY * Math.Min( 1, Math.Max( MiniFluidLightIntensityScale, color0 + color1 ) );
            }
        }

        #region ICurrentConnectionEnd

        /// <summary>
        /// Null for mini fluids; the constructor creates it only for full blobs.
        /// </summary>
        ConductiveComponent conductiveComp = null;

        public override ConductiveComponent GetConductiveComp()
        {
            return conductiveComp;
        }

        public bool IsEvaporated
        {
            get
            {
                return isEvaporated;
            }
        }

        public Vector3 ChargeCenter
        {
            get
            {
                return Center;
            }
        }

        /// <summary>
        /// Mini fluids are never charged; the IsMiniFluid check also keeps the null conductiveComp
        /// from being read.
        /// </summary>
        public bool IsCharged
        {
            get
            {
                return !IsMiniFluid && conductiveComp.IsCharged;
            }
        }

        #endregion

        #endregion Properties
        #region Logic

        #region FrameSteps

        /// <summary>
        /// Time accumulated from deltaSec in UpdateVisualization. It drives the flicker and the
        /// mini fluid spawn timer, and it decreases when deltaSec is negative.
        /// </summary>
        float absTime = 0;
        public override void UpdateVisualization( float deltaSec )
        {
            base.UpdateVisualization( deltaSec );

            // A full blob missing from its octree is logged and added back so scene queries keep
            // finding it.
            if( !IsMiniFluid && !IsInContaintingOctree )
            {
                GameManager.Logger.LogWarning( this.ToString(), "UpdateVisualization", "Entity in no more octree - readding it" );
                scene.ReAddToOctree( this );
            }

            if( !IsMiniFluid )
                conductiveComp.Update( deltaSec );

            steamSpot.Zones = ZoneBits;

            if( bubbleEmitter != null ) bubbleEmitter.Zones = ZoneBits;

            absTime += deltaSec;

            // The texture scrolls at moveSpeed units per second along this instance's direction.
            UVOffset += distortionDirection * moveSpeed * deltaSec;

            // Level 0 draws in LatePreAlpha only, level 1 draws back faces, level 2 adds front
            // faces, and higher levels also add a Z pre-pass. lastInstancedStage records the final
            // instanced pass.
            switch( GameManager.GameGraphics.FluidQualityLevel )
            {
                case 0:
                    ActiveRenderStages = RenderStages.LatePreAlpha;
                    lastInstancedStage = RenderStages.LatePreAlpha;
                    break;
                case 1:
                    ActiveRenderStages = RenderStages.BackFaces;
                    lastInstancedStage = RenderStages.BackFaces;
                    break;
                case 2:
                    ActiveRenderStages = RenderStages.BackFaces | RenderStages.FrontFaces;
                    lastInstancedStage = RenderStages.FrontFaces;
                    break;
                default:
                    ActiveRenderStages = RenderStages.ZPrePass | RenderStages.BackFaces | RenderStages.FrontFaces;
                    lastInstancedStage = RenderStages.FrontFaces;
                    break;
            }

            // Lighting is always active so OnBeginDraw can register the light and the shadow
            // sphere.
            ActiveRenderStages |= RenderStages.Lighting;

            drawLight = ( Factor >= 0 && isLightSource );
            // LatePreAlpha is also needed while the conductive component is active, because Draw
            // renders it in that stage.
            if( !IsMiniFluid && conductiveComp.IsActive() )
            {
                ActiveRenderStages |= RenderStages.LatePreAlpha;
            }
            inInstancer = false;

            touchingGround = false;
            // The blob counts as touching ground when any collision partner's parent has
            // CollidableBodyTag 131072; this gates the louder rolling sound below.
            for( int i = 0; i < collisionCount; i++ )
            {
                if( collisionBuffer[i].OtherBody != null && collisionBuffer[i].OtherBody.Parent != null && collisionBuffer[i].OtherBody.Parent.CollidableBodyTag == 131072 )
                {
                    touchingGround = true;
                }
            }

            if( !IsSleepingFluid )
            {
                //Calculate sound
                float angularVelocityLen;
                if( body != null ) angularVelocityLen = body.AngularVelocity.Length();
                else angularVelocityLen = 0f;

                if( !IsMiniFluid )
                {
                    // While rolling on ground, volume rises from 0.88 to 1 up to angular speed
                    // 1.5, and pitch is angularSpeed * 0.25 - 1.125 clamped to [-1, 0.5], plus 0.5
                    // - scale. For example, speed 2 gives volume 1 and pitch -0.625 + 0.5 - scale.
                    if( angularVelocityLen >= 0.25f && touchingGround )
                    {
                        sound_Water.Volume = 0.88f + 0.12f * ( angularVelocityLen < 1.5f ? angularVelocityLen / 1.5f : 1f );
                        sound_Water.Pitch = Math.Min( Math.Max( -1, angularVelocityLen * 0.25f - 1.125f ), 0.5f ) + ( 0.5f - scale );
                    }
                    else
                    {
                        sound_Water.Volume = 0.88f;
                        // At rest or in the air, pitch depends only on size plus the per-instance
                        // offset, so larger blobs sound lower.
                        sound_Water.Pitch = 0.5f - scale + soundWaterRandomPitch;
                    }
                    sound_Water.SetOrientation( deltaSec, Position, Forward, Up );

                    if( isEvaporated )
                    {
                        if( sound_Water.IsStarted ) sound_Water.Stop( false );
                    }
                    else
                    {
                        if( !sound_Water.IsStarted ) sound_Water.Start();
                    }
                    sound_Heated.SetOrientation( deltaSec, Position, Forward, Up );
                }

                float steamRate;
                // The target steam rate comes from the shrink rate. Going forward, this is
                // (lastSize - scale) / deltaSec. Going backward, timeReverseDeltaSize / deltaSec:
                // both are negative when SetLogicStates saw the scale grow, so the rate is
                // positive. The && parts bind before ||.
                if( deltaSec > 0 && lastSize > scale || deltaSec < 0 && timeReverseDeltaSize < 0 )
                {
                    float deltaSize = deltaSec > 0 ? ( lastSize - scale ) / deltaSec : timeReverseDeltaSize / deltaSec;
                    // Example: lastSize 1.0, scale 0.997, deltaSec 0.016 give 0.1875 per second,
                    // which is above 0.12, so the rate is 0.8. Rates above 0.2 give 1, and
                    // anything down to MiniLavaFluidScale still gives some steam.
                    if( deltaSize > MinAcidScale )
                    {
                        steamRate = 1f;
                    }
                    else if( deltaSize > 0.12f )
                    {
                        steamRate = 0.8f;
                    }
                    else if( deltaSize > 0.08f )
                    {
                        steamRate = 0.6f;
                    }
                    else if( deltaSize > MiniLavaFluidScale )
                    {
                        steamRate = MiniFluidLightIntensityScale;
                    }
                    else
                    {
                        steamRate = MinAcidScale;
                    }
                }
                else
                {
                    steamRate = 0;
                }

                // steamForce moves toward the rate at 3 per second up and 0.5 per second down,
                // using |deltaSec| so reverse playback ramps the same way; a rise from 0 to 0.8
                // takes about 0.27 s and the fall back takes 1.6 s.
                if( steamRate > steamForce ) steamForce = Math.Min( steamRate, steamForce + (float) Math.Abs( deltaSec ) * SteamForceIncrSpeed );
                else if( steamRate < steamForce ) steamForce = Math.Max( steamRate, steamForce - (float) Math.Abs( deltaSec ) * SteamForceDecrSpeed );
                if( steamForce > 0 )
                {
                    steamSpot.Force = 0.25f + MiniFluidLightIntensityScale * steamForce;

                    if( !IsMiniFluid )
                    {
                        // The heated loop runs only while steam is visible, with volume from 0.78
                        // to 1 as steamForce goes from 0 to 1.
                        sound_Heated.Volume = 0.78f + 0.22f * steamForce;
                        sound_Heated.Pitch = 0.5f - scale;
                        if( !sound_Heated.IsStarted ) sound_Heated.Start();
                    }
                }
                else
                {
                    steamSpot.Force = 0f;
                    if( !IsMiniFluid )
                    {
                        if( sound_Heated.IsStarted ) sound_Heated.Stop( false );
                    }
                }

                // Only forward steps update lastSize here; for negative steps SetLogicStates keeps
                // it current.
                if( deltaSec > 0 ) lastSize = scale;

                if( !IsMiniFluid )
                {
                    // The acid sound is created the first time acidity passes 0.05 and then
                    // reused. Below that it is muted and stopped but kept. Volume is 0.2 + 0.8 *
                    // Factor, so Factor 0.5 gives 0.6.
                    if( Factor > MinimumFactorForMiniFluids )
                    {
                        if( sound_Acid == null )
                        {
                            sound_Acid = GameManager.SoundManager.CreateGeneralSound( SoundManager.GeneralSound.Acid, Position, Forward, Up, false );
                            GameManager.SoundManager.AddSound( sound_Acid );
                        }
                        sound_Acid.SetOrientation( deltaSec, Position, Forward, Up );
                        sound_Acid.Volume = MinAcidScale + 0.8f * Factor;
                        sound_Acid.Pitch = 0.5f - scale + soundAcidRandomPitch;
                        if( !sound_Acid.IsStarted ) sound_Acid.Start();
                    }
                    else
                    {
                        if( sound_Acid != null )
                        {
                            sound_Acid.Volume = 0;
                            if( sound_Acid.IsStarted ) sound_Acid.Stop( false );
                        }
                    }
                }

                //Update Particles

                steamSpot.Position = Position + Vector3.Up * FakeYShift;
                // Repositions and resizes the bubble emitter to match the blob's current state.
                UpdateSphereParticles();
            }
        }

        /// <summary>
        /// The emitter follows the blob with the same vertical shift as the steam. Red and green go
        /// from 0.3 to 1 with FluidEffectFactor while blue stays 1; for example, factor 0.45 gives
        /// 0.615.
        /// </summary>
        public override void UpdateSphereParticles()
        {
            if( bubbleEmitter != null )
            {
                bubbleEmitter.Position = Position + Vector3.Up * FakeYShift;
                bubbleEmitter.Radius = scale;
                bubbleEmitter.Force = FluidEffectFactor;
                bubbleEmitter.ColorFactor = new Vector3( 0.3f + 0.7f * FluidEffectFactor, 0.3f + 0.7f * FluidEffectFactor, 1 );
                bubbleEmitter.Zones = ZoneBits;
            }
        }

        public override void PrePhysics( float deltaSec )
        {
            base.PrePhysics( deltaSec );

            // While charged or being charged the blob is slowed every physics step, by 1% when
            // charged and 1.5% while charging.
            if( !IsMiniFluid && conductiveComp != null )
            {
                if( conductiveComp.IsCharged )
                {
                    body.LinearVelocity *= ACID_CHARGED_DAMP_FACTOR;
                }
                else if( conductiveComp.IsBeingCharged )
                {
                    body.LinearVelocity *= ACID_CHARGING_DAMP_FACTOR;
                }
            }

            float currentVelDiff;
            // Velocity change since the previous step; it is 0 without a body.
            if( body != null ) currentVelDiff = (body.LinearVelocity - lastVel).Length();
            else currentVelDiff = 0f;

            // An impact is detected when two consecutive velocity changes add up to more than 2.
            // Example: totalDiff 5 gives splash volume 0.94, spawnCount min(3, (int)(5 / 1.9)) = 2
            // and mini scale 0.2 + 0.2 * 0.5 = 0.3.
            if( lastVelDiff + currentVelDiff > 2 )
            {
                float totalDiff = lastVelDiff + currentVelDiff;

                if( !IsMiniFluid )
                {
                    GameManager.SoundManager.QuickStartGeneral3DCue( SoundManager.GeneralSound.WaterFall, Position, Forward,
                        Up, totalDiff < 10 ? totalDiff / 10f * 0.12f + 0.88f : 1f, ( 0.5f - scale ) * 2 + QUARAREN.Helper.GetRandomSingle( -0.1f, 0.1f ), false );

                    int spawnCount = Math.Min( 3, (int) (totalDiff / 1.9f) );
                    float miniScale = MinAcidScale + MinAcidScale * ( totalDiff / 10 );
                    for( int i = spawnCount; i > 0; i-- ) SpawnMiniFluidForImpact( false, Factor, miniScale );
                }

                // Resetting the sum stops the same impact from firing again on the next step.
                lastVelDiff = 0f;
            }
            else
            {
                lastVelDiff = currentVelDiff;
            }

            //Calc last vel
            if( body != null ) lastVel = body.LinearVelocity;
            else lastVel = JVector.Zero;

            // A charged blob whose body went to sleep is woken so the charge effects keep
            // updating.
            if( !IsMiniFluid && conductiveComp.IsCharged && body != null && !body.IsActive ) WakeUpSoft();
        }

        /// <summary>
        /// Draws the conductive effect in LatePreAlpha, and otherwise either draws directly or adds
        /// itself once per frame to the shared instancer. The last acid entity in a run of equal
        /// DrawOrder flushes the batch.
        /// </summary>
        public override void Draw( float deltaSec, int stage, List<Entity> ents, int whoami )
        {
            if( stage == RenderStages.LatePreAlpha )
            {
                if( !IsMiniFluid ) conductiveComp.Draw( deltaSec );
                // Above quality level 0 the fluid itself is not drawn in this stage, which was
                // only active for the conductive effect.
                if( GameManager.GameGraphics.FluidQualityLevel != 0 ) return;
            }

            // Lighting is always drawn one entity at a time, because OnBeginDraw registers a light
            // per entity there.
            if( stage == RenderStages.Lighting || this.Instancer == null )
            {
                base.Draw( deltaSec, stage, ents, whoami );
                return;
            }

            if( !inInstancer )
            {
                // If the instancer refuses the entity, it is drawn on its own at once.
                inInstancer = Instancer.Add( this );

                if( !inInstancer ) base.Draw( deltaSec, stage, ents, whoami );
            }

            // Entities are assumed to be ordered by DrawOrder, so the end of the list or a
            // different next DrawOrder marks the end of the acid run. The flag tells
            // DrawInstancedGeometry whether this stage is the final instanced one for the quality
            // level.
            if( whoami == ents.Count - 1 || ents[whoami + 1].DrawOrder != DRAWORDER )
            {
                DrawInstancedGeometry( stage, stage == lastInstancedStage );
            }
        }

        protected override Effect OnBeginDraw( int stage, bool instanced )
        {
            // In the lighting stage no geometry is drawn; null is returned after the light and the
            // shadow sphere are registered.
            if( stage == RenderStages.Lighting )
            {
                //Draw light
                System.Diagnostics.Debug.Assert( !instanced );

                DeferredLighting lighting = GameManager.Renderer.Lighting;

                if( drawLight )
                {
                    // Mini fluids are dimmed by MiniFluidLightIntensityScale, and blobs with
                    // acidity below 0.5 get double intensity to go with their bluer colour.
                    float intensity = CurrentLightIntensity * (IsMiniFluid ? MiniFluidLightIntensityScale : 1f);
                    Vector3 v3;
                    v3 = GetAcidLightColor();
                    if( Factor < 0.5f ) intensity *= 2f;

                    lighting.EffectLights.Set( this,
                        LIGHT_RANGE,
                        LIGHT_ATTENUATION,
                        v3,
                        intensity,
                        DoNotBatchEffectLight );
                }

                // Adds this blob as a sphere of radius Scale at DrawPosition to the shadow
                // raytracer, whether or not it emits light.
                lighting.ShadowRaytracer.SetSphere( new Vector4( DrawPosition, Scale ) );
                return null;
            }

            Effect effect;
            // Each quality level sets its own technique. The low and medium paths return the
            // effect in every stage, while the high path returns null for stages it has no
            // technique for.
            if( GameManager.GameGraphics.FluidQualityLevel == 0 ) effect = OnBeginDraw_Low( stage, instanced );
            else if( GameManager.GameGraphics.FluidQualityLevel == 1 ) effect = OnBeginDraw_Medium( stage, instanced );
            else effect = OnBeginDraw_High( stage, instanced );

            if( effect != null )
            {
                // Instanced draws get the standard parameters without a world matrix; single draws
                // refresh the transform first if it is marked dirty.
                if( instanced ) EffectParameters.SetupStandardEffectParameters_NoWorld( this.effect );
                else
                {
                    if( dirtyTransform ) UpdateTransform();
                    EffectParameters.SetupStandardEffectParameters( effect, ref transform );
                }
                this.effect.Parameters["UV_OFFSET"].SetValue( UVOffset );
                this.effect.Parameters["ACIDITY"].SetValue( FluidEffectFactor );
            }

            return effect;
        }
        /// <summary>
        /// Per-instance green tint from distortionDirection.Y. Below acidity 0.5, red and green
        /// drop to 20% and blue rises to min(1, Z + 0.9). From 0.5 up, red and green scale by 0.2 +
        /// 0.8 * (2 * (Factor - 0.5))^3; for example Factor 0.75 gives 0.2 + 0.1 = 0.3 and Factor 1
        /// gives 1.0.
        /// </summary>
        public Vector3 GetAcidLightColor()
        {
            Vector3 c = LIGHT_COLOR * new Vector3( 0.6f, distortionDirection.Y * 0.34f + 0.7f, 1f );
            if( Factor < 0.5f )
            {
                c.X = c.X * MinAcidScale;
                c.Y = c.Y * MinAcidScale;
                c.Z = Math.Min( 1f, c.Z + 0.9f );
            }
            else
            {
                float lincr = 0.8f * (float) Math.Pow( 2 * ( Factor - 0.5f ), 3 );
                c.X = c.X * ( MinAcidScale + lincr );
                c.Y = c.Y * ( MinAcidScale + lincr );
            }
            return c;
        }


        private Effect OnBeginDraw_Low( int stage, bool instanced )
        {
            // The low path changes the technique only in LatePreAlpha, the only stage it draws in.
            if( stage == RenderStages.LatePreAlpha ) effect.CurrentTechnique = effect.Techniques[ "TechniqueFillSolid" + ( instanced ? "_Instanced" : "" )];
            return effect;
        }
        private Effect OnBeginDraw_Medium( int stage, bool instanced )
        {
            // The medium path changes the technique only for back faces, the only stage it draws
            // in.
            if( stage == RenderStages.BackFaces ) effect.CurrentTechnique = effect.Techniques[ "TechniqueFillAlpha" + ( instanced ? "_Instanced" : "" )];
            return effect;
        }
        private Effect OnBeginDraw_High( int stage, bool instanced )
        {
            if( stage == RenderStages.ZPrePass )
                effect.CurrentTechnique = effect.Techniques[ instanced ? "TechniqueZPre_Instanced" : "TechniqueZPre" ];
            else if( stage == RenderStages.Normals )
                effect.CurrentTechnique = effect.Techniques[ "TechniqueFillNorDepth" + ( instanced ? "_Instanced" : "" ) ];
            else if( stage == RenderStages.BackFaces )
                effect.CurrentTechnique = effect.Techniques[ "TechniqueBack" + ( instanced ? "_Instanced" : "" ) ];
            else if( stage == RenderStages.FrontFaces )
            {
                // The front face pass samples the refraction source target and switches to the HDR
                // variant above HDR quality level 1.
                RenderTarget2D rtRefractSource = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
                effect.CurrentTechnique = effect.Techniques[ "TechniqueFrontReflectionBlur" +
                    ( GameManager.Renderer.HDRQualityLevel > 1 ? "_HDR" : "" ) +
                    ( instanced ? "_Instanced" : "" ) ];
                effect.Parameters["HDR_INTENSITY_SCALE"].SetValue( GameManager.Renderer.HDRHighLuminanceScale );
                effect.Parameters["SCENETEX"].SetValue( rtRefractSource );
            }
            else return null;
            return effect;
        }
        #endregion FrameSteps
        #region Updates

        /// <summary>
        /// Full blobs spawn mini fluids on a randomised timer. All blobs then balance acidity with
        /// their old and new neighbours, and contact with fire or burning grass heats them.
        /// </summary>
        protected override void UpdateFluid( float deltaSecs )
        {
            base.UpdateFluid( deltaSecs );

            if( !IsMiniFluid )
            {
                // After a spawn the next one waits 4 s plus a random 0 to 15 s at PCQualityLevel
                // 1, or 0 to 5 s otherwise. Spawning happens when acidity is above 0.05, or with
                // 60% chance otherwise.
                if( absTime - lastMiniFluidSpawnTime > 4 )
                {
                    lastMiniFluidSpawnTime = absTime + (float) ( rand.NextDouble() ) * ( GameManager.PCQualityLevel == 1 ? 3f : 1f ) * 5;
                    if( Factor > MinimumFactorForMiniFluids || rand.NextDouble() > 0.4 )
                    {
                        SpawnMiniFluid( Factor, false );
                    }
                }
            }
        
            #region BalanceAethene

            try
            {
                float balanceRadius = GameConstants.ACID_MAXBALANCE_DISTANCE;
                // Mini fluids keep old neighbours only within half the radius; new neighbours are
                // still accepted up to the full ACID_MAXBALANCE_DISTANCE.
                if( IsMiniFluid ) balanceRadius *= 0.5f;

                for( int i = 0; i < oldNeighbours.Count; i++ )
                {
                    AcidFluidEntity n = oldNeighbours[i];
                    if( CalcFluidDistace( this, n ) > balanceRadius )
                    {
                        // i is decremented after removal so the element shifted into this slot is
                        // not skipped.
                        oldNeighbours.RemoveAt( i );
                        i--;
                    }
                    else
                    {
                        if( !n.IsSleepingFluid ) BalanceAcidness( n, deltaSecs );
                    }
                }

                dynNeighbours.Clear();
                // The query radius adds the blob's own scale and half a block to the balance
                // distance so neighbours near the edge are found. The results are then checked
                // with CalcFluidDistace.
                GameManager.Scene.GetDynamicEntitiesInRadius( dynNeighbours, Position, scale + balanceRadius + GameConstants.HalfBlockSize, EntityType.WaterResiduables );
                for( int i = 0; i < dynNeighbours.Count; i++ )
                {
                    Entity entity = dynNeighbours[i];
                    if( ( entity.Type & EntityType.AcidFluidEntity ) != 0 )
                    {
                        AcidFluidEntity acidEntity = (AcidFluidEntity) dynNeighbours[i];
                        // Balancing happens only between blobs that are both mini or both full.
                        // Contains keeps a blob balanced earlier this frame from being balanced
                        // again.
                        if( acidEntity != this && IsMiniFluid == acidEntity.IsMiniFluid )
                        {
                            if( CalcFluidDistace( this, acidEntity ) <= GameConstants.ACID_MAXBALANCE_DISTANCE )
                            {
                                if( !oldNeighbours.Contains( acidEntity ) && !acidEntity.IsSleepingFluid )
                                {
                                    BalanceAcidness( acidEntity, deltaSecs );
                                    oldNeighbours.Add( acidEntity );
                                }
                            }
                        }
                    }
                    else if( ( entity.Type & EntityType.FireEntity ) != 0 )
                    {
                        if( entity.BoundingBox.Intersects( BoundingBox ) )
                        {
                            // Heated(0) asks for scale 0, which is below MinAcidScale, so fire
                            // evaporates the blob at once.
                            Heated( 0 );
                        }
                    }
                    else if( ( entity.Type & EntityType.Grass ) != 0 )
                    {
                        var grassEntity = (GrassEntity) entity;
                        if( grassEntity.IsBurning && grassEntity.BoundingBox.Intersects( BoundingBox ) )
                        {
                            if( !IsMiniFluid )
                            {
                                // A full blob puts out burning grass and shows steam; a mini fluid
                                // touching it evaporates instead.
                                grassEntity.StopBurn();
                                ShowEvaporateEffect();
                            }
                            else
                            {
                                Heated( 0 );
                            }
                        }
                    }
                }
            }
            catch( Exception exp )
            {
                // Any exception in the neighbour work is logged, so one failure does not stop the
                // frame update.
                GameManager.Logger.LogException( ToString(), "UpdateFluid(1)", exp );
            }

            #endregion BalanceAethene
        }

        /// <summary>
        /// Moves this blob's acidity toward the other's, in proportion to the difference, the time
        /// step and the other's RadiusCubic relative to this one's. The other blob changes by the
        /// same amount times (Scale / otherScale)^3. Example: 0.2 and 0.6 at equal scale move by
        /// the same amount in opposite directions. Both results are clamped to [0, 1].
        /// </summary>
        void BalanceAcidness( AcidFluidEntity otherAcid, float deltaSecs )
        {
            // Nothing happens for empty blobs or when the acidities already differ by 0.001 or
            // less.
            if( RadiusCubic > 0f && otherAcid.RadiusCubic > 0f && Math.Abs( Factor - otherAcid.Factor ) > 0.001f )
            {
                double delAcidness = ( otherAcid.Factor - Factor ) * deltaSecs * ( GameConstants.ACID_ACIDNESSBALANCE_FACTOR / 2 ) / RadiusCubic * otherAcid.RadiusCubic;

                double scalePow = Math.Pow( Scale / MiniFluidLightIntensityScale, 3 );
                double otherScalePow = Math.Pow( otherAcid.Scale / MiniFluidLightIntensityScale, 3 );
                // The MiniFluidLightIntensityScale divisor cancels out, so this is the cube of the
                // scale ratio.
                double radiusScale = scalePow / otherScalePow;

                double thisDelAcid = delAcidness;
                double otherDelAcid = delAcidness * radiusScale;

                if( delAcidness >= 0 ) //this gains, other loses
                {
                    // Limits the step so this blob does not go above 1 and the other does not go
                    // below 0 in the gaining case, and the reverse in the losing case.
                    if( Factor + thisDelAcid > 1 ) thisDelAcid = 1 - Factor;
                    if( otherAcid.Factor - otherDelAcid < 0 ) otherDelAcid = otherAcid.Factor;
                }
                else
                {
                    if( Factor + thisDelAcid < 0 ) thisDelAcid = -Factor;
                    if( otherAcid.Factor - otherDelAcid > 1 ) otherDelAcid = -( 1 - otherAcid.Factor );
                }

                double near = Math.Min( thisDelAcid, otherDelAcid / radiusScale );

                Factor = Math.Max( 0, Math.Min( 1, Factor + (float) near ) );
                otherAcid.Factor = Math.Max( 0, Math.Min( 1, otherAcid.Factor - (float) ( near * radiusScale ) ) );
            }
        }

        /// <summary>
        /// Lava heat shrinks the blob by heatFactor times both evaporation constants times the
        /// lava's scale.
        /// </summary>
        public double Heated( LavaFluidEntity lava, float heatFactor )
        {
            return Heated( Scale - heatFactor * GameConstants.ACID_EVAPORATE_FACTOR * GameConstants.ACID_LAVA_EVAPORATE_FACTOR * lava.Scale );
        }

        /// <summary>
        /// Shrinks the blob to newScale and returns the volume lost. The volume is 4.18879 *
        /// scale^3, which is the volume of a sphere with radius scale. The method also wakes the
        /// body so the size change takes effect.
        /// </summary>
        double Heated( float newScale )
        {
            if( body != null && !body.IsActive ) WakeUp();

            float overScale = (float) ( 4.1887902047863905 * (float) (Math.Pow(scale, 3)) );

            // Any heat evaporates a mini fluid whole; the isEvaporated check keeps RemoveEntity
            // from being called twice.
            if( IsMiniFluid )
            {
                if( !isEvaporated )
                {
                    isEvaporated = true;
                    ShowEvaporateEffect();
                    GameManager.Scene.RemoveEntity( this );
                }
                return overScale;
            }

            // Below the minimum scale, a full blob is set to MinAcidScale and removed. The
            // returned volume covers only the part down to that minimum.
            if( newScale < MinAcidScale )
            {
                double subScale = 4.1887902047863905 * (float) (Math.Pow( MinAcidScale, 3 ));
                Scale = MinAcidScale;
                if( !isEvaporated )
                {
                    isEvaporated = true;
                    ShowEvaporateEffect();
                    GameManager.Scene.RemoveEntity( this );
                }
                return overScale - subScale;
            }

            double subScale2 = 4.1887902047863905 * (float) (Math.Pow( newScale, 3 ));
            Scale = newScale;
            return overScale - subScale2;

        }

        /// <summary>
        /// Plays a one-shot steam burst, with the evaporation sound for full blobs only.
        /// </summary>
        void ShowEvaporateEffect()
        {
            if( !IsMiniFluid )
            {
                GameManager.SoundManager.QuickStartGeneral3DCue( SoundManager.GeneralSound.WaterEvaporateOnce, Position, Forward,
                    Up, 1f, 1f, false );
            }
            GameManager.ParticleManager.QuickPlayParticles( GameManager.ParticleManager.CreateSteamSpot( Position, 1f, ZoneBits ),
                MiniFluidLightIntensityScale, false, 6f, false );
        }

        #endregion Updates
        #region Save/Load

        /// <summary>
        /// One bool slot holds isEvaporated.
        /// </summary>
        protected override short GetBoolLogicStateCount()
        {
            return 1;
        }

        protected override short GetShortLogicStateCount()
        {
            if( !IsMiniFluid ) return ConductiveComponent.GetShortLogicStateCount();

            return 0;
        }

        /// <summary>
        /// Float slots: Factor at floatOffset, scale at floatOffset + 1, and the conductive
        /// component's floats from floatOffset + 2 for full blobs. These counts must match what
        /// SaveLogicStates writes.
        /// </summary>
        protected override short GetFloatLogicStateCount()
        {
            if( !IsMiniFluid ) return (short) ( 2 + ConductiveComponent.GetFloatLogicStateCount() );

            return 2;
        }

        protected override void SaveLogicStates( bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffset, int shortOffset, int floatOffset )
        {
            boolStates[boolOffset] = isEvaporated;
            floatStates[floatOffset] = Factor;
            floatStates[floatOffset + 1] = scale;

            if( !IsMiniFluid )
            {
                conductiveComp.SaveStates( shortStates, floatStates, shortOffset, floatOffset + 2 );
            }

            base.SaveLogicStates( boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset );
        }

        protected override void SetLogicStates( float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2 )
        {
            // The evaporated flag is taken from the second frame without interpolation, while
            // Factor and Scale are blended with frame2Weight.
            isEvaporated = boolStates[boolOffsetF2];
            Factor = Entity.Interpolate( floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight );
            Scale = Entity.Interpolate( floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight );
            if( !IsMiniFluid )
            {
                conductiveComp.SetStates( frame2Weight, shortStates, floatStates,
                    shortOffsetF1, shortOffsetF2, floatOffsetF1 + 2, floatOffsetF2 + 2 );
            }

            // Stores the size change of this restore so UpdateVisualization can derive a steam
            // rate when deltaSec is negative.
            timeReverseDeltaSize = lastSize - scale;
            lastSize = scale;

            base.SetLogicStates( frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2,
                shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2 );
        }

        /// <summary>
        /// After physics states are restored, lastVel is reset to the restored velocity so
        /// PrePhysics does not read the jump as an impact.
        /// </summary>
        protected override void SetPhysicsStates( float frame2Weight, bool[] boolStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2 )
        {
            base.SetPhysicsStates( frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2 );

            //Calc first vel;
            if( body != null ) lastVel = body.LinearVelocity;
            else lastVel = JVector.Zero;
            lastVelDiff = 0f;
        }

        #endregion Save/Load

        #region Static

        /// <summary>
        /// Scratch list shared by every acid entity. UpdateFluid clears it before each radius
        /// query, so it must not be held across calls.
        /// </summary>
        static readonly List<Entity> dynNeighbours = new List<Entity>( 16 );

        #endregion Static

        #endregion Logic
    }
}
