/*
 * Holds dynamic bodies inside a box-shaped area. Every UpdateState gathers nearby dynamic entities
 * into a shared list. Every PrePhysics walks that list and, for each body whose bounding box meets
 * the area, scales its linear and angular velocity by per-axis factors from the CenteringTile and
 * snaps the chosen position axes onto the area's center. The entity has no body of its own and
 * causes no collisions; it acts only by changing other bodies. Both phases lock the list, so the
 * gathering and the adjustment do not overlap.
 */
using System;
using System.Collections.Generic;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// An entity, that center objects inside a specific area.
    /// </summary>
    public class CenteringEntity : OrientedEntity
    {
        #region Helpers
        /// <summary>
        /// Bit mask of the round entity types. With CenterOnlyFluids set, only entities whose Type
        /// shares a bit with this mask are handled.
        /// </summary>
        private static readonly int RoundEntities = (int)(EntityType.Balls | EntityType.PhysBalls);
        private const float BOUNCY_PUSH_ACC = 4.5f;
        private const float BOUNCY_PUSH_Round_ACC = 2.4f;
        private const float NERVOSITY_TIME = 1f;

        private CenteringTile entityParameters;

        private float areaSize;
        private BoundingBox boundingBox;

        private Vector3 _center;

        private readonly List<Entity> entsInRange = new List<Entity>();
        #endregion

        #region Entity-Type-Booleans

        protected override EntityType _type
        {
            get
            {
                return EntityType.Centering;
            }
        }
        protected override bool _isCollidableBodyParent
        {
            get
            {
                return false;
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
                return false;
            }
        }
        protected override bool _needUpdate
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Properties
        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public override Vector3 Center
        {
            get { return _center; }
        }
        #endregion

        #region Constructors
        public CenteringEntity(Vector3 pos, FluidScene scene, CenteringTile entityParameters)
            : base(pos, scene, null, 1, default(Matrix?), -1, -1)
        {
            // pos is the block's corner, so adding half a block on each axis gives the block's
            // center, which also serves as the area's center.
            this._center = pos + new Vector3(GameConstants.HalfBlockSize);
            this.entityParameters = entityParameters;

            // Largest side of the area, used as the query radius. E.g. AreaSize (2,4,6) gives 6,
            // while the box's half-diagonal is only about 3.74, so a sphere of radius 6 around the
            // center contains the whole box; PrePhysics then narrows the hits to the box itself.
            this.areaSize = Math.Max(entityParameters.AreaSize.X, Math.Max(entityParameters.AreaSize.Y, entityParameters.AreaSize.Z));

            // The box is centred on the centre and is AreaSize wide on each axis.
            this.boundingBox = new BoundingBox(this._center - entityParameters.AreaSize.ToVector3() * 0.5f, _center + entityParameters.AreaSize.ToVector3() * 0.5f);
        }
        #endregion

        #region Methods
        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // Drops any entities gathered before re-initialization, so PrePhysics cannot act on
            // them.
            this.entsInRange.Clear();
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
        }

        public override void DisposeEntity()
        {
            base.DisposeEntity();
        }

        #region Updates
        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);
        }

        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);
            lock (this.entsInRange)
            {
                // Gathers candidates of the listed dynamic types around the center; players and
                // blocks are included here, and the CenterOnlyFluids filter is applied later.
                GameManager.Scene.GetDynamicEntitiesInRadius(this.entsInRange, this.Center, this.areaSize, EntityType.Blocks | EntityType.Balls | EntityType.PhysBalls | EntityType.PhysBlocks | EntityType.Player);
            }
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);

            lock (this.entsInRange)
            {
                for (int i = 0; i < this.entsInRange.Count; i++)
                {
                    Entity e = this.entsInRange[i];
                    // Skips static or bodiless entities, and skips non-round ones when
                    // CenterOnlyFluids is set.
                    if ((!this.entityParameters.CenterOnlyFluids || (((int)e.Type) & RoundEntities) != 0) && e.Body != null && !e.Body.IsStatic)
                    {
                        // The radius query is broader than the area, so only bodies whose bounding
                        // box overlaps the box are changed.
                        if (this.boundingBox.Intersects(e.BoundingBox))
                        {
                            // The factors apply on every physics step, so they compound: a factor
                            // of 0.5 on X halves the X speed each step, 1 leaves it unchanged, and
                            // 0 stops motion on that axis.
                            e.Body.LinearVelocity = new JVector(e.Body.LinearVelocity.X * this.entityParameters.VelocityFactor.X, e.Body.LinearVelocity.Y * this.entityParameters.VelocityFactor.Y, e.Body.LinearVelocity.Z * this.entityParameters.VelocityFactor.Z);
                            e.Body.AngularVelocity = new JVector(e.Body.AngularVelocity.X * this.entityParameters.RotationVelocityFactor.X, e.Body.AngularVelocity.Y * this.entityParameters.RotationVelocityFactor.Y, e.Body.AngularVelocity.Z * this.entityParameters.RotationVelocityFactor.Z);
                            // Each enabled axis is set straight to the center value, with no
                            // easing. Each assignment rebuilds the vector from the current
                            // position, so axes set earlier are kept.
                            if (this.entityParameters.CenterX)
                            {
                                e.Body.Position = new JVector(this.Center.X, e.Body.Position.Y, e.Body.Position.Z);
                            }
                            if (this.entityParameters.CenterY)
                            {
                                e.Body.Position = new JVector(e.Body.Position.X, this.Center.Y, e.Body.Position.Z);
                            }
                            if (this.entityParameters.CenterZ)
                            {
                                e.Body.Position = new JVector(e.Body.Position.X, e.Body.Position.Y, this.Center.Z);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
