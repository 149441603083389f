/*
 * Particle spot that emits sparks from a sphere emitter attached to a parent entity, drawn
 * additively and tinted by the public Color field. A description built once in the static
 * constructor is shared by every instance and sets a slow upward drift, short lifetimes and
 * grey-to-transparent colours. Update passes the spot's Force as the emission strength, or zero
 * while fading out. Draw places the emitter at the parent's current center each frame, so the
 * effect follows the parent. DisposeEmitters releases the emitter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ProjectFluid.Particles
{
    public class ParticleSlaveBonded : ParticleSpot
    {
        static readonly ParticleSphereDescription defaultDescription;
        private ParticleSphere emitter;
		readonly Entity parent;
		public Vector3 Color;

		public override ParticleDrawOrder DrawOrder
		{
			get { return ParticleDrawOrder.Additive; }
		}

		public override BoundingBox BoundingBox
        {
			// The box reaches one block size out from the parent's center on each axis and moves
			// with the parent.
			get { return new BoundingBox(parent.Center - new Vector3(GameConstants.BlockSize), parent.Center + new Vector3(GameConstants.BlockSize)); }
		}

		static ParticleSlaveBonded()
		{
            defaultDescription = new ParticleSphereDescription("particles\\spark01");
            // Move directions range from (-0.2, 0.2, -0.2) to (0.2, 0.2, 0.2), so the sideways
            // spread is random but the vertical part is always upward.
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.2f, 0.2f, -0.2f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.2f, 0.2f, 0.2f);
            // Particles start at rest and speed up to between 1.5 and 2 over their lifetime.
            defaultDescription.ParticleMinStartVelocity = 0.0f;
            defaultDescription.ParticleMaxStartVelocity = 0.0f;
            defaultDescription.ParticleMinEndVelocity = 1.5f;
            defaultDescription.ParticleMaxEndVelocity = 2f;
            defaultDescription.ParticleMinLifeTime = 0.7f;
            defaultDescription.ParticleMaxLifeTime = 0.85f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1f;
            defaultDescription.ParticleMinStartSize = 0.2f;
            defaultDescription.ParticleMaxStartSize = 0.3f;
            defaultDescription.ParticleMinEndSize = 0.3f;
            defaultDescription.ParticleMaxEndSize = 0.5f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0f);
            defaultDescription.ParticlesPerSecond = 300;
            defaultDescription.ParticleFixation = 1f;
		}

		public ParticleSlaveBonded(Entity parent, uint zones)
			: base(parent.Center, 0f, zones)
		{
			// Defaults to Vector3.One, and since Draw reads this field each frame, callers can
			// change the tint at any time.
			Color = Vector3.One;
			this.parent = parent;
			emitter = new ParticleSphere(defaultDescription, 0.2f, 0f, "Particle");
		}

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
			emitter.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0f : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
			emitter.Draw(
				Matrix.CreateTranslation(parent.Center),
				Vector3.Zero,
				ref view,
				ref projection,
				Vector3.Zero,
				Vector3.Zero,
				Color,1f,Vector3.Zero,
				Vector3.Zero, 1f, 1f);
        }
    }
}
