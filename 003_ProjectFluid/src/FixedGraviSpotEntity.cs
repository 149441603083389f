using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// A gravity bubble placed in the level: a gravity spot of radius Scale at the cell position
    /// plus LocalPos that pulls fluids like an anchored gravi-gun shot, but never dies.
    /// </summary>
    public class FixedGraviSpotEntity : OrientedEntity
    {
        public readonly Vector3 SpotCenter;
        private readonly GravySpot gravySpot;
        private readonly BoundingBox boundingBox;

        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return false; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }
        public override Vector3 Center { get { return SpotCenter; } }

        public FixedGraviSpotEntity(Vector3 pos, FluidScene scene, float scale, Vector3 localPos, float forceMultiplier, float dampingFactor)
            : base(pos, scene, null, scale)
        {
            SpotCenter = pos + new Vector3(GameConstants.HalfBlockSize) + localPos;
            boundingBox = new BoundingBox(SpotCenter - new Vector3(scale), SpotCenter + new Vector3(scale));
            ActiveRenderStages = RenderStage.NONE;
            gravySpot = new GravySpot(SpotCenter, scale, GameConstants.GRAVYSHOT_GRAVITY_FORCE * forceMultiplier,
                EntityType.All, null, dampingFactor);
            scene.GravySpotMgr.AddSpot(gravySpot);
        }

        /// <summary>
        /// True if a shot touches anything that makes it burst: another active shot or any other
        /// entity of the list (fluids, the player). The shot itself is skipped.
        /// </summary>
        public static bool CheckKillerCollisionDeath(List<Entity> ents, ShotFluidEntity shot)
        {
            for (int i = 0; i < ents.Count; i++)
            {
                Entity e = ents[i];
                if (e == shot) continue;
                ShotFluidEntity otherShot = e as ShotFluidEntity;
                if (otherShot != null && !otherShot.IsActive) continue;
                return true;
            }
            return false;
        }
    }
}
