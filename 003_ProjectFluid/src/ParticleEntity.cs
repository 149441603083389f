/*
 * Places a particle emitter in the scene as a static, non-colliding entity. The constructor stores
 * the emitter settings and gives the entity a bounding box one block wide. InitializeEntity
 * creates a ParticleFlexibleSpot from those settings and registers it with the particle manager.
 * DisposeEntity removes it again, so the spot exists only between those two calls.
 */
using Microsoft.Xna.Framework;
using ProjectFluid.Particles;

namespace ProjectFluid
{
    /// <summary>
    /// Particle emitter placed in the editor: it keeps a ParticleFlexibleSpot with the tile's
    /// settings in the particle manager while it is part of the scene.
    /// </summary>
    public class ParticleEntity : OrientedEntity
    {
        private readonly ParticleSpot.ParticleDrawOrder drawOrder;
        private readonly ParticleSpot.ParticleTexture texture;
        private readonly int particlesPerSecond;
        private readonly float particleLifeLength;
        private readonly Vector3 destAreaMin, destAreaMax, moveDir;
        private readonly float dispersion, startVelocity, endVelocity, startSize, endSize, progressionPower;
        private readonly Vector4 startColor, endColor;
        private readonly bool smoothFading;
        private readonly BoundingBox boundingBox;
        private ParticleFlexibleSpot spot;

        /// <summary>
        /// The entity takes no part in updates or collisions. Its only effect is the spot it
        /// registers.
        /// </summary>
        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return false; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        public ParticleEntity(Vector3 pos, FluidScene scene, ParticleSpot.ParticleDrawOrder drawOrder, ParticleSpot.ParticleTexture texture,
            int particlesPerSecond, float particleLifeLength, Vector3 destAreaMin, Vector3 destAreaMax, float dispersion, Vector3 moveDir,
            float startVelocity, float endVelocity, float startSize, float endSize, Vector4 startColor, Vector4 endColor,
            float progressionPower, bool smoothFading, string id)
            : base(pos, scene, null, 1f, null, -1, -1, id)
        {
            this.drawOrder = drawOrder;
            this.texture = texture;
            this.particlesPerSecond = particlesPerSecond;
            this.particleLifeLength = particleLifeLength;
            this.destAreaMin = destAreaMin;
            this.destAreaMax = destAreaMax;
            this.dispersion = dispersion;
            this.moveDir = moveDir;
            this.startVelocity = startVelocity;
            this.endVelocity = endVelocity;
            this.startSize = startSize;
            this.endSize = endSize;
            this.startColor = startColor;
            this.endColor = endColor;
            this.progressionPower = progressionPower;
            this.smoothFading = smoothFading;
            // The box starts at pos and spans one block on each axis. With pos (0,0,0) it ends at
            // (BlockSize, BlockSize, BlockSize).
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize));
            ActiveRenderStages = RenderStage.NONE;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // The spot sits at the block's centre, Position plus half a block on each axis.
            // base.InitializeEntity runs first, so Position and ZoneBits are read as they stand
            // after it.
            spot = new ParticleFlexibleSpot(Position + new Vector3(GameConstants.HalfBlockSize), drawOrder, texture, particlesPerSecond,
                particleLifeLength, destAreaMin, destAreaMax, dispersion, moveDir, startVelocity, endVelocity, startSize, endSize,
                startColor, endColor, progressionPower, smoothFading, ZoneBits);
            GameManager.ParticleManager.AddSpot(spot, true);
        }

        public override void DisposeEntity()
        {
            // The null check lets DisposeEntity run without a prior InitializeEntity, or a second
            // time, without touching the manager. Clearing spot lets a later InitializeEntity
            // register a new one.
            if (spot != null)
            {
                GameManager.ParticleManager.RemoveSpot(spot);
                spot = null;
            }
            base.DisposeEntity();
        }
    }
}
