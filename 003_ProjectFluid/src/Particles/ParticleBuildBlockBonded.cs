/*
 * Emits a slow, rising plume of particles that grow and fade, around a parent entity, using one
 * sphere emitter of radius 0.2. The emitter settings sit in one static description, built on first
 * use and shared by every instance. Update feeds the emitter the spot's position and force, with
 * force set to zero once the spot is fading out. Draw places the emitter at the parent's current
 * center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleBuildBlockBonded : ParticleSpot
    {
        private static readonly ParticleSphereDescription defaultDescription;
        private ParticleSphere emitter;
        private readonly Entity parent;
        /// <summary>
        /// Passed to the emitter on every draw; starts white.
        /// </summary>
        public Vector3 Color;

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.Additive; } }
        /// <summary>
        /// A cube reaching one block size from the parent's center along each axis.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                float val = (float)GameConstants.BlockSize;
                return new BoundingBox(parent.Center - new Vector3(val), parent.Center + new Vector3(val));
            }
        }

        /// <summary>
        /// Runs once per process, so the quality level is read only on first use; later changes
        /// don't touch the shared description.
        /// </summary>
        static ParticleBuildBlockBonded()
        {
            defaultDescription = new ParticleSphereDescription(@"particles\fire02");

            // The y value is 0.2 at both bounds, so every direction rises while x and z range from
            // -0.2 to 0.2.
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.2f, 0.2f, -0.2f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.2f, 0.2f, 0.2f);
            defaultDescription.ParticleMinStartVelocity = 0.8f;
            defaultDescription.ParticleMaxStartVelocity = 0.8f;
            defaultDescription.ParticleMinEndVelocity = 0.0f;
            defaultDescription.ParticleMaxEndVelocity = 0.0f;

            defaultDescription.ParticleMinLifeTime = 1.54f;
            defaultDescription.ParticleMaxLifeTime = 1.84f;
            defaultDescription.UseAlpha = true;
            defaultDescription.ProgressionPower = 1.0f;
            defaultDescription.ParticleMinStartSize = 0.2f;
            defaultDescription.ParticleMaxStartSize = 0.3f;
            defaultDescription.ParticleMinEndSize = 2.4f;
            defaultDescription.ParticleMaxEndSize = 3.0f;

            // Colors are scaled beyond their base values (0.65*1.35 is about 0.88), and alpha
            // falls from 1 to 0.3 over each particle's life.
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.45f, 0.4f, 0.35f) * 1.35f, 1.0f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.65f, 0.6f, 0.5f) * 1.35f, 1.0f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.62f, 0.6f, 0.6f) * 1.25f, 0.3f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.82f, 0.8f, 0.8f) * 1.25f, 0.3f);
            // Quality level 2 gives 60 particles per second, level 1 gives 35, and any other level
            // 75.
            if (GameManager.PCQualityLevel == 2)
            {
            	defaultDescription.ParticlesPerSecond = (int) (40.0f * 1.5f);
            }
            else if (GameManager.PCQualityLevel == 1)
            {
            	defaultDescription.ParticlesPerSecond = 35;
            }
            else
            {
            	defaultDescription.ParticlesPerSecond = (int) (60.0f * 1.25f);
            }
          
            defaultDescription.ParticleFixation = 1.0f;
        }

        public ParticleBuildBlockBonded(Entity parent, uint zones)
            : base(parent.Center, 0.0f, zones)
        {
            Color = Vector3.One;
            this.parent = parent;
            this.emitter = new ParticleSphere(defaultDescription, 0.2f);
        }


        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Force drops to zero as soon as the spot is fading out.
            emitter.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);
        }


        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            emitter.Draw(Matrix.CreateTranslation(parent.Center), Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Color, 1.0f, Vector3.Zero, Vector3.Zero, 1, 1);
        }

    }
}
