using System.Linq;
using Microsoft.Xna.Framework;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// shortlived sparks moving from a line in space
    /// </summary>
    public class ParticleSparkLine : ParticleSpot
    {
        /// <summary>
        /// make a nice default emitter for this particle effect
        /// </summary>
        static readonly ParticleLineDescription defaultDescription;

        /// <summary>
        /// Built once per type and shared, so every spark line uses the same settings; changing a
        /// value here changes all of them.
        /// </summary>
        static ParticleSparkLine()
        {
            defaultDescription = new ParticleLineDescription("particles\\spark01");

            // Y is at least 0.7 while X and Z span -1..1, so sparks always drift upward with a
            // sideways spread.
            defaultDescription.ParticleMinMoveDir = new Vector3(-1.0f, 0.7f, -1.0f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(1.0f, 1.0f, 1.0f);
            
            // Start velocity is zero and end velocity 3..5, so sparks leave the line slowly and
            // speed up over their life.
            defaultDescription.ParticleMinStartVelocity = 0.0f;
            defaultDescription.ParticleMaxStartVelocity = 0.0f;

            defaultDescription.ParticleMinEndVelocity = 3.0f;
            defaultDescription.ParticleMaxEndVelocity = 5.0f;

            defaultDescription.UseAlpha = true;

            defaultDescription.ProgressionPower = 1.3f;

            defaultDescription.ParticleMinStartSize = 0.5f;
            defaultDescription.ParticleMaxStartSize = 0.9f;

            defaultDescription.ParticleMinEndSize = 1.1f;
            defaultDescription.ParticleMaxEndSize = 1.8f;
            
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(1.0f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(1.0f), 1.0f);

            // End alpha is zero for both bounds, so every spark fades out completely before it
            // dies.
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(1.0f), 0.0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(1.0f), 0.0f);

            defaultDescription.ParticleMinLifeTime = 0.8f;
            defaultDescription.ParticleMaxLifeTime = 1.2f;

            defaultDescription.ParticlesPerSecond = 30;
        }

        /// <summary>
        /// create a spark line
        /// </summary>
        /// <param name="position">the position of the effect</param>
        /// <param name="force">initial force of the particles (1.0f default)</param>
        /// <param name="point1">first end of the emitting line</param>
        /// <param name="point2">second end of the emitting line</param>
        public ParticleSparkLine(Vector3 position, float force, Vector3 point1, Vector3 point2, uint zones)
            : base(position, force, zones)
        {
            emitter = new ParticleLine(defaultDescription, point1, point2, "Particle");
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        private ParticleLine emitter;
        public override void Update(float deltaSecs)
        {
            // While fading out, force 0 is passed so no new sparks are emitted and the live ones
            // finish their life.
            emitter.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 1.0f, 1.0f);
        }

        public override ParticleSpot.ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            get
            {
                // Both points are offset by Position and ordered per axis into min and max corners.
                Vector3 p1 = Position + emitter.Point1;
                Vector3 p2 = Position + emitter.Point2;
                return new BoundingBox(Vector3.Min(p1, p2), Vector3.Max(p1, p2));
            }
        }
    }
}
