/*
 * Sprays short-lived grey particles from a block-sized box around an entity. One static
 * description, built once, sets the spawn area, speeds, sizes, colours and spawn rate. Each
 * instance builds its own emitter from that description, updates it at the spot's position and
 * draws it translated to the parent's current centre, tinted by color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleSlaveExplosion : ParticleSpot
    {
        /// <summary>
        /// Shared by every instance; the static constructor fills it before the first instance is
        /// created.
        /// </summary>
        private static readonly ParticleSprayerDescription defaultDescription;

        static ParticleSlaveExplosion()
        {
            defaultDescription = new ParticleSprayerDescription("particles\\block");
            defaultDescription.AreaMin = -new Vector3 (GameConstants.HalfBlockSize);
            defaultDescription.AreaMax = new Vector3 (GameConstants.HalfBlockSize);
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.7f, -0.7f, -0.7f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.7f, 0.7f, 0.7f);
            // Particles start at rest and speed up to between 5 and 5.5 over a lifetime of 0.2 to
            // 0.24 s.
            defaultDescription.ParticleMinStartVelocity = 00f;
			defaultDescription.ParticleMaxStartVelocity = 00.0f;
			defaultDescription.ParticleMinEndVelocity = 05f;
            defaultDescription.ParticleMaxEndVelocity = 05.5f;
            defaultDescription.ParticleMinLifeTime = 0.2f;
            defaultDescription.ParticleMaxLifeTime = 0.24f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1.2f;
			
            defaultDescription.ParticleMinStartSize = 0.15f;
            defaultDescription.ParticleMaxStartSize = 0.22f;

            defaultDescription.ParticleMinEndSize = 0.2f;
            defaultDescription.ParticleMaxEndSize = 0.3f;

            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1f);
			
			defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0.5f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0.6f);     

            defaultDescription.ParticlesPerSecond = 600;
            defaultDescription.ParticleFixation = 1f;
        }

        private ParticleBox emitter;
		private readonly Entity parent;
		private readonly Vector3 color;

        /// <summary>
        /// The spot is placed at the parent's centre when it is built, while Draw reads
        /// parent.Center on every call.
        /// </summary>
        public ParticleSlaveExplosion(Vector3 color, Entity parent, uint zones)
            : base(parent.Center, 1, zones)
        {
			this.color = color;
			this.parent = parent;
            emitter = new ParticleBox(defaultDescription, "Particle_Smooth");
        }
        /// <summary>
        /// The emitter belongs to this spot and is disposed only here.
        /// </summary>
        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Passes 0 in place of 1 while FadingOut is set.
            this.emitter.Update(deltaSecs, 1f, 1f, this.Position, FadingOut ? 0f : 1f, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
			this.emitter.Draw(Matrix.CreateTranslation(this.parent.Center), Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, this.color, 1, Vector3.Zero, Vector3.Zero, 1, 1);
        }

        public override ParticleSpot.ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            // Spans one full BlockSize in each direction from the parent's centre, which is twice
            // the spawn area's half-size.
            get { return new BoundingBox(parent.Center - new Vector3((float)GameConstants.BlockSize), parent.Center + new Vector3((float)GameConstants.BlockSize)); }
        }
    }
}
