/*
 * Implements a physics-driven spherical fluid blob. Each entity owns an optional Jitter sphere
 * body whose radius equals its scale and whose mass grows with the cube of the scale, and it draws
 * a shared sphere mesh picked by quality level. Setters for scale, position and orientation only
 * raise flags; PrePhysics later rebuilds or resizes the body, carries out throw requests, holds
 * start-frozen blobs in place until a moving non-mini entity touches them, and caps speed at 14.
 * UpdateVisualization copies position and orientation back from the body, measures speed, and
 * removes the entity once it leaves the scene outside time reversal. Full-size fluids spawn
 * short-lived mini fluids from scene pools, and physics state is saved as two bools and thirteen
 * floats that can be blended between two frames.
 */
using System;
using System.Collections.Generic;

using Jitter;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Sounds;
using ProjectFluid.Util;


namespace ProjectFluid
{
    public enum FluidShape
    {
        Undefined,
        Sphere,
        Box
    }

    public enum FluidVizualizationType
    {
        SPHERE,
        RAY
    }

    /// <summary>
    /// Base for fluid blobs. Rendering reads Transform, which is rebuilt lazily from orient, scale,
    /// _pos and FakeYShift whenever dirtyTransform is set. Physics changes go through deferred
    /// request flags that PrePhysics consumes before the base physics step.
    /// </summary>
    public abstract class FluidEntity : OrientedEntity, IDynBodyEntity
    {
        #region Constants

        /// <summary>
        /// Seconds a start-frozen body may sit at zero velocity before it is deactivated with
        /// gravity switched on. WakeUp also uses the same 1.5 as a multiplier on the downward
        /// force.
        /// </summary>
        const float MAX_INACTIVE_TIME_START = 1.5f;
        public abstract float FluidEffectFactor { get; }

        /// <summary>
        /// Seconds a mini fluid lives; UpdateFluid counts it down and removes the entity once it
        /// drops below zero.
        /// </summary>
        public const float MiniFluidDefaultTTL = 10f;

        public const float MiniFluidSpawnTime = 4f;
        /// <summary>
        /// Base launch speed of a spawned mini fluid, before the Factor bonus and the random 10%
        /// extra multiplier.
        /// </summary>
        public const float MiniFluidInitialVelocity = 2.2f;
        public const float MiniFluidExtraVelocity = 2.5f;

        /// <summary>
        /// Extra multiplier used only for impact spawns, on top of the base speed and the impact
        /// strength.
        /// </summary>
        public const float MiniFluidImpactExtraVelocity = 3.5f;

        public const float MiniLavaFluidScale = 0.03f;
        public const float MiniFluidScale = 0.04f;

        /// <summary>
        /// Cooldown in seconds between random upward boosts of a mini fluid.
        /// </summary>
        const float MiniFluidUpdateVelocitySuperBoostChanceTTL = 3f;

        protected const float MiniFluidLightIntensityScale = 0.4f;

        #endregion
        #region Variables and Properties

        /// <summary>
        /// Velocity handed to every body that ResetBody creates. SetBodyPosVel and throws overwrite
        /// it, so a later rebuild keeps the last requested velocity.
        /// </summary>
        private Vector3 bodyStartVelocity;

        protected RigidBody body;
        /// <summary>
        /// Spawn position, captured once in the constructor; a start-frozen body is snapped back
        /// here while nothing has unfrozen it.
        /// </summary>
        private JVector initialBodyPos;
        /// <summary>
        /// Whether this entity should currently own a physics body. It is false for sleeping fluids
        /// until a throw sets it, and a restore can clear it.
        /// </summary>
        private bool hasBody;

        protected FluidInstancer Instancer;

        public bool DoNotBatchEffectLight;
        /// <summary>
        /// Remaining lifetime in seconds, meaningful only while IsMiniFluid is set.
        /// </summary>
        public float miniFluidTTL;


        // Between 0 and 1 where 0 is cold and 1 is hot.
        private float factor;

        // uv offset.
        private Vector2 uvOffset;

        // last position.
        private Vector3 lastPos;
        /// <summary>
        /// Last nonzero speed measured in UpdateVisualization from the distance moved between body
        /// syncs; a zero reading leaves the previous value in place.
        /// </summary>
        public float CurrentVel { get { return currentVel; } }
        private float currentVel;

        // contains information about the mass of a fluid entity.
        private readonly float baseWeight;

        /// <summary>
        /// Cached world matrix. It is valid only while dirtyTransform is false, and the Transform
        /// property rebuilds it on demand.
        /// </summary>
        public Matrix transform;

        public bool dirtyTransform { get; private set; }
        /// <summary>
        /// Purely visual vertical offset added to the drawn translation; the physics body and
        /// Position ignore it.
        /// </summary>
        public float FakeYShift { get; private set; } = 0f;
        public int FakeYShiftAge { get; private set; } = 0;

        /// <summary>
        /// Derived from scale in SetScale; RadiusCubic feeds Mass.
        /// </summary>
        public float RadiusSquared { get; private set; }
        public float RadiusCubic { get; private set; }
        public float Mass { get; private set; }

        private readonly Material fluidMaterial;
        /// <summary>
        /// When set, the body starts without gravity and stays pinned until a qualifying collision
        /// unfreezes it.
        /// </summary>
        private readonly bool startFrozen;

        private float startFrozenTime = 0.0f;
        private bool wasEverFrozen = false;
        private bool wasEverUnfrozen = false;

        /// <summary>
        /// Deferred requests consumed in PrePhysics. resetBody rebuilds the body from scratch, and
        /// updateCollSkin only resizes the existing sphere.
        /// </summary>
        private bool resetBodyRequested = false;
        private bool updateCollSkinRequested = false;

        private float miniFluidUpdateVelocitySuperBoostChanceTTL = 0f;

        public bool IsMiniFluid { get; set; }

        protected override bool _isCollidableBodyParent
        {
            get
            {
                return true;
            }
        }

        public override RigidBody Body
        {
            get
            {
                return body;
            }
        }

        /// <summary>
        /// Uses the physics body's box when a body exists; otherwise it is a cube of side scale
        /// centred on _pos. For example, scale 0.4 at the origin gives -0.2 to 0.2 on each axis.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                if (body != null)
                    return JitterConvert.Convert(body.BoundingBox);
                else
                    return new BoundingBox(_pos - new Vector3(scale / 2), _pos + new Vector3(scale / 2));
            }
        }

        #endregion
        public float Factor
        {
            get { return factor; }
            // Accepts 0 and 1 inclusive; any other value throws and leaves factor unchanged.
            set { if (value >= 0 && value <= 1) { factor = value; } else { throw new Exception("Fluid transition factor must be in (0,1)"); } }
        }
        public Vector2 UVOffset
        {
            get { return uvOffset; }
            protected set { uvOffset = value; }
        }

        /// <summary>
        /// Rebuilds the matrix only when something has marked it dirty, so repeated reads in one
        /// frame cost one rebuild at most.
        /// </summary>
        public override Matrix Transform
        {
            get
            {
                if (dirtyTransform)
                    UpdateTransform();

                return transform;
            }
        }

        /// <summary>
        /// Scales the nine rotation entries uniformly by Scale, then writes the translation row
        /// with FakeYShift added to Y. For example, identity orientation, scale 0.5 and position
        /// (1,2,3) with shift 0.1 give a diagonal of 0.5 and translation (1, 2.1, 3).
        /// </summary>
        public void UpdateTransform()
        {
            transform = orient;

            float scaleLocal = this.Scale;

            transform.M11 *= scaleLocal;
            transform.M12 *= scaleLocal;
            transform.M13 *= scaleLocal;

            transform.M21 *= scaleLocal;
            transform.M22 *= scaleLocal;
            transform.M23 *= scaleLocal;

            transform.M31 *= scaleLocal;
            transform.M32 *= scaleLocal;
            transform.M33 *= scaleLocal;

            Vector3 p = this.Position;
            transform.M41 = p.X;
            transform.M42 = p.Y + this.FakeYShift;
            transform.M43 = p.Z;

            dirtyTransform = false;
        }

        /// <summary>
        /// Marks the transform dirty only when the shift really changes, but stamps FakeYShiftAge
        /// with the current frame index on every call, including calls that repeat the same value.
        /// </summary>
        public void SetFakeYShift(float shift)
        {
            if (shift != this.FakeYShift)
            {
                dirtyTransform = true;
                this.FakeYShift = shift;
            }

            FakeYShiftAge = GameManager.FrameIndex;
        }

        public Vector3 DrawPosition
        {
            get
            {
                Vector3 v = _pos;
                v.Y += FakeYShift;
                return v;
            }
        }

        /// <summary>
        /// The setter does nothing when the value is unchanged; otherwise it recomputes derived
        /// radius and mass and asks PrePhysics to resize the collision sphere.
        /// </summary>
        public override float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                if (scale != value)
                {
                    dirtyTransform = true;
                    SetScale(value);
                    this.RequestUpdateCollSkin();
                }
            }
        }

        /// <summary>
        /// Mass is baseWeight times scale cubed. With density 1, baseWeight is about 4.18879, so
        /// scale 0.5 gives RadiusCubic 0.125 and Mass about 0.5236. Unlike the Scale setter, it
        /// does not request a collision update; the constructor relies on ResetBody to build the
        /// body at this size later.
        /// </summary>
        protected void SetScale(float value)
        {
            scale = value;
            this.RadiusSquared = scale * scale;
            this.RadiusCubic = scale * scale * scale;
            this.Mass = baseWeight * this.RadiusCubic;
            dirtyTransform = true;
        }

        public override Vector3 Position
        {
            get
            {
                return _pos;
            }
            // An equal value is ignored. Otherwise the body is not moved here; the flag makes
            // PrePhysics resize or rebuild the body on its next pass.
            protected set
            {
                if (_pos != value)
                {
                    dirtyTransform = true;
                    _pos = value;
                    this.RequestUpdateCollSkin();
                }
            }
        }

        public override Vector3 Center
        {
            get
            {
                return _pos;
            }
        }
        public override Matrix Orientation
        {
            get
            {
                return orient;
            }
            // Always dirties the transform and requests a collision update, with no equality check
            // as Position has.
            protected set
            {
                dirtyTransform = true;
                orient = value;
                this.RequestUpdateCollSkin();
            }
        }

        /// <summary>
        /// Snapshot of up to ten collisions taken at the start of UpdateState, kept separate from
        /// collisionBuffer for use during this entity's own update.
        /// </summary>
        protected readonly EntityCollision[] fluidCollBuffer = new EntityCollision[10];
        protected int fluidCollCount = 0;

        /// <summary>
        /// Sphere meshes shared by every fluid instance, indexed by quality level and allocated
        /// once by the first constructor.
        /// </summary>
        protected static Model[] meshes = null;

        /// <summary>
        /// Scene times of recent mini-fluid spawns. Entries older than five seconds are dropped in
        /// UpdateVisualization, and spawning stops while three remain.
        /// </summary>
        private Queue<float> miniSpawnTimestamps = new Queue<float>();

        /// <summary>
        /// A sleeping fluid skips UpdateFluid and is built without a body until StartThrowFluid
        /// wakes it.
        /// </summary>
        public bool IsSleepingFluid { get; private set; }
        private bool throwRequested;
        private Vector3 throwStart;
        private Vector3 throwVelocity;

        /// <summary>
        /// The base receives scale 1, and the real scale is applied through SetScale so that
        /// RadiusSquared, RadiusCubic and Mass are derived consistently. startSleeping forces
        /// hasBody off even when a body was asked for.
        /// </summary>
        public FluidEntity(Vector3 pos, FluidScene scene, float factor, float scale,
                            float weightDensity, Material fluidMaterial,
                            Effect ef = null, bool _DoNotBatchEffectLight = false,
                            bool hasBody = true, bool startFrozen = false, bool startSleeping = false, string id = null)
        : base(pos, scene, ef, 1f, null, -1, -1, id)
        {
            this.factor = factor;
            this.hasBody = hasBody && !startSleeping;
            this.IsSleepingFluid = startSleeping;
            this.initialBodyPos = pos.Convert();

            //Volume = 4/3 pi r^3
            //Mass = volume * density
            this.baseWeight = (float)(4.0 / 3.0 * MathHelper.Pi * weightDensity);
            this.fluidMaterial = fluidMaterial;

            this.Instancer = GameManager.DefaultFluidInstancer;

            SetScale(scale);
            if (FluidEntity.meshes == null)
                FluidEntity.meshes = new Model[GameManager.GameGraphics.FluidMeshMaximumQualityLevel + 1];

            DoNotBatchEffectLight = _DoNotBatchEffectLight;

            dirtyTransform = true;

            this.startFrozen = startFrozen;
        }

        /// <summary>
        /// Only records the throw. PrePhysics then places the entity, creates the body and applies
        /// the velocity, so the body is never created outside the physics step.
        /// </summary>
        public void StartThrowFluid(Vector3 start, Vector3 vel)
        {
            throwStart = start;
            throwVelocity = vel;
            IsSleepingFluid = false;
            throwRequested = true;
        }

        public void SleepThrowFluid()
        {
            IsSleepingFluid = true;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // Loads the meshes the first time any fluid initializes at a quality level whose slot
            // is still empty; CreateSphere fills slots 0 to 2 at once.
            if (FluidEntity.meshes[GameManager.GameGraphics.FluidMeshQualityLevel] == null)
                CreateSphere();
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();

            // Builds the first body; a start-frozen fluid has gravity off so it stays where it was
            // placed.
            ResetBody();

            if (hasBody)
            {
                body.IsActive = true;
                body.AffectedByGravity = !startFrozen;
                startFrozenTime = 0f;
            }
        }

        public override void DisposePhysics()
        {
            if (body != null)
                GameManager.Scene.PhysicsSystem.RemoveBody(body);

            base.DisposePhysics();
        }

        /// <summary>
        /// Position's setter is protected; this public entry point also refreshes the octree
        /// entries for the new location.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            Position = pos;
            this.UpdateEntityOctreeEntries();
        }

        public override void UpdateState(float deltaSecs)
        {
            // Copies this frame's collisions into the local buffer before the fluid update runs.
            fluidCollCount = collisionCount;
            for (int i = 0; i < fluidCollCount; i++)
                fluidCollBuffer[i] = collisionBuffer[i];

            if (!IsSleepingFluid)
                UpdateFluid(deltaSecs);
            base.UpdateState(deltaSecs);
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            // Drops spawn timestamps older than 1/0.2 = 5 seconds, which limits each entity to
            // three spawns within any five-second window.
            while (miniSpawnTimestamps.Count > 0 && scene.SceneRunningTime - miniSpawnTimestamps.Peek() > 1f / 0.2f)
                miniSpawnTimestamps.Dequeue();

            if (Body != null)
            {
                // An inactive body is still resynced on roughly 20% of frames, where NextDouble
                // exceeds 0.8.
                if (Body.IsActive || GameManager.rand.NextDouble() > 0.8)
                {
                    _pos = body.Position.Convert();
                    // Speed is the distance since the previous sync divided by this frame's time.
                    // Because inactive bodies skip frames, the distance can cover several frames
                    // while being divided by one.
                    float v = Vector3.Distance(lastPos, _pos) / deltaSecs;
                    if (v != 0f)
                        currentVel = v;
                    lastPos = _pos;
                    body.Orientation.Convert(ref orient);
                    dirtyTransform = true;
                }
            }

            base.UpdateVisualization(deltaSecs);


            // Removal needs the centre and both bounding-box corners outside the scene, so a blob
            // straddling the boundary survives. It is skipped during time reversal.
            if (!scene.IsPointInScene(_pos) && !scene.TimeReverse)
            {
                if (!scene.IsPointInScene(this.BoundingBox.Min) && !scene.IsPointInScene(this.BoundingBox.Max))
                {
                    // A shot fluid that is still active is told to Die before removal; either way
                    // a warning is logged.
                    if (this is ShotFluidEntity)
                    {
                        //this should not happen.
                        if ((this as ShotFluidEntity).IsActive)
                        {
                            GameManager.Logger.LogWarning("FluidEntity", "UpdateVisualization", "ShotEntity active and out of scene");
                            (this as ShotFluidEntity).Die();
                        }
                        else
                            GameManager.Logger.LogWarning("FluidEntity", "UpdateVisualization", "ShotEntity out of scene");
                    }

                    scene.RemoveEntity(this);
                }
            }
        }

        public virtual void UpdateSphereParticles()
        {
        }


        public override void PostPhysics(float deltaSec)
        {
            base.PostPhysics(deltaSec);
        }


        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            int qualityLevel;

            qualityLevel = GameManager.GameGraphics.FluidMeshQualityLevel;

            // Lava at PC quality 3 drops one mesh quality level, for example from 2 to the
            // mid-resolution sphere.
            if (this is LavaFluidEntity && GameManager.PCQualityLevel == 3)
                qualityLevel--;

            // Every fluid draws only the first part of the first mesh of the chosen sphere model.
            ModelMeshPart meshPart = FluidEntity.meshes[qualityLevel].Meshes[0].MeshParts[0];

            GraphicsDevice device = GameManager.GraphicsDevice;

            device.SetVertexBuffer(meshPart.VertexBuffer);
            device.Indices = meshPart.IndexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, meshPart.VertexOffset, 0,
                                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount);
            GameManager.Renderer.PushDrawCall();
        }

        /// <summary>
        /// When OnBeginDraw returns no effect, nothing is drawn and no draw call is counted.
        /// Otherwise the first pass is applied and the instancer draws every queued instance with
        /// the sphere buffers; clear is passed straight to Dispatch.
        /// </summary>
        protected void DrawInstancedGeometry(int stage, bool clear = true)
        {
            Effect effect = OnBeginDraw(stage, true);

            if (effect == null)
                return;

            effect.CurrentTechnique.Passes[0].Apply();

            int qualityLevel;

            qualityLevel = GameManager.GameGraphics.FluidMeshQualityLevel;

            if (this is LavaFluidEntity && GameManager.PCQualityLevel == 3)
                qualityLevel--;

            ModelMeshPart meshPart = FluidEntity.meshes[qualityLevel].Meshes[0].MeshParts[0];

            // At the lowest PC quality, counter-clockwise culling is forced before the instanced
            // dispatch.
            if (GameManager.PcQualityLevel == 0)
                GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise; //Forced culling for low spec

            this.Instancer.Dispatch(meshPart.VertexBuffer, meshPart.IndexBuffer, clear);

            GameManager.Renderer.PushDrawCall();
        }

        /// <summary>
        /// Non-instanced calls are routed into the virtual two-argument overload with instanced
        /// false, so an override of that overload handles both paths.
        /// </summary>
        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            return base.OnBeginDraw(stage);
        }

        protected static void CreateSphere()
        {
            FluidEntity.meshes[0] = GameManager.GameContentManager.Load<Model>("sphere2");
            FluidEntity.meshes[1] = GameManager.GameContentManager.Load<Model>("sphere_midres");
            FluidEntity.meshes[2] = GameManager.GameContentManager.Load<Model>("sphere_highres");
        }
        
        /// <summary>
        /// Mini fluids never spawn further minis. Spawning is also blocked once three spawns are on
        /// record within five seconds, or when the entity has zone bits and none of them are
        /// visible.
        /// </summary>
        protected void SpawnMiniFluid(float factor,
                                        bool lava
                                     )
        {
            if (IsMiniFluid)
                return;

            if (miniSpawnTimestamps.Count >= 3)
                return;
            if (ZoneBits != 0u && (ZoneBits & GameManager.Scene.VisibleZoneBits) == 0u)
                return;

            Vector3 diffVel = new Vector3((float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble() - 0.5f);
            diffVel.Normalize();
            // Speed is 2.2 plus Factor. For example, Factor 0.5 gives 2.7, and the 10% case where
            // NextDouble exceeds 0.9 multiplies it by 2.5 to 6.75.
            diffVel *= MiniFluidInitialVelocity + this.Factor;

            if (Entity.rand.NextDouble() > 0.9f)
                diffVel *= MiniFluidExtraVelocity;

            // The Y component is never negative, so the offset direction points into the upper
            // hemisphere.
            Vector3 diffPos = new Vector3((float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble(),
                                          (float)Entity.rand.NextDouble() - 0.5f);
            diffPos.Normalize();


            FluidEntity mini = (lava ? scene.LavaMiniFluidPool : scene.AcidMiniFluidPool).GetFreeMiniFluid(Position, diffPos, Scale, diffVel, factor);

            // The timestamp is recorded even when the pool has no free mini fluid, so failed
            // attempts also count towards the three-spawn cap.
            miniSpawnTimestamps.Enqueue(scene.SceneRunningTime);

            if (mini != null)
            {
                mini.IsMiniFluid = true;
                mini.miniFluidTTL = MiniFluidDefaultTTL;
                // The pool returns a full-sized fluid; shrinking it here through the Scale setter
                // also makes PrePhysics resize its body.
                mini.Scale = lava ? MiniLavaFluidScale : MiniFluidScale;
                mini.DoNotBatchEffectLight = true;
            }
        }

        /// <summary>
        /// Public wrapper over the base octree update; SetPosition calls it after moving the
        /// entity.
        /// </summary>
        public void UpdateEntityOctreeEntries()
        {
            base.UpdateEntityOctreeEntries();
        }

        /// <summary>
        /// Unlike SpawnMiniFluid, this does not check IsMiniFluid. It shares the same
        /// three-per-five-seconds cap and zone visibility test.
        /// </summary>
        protected void SpawnMiniFluidForImpact(bool lava, float factor, float strength)
        {
            if (miniSpawnTimestamps.Count >= 3)
                return;
            if (ZoneBits != 0u && (ZoneBits & GameManager.Scene.VisibleZoneBits) == 0u)
                return;

            Vector3 diffVel = new Vector3((float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble() - 0.5f);
            diffVel.Normalize();
            // Speed is (2.2 + factor) × 3.5 × strength. For example, factor 1 and strength 1 give
            // 3.2 × 3.5 = 11.2.
            diffVel *= (MiniFluidInitialVelocity + factor) * MiniFluidImpactExtraVelocity * strength;

            // The Y component is scaled by 0.2, so after normalizing the offset lies close to
            // horizontal.
            Vector3 diffPos = new Vector3((float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble() * 0.2f,
                                          (float)Entity.rand.NextDouble() - 0.5f);
            diffPos.Normalize();


            FluidEntity mini = (lava ? scene.LavaMiniFluidPool : scene.AcidMiniFluidPool).GetFreeMiniFluid(Position, diffPos, Scale, diffVel, factor);

            miniSpawnTimestamps.Enqueue(scene.SceneRunningTime);

            if (mini != null)
            {
                mini.IsMiniFluid = true;
                mini.miniFluidTTL = MiniFluidDefaultTTL;
                mini.Scale = lava ? MiniLavaFluidScale : MiniFluidScale;
                mini.DoNotBatchEffectLight = true;
            }
        }


        /// <summary>
        /// Acid fluids play the evaporate cue and use the acid light colour. Every other type takes
        /// the lava branch, where the colour runs from grey 0.5 at factor 0 to LIGHT_COLOR at
        /// factor 1; factor 0.5 gives the average of the two.
        /// </summary>
        public void MiniFluidDisappearEffect()
        {
            Vector3 color;
            if (this.Type == EntityType.AcidFluidEntity)
            {
                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.WaterEvaporateOnce, Position, Forward, Up, 0.81f);
                color = (this as AcidFluidEntity).GetAcidLightColor();
            }
            else
            {
                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.Lava_Fluid_Disappear, Position, Forward, Up, 0.85f);
                color = LavaFluidEntity.LIGHT_COLOR * factor + (1f - factor) * new Vector3(0.5f);
            }

            GameManager.ParticleManager.QuickPlayParticles(
                        GameManager.ParticleManager.CreateMiniExplosion(this.Center,
                                                                         1.0f,
                                                                         ZoneBits,
                                                                         color,
                                                                         color), 0.1f, false, 0.15f, false);

        }

        /// <summary>
        /// Only mini fluids do anything here. They count down their TTL and burst and remove
        /// themselves at expiry, and otherwise they may get a random upward kick.
        /// </summary>
        protected virtual void UpdateFluid(float deltaSecs)
        {
            if (IsMiniFluid)
            {
                miniFluidTTL -= deltaSecs;
                if (miniFluidTTL < 0)
                {
                    MiniFluidDisappearEffect();
                    scene.RemoveEntity(this);
                }
                else
                {
                    ///Make mini fluid look more livelier
                    miniFluidUpdateVelocitySuperBoostChanceTTL -= deltaSecs;
                    // Once the cooldown has expired, the chance per frame is Factor × 5%: Factor 1
                    // gives 5%, and Factor 0 never boosts because NextDouble cannot exceed 1. Each
                    // boost resets the three-second cooldown.
                    if (miniFluidUpdateVelocitySuperBoostChanceTTL < 0 && Entity.rand.NextDouble() > 1f - this.Factor * 0.05f)
                    {
                        miniFluidUpdateVelocitySuperBoostChanceTTL = MiniFluidUpdateVelocitySuperBoostChanceTTL;
                        //Boost
                        Vector3 diffVel = new Vector3((float)Entity.rand.NextDouble() - 0.5f,
                                          (float)Entity.rand.NextDouble(),
                                          (float)Entity.rand.NextDouble() - 0.5f);
                        diffVel.Normalize();
                        // Boost speed is 2.2, or 5.5 in the 10% case. Only the velocity changes;
                        // the position is passed back unchanged.
                        diffVel *= MiniFluidInitialVelocity;

                        if (Entity.rand.NextDouble() > 0.9f)
                            diffVel *= MiniFluidExtraVelocity;

                        this.SetBodyPosVel(this.Position, diffVel);
                    }
                }
            }
        }

        /// <summary>
        /// Uses each scale as a radius, matching the sphere body's radius. Centres 1.0 apart with
        /// scales 0.3 and 0.4 give a gap of 0.3, and a negative result means the spheres overlap.
        /// </summary>
        public static float CalcFluidDistace(FluidEntity fl1, FluidEntity fl2)
        {
            return (Vector3.Distance(fl1.Center, fl2.Center) - (fl1.Scale + fl2.Scale));
        }

        public override void PrePhysics(float deltaSec)
        {
            // A throw rebuilds the body so that it starts with throwVelocity, then sets position
            // and velocity on the new body explicitly.
            if (throwRequested)
            {
                throwRequested = false;
                this._pos = throwStart;
                bodyStartVelocity = throwVelocity;

                this.hasBody = true;
                this.ResetBody();
                this.body.IsActive = true;
                this.body.Position = throwStart.Convert();
                this.body.LinearVelocity = throwVelocity.Convert();
            }
            if (hasBody)
            {
                // Because && binds tighter than ||, a full rebuild happens when a reset was
                // requested or when a resize was requested with no body yet. Otherwise a pending
                // resize only adjusts the existing sphere.
                if (resetBodyRequested || updateCollSkinRequested && body == null)
                {
                    this.ResetBody();
                    resetBodyRequested = updateCollSkinRequested = false;
                }
                else if (updateCollSkinRequested)
                {
                    this.UpdateBodyShape();
                    updateCollSkinRequested = false;
                }

                if (body.IsActive)
                {
                    if (body.LinearVelocity != JVector.Zero)
                    {
                        bool unFrozen = true;

                        // A start-frozen body that has never been released stays frozen unless one
                        // of this frame's collisions involves a non-static entity that is not a
                        // mini fluid.
                        if (startFrozen && !wasEverUnfrozen)
                        {
                            unFrozen = false;

                            for (int i = 0; i < collisionCount; i++)
                            {
                                EntityCollision col = collisionBuffer[i];
                                Entity otherEnt = col.OtherBody.Parent as Entity;
                                if (otherEnt != null && !otherEnt.IsStatic &&
                                        !(otherEnt is FluidEntity && (otherEnt as FluidEntity).IsMiniFluid))
                                {
                                    unFrozen = true;
                                    break;
                                }
                            }
                        }

                        if (unFrozen)
                        {
                            if (!body.AffectedByGravity)
                                body.AffectedByGravity = true;
                            float vel = body.LinearVelocity.Length();
                            // Speed is clamped to 14 with the direction kept, so a velocity of
                            // length 20 is scaled by 0.7.
                            if (vel > 14)
                                body.LinearVelocity = JVector.Normalize(body.LinearVelocity) * 14;

                            wasEverUnfrozen = true;
                        }
                        else
                        {
                            // Still frozen: all motion is cancelled and the body is put back at
                            // its spawn point and deactivated.
                            body.LinearVelocity = JVector.Zero;
                            body.AngularVelocity = JVector.Zero;
                            body.Position = initialBodyPos;
                            body.IsActive = false;
                        }
                    }
                    else
                    {
                        // A start-frozen body at rest accumulates idle time, and once past 1.5
                        // seconds it is deactivated with gravity enabled, a single time only.
                        if (startFrozen)
                        {
                            startFrozenTime += deltaSec;

                            if (!wasEverFrozen && startFrozenTime > MAX_INACTIVE_TIME_START)
                            {
                                body.IsActive = false;
                                body.AffectedByGravity = true;
                                wasEverFrozen = true;
                            }
                        }
                    }
                }
                else
                {
                    //Someone didn't update activeness
                    body.LinearVelocity = JVector.Zero;
                    wasEverFrozen = true;
                }

            }

            base.PrePhysics(deltaSec);
        }

        public override void OnPhysicEngineFault(PhysicEngineFaultType faultType)
        {
            GameManager.Logger.LogWarning(this.ToString(), "", "PhysicEngineFault: " + faultType);
            // A faulting mini fluid is simply removed instead of going through the base fault
            // handling.
            if (IsMiniFluid)
                this.scene.RemoveEntity(this);
            else
                base.OnPhysicEngineFault(faultType);
        }

        #region "Body manipulation functions"

        protected void RequestResetBody()
        {
            if (hasBody)
            {
                resetBodyRequested = true;
            }
        }

        /// <summary>
        /// Removes any existing body from the physics system before deciding. With hasBody it
        /// builds a fresh sphere of radius scale carrying current pose, Mass and bodyStartVelocity;
        /// without it, body becomes null.
        /// </summary>
        private void ResetBody()
        {
            if (body != null)
                GameManager.Scene.PhysicsSystem.RemoveBody(body);

            if (hasBody)
            {
                body = new RigidBody(new SphereShape(scale), fluidMaterial, this);

                body.Position = _pos.Convert();
                body.Orientation = this.Orientation.Convert();
                body.Mass = Mass;
                body.LinearVelocity = bodyStartVelocity.Convert();

                GameManager.Scene.PhysicsSystem.AddBody(body);
            }
            else
            {
                body = null;
            }
        }

        protected void RequestUpdateCollSkin()
        {
            if (hasBody)
            {
                updateCollSkinRequested = true;
            }
        }

        /// <summary>
        /// Resizes the sphere in place and shifts the body so its lowest point stays put. For
        /// example, radius 0.5 shrunk to 0.3 gives newcenter 0.2, so the centre drops by 0.2 and
        /// the bottom stays at y−0.5.
        /// </summary>
        private void UpdateBodyShape()
        {
            if (hasBody)
            {
                if (this.Body == null)
                {
                    ResetBody();
                }
                else
                {
                    //Setting center
                    float newcenter = ((SphereShape)this.Body.Shape).Radius - scale;
                    ((SphereShape)this.Body.Shape).Radius = scale;

                    this.Body.Shape.UpdateShape();
                    // The inertia is reset to identity with the inverse mass taken from the newly
                    // derived Mass.
                    body.SetMassProperties(JMatrix.Identity, 1f / Mass, true);
                    this.Body.Position = this.Body.Position - new JVector(0, newcenter, 0);
                }
            }
        }

        /// <summary>
        /// Besides activating the body and marking it released, pushes it downward with velocity
        /// −1.5, a force of −1.5 × mass and an impulse of −0.5 × mass.
        /// </summary>
        public override void WakeUp()
        {
            if (hasBody && body != null)
            {
                base.WakeUp();

                if (!body.IsActive)
                    body.IsActive = true;
                this.wasEverUnfrozen = true;

                body.LinearVelocity = new JVector(0, -1.5f, 0);
                body.AddForce(new Vector3(0f, -body.Mass * MAX_INACTIVE_TIME_START, 0).Convert());
                body.ApplyImpulse(new Vector3(0f, -body.Mass * 0.5f, 0).Convert());
            }
        }

        /// <summary>
        /// Same activation and release as WakeUp, without the downward push.
        /// </summary>
        public void WakeUpSoft()
        {
            if (hasBody && body != null)
            {
                base.WakeUp();

                if (!body.IsActive)
                    body.IsActive = true;
                wasEverUnfrozen = true;
            }
        }

        /// <summary>
        /// Also stores the velocity as bodyStartVelocity, so a later ResetBody rebuild starts with
        /// it. With no body, only the entity fields change.
        /// </summary>
        public void SetBodyPosVel(Vector3 posToSet, Vector3 velToSet)
        {
            this._pos = posToSet;
            dirtyTransform = true;
            this.bodyStartVelocity = velToSet;
            if (this.body != null)
            {
                this.body.Position = posToSet.Convert();
                this.body.LinearVelocity = velToSet.Convert();
            }
        }

        /// <summary>
        /// Overrides the mass derived from scale; the next SetScale recomputes Mass and replaces
        /// this value.
        /// </summary>
        public void SetBodyMass(float mass)
        {
            this.Mass = mass;
            if (this.body != null)
                body.Mass = mass;
        }
        #endregion

        #region Save Management
        /// <summary>
        /// Bool layout: offset holds body active, offset+1 holds hasBody.
        /// </summary>
        protected override short GetBoolPhysicsStateCount()
        {
            return 2;
        }
        /// <summary>
        /// Float layout: 0–2 position, 3–5 linear velocity, 6–8 angular velocity, 9–12 orientation
        /// quaternion X, Y, Z, W.
        /// </summary>
        protected override short GetFloatPhysicsStateCount()
        {
            return 13;
        }

        protected override void SavePhysicsStates(bool[] boolStates, float[] floatStates, int boolOffset, int floatOffset)
        {
            boolStates[boolOffset + 1] = this.hasBody;
            // Without a body only the hasBody flag is written; the active flag and the float slots
            // keep whatever the arrays already held.
            if (hasBody)
            {
                boolStates[boolOffset] = body.IsActive;

                floatStates[floatOffset] = body.Position.X;
                floatStates[floatOffset + 1] = body.Position.Y;
                floatStates[floatOffset + 2] = body.Position.Z;

                floatStates[floatOffset + 3] = body.LinearVelocity.X;
                floatStates[floatOffset + 4] = body.LinearVelocity.Y;
                floatStates[floatOffset + 5] = body.LinearVelocity.Z;

                floatStates[floatOffset + 6] = body.AngularVelocity.X;
                floatStates[floatOffset + 7] = body.AngularVelocity.Y;
                floatStates[floatOffset + 8] = body.AngularVelocity.Z;

                JQuaternion quat = JQuaternion.CreateFromMatrix(body.Orientation);

                floatStates[floatOffset + 9] = quat.X;
                floatStates[floatOffset + 10] = quat.Y;
                floatStates[floatOffset + 11] = quat.Z;
                floatStates[floatOffset + 12] = quat.W;
            }
            base.SavePhysicsStates(boolStates, floatStates, boolOffset, floatOffset);
        }

        /// <summary>
        /// Restores between two saved frames. When both frames have a body, position and velocities
        /// are blended by frame2Weight and orientation is slerped (weight 0 gives frame 1, weight 1
        /// gives frame 2). When only frame 2 has one, its values are copied directly. When neither
        /// has one, the body is dropped; when only frame 1 has one, nothing changes here.
        /// </summary>
        protected override void SetPhysicsStates(float frame2Weight, bool[] boolStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            bool hasBodyF1 = boolStates[boolOffsetF1 + 1], hasBodyF2 = boolStates[boolOffsetF2 + 1];
            if (hasBodyF1 && hasBodyF2)
            {
                if (hasBody && body != null)
                {
                    // The body counts as active if it was active in either frame.
                    body.IsActive = boolStates[boolOffsetF1] || boolStates[boolOffsetF2];
                    JVector prevPos = body.Position;
                    body.Position = new JVector(Interpolate(floatStates[floatOffsetF1], floatStates[floatOffsetF2], frame2Weight),
                        Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight),
                        Interpolate(floatStates[floatOffsetF1 + 2], floatStates[floatOffsetF2 + 2], frame2Weight));
                    body.LinearVelocity = new JVector(Interpolate(floatStates[floatOffsetF1 + 3], floatStates[floatOffsetF2 + 3], frame2Weight),
                        Interpolate(floatStates[floatOffsetF1 + 4], floatStates[floatOffsetF2 + 4], frame2Weight),
                        Interpolate(floatStates[floatOffsetF1 + 5], floatStates[floatOffsetF2 + 5], frame2Weight));
                    body.AngularVelocity = new JVector(Interpolate(floatStates[floatOffsetF1 + 6], floatStates[floatOffsetF2 + 6], frame2Weight),
                        Interpolate(floatStates[floatOffsetF1 + 7], floatStates[floatOffsetF2 + 7], frame2Weight),
                        Interpolate(floatStates[floatOffsetF1 + 8], floatStates[floatOffsetF2 + 8], frame2Weight));

                    Quaternion quatF1 = new Quaternion(
                        floatStates[floatOffsetF1 + 9],
                        floatStates[floatOffsetF1 + 10],
                        floatStates[floatOffsetF1 + 11],
                        floatStates[floatOffsetF1 + 12]);
                    Quaternion quatF2 = new Quaternion(
                        floatStates[floatOffsetF2 + 9],
                        floatStates[floatOffsetF2 + 10],
                        floatStates[floatOffsetF2 + 11],
                        floatStates[floatOffsetF2 + 12]);

                    Quaternion currentQuat = Quaternion.Slerp(quatF1, quatF2, frame2Weight);

                    body.Orientation = Matrix.CreateFromQuaternion(currentQuat).Convert();
                    // Gravity is always restored, which clears any start-frozen pinning, and a
                    // body that was moved by the restore is reactivated.
                    if (!body.AffectedByGravity)
                        body.AffectedByGravity = true;
                    if (prevPos != body.Position && !body.IsActive)
                        body.IsActive = true;
                }
            }
            else if (hasBodyF2)
            {
                if (hasBody && body != null)
                {
                    body.IsActive = boolStates[boolOffsetF2];

                    JVector prevPos = body.Position;

                    body.Position = new JVector(floatStates[floatOffsetF2],
                        floatStates[floatOffsetF2 + 1],
                        floatStates[floatOffsetF2 + 2]);
                    body.LinearVelocity = new JVector(floatStates[floatOffsetF2 + 3],
                        floatStates[floatOffsetF2 + 4],
                        floatStates[floatOffsetF2 + 5]);
                    body.AngularVelocity = new JVector(floatStates[floatOffsetF2 + 6],
                        floatStates[floatOffsetF2 + 7],
                        floatStates[floatOffsetF2 + 8]);

                    Quaternion quatF2 = new Quaternion(
                        floatStates[floatOffsetF2 + 9],
                        floatStates[floatOffsetF2 + 10],
                        floatStates[floatOffsetF2 + 11],
                        floatStates[floatOffsetF2 + 12]);

                    body.Orientation = Matrix.CreateFromQuaternion(quatF2).Convert();
                    if (!body.AffectedByGravity)
                        body.AffectedByGravity = true;
                    if (prevPos != body.Position && !body.IsActive)
                        body.IsActive = true;
                }
            }
            else
            {
                // Neither frame had a body, so hasBody is cleared and ResetBody removes the
                // current body and leaves it null.
                if (hasBody && !hasBodyF1 && !hasBodyF2)
                {
                    hasBody = false;
                    ResetBody();
                }
            }
            base.SetPhysicsStates(frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2);
        }
        #endregion
    }
}
