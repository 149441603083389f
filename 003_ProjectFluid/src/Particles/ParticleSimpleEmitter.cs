/*
 * Emits a steady, unrandomized trickle of spark02 particles from one point, with speed, size and
 * rate all scaled by the force argument. Unlike the other spots, it passes a translation World
 * matrix to Update and a zero position to Draw. It always updates with force 1, whatever FadingOut
 * holds.
 */
using Microsoft.Xna.Framework;
namespace ProjectFluid.Particles
{
    public class ParticleSimpleEmitter : ParticleSpot
    {
        readonly BoundingBox bBox;
        ParticleSprayer emitter;
        Matrix World;
        /// <summary>
        /// These hold quarter-turn rotations about Y (0, 90, 180 and 270 degrees) plus an identity
        /// tilt.
        /// </summary>
        static readonly Matrix transEmm2, transEmm3, transEmm4, transEmm5, transEmm2Tilt;

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.AlphaBlend; } }
        public override BoundingBox BoundingBox { get { return bBox; } }

        static ParticleSimpleEmitter()
        {
            transEmm2 = Matrix.Identity;
            transEmm3 = Matrix.CreateRotationY(MathHelper.PiOver2);
            transEmm4 = Matrix.CreateRotationY(MathHelper.Pi);
            transEmm5 = Matrix.CreateRotationY(MathHelper.Pi + MathHelper.PiOver2);
            transEmm2Tilt = Matrix.Identity;
        }

        public ParticleSimpleEmitter(Vector3 position, Vector3 direction, float force, Vector4 color, uint zones)
            : base(position, 1f, zones)
        {
            // The base gets force 1 rather than the force argument, which only shapes the sprayer
            // settings; the box is a fixed 0.6-wide cube around Position.
            bBox = new BoundingBox(Position - new Vector3(0.3f), Position + new Vector3(0.3f));
            ParticleSprayerDescription emmDescription = new ParticleSprayerDescription("particles\\spark02");
            emmDescription.AreaMin = Vector3.Zero;
            emmDescription.AreaMax = Vector3.Zero;
            // Direction is passed as given, without normalizing. Min equals max in every range
            // below, so particles do not vary.
            emmDescription.ParticleMinMoveDir = direction;
            emmDescription.ParticleMaxMoveDir = direction;
            emmDescription.ParticleMinStartVelocity = 0.08f * force;
            emmDescription.ParticleMaxStartVelocity = 0.08f * force;
            emmDescription.ParticleMinEndVelocity = 0.08f * force;
            emmDescription.ParticleMaxEndVelocity = 0.08f * force;
            emmDescription.UseAlpha = false;
            emmDescription.ProgressionPower = 1f;
            emmDescription.ParticleMinStartSize = 0.05f * force;
            emmDescription.ParticleMaxStartSize = 0.05f * force;
            emmDescription.ParticleMinEndSize = 0.05f * force;
            emmDescription.ParticleMaxEndSize = 0.05f * force;
            emmDescription.ParticleMinStartColor = color;
            emmDescription.ParticleMaxStartColor = color;
            emmDescription.ParticleMinEndColor = color;
            emmDescription.ParticleMaxEndColor = color;
            emmDescription.ParticleMinLifeTime = 0.6f;
            emmDescription.ParticleMaxLifeTime = 0.6f;
            // The rate truncates to an int: force 2.5 gives 7 per second, and any force below 1/3
            // gives 0.
            emmDescription.ParticlesPerSecond = (int)(3f * force);
            emmDescription.ParticleFixation = 0f;
            emitter = new ParticleSprayer(emmDescription, "Particle");

            // World holds the position as a translation and is passed to Update each frame.
            World = Matrix.CreateTranslation(position);
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            emitter.Update(deltaSecs, 1f, 1f, Position, 1f, World);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            emitter.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection,
                Vector3.Zero, Vector3.Zero, Vector3.One, 1f, Vector3.Zero, Vector3.Zero, 1, 1);
        }
    }
}
