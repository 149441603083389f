/*
 * Particle spot that emits block-textured particles from a box 1.25 half-blocks wide on each side
 * around its parent, drawn additively in a fixed colour. A zero-sized second box sits at the same
 * center. The spot's Force drives both the emission rate and the two size factors passed to Draw,
 * so the effect grows as the force builds. Emission stops while the spot is fading out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ProjectFluid.Particles
{
    public class ParticleSlaveImplosion : ParticleSpot
    {
        static readonly ParticleBoxToBoxDescription defaultDescription;
        private ParticleBoxToBox emitter;
		readonly Entity parent;
        readonly Vector3 color;

		public override ParticleDrawOrder DrawOrder
		{
			get { return ParticleDrawOrder.Additive; }
		}

		public override BoundingBox BoundingBox
		{
			get { return new BoundingBox(parent.Center - new Vector3(GameConstants.BlockSize), parent.Center + new Vector3(GameConstants.BlockSize)); }
		}

		static ParticleSlaveImplosion()
		{
			defaultDescription = new ParticleBoxToBoxDescription("particles\\block");
			defaultDescription.ParticleMinLifeTime = 0.25f;
			defaultDescription.ParticleMaxLifeTime = 0.4f;
			defaultDescription.UseAlpha = false;
			defaultDescription.ProgressionPower = 1.2f;
			defaultDescription.ParticleMinStartSize = 0.15f;
			defaultDescription.ParticleMaxStartSize = 0.22f;
			defaultDescription.ParticleMinEndSize = 0.2f;
			defaultDescription.ParticleMaxEndSize = 0.3f;
			defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
			defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1f);
			defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0f);
			defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0f);
			defaultDescription.ParticlesPerSecond = 1000;
			defaultDescription.ParticleFixation = 1f;
		}

		public ParticleSlaveImplosion(Vector3 color, Entity parent, uint zones)
			: base(parent.Center, 1f, zones)
		{
            this.color = color;
			this.parent = parent;
            // The second box has zero extent at the origin, and after Draw's translation it sits
            // at the parent's center.
            emitter = new ParticleBoxToBox(defaultDescription, -new Vector3(GameConstants.HalfBlockSize * 1.25f), new Vector3(GameConstants.HalfBlockSize * 1.25f), -new Vector3(0f), new Vector3(0f));
		}

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
			// Emission ramps from 0 at Force 0.3 to 1 at Force 1, so Force 0.65 gives (0.65 - 0.3)
			// / 0.7 = 0.5, and below 0.3 nothing is emitted.
			emitter.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0f : (Force > 0.3f ? (Force - 0.3f) / 0.7f : 0f));
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
			// The last two factors run from 0.4 at Force 0 to 1 at Force 1, so Force 0.5 gives
			// 0.7.
			emitter.Draw(
				Matrix.CreateTranslation(parent.Center),
				Vector3.Zero,
				ref view,
				ref projection,
				Vector3.Zero,
				Vector3.Zero,
				color, 1f, Vector3.Zero,
				Vector3.Zero, 0.4f + 0.6f * Force, 0.4f + 0.6f * Force);
        }
    }
}
