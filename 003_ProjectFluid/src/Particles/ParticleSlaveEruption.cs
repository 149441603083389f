/*
 * Particle spot that sprays sparks between a half-block box and a box 1.4 block sizes out on each
 * side, centred on its parent. It is drawn additively in a colour fixed at construction. The
 * static description, shared by all instances, gives short lifetimes of 0.4 to 0.55 at 2500
 * particles per second. Emission runs at full strength until the spot starts fading out, and Draw
 * translates the emitter to the parent's current center every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ProjectFluid.Particles
{
    public class ParticleSlaveEruption : ParticleSpot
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
			// These bounds match the emitter's outer box of 1.4 block sizes, so the particles stay
			// within this box.
			get { return new BoundingBox(parent.Center - new Vector3(GameConstants.BlockSize * 1.4f), parent.Center + new Vector3(GameConstants.BlockSize * 1.4f)); }
		}

		static ParticleSlaveEruption()
		{
			defaultDescription = new ParticleBoxToBoxDescription("particles\\spark01");
			defaultDescription.ParticleMinLifeTime = 0.4f;
			defaultDescription.ParticleMaxLifeTime = 0.55f;
			defaultDescription.UseAlpha = false;
			defaultDescription.ProgressionPower = 1f;
			defaultDescription.ParticleMinStartSize = 0.45f;
			defaultDescription.ParticleMaxStartSize = 0.55f;
			defaultDescription.ParticleMinEndSize = 0.65f;
			defaultDescription.ParticleMaxEndSize = 0.8f;
			defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
			defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1f);
			defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0f);
			defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0f);
			defaultDescription.ParticlesPerSecond = 2500;
			defaultDescription.ParticleFixation = 1f;
		}

        public ParticleSlaveEruption(Vector3 color, Entity parent, uint zones)
            : base(parent.Center, 1f, zones)
        {
            this.color = color;
            this.parent = parent;
            // Both box extents are centred on zero, at half a block and at 1.4 block sizes per
            // axis; Draw's translation moves them to the parent's center.
            emitter = new ParticleBoxToBox(defaultDescription, -new Vector3(GameConstants.HalfBlockSize), new Vector3(GameConstants.HalfBlockSize), -new Vector3(GameConstants.BlockSize * 1.4f), new Vector3(GameConstants.BlockSize * 1.4f));
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // The strength is only ever 1 or 0; Force is not read here, unlike in the bonded and
            // implosion spots.
            emitter.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0f : 1f);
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
				color, 1f, Vector3.Zero,
				Vector3.Zero, 1f, 1f);

        }
    }
}
