/*
 * Emits sparks that follow an entity, as a ParticleSpot whose single sphere emitter is built from
 * one shared preset. Each Update advances the emitter at the parent's position and passes 0
 * instead of 1 once the spot is fading out. Draw renders the emitter at the parent's center with
 * this instance's tint, and DisposeEmitters releases it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleThrowAction : ParticleSpot
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance, so changing it alters
        /// every throw effect.
        /// </summary>
        private static readonly ParticleSphereDescription defaultDescription;
        
        static ParticleThrowAction()
        {
            defaultDescription = new ParticleSphereDescription("particles\\spark01");

            // some presets
            defaultDescription.ParticleMinStartVelocity = 1f;
            defaultDescription.ParticleMaxStartVelocity = 1.5f;
            // Particles speed up over their life, from 1–1.5 to 2–3. They also grow, from a size
            // of 0.15–0.3 to 0.4–0.5.
            defaultDescription.ParticleMinEndVelocity = 2f;
            defaultDescription.ParticleMaxEndVelocity = 3f;

            defaultDescription.ParticleMinRotateSpeed = -0.2f;
            defaultDescription.ParticleMaxRotateSpeed = +0.2f;

            defaultDescription.ParticleMinLifeTime = 0.6f;
            defaultDescription.ParticleMaxLifeTime = 0.9f;

            defaultDescription.UseAlpha = false;

            defaultDescription.ProgressionPower = 1f;

            defaultDescription.ParticleMinStartSize = 0.15f;
            defaultDescription.ParticleMaxStartSize = 0.3f;
            defaultDescription.ParticleMinEndSize = 0.4f;
            defaultDescription.ParticleMaxEndSize = 0.5f;

            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1f);
            // End colours carry alpha 0 against a start alpha of 0.8–1.
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0f);

            defaultDescription.ParticlesPerSecond = 8000;

            defaultDescription.ParticleFixation = 1.0f;
        }

        private ParticleSphere emitter;
        private readonly Entity parent;
        private readonly Vector3 color;

        public ParticleThrowAction(Vector3 color, Entity parent, uint zones)
            : base(parent.Center, 1f, zones)
        {
            this.color = color;
            this.parent = parent;

            emitter = new ParticleSphere(defaultDescription, GameConstants.HalfBlockSize, 0f, "Particle");
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // The emitter moves with parent.Position each frame, and the fifth argument becomes 0
            // once FadingOut is set.
            emitter.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0f : 1f, Matrix.CreateTranslation(parent.Position));
        }

        public override ParticleSpot.ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            get
            {
                // A cube reaching 1.4 block sizes from the parent's center on each axis, so 2.8
                // blocks across. It moves with the parent.
                return new BoundingBox(
                    parent.Center - new Vector3((float)GameConstants.BlockSize * 1.4f),
                    parent.Center + new Vector3((float)GameConstants.BlockSize * 1.4f));
            }
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // Draws at parent.Center with this instance's colour. With the Additive draw order
            // above, overlapping sparks brighten each other.
            emitter.Draw(Matrix.CreateTranslation(parent.Center), Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, color, 1f, Vector3.Zero, Vector3.Zero, 1f, 1f);
        }
    }
}
