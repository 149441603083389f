/*
 * Surrounds a parent entity with two layers of small grey sparks that start still and speed up
 * outward and upward. Both emitters use static descriptions that are built once and shared by
 * every instance. The first layer makes longer-lived sparks at 300 per second with fixation 1. The
 * second makes shorter, faster ones at 200 per second with fixation 0. Update and Draw place both
 * emitters at the spot's Position through a translation matrix, while the bounding box follows the
 * parent's center.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticlePlayerSpot : ParticleSpot
    {
        private static readonly ParticleSphereDescription defaultDescription1;
        private static readonly ParticleSphereDescription defaultDescription2;
        private ParticleSphere emitter1;
        private ParticleSphere emitter2;
        private readonly Entity parent;
        /// <summary>
        /// Passed to both emitters on draw; starts white.
        /// </summary>
        public Vector3 Color;

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.Additive; } }
        /// <summary>
        /// A cube reaching one block size from the parent's center, not from Position.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get {
                float val = (float)GameConstants.BlockSize;
                return new BoundingBox(parent.Center - new Vector3(val), parent.Center + new Vector3(val)); }
        }

        /// <summary>
        /// Static, so both descriptions are built once; a field changed later affects every
        /// instance.
        /// </summary>
        static ParticlePlayerSpot()
        {
            defaultDescription1 = new ParticleSphereDescription(@"particles\spark01");

            // The y value is 0.2 at both bounds, so every direction rises while x and z range from
            // -0.2 to 0.2.
            defaultDescription1.ParticleMinMoveDir = new Vector3(-0.2f, 0.2f, -0.2f);
            defaultDescription1.ParticleMaxMoveDir = new Vector3(0.2f, 0.2f, 0.2f);
            // Zero start velocity rising to 0.8–1.2 makes the sparks accelerate away from the
            // sphere.
            defaultDescription1.ParticleMinStartVelocity = 0.0f;
            defaultDescription1.ParticleMaxStartVelocity = 0.0f;
            defaultDescription1.ParticleMinEndVelocity = 0.8f;
            defaultDescription1.ParticleMaxEndVelocity = 1.2f;


            defaultDescription1.ParticleMinLifeTime = 0.35f;
            defaultDescription1.ParticleMaxLifeTime = 0.5f;
            defaultDescription1.UseAlpha = false;
            defaultDescription1.ProgressionPower = 1.0f;
            defaultDescription1.ParticleMinStartSize = 0.1f;
            defaultDescription1.ParticleMaxStartSize = 0.15f;
            defaultDescription1.ParticleMinEndSize = 0.15f;
            defaultDescription1.ParticleMaxEndSize = 0.2f;

            // Alpha starts at 0.8–1 and ends at 0.
            defaultDescription1.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription1.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1.0f);
            defaultDescription1.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0f);
            defaultDescription1.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0f);
            defaultDescription1.ParticlesPerSecond = 300;
            defaultDescription1.ParticleFixation = 1.0f;



            // Same texture, directions, sizes and colors as the first layer; only end velocity
            // (1.1–1.7), lifetime (0.15–0.2 s), rate and fixation differ.
            defaultDescription2 = new ParticleSphereDescription(@"particles\spark01");

            defaultDescription2.ParticleMinMoveDir = new Vector3(-0.2f, 0.2f, -0.2f);
            defaultDescription2.ParticleMaxMoveDir = new Vector3(0.2f, 0.2f, 0.2f);
            defaultDescription2.ParticleMinStartVelocity = 0.0f;
            defaultDescription2.ParticleMaxStartVelocity = 0.0f;
            defaultDescription2.ParticleMinEndVelocity = 1.1f;
            defaultDescription2.ParticleMaxEndVelocity = 1.7f;


            defaultDescription2.ParticleMinLifeTime = 0.15f;
            defaultDescription2.ParticleMaxLifeTime = 0.2f;
            defaultDescription2.UseAlpha = false;
            defaultDescription2.ProgressionPower = 1.0f;
            defaultDescription2.ParticleMinStartSize = 0.1f;
            defaultDescription2.ParticleMaxStartSize = 0.15f;
            defaultDescription2.ParticleMinEndSize = 0.15f;
            defaultDescription2.ParticleMaxEndSize = 0.2f;

            defaultDescription2.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription2.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1.0f);
            defaultDescription2.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0f);
            defaultDescription2.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0f);
            defaultDescription2.ParticlesPerSecond = 200;
            defaultDescription2.ParticleFixation = 0.0f;
        }

        /// <summary>
        /// Both emitters get radius 0.1; the base receives the parent's center and a force argument
        /// of zero.
        /// </summary>
        public ParticlePlayerSpot(Entity parent, uint zones)
            : base(parent.Center, 0.0f, zones)
        {
            Color = Vector3.One;
            this.parent = parent;
            this.emitter1 = new ParticleSphere(defaultDescription1, 0.1f);
            this.emitter2 = new ParticleSphere(defaultDescription2, 0.1f);
        }


        public override void DisposeEmitters()
        {
            emitter1.Dispose();
            emitter2.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Emission force drops to zero once fading out; the world matrix is a translation to
            // Position.
            emitter1.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.CreateTranslation(Position));
            emitter2.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.CreateTranslation(Position));
        }


        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            emitter1.Draw(Matrix.CreateTranslation(Position), Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Color, 1.0f, Vector3.Zero, Vector3.Zero, 1, 1);
            emitter2.Draw(Matrix.CreateTranslation(Position), Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Color, 1.0f, Vector3.Zero, Vector3.Zero, 1, 1);
        }

    }
}
