/*
 * Static, non-colliding entity that needs no updates and registers an entropy spot with the
 * scene's manager when it is initialized. The spot carries the constructor's radius, force,
 * probability and plane-only flag, affects SolidBlock entities, and also lists the current player.
 * The entity has no direction and cannot be moved.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Jitter;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using QUARAREN;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class EntropySpotEntity : Entity
    {
        /// <summary>
        /// Entity type passed to every spot this class registers.
        /// </summary>
        public const EntityType ENTROPYSPOT_AFFECTED_ENTITIES = EntityType.SolidBlock;

        protected BoundingBox boundingBox;
        protected override bool _isCollidableBodyParent
        {
            get { return false; }
        }
        protected override EntityType _type
        {
            get { return EntityType.None; }
        }
        protected override bool _needUpdate
        {
            get { return false; }
        }
        protected override bool _isStatic
        {
            get { return true; }
        }
        protected override bool _causesCollisions
        {
            get { return false; }
        }

        public override Vector3 Forward { get { return Vector3.Zero; } }
        public override Vector3 Up { get { return Vector3.Zero; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        public readonly float Probability;
        public readonly float Radius;
        public readonly float Force;
        public readonly bool PlaneOnly;

        private Vector3 pos;
        public override Vector3 Position
        {
            get
            {
                return pos;
            }
            protected set
            {
                // Any attempt to set Position throws, so code that moves entities fails on this
                // one.
                throw new Exception("EntropySpotEntity is immovable");
            }
        }

        public EntropySpotEntity(Vector3 _pos, FluidScene scene, float _Probability, float _Radius, float _Force, bool _PlaneOnly)
            : base(scene, _pos, -1, null)
        {
            pos = _pos;
            // The box spans from pos to pos plus half a block on each axis.
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.HalfBlockSize));

            Probability = _Probability;
            Radius = _Radius;
            Force = _Force;
            PlaneOnly = _PlaneOnly;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // Built at initialization, so the list holds whichever player is current at that
            // moment.
            List<Entity> ents = new List<Entity>(1);
            ents.Add(scene.CurrentPlayer);
            // The spot sits half a block from pos on each axis. Its argument order (Radius, Force,
            // Probability) differs from the constructor's.
            scene.EntropySpotMgr.AddSpot(new EntropySpot(pos + new Vector3(GameConstants.HalfBlockSize),
                Radius, Force, Probability, PlaneOnly, ENTROPYSPOT_AFFECTED_ENTITIES, ents));
        }
    }
}
