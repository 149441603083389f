/*
 * Creates sparks and lightning flecks at a fixed point, using two sprayers. Each instance builds
 * its own two descriptions in the constructor: the spark colors depend on the color argument,
 * while the lightning flecks stay grey-white. Update drives both sprayers with the same position
 * and force, zero once fading out. Draw renders both, passing Force and 0.5 + 0.5 * Force.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleGraviLaserImpact : ParticleSpot
    {
        private ParticleSprayer emitter1;
        private ParticleSprayer emitter2;

        /// <summary>
        /// A tint applied at draw time, separate from the color built into the spark description in
        /// the constructor.
        /// </summary>
        public Vector3 ColorFactor = Vector3.One;

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.Additive; } }
        /// <summary>
        /// A cube reaching 0.3 units from Position along each axis.
        /// </summary>
        public override BoundingBox BoundingBox { get { return new BoundingBox(Position - new Vector3(0.3f), Position + new Vector3(0.3f)); } }

        public ParticleGraviLaserImpact(Vector3 position, float force, uint zones, Vector3 color)
            : base(position, force, zones)
        {
            ParticleSprayerDescription description1 = new ParticleSprayerDescription(@"particles\spark01");
            // Particles spawn within 0.06 units of the center along each axis.
            description1.AreaMin = new Vector3(-0.06f);
            description1.AreaMax = new Vector3(0.06f);
            // The bounds span -1 to 1 on every axis, so particles can head in any octant.
            description1.ParticleMinMoveDir = new Vector3(1f);
            description1.ParticleMaxMoveDir = new Vector3(-1.0f);
            // End velocity is higher than start velocity, so sparks speed up as they fly.
            description1.ParticleMinStartVelocity = 1f;
            description1.ParticleMaxStartVelocity = 1.5f;
            description1.ParticleMinEndVelocity = 1.6f;
            description1.ParticleMaxEndVelocity = 2f;
            description1.UseAlpha = false;
            description1.ProgressionPower = 1.3f;
            description1.ParticleMinStartSize = 0.03f;
            description1.ParticleMaxStartSize = 0.16f;
            description1.ParticleMinEndSize = 0.08f;
            description1.ParticleMaxEndSize = 0.26f;
            // Tinted by the constructor's color: with (1,0,0), sparks start between 0.8 and 1 red.
            // Alpha goes from 0.9–1 down to 0.
            description1.ParticleMinStartColor = new Vector4(0.8f * color, 0.9f);
            description1.ParticleMaxStartColor = new Vector4(1f * color, 1f);
            description1.ParticleMinEndColor = new Vector4(0.9f * color, 0f);
            description1.ParticleMaxEndColor = new Vector4(1f * color, 0f);
            description1.ParticleMinLifeTime = 0.17f;
            description1.ParticleMaxLifeTime = 0.25f;
            description1.ParticlesPerSecond = 800;
            
            description1.ParticleMinStartRotation = -0.3f;
            description1.ParticleMaxStartRotation = 0.3f;
            description1.ParticleMinRotateSpeed = -0.25f;
            description1.ParticleMaxRotateSpeed = 0.25f;

            // The second layer uses a lightning texture with untinted grey-white colors, half the
            // spark rate, and lifetimes of up to 0.4 seconds.
            ParticleSprayerDescription description2 = new ParticleSprayerDescription(@"particles\lightning01");
            description2.AreaMin = new Vector3(-0.06f);
            description2.AreaMax = new Vector3(0.06f);
            description2.ParticleMinMoveDir = new Vector3(1f);
            description2.ParticleMaxMoveDir = new Vector3(-1.0f);
            description2.ParticleMinStartVelocity = 1.3f;
            description2.ParticleMaxStartVelocity = 1.7f;
            description2.ParticleMinEndVelocity = 2f;
            description2.ParticleMaxEndVelocity = 2.5f;
            description2.UseAlpha = false;
            description2.ProgressionPower = 1.3f;
            description2.ParticleMinStartSize = 0.044f;
            description2.ParticleMaxStartSize = 0.050f;
            description2.ParticleMinEndSize = 0.057f;
            description2.ParticleMaxEndSize = 0.075f;
            description2.ParticleMinStartColor = new Vector4(new Vector3(0.8f), 0.9f);
            description2.ParticleMaxStartColor = new Vector4(new Vector3(1.0f), 1.0f);
            description2.ParticleMinEndColor = new Vector4(new Vector3(0.9f), 0f);
            description2.ParticleMaxEndColor = new Vector4(new Vector3(1f), 0f);
            description2.ParticleMinLifeTime = 0.19f;
            description2.ParticleMaxLifeTime = 0.4f;
            description2.ParticlesPerSecond = 400;
            
            description2.ParticleMinStartRotation = -0.3f;
            description2.ParticleMaxStartRotation = 0.3f;
            description2.ParticleMinRotateSpeed = -0.55f;
            description2.ParticleMaxRotateSpeed = 0.55f;
            // Only this layer sets fixation explicitly, to zero.
            description2.ParticleFixation = 0.0f;

            // Both sprayers are owned by this spot and released together in DisposeEmitters.
            emitter1 = new ParticleSprayer(description1);
            emitter2 = new ParticleSprayer(description2);
        }

        public override void DisposeEmitters()
        {
            emitter1.Dispose();
            emitter2.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            emitter1.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);
            emitter2.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);
        }


        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // The second-to-last argument is 0.5 at zero force and 1 at force 1.
            emitter1.Draw(Matrix.Identity, Position, ref view, ref projection,
                           Vector3.Zero, Vector3.Zero, ColorFactor, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f * Force, 1.0f);

            emitter2.Draw(Matrix.Identity, Position, ref view, ref projection,
                           Vector3.Zero, Vector3.Zero, ColorFactor, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f * Force, 1.0f);
        }

    }

}
