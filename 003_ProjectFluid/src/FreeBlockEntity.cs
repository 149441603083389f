/*
 * Simulates a cube-shaped block with a Jitter rigid body and copies the body's position and
 * rotation into the rendered transform. In PrePhysics, a frozen block stays pinned in place until
 * it is woken. A woken block plays impact sounds, is held to a speed cap, and goes to sleep after
 * half a second at rest. Touching fluid, the player or a sensor sets a flag that UpdateState turns
 * into OnDeadlyTouch, which breaks the block into pooled small blocks with a time to live. Draw
 * batches the solid and shadow-map passes through one shared MeshInstancer, and the save and set
 * methods store two frames of body state and blend between them. InitializePhysics must run before
 * any method that reads the body without a null check, such as FirstWakeUp or SavePhysicsStates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;
using System.Diagnostics;
using Jitter.Dynamics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using ProjectFluid.Sounds;
using Jitter.Collision.Shapes;
using Jitter.LinearMath;
using ProjectFluid.Util;
using Microsoft.Xna.Framework.Content;




namespace ProjectFluid
{
    public class FreeBlockEntity : OrientedEntity, IDynBodyEntity
    {
        /// <summary>
        /// Seconds a woken body may keep zero linear velocity before PrePhysics deactivates it.
        /// </summary>
        private const float MaxInactiveTime = 0.5f;
        public const int INSTANCER_INITIAL_CACHE_SIZE = 64;
        public const int DRAWORDER = 918;
        /// <summary>
        /// Supplies the effect, the per-frame update and both the instanced and per-entity cube
        /// geometry for this block.
        /// </summary>
        private readonly BevelCubeComp cubeComp;
        /// <summary>
        /// When true, InitializePhysics creates the body without gravity until FirstWakeUp runs.
        /// </summary>
        private bool startFrozen;
        private RigidBody body;
        /// <summary>
        /// Velocity given to the body on every InitializePhysics; SetBodyPosVelActivate replaces
        /// it.
        /// </summary>
        private Vector3 bodyStartVelocity = Vector3.Zero;
        private bool bodyStatic = false;
        /// <summary>
        /// Set in PrePhysics and consumed once in UpdateState, so the break happens outside the
        /// physics step.
        /// </summary>
        private bool deadlyTouch = false;
        public readonly float Mass;
        private BoundingBox bBox;
        /// <summary>
        /// Set only by FirstWakeUp. It keeps gravity on after a reinit and picks the restore
        /// position on time reverse. SetPhysicsStates can take it from the saved frames and clears
        /// it when an inactive body is back at startPos.
        /// </summary>
        private bool wasBodyEverActive;
        /// <summary>
        /// Speed given on the first wake-up; 0 leaves the woken block at rest.
        /// </summary>
        private readonly float wakeupVelocity;
        private readonly Vector3? customWakeUpMoveDir;
        private readonly JVector startAngularVel;
        /// <summary>
        /// Velocity from the previous PrePhysics, used to measure how sharply the velocity changed
        /// for impact sounds.
        /// </summary>
        private JVector lastVel;
        /// <summary>
        /// Velocity change carried over from the previous frame; impact sounds compare this plus
        /// the current change against 4.
        /// </summary>
        private float lastVelDiff = 0.0f;
        private float inactiveTime = 0.0f;
        /// <summary>
        /// Body centre to return to: the minimum corner plus half a scale on each axis.
        /// </summary>
        private JVector startPos;
        /// <summary>
        /// Other blocks that get FirstWakeUp when this one first moves or hits something deadly.
        /// </summary>
        private readonly List<FreeBlockEntity> wakeUpPartners;
        public readonly bool IsExplodedBlock;
        /// <summary>
        /// Seconds left for an exploded block; UpdateState counts it down and removes the block at
        /// zero or below.
        /// </summary>
        private float explodedBlockTTL = 0;

        /// <summary>
        /// One instancer shared by every block; the first constructor call creates it.
        /// </summary>
        public static MeshInstancer DefaultInstancer;
        private readonly MeshInstancer instancer;
        /// <summary>
        /// Stage whose instanced dispatch passes clear = true; fixed to the solid stage in the
        /// constructor.
        /// </summary>
        private readonly int lastInstancedStage;
        /// <summary>
        /// Makes UpdateVisualization copy body state once while the body is inactive; set by
        /// SetPhysicsStates after it moves a sleeping body.
        /// </summary>
        protected bool dirtyInactiveBody = false;
        private bool startMinifluidImmun;
        private bool explodeOnCrash;

        protected override EntityType _type { get { return EntityType.FreeBlockEntity; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _causesCollisions { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return true; } }


        public override RigidBody Body { get { return body; } }
        /// <summary>
        /// When no body exists yet, the value is only stored and takes effect in InitializePhysics.
        /// </summary>
        public bool BodyStatic { get { return bodyStatic; } set { bodyStatic = value; if (body != null) { body.IsStatic = value; } } }
        /// <summary>
        /// Cached result of UpdateTransform; dirtyTransform marks it stale.
        /// </summary>
        protected Matrix transform;
        protected bool dirtyTransform;

        /// <summary>
        /// Written only in the shadow-map stage and read in both stages, so the solid stage reuses
        /// the last shadow-map result of instancer.Add.
        /// </summary>
        private bool isInInstancerThisFrame = false;

        public void MoveBodyNow(JVector moveDist)
        {
            // Moves the body directly; the body must exist, so this needs InitializePhysics to
            // have run.
            body.Position += moveDist;
        }

        public override BoundingBox BoundingBox
        { get { return bBox; } }


        public override Matrix Transform
        {
            get
            {
                // Rebuilds the matrix lazily, only after UpdateVisualization or the constructor
                // has marked it stale.
                if (dirtyTransform)
                {
                    UpdateTransform();
                }
                return transform;
            }
        }

        public void UpdateTransform()
        {
            if (!dirtyTransform) { return; }
            // orient already holds the rotation about the cube centre. This scales its 3x3 part by
            // Scale and adds Position to the translation row. For example, identity orient, scale
            // 2 and Position (1,0,0) give a diagonal of 2 and a translation of (1,0,0).
            Matrix ret = orient;
            float scale = Scale;
            ret.M11 *= scale; ret.M12 *= scale; ret.M13 *= scale;
            ret.M21 *= scale; ret.M22 *= scale; ret.M23 *= scale;
            ret.M31 *= scale; ret.M32 *= scale; ret.M33 *= scale;

            var pos = Position;
            ret.M41 = ret.M41 + pos.X; ret.M42 = ret.M42 + pos.Y; ret.M43 = ret.M43 + pos.Z;
            transform = ret;
            dirtyTransform = false;
        }

		/// <summary>
		/// pos is the block centre, and the base class gets the minimum corner. For pos (5,5,5) and
		/// scale 1, the base gets (4.5,4.5,4.5), and startPos converts back to the centre (5,5,5).
		/// </summary>
		public FreeBlockEntity(Vector3 pos, FluidScene scene, float scale, bool startFrozen, int textureIndex, bool startMinifluidImmun, bool explodeOnCrash, 
            bool bodyStatic = false, 
            float wakeupVelocity=0, 
            Vector3? customWakeUpMoveDir = null,
            Vector3? startAngularVel = null,
            List<FreeBlockEntity> wakeUpPartners = null,
            bool fluidLight = false,
            bool isExplodedBlock = false) 
		: base(pos - new Vector3(scale * 0.5f), scene, GameManager.EffectManager.Get("SolidBumpEffectReloaded"))
		{

            this.startFrozen = startFrozen;
            this.IsExplodedBlock = isExplodedBlock;
            this.scale = scale;
            this.bodyStatic = bodyStatic;
            this.wakeupVelocity = wakeupVelocity;
            this.customWakeUpMoveDir = customWakeUpMoveDir;
            this.startAngularVel = startAngularVel.HasValue ? JitterConvert.Convert(startAngularVel.Value) : JVector.Zero;
            this.wakeUpPartners = wakeUpPartners;
            this.startMinifluidImmun = startMinifluidImmun;
            this.explodeOnCrash = explodeOnCrash;

            cubeComp = new BevelCubeComp(this, 10);
            ActiveRenderStages = RenderStageSettings.RENDER_STAGE_SOLID | 
                (fluidLight ? RenderStageSettings.RENDER_STAGE_FLUIDLIGHT_OVER : 0) | 
                RenderStageSettings.RENDER_STAGE_SHADOWMAP;
            // Mass grows with volume: scale 0.5 gives 0.125 times the base weight.
            Mass = GameConstants.FREE_BLOCK_BASE_WEIGHT * (float) Math.Pow((double)scale, 3d);
            startPos = JitterConvert.Convert(Position + new Vector3(scale * 0.5f));

            // Lazily creates the shared instancer so all blocks feed one batch.
            if (DefaultInstancer == null) 
            {
				DefaultInstancer = new MeshInstancer(GameManager.Renderer, GameManager.Logger, INSTANCER_INITIAL_CACHE_SIZE); 
            }
			instancer = DefaultInstancer; 
            lastInstancedStage = RenderStageSettings.RENDER_STAGE_SOLID;
            
			DrawOrder = DRAWORDER;
            // Forces the first Transform read to build the matrix.
            dirtyTransform = true;
            wasBodyEverActive = false;
		}

        public override void InitializeEntity()
        {
            // Drops a pending break left from before re-initialisation.
            deadlyTouch = false;
            base.InitializeEntity();
            cubeComp.Initialize();
            
            
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
            // BoxShape gets edge length scale on each axis, matching the rendered cube.
            body = new RigidBody(new BoxShape(new JVector(scale)), GameConstants.MATERIAL_FREEBLOCK_SURFACE, this);
            // During time reverse, a block that was ever woken and is still in the scene keeps its
            // current position. Any other block restarts at startPos.
            if (scene.TimeReverse && wasBodyEverActive && scene.IsPointInScene(Position))
            {
                body.Position = JitterConvert.Convert(Position + new Vector3(scale * 0.5f));
            }
            else
            {
                body.Position = startPos;
            }
            body.Mass = Mass;
            body.IsActive = true;
            // Gravity is off only for a frozen block that was never woken; once woken, gravity
            // stays on across reinits.
            body.AffectedByGravity = !startFrozen || wasBodyEverActive;
            body.IsStatic = bodyStatic;
            body.LinearVelocity = JitterConvert.Convert(bodyStartVelocity);
            body.AngularVelocity = startAngularVel;
            scene.PhysicsSystem.AddBody(body);
            // Resets the impact and sleep trackers so a new body does not inherit old velocity
            // differences.
            lastVel = JVector.Zero;
            lastVelDiff = 0;
            inactiveTime = 0f;
            bBox = JitterConvert.Convert(body.BoundingBox);
        }

        public override void DisposePhysics()
        {
            // Nulls the body afterwards; the methods that check body != null depend on this.
            scene.PhysicsSystem.RemoveBody(body);
            body = null;
            base.DisposePhysics();
        }

        /// <summary>
        /// posToSet is the minimum corner and goes to _pos; the body and startPos get the centre,
        /// half a scale higher.
        /// </summary>
        public void SetBodyPosVelActivate(Vector3 posToSet, Vector3 velToSet)
        {
            // If no body exists yet, the stored startPos and velocity are applied by the next
            // InitializePhysics.
            _pos = posToSet;
            startPos = JitterConvert.Convert(Position + new Vector3(scale * 0.5f));
            bodyStartVelocity = velToSet;
            if (body != null)
            {
                body.Position = startPos;
                body.LinearVelocity = JitterConvert.Convert(velToSet);
                body.IsActive = true;
            }
        }

        public void SetExplodedBlockTtl(float ttl)
        {
            explodedBlockTTL = ttl;
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            // Copies body state when the body is active, or once when SetPhysicsStates has moved a
            // sleeping body. Sleeping bodies keep the cached Position, orient and bBox.
            if ((body != null && body.IsActive) || dirtyInactiveBody)
            {
                dirtyTransform = true;
                dirtyInactiveBody = false;
                Position = JitterConvert.Convert(body.Position) - new Vector3(scale * 0.5f);
                // Translating by minus half a scale, rotating, then translating back rotates the
                // cube about its centre, because Position is the minimum corner.
                orient = Matrix.CreateTranslation(-new Vector3(scale * 0.5f)) * JitterConvert.Convert(body.Orientation) *
                Matrix.CreateTranslation(new Vector3(scale * 0.5f));

                bBox = JitterConvert.Convert(body.BoundingBox);
            }
            cubeComp.Update(deltaSecs);
            base.UpdateVisualization(deltaSecs);
            // The block is removed only when its minimum corner and both corners of its bounding
            // box are all outside the scene.
            if (!scene.IsPointInScene(_pos))
            {
                if (!scene.IsPointInScene(BoundingBox.Min) && !scene.IsPointInScene(BoundingBox.Max))
                {
                    scene.RemoveEntity(this);
                    return;
                }
            }
        }

        public override void PrePhysics(float deltaSec)
        {
            if (body != null)
            {
                // Three cases: an active body that is moving, an active body at rest, and an
                // inactive body.
                if (body.IsActive)
                {
                    if (body.LinearVelocity != JVector.Zero)
                    {
                        // A frozen, immune block that was never woken is snapped back to startPos
                        // and put to sleep when something moves it without a deadly contact. A
                        // mini-fluid push therefore never dislodges it.
                        if (startMinifluidImmun && startFrozen && !wasBodyEverActive && !HasDeadlyCollision())
                        {
                            lastVel = JVector.Zero;
                            lastVelDiff = 0.0f;
                            inactiveTime += deltaSec;
                            body.LinearVelocity = JVector.Zero;
                            body.IsActive = false;
                            body.Position = startPos;
                        }
                        else
                        {
                            // The first real motion wakes this block and its partners.
                            if (!wasBodyEverActive)
                            {
                                FirstWakeUp();
                                WakeupPartners();
                            }
                            // Size of the velocity change since the last frame, used to detect
                            // impacts.
                            float veldiff = (body.LinearVelocity - lastVel).Length();
                            if (HasDeadlyCollision())
                            {
                                deadlyTouch = true;
                                if (!wasBodyEverActive)
                                {
                                    WakeupPartners();
                                }
                            }

                            // Plays a stone sound when two consecutive frames change velocity by
                            // more than 4 in total. For example, 1.5 + 3 = 4.5 gives lastVelood
                            // 2.5; at scale 1 the first float argument is 2.5/6*0.22 + 0.68 + 0.04
                            // + 0.1 ≈ 0.91. From lastVelood 6 up, that argument is fixed at 0.90 +
                            // 0.1*scale.
                            if (lastVelDiff + veldiff > 4)
                            {
                                var lastVelood = lastVelDiff + veldiff - 2;
                                GameManager.SoundManager.QuickStartGeneral3DCueLimited(
                                    SoundManager.GeneralSound.StoneFall,
                                    Position,
                                    Forward,
                                    Up,
                                    (lastVelood < 6 ? lastVelood / 6f * 0.22f + 0.68f + scale*0.04f : 0.90f) + 0.1f*scale,
                                    0.2f + (1-scale),
                                    false);
                                // Cleared after a sound, so the next sound needs a fresh build-up
                                // of velocity change.
                                lastVelDiff = 0;
                            }
                            else
                            {
                                lastVelDiff = veldiff;
                            }
                            float len = body.LinearVelocity.Length();
                            // Speed cap of 8: blocks that explode on crash are flagged to break,
                            // and the others are rescaled. For example, (0,-10,0) becomes
                            // (0,-8,0).
                            if (len > 8f)
                            {
                                if (explodeOnCrash)
                                {
                                    deadlyTouch = true;
                                }
                                else
                                {
                                    body.LinearVelocity = JVector.Normalize(body.LinearVelocity) * 8f;
                                }
                            }
                            lastVel = body.LinearVelocity;
                            inactiveTime = 0;
                        }
                    }
                    else
                    {
                        lastVel = JVector.Zero;
                        lastVelDiff = 0;
                        // Counts time at rest; more than MaxInactiveTime puts the body to sleep
                        // and restarts the count.
                        inactiveTime += deltaSec;
                        if (inactiveTime > MaxInactiveTime)
                        {
                            inactiveTime = 0;
                            body.IsActive = false;
                        }
                    }
                }
                else
                {
                    lastVel = JVector.Zero;
                    lastVelDiff = 0;
                    inactiveTime = 0;
                    // A sleeping body has its velocity forced to zero so it cannot drift.
                    body.LinearVelocity = JVector.Zero;
                }
            }
            base.PrePhysics(deltaSec);
        }

        private bool HasDeadlyCollision()
        {
            // Scans this frame's contacts. The first fluid contact found ends the scan: it is
            // deadly unless the fluid is a mini fluid and the block is immune, and it is always
            // deadly once the body has been woken. Player, sensor and MagicBuildBlockEntity
            // contacts are always deadly.
            for (int i = 0; i < collisionCount; ++i)
            {
                EntityCollision ec = collisionBuffer[i];
                if (ec.OtherBody != null && ec.OtherBody.Parent != null)
                {
                    if (ec.OtherBody.Parent is FluidEntity)
                    {
                        FluidEntity fl = ec.OtherBody.Parent as FluidEntity;
                        return !(fl.IsMiniFluid && startMinifluidImmun) || wasBodyEverActive;
                    }
                    else if (ec.OtherBody.Parent is PlayerEntity || 
                        ec.OtherBody.Parent is WeightSensorEntity ||
                        ec.OtherBody.Parent is AciditySensorEntity ||
                        ec.OtherBody.Parent is TemperatureSensorEntity ||
                        ec.OtherBody.Parent is MagicBuildBlockEntity)
                    {
                        // if player or sensors
                        return true;
                    }
                }
                
            }
            return false;
        }

        private void WakeupPartners()
        {
            // Each partner with a body gets FirstWakeUp, which returns early for partners that are
            // already awake with gravity on.
            if (wakeUpPartners != null)
            {
                for (int i = 0; i < wakeUpPartners.Count; ++i)
                {
                    if (wakeUpPartners[i] != null && wakeUpPartners[i].body != null)
                    {
                        wakeUpPartners[i].FirstWakeUp();
                    }
                }
            }
        }

        public override void UpdateState(float deltaSec)
        {
            // Handles a break flagged in PrePhysics. base.UpdateState still runs after a removal.
            if (deadlyTouch)
            {
                deadlyTouch = false;
                OnDeadlyTouch();
            }
            if (IsExplodedBlock)
            {
                // A TTL of 0 (the default when none was set) removes an exploded block on its
                // first update.
                explodedBlockTTL -= deltaSec;
                if (explodedBlockTTL <= 0)
                {
                    ExplodedBlockDisappearEffect();
                    scene.RemoveEntity(this);
                }
            }
            base.UpdateState(deltaSec);

        }

        public void FirstWakeUp()
        {
            // Runs for a never-woken block, or for one whose gravity is still off. It needs a
            // body. After this, gravity is on and wasBodyEverActive is true.
            if (!wasBodyEverActive || !body.AffectedByGravity)
            {
                body.IsActive = true;
                body.AffectedByGravity = true;

                // Exploded blocks keep their current velocity. Other blocks with a wakeup speed
                // get a velocity and a sound. All remaining blocks are set to rest.
                if (wakeupVelocity > 0 || IsExplodedBlock)
                {
                    if (!IsExplodedBlock)
                    {
                        if (customWakeUpMoveDir == null)
                        {
                            // This keeps the direction of the current motion and sets only its
                            // magnitude, wakeupVelocity. With zero velocity there is no direction,
                            // so the velocity stays zero.
                            if (body.LinearVelocity != JVector.Zero)
                            {
                                body.LinearVelocity = lastVel = JVector.Normalize(body.LinearVelocity) * wakeupVelocity;
                            }
                        }
                        else
                        {
                            // The custom direction is normalised, so only wakeupVelocity sets the
                            // speed: direction (0,0,3) with wakeupVelocity 2 gives (0,0,2).
                            body.LinearVelocity = lastVel =
                                JVector.Normalize(JitterConvert.Convert(customWakeUpMoveDir.Value)) * wakeupVelocity;
                        }
                        // Blocks with partners use a lower first float (0.6 to 0.85) than blocks
                        // without (0.87 to 0.99); both rise with wakeupVelocity up to 10. For
                        // example, speed 5 gives 0.725 and 0.93.
                        if (wakeUpPartners != null)
                            GameManager.SoundManager.QuickStartGeneral3DCueLimited(
                                SoundManager.GeneralSound.StoneFall,
                                Position,
                                Forward,
                                Up,
                                0.6f + 0.25f*Math.Min(wakeupVelocity, 10) / 10,
                                -.4f + (1-scale),
                                false);
                        else
                        {
                            GameManager.SoundManager.QuickStartGeneral3DCueLimited(
                                SoundManager.GeneralSound.StoneFall,
                                Position,
                                Forward,
                                Up,
                                0.87f + 0.12f*Math.Min(wakeupVelocity, 10) / 10,
                                -.4f + (1-scale),
                                false);
                        }

                    }
                }
                else
                {
                    body.LinearVelocity = JVector.Zero;
                }
                wasBodyEverActive = true;
            }
        }

        public override void WakeUp()
        {
            // Only a sleeping body is touched. A never-woken block goes through FirstWakeUp, which
            // can set a wakeup velocity; any other block is just reactivated with gravity.
            if (body != null && !body.IsActive)
            {
                if (!wasBodyEverActive)
                {
                    FirstWakeUp();
                }
                else
                {
                    body.IsActive = true;
                    body.AffectedByGravity = true;
                }
            }
            base.WakeUp();
        }

        public void OnDeadlyTouch()
        {
            // A normal block removes itself and spawns a random part of a shell of 0.125-sized
            // pieces. An exploded block only plays its small effect and disappears.
            if (!IsExplodedBlock)
            {
                Vector3 center = Center;
                // The first float argument works out to Math.Min(scale, 0.6).
                GameManager.SoundManager.QuickStartGeneral3DCueLimited(
                    SoundManager.GeneralSound.Block_Break,
                    Position,
                    Forward,
                    Up,
                    Math.Min(1 - (1 - scale), 0.6f),
                    -.4f + (1 - scale),
                    false);
                GameManager.ParticleManager.QuickPlayParticles(GameManager.ParticleManager.CreateBlockExplosion(Center, 1, ZoneBits), 0.15f, false, 0.3f, false);
                scene.RemoveEntity(this);

                // Scale 0.5 gives parts 4 and a 4x4x4 grid spaced 0.125 apart, centred on the
                // block (offsets ±0.0625 and ±0.1875). That grid has 56 shell points, each spawned
                // with chance 0.3, so about 17 pieces. A scale below 0.125 gives parts 0 and no
                // pieces.
                int parts = (int)(scale / 0.125f);
                int partsMinus1 = parts - 1;
                float lenHalf = 0.125f * partsMinus1 / 2;

                float xMin = center.X - lenHalf;
                float yMin = center.Y - lenHalf;
                float zMin = center.Z - lenHalf;

                for (int x = 0; x <= partsMinus1; ++x)
                {
                    for (int y = 0; y <= partsMinus1; ++y)
                    {
                        for (int z = 0; z <= partsMinus1; ++z)
                        {
                            if (x == 0 || x == partsMinus1 || y == 0 || y == partsMinus1 || z == 0 || z == partsMinus1)
                            {
                                // spawn only some of the shell blocks
                                if (GameManager.rand.NextDouble() < 0.3)
                                {
                                    var spawnPos = new Vector3(xMin + 0.125f * x, yMin + 0.125f * y, zMin + 0.125f * z);
                                    var dir = spawnPos - center;
                                    // A single-point grid (scale from 0.125 up to just under 0.25)
                                    // puts the piece at the centre; with no outward direction it
                                    // is sent up instead.
                                    if (dir.LengthSquared() < .01f)
                                    {
                                        dir = Vector3.Up;
                                    }
                                    dir.Normalize();

                                    // Each piece flies outward at speed 2. The pool can return
                                    // null, in which case that piece is skipped.
                                    var child = scene.ExplBlockPool.GetFreeExplodedBlock(spawnPos, dir * 2);
                                    if (child != null)
                                    {
                                        child.SetExplodedBlockTtl(QUARAREN.Helper.GetRandomSingle(2, 8));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ExplodedBlockDisappearEffect();
                scene.RemoveEntity(this);
            }
        }

        public void ExplodedBlockDisappearEffect()
        {
            // Plays the small break sound and particle burst only; the caller removes the entity.
            GameManager.SoundManager.QuickStartGeneral3DCueLimited(
                    SoundManager.GeneralSound.Block_Break_Mini,
                    Position,
                    Forward,
                    Up,
                    1,
                    1,
                    false);
            GameManager.ParticleManager.QuickPlayParticles(
                GameManager.ParticleManager.CreateMiniExplosion(
                    Center, 
                    1, 
                    ZoneBits,
                    new Vector3(.5f),
                    new Vector3(.8f)), 0.1f, false, 0.15f, false);
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            // Stages other than solid and shadow map, or a missing instancer, use the per-entity
            // draw path.
            if ((stage != RenderStageSettings.RENDER_STAGE_SOLID && stage != RenderStageSettings.RENDER_STAGE_SHADOWMAP) || instancer == null)
            {
                base.Draw(deltaSec, stage, ents, whoami);
                return;
            }

            // Only the shadow-map stage adds the block to the instancer; if Add fails, the block
            // falls back to drawing itself.
            if (stage == RenderStageSettings.RENDER_STAGE_SHADOWMAP)
            { isInInstancerThisFrame = instancer.Add(this); }
            if (!isInInstancerThisFrame)
            { base.Draw(deltaSec, stage, ents, whoami); }

            // Flushes the batch at the last entity in the list, or when the next entity has a
            // different DrawOrder. This relies on blocks with this DrawOrder being next to each
            // other in ents. Only the solid stage passes clear = true.
            if (whoami == ents.Count - 1 || ents[whoami+1].DrawOrder != DrawOrder)
            {
                bool clear = stage == lastInstancedStage;
                DrawInstancedGeometry(stage, clear);
            }
        }


        // instanced drawing
        protected void DrawInstancedGeometry(int stage, bool clear)
        {
            Debug.Assert(stage == RenderStageSettings.RENDER_STAGE_SHADOWMAP || stage == RenderStageSettings.RENDER_STAGE_SOLID);
            // The effect for instanced drawing; when it is null, the batch is not dispatched. Pass
            // 0 must be applied before the dispatch.
            var effe = cubeComp.OnBeginDraw(stage, true);
            if (effe == null) { return; }

            effe.CurrentTechnique.Passes[0].Apply();
            cubeComp.DispatchToInstancer(instancer, stage, clear);
        }

        // geometry callback
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Per-entity fallback geometry, used when the block was not added to the instancer.
            if (stage == RenderStageSettings.RENDER_STAGE_SHADOWMAP || stage == RenderStageSettings.RENDER_STAGE_SOLID)
            {
                cubeComp.DrawGeometry(stage, pass);
            }
        }
		protected override Effect OnBeginDraw(int stage)
		{ return cubeComp.OnBeginDraw(stage, false); }

		#region Others


        public override void OnPhysicEngineFault(PhysicEngineFaultType faultType)
        {
            // Every fault is logged. The out-of-map fault then breaks the block through
            // OnDeadlyTouch.
            GameManager.Logger.LogWarning(this.ToString(), "", "PhysicEngineFault: " + faultType, 0);
            if (faultType == PhysicEngineFaultType.OUT_OF_FUCKING_MAP)
            {
                OnDeadlyTouch(); 
                return;
            }
        }

        #endregion

        #region Save states

        protected override short GetBoolPhysicsStateCount()
        {
            return 2; // is active, wasBodyEverActive
        }
        protected override short GetFloatPhysicsStateCount()
        {
            // Three position floats, three linear-velocity floats and four quaternion floats;
            // angular velocity is not saved.
            return 10; // position, velocity, orientation
        }
        protected override void SavePhysicsStates(bool[] boolStates, float[] floatStates, int boolOffset, int floatOffset)
        {
            // Needs a body; the layout here must match the offsets read in SetPhysicsStates.
            boolStates[boolOffset] = body.IsActive;
            boolStates[boolOffset + 1] = wasBodyEverActive;
            floatStates[floatOffset + 0] = body.Position.X;
            floatStates[floatOffset + 1] = body.Position.Y;
            floatStates[floatOffset + 2] = body.Position.Z;
            floatStates[floatOffset + 3] = body.LinearVelocity.X;
            floatStates[floatOffset + 4] = body.LinearVelocity.Y;
            floatStates[floatOffset + 5] = body.LinearVelocity.Z;
            var q = JQuaternion.CreateFromMatrix(body.Orientation);
            floatStates[floatOffset + 6] = q.X;
            floatStates[floatOffset + 7] = q.Y;
            floatStates[floatOffset + 8] = q.Z;
            floatStates[floatOffset + 9] = q.W;

            base.SavePhysicsStates(boolStates, floatStates, boolOffset, floatOffset);
        }

        protected override void SetPhysicsStates(Single frame2Weight, bool[] boolStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            // The body is active only if both frames were active, and counts as ever woken if
            // either frame was.
            bool activeState = boolStates[boolOffsetF1] && boolStates[boolOffsetF2];
            wasBodyEverActive = boolStates[boolOffsetF1 + 1] || boolStates[boolOffsetF2 + 1];

            if (body != null)
            {
                // set position and move speed
                if (activeState)
                {
                    // Position and velocity are blended with Entity.Interpolate by frame2Weight.
                    body.Position = new JVector(
                        Entity.Interpolate(floatStates[floatOffsetF1 + 0], floatStates[floatOffsetF2 + 0], frame2Weight),
                        Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight),
                        Entity.Interpolate(floatStates[floatOffsetF1 + 2], floatStates[floatOffsetF2 + 2], frame2Weight));
                    body.LinearVelocity = new JVector(
                        Entity.Interpolate(floatStates[floatOffsetF1 + 3], floatStates[floatOffsetF2 + 3], frame2Weight),
                        Entity.Interpolate(floatStates[floatOffsetF1 + 4], floatStates[floatOffsetF2 + 4], frame2Weight),
                        Entity.Interpolate(floatStates[floatOffsetF1 + 5], floatStates[floatOffsetF2 + 5], frame2Weight));
                }
                else
                {
                    body.LinearVelocity = JVector.Zero;
                    inactiveTime = 0;
                    // A woken sleeping block already at its exact start position reverts to never
                    // woken, so it is frozen again. Otherwise it snaps to frame 1's position.
                    if (wasBodyEverActive)
                    {
                        if (body.Position == startPos)
                        {
                            wasBodyEverActive = false;
                            dirtyInactiveBody = true;
                        }
                        else
                        {
                            body.Position = new JVector(
                                floatStates[floatOffsetF1 + 0],
                                floatStates[floatOffsetF1 + 1],
                                floatStates[floatOffsetF1 + 2]);
                            dirtyInactiveBody = true;
                        }
                    }
                    else
                    {
                        if (body.Position != startPos)
                        {
                            body.Position = startPos;
                            dirtyInactiveBody = true;
                        }
                    }
                }

                // orientation
                Quaternion q1 = new Quaternion(
                    floatStates[floatOffsetF1 + 6],
                    floatStates[floatOffsetF1 + 7],
                    floatStates[floatOffsetF1 + 8],
                    floatStates[floatOffsetF1 + 9]);
                Quaternion q2 = new Quaternion(
                    floatStates[floatOffsetF2 + 6],
                    floatStates[floatOffsetF2 + 7],
                    floatStates[floatOffsetF2 + 8],
                    floatStates[floatOffsetF2 + 9]);
                
                // Orientation uses quaternion slerp instead of blending matrices.
                body.Orientation = JitterConvert.Convert(Matrix.CreateFromQuaternion(Quaternion.Slerp(q1, q2, frame2Weight)));

                // only stop all movement
                body.AngularVelocity = JVector.Zero;
                body.Force = JVector.Zero;
                

                // Resyncs the impact tracker so the jump does not count as a sudden velocity
                // change.
                lastVel = body.LinearVelocity;
                lastVelDiff = 0f;

                if (activeState != body.IsActive)
                {
                    body.IsActive = activeState;
                }

                base.SetPhysicsStates(frame2Weight, boolStates, floatStates, boolOffsetF1, boolOffsetF2, floatOffsetF1, floatOffsetF2);
            }
            else 
            {
                // only position
                Position = new Vector3(
                    Entity.Interpolate(floatStates[floatOffsetF1 + 0], floatStates[floatOffsetF2 + 0], frame2Weight),
                    Entity.Interpolate(floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF2 + 1], frame2Weight),
                    Entity.Interpolate(floatStates[floatOffsetF1 + 2], floatStates[floatOffsetF2 + 2], frame2Weight))
                    - new Vector3(scale * 0.5f);
                // Without a body, the box is a rough one: one scale each way around the minimum
                // corner.
                bBox = new BoundingBox(Position - new Vector3(scale), Position + new Vector3(scale));
            }

            if (body != null)
            {
                // Copies the restored body state into the rendered Position, orient and bBox right
                // away.
                Position = JitterConvert.Convert(body.Position) - new Vector3(scale*0.5f);
                orient = Matrix.CreateTranslation(-new Vector3(scale * 0.5f)) * JitterConvert.Convert(body.Orientation) *
                Matrix.CreateTranslation(new Vector3(scale * 0.5f));

                bBox = JitterConvert.Convert(body.BoundingBox);
            }

            // Clears the collisions recorded before the restore.
            ClearCollisions();
        }

		#endregion
    }
}
