/*
 * Places a static, non-colliding fire on one block cell whose visible part lives only in the
 * particle manager. The constructor fixes a one-block bounding box and turns off all render
 * stages. InitializeEntity creates and registers the grass-burn spot, and DisposeEntity removes it
 * again. With _needUpdate false the entity does no per-frame work.
 */
using Microsoft.Xna.Framework;
using ProjectFluid.Particles;

namespace ProjectFluid
{
    /// <summary>
    /// Fire burning on the upper surface of a block: flames and smoke of the grass fire in the
    /// particle manager while it is part of the scene.
    /// </summary>
    public class FireEntity : OrientedEntity
    {
        private readonly BoundingBox boundingBox;
        private ParticleGrassBurn flames;

        protected override EntityType _type { get { return EntityType.FireEntity; } }
        protected override bool _needUpdate { get { return false; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        public FireEntity(Vector3 pos, FluidScene scene)
            : base(pos, scene, null, 1f)
        {
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize));
            ActiveRenderStages = RenderStage.NONE;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // The flames sit at pos's height, moved half a block in X and Z to the centre of the
            // cell, and take the entity's zone bits.
            flames = GameManager.ParticleManager.CreateGrassBurn(Position + new Vector3(GameConstants.HalfBlockSize, 0f, GameConstants.HalfBlockSize), 1f, ZoneBits);
            GameManager.ParticleManager.AddSpot(flames, true);
        }

        public override void DisposeEntity()
        {
            if (flames != null)
            {
                GameManager.ParticleManager.RemoveSpot(flames);
                // Clearing the field makes a second dispose skip the removal.
                flames = null;
            }
            base.DisposeEntity();
        }
    }
}
