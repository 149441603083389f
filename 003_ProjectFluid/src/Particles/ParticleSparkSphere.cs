/*
 * Wraps a ParticleSphere emitter as a spot that emits sparks drifting mostly upward around
 * Position. Force sets both the emission rate and the brightness passed to Draw. FadingOut stops
 * new sparks, and Radius can change at any time because Update copies it to the emitter before
 * spawning.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// Shortlived sparks rising from the surface of a sphere (hot lava)
    /// </summary>
    public class ParticleSparkSphere : ParticleSpot
    {
        /// <summary>
        /// The description is built once and shared by every instance. Move directions have Y
        /// between 0.7 and 1.0, so sparks head mainly upward.
        /// </summary>
        static readonly ParticleSphereDescription defaultDescription;

        static ParticleSparkSphere()
        {
            defaultDescription = new ParticleSphereDescription("particles\\spark01");
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.5f, 0.7f, -0.5f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.5f, 1.0f, 0.5f);
            defaultDescription.ParticleMinStartVelocity = 0.2f;
            defaultDescription.ParticleMaxStartVelocity = 0.4f;
            defaultDescription.ParticleMinEndVelocity = 1.0f;
            defaultDescription.ParticleMaxEndVelocity = 1.5f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1.3f;
            defaultDescription.ParticleMinStartSize = 0.04f;
            defaultDescription.ParticleMaxStartSize = 0.06f;
            defaultDescription.ParticleMinEndSize = 0.01f;
            defaultDescription.ParticleMaxEndSize = 0.02f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(1.0f, 0.6f, 0.2f), 1.0f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(1.0f, 0.8f, 0.3f), 1.0f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(1.0f, 0.2f, 0.0f), 0.0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(1.0f, 0.4f, 0.0f), 0.0f);
            defaultDescription.ParticleMinLifeTime = 0.5f;
            defaultDescription.ParticleMaxLifeTime = 0.9f;
            defaultDescription.ParticlesPerSecond = 20;
        }

        private readonly ParticleSphere emitter;
        public float Radius;

        public ParticleSparkSphere(Vector3 position, float force, float radius, uint zones)
            : base(position, force, zones)
        {
            this.Radius = radius;
            emitter = new ParticleSphere(defaultDescription, radius, true, Vector3.Up, 0.0f, "Particle");
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Copying Radius before Update means a changed radius applies to the very next sparks.
            emitter.Radius = Radius;
            // Force scales the description's 20 sparks per second, so Force 0.5 gives 10. With
            // FadingOut the rate is zero and only the existing sparks play out.
            emitter.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 1.0f, 1.0f);
        }

        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            // The box reaches Radius + 1 from the centre to cover sparks that have left the
            // surface. A radius of 2 gives a cube from -3 to +3 around Position.
            get { return new BoundingBox(Position - new Vector3(Radius + 1.0f), Position + new Vector3(Radius + 1.0f)); }
        }
    }
}
