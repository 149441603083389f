/*
 * An additive spark effect around an entity. A box-to-box emitter moves particles from a one-block
 * box to a box reaching 1.4 blocks out, tinted with a given colour. A single description, built in
 * the static constructor, is shared by every instance. Each instance owns its own emitter,
 * advances it with the spot's position and fade state, and draws it translated to the parent's
 * current centre.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleBuildBlockEruption : ParticleSpot
    {
        private static readonly ParticleBoxToBoxDescription defaultDescription;

        static ParticleBuildBlockEruption()
        {
            // Every instance reads these settings, so changing a field here changes all eruptions.
            // Lifetimes of 0.4 to 0.55 s at 2500 particles per second make a dense, brief burst.
            // The end colours have alpha 0, so the particles fade out.
            defaultDescription = new ParticleBoxToBoxDescription("particles\\spark01");
            defaultDescription.ParticleMinLifeTime = 0.4f;
            defaultDescription.ParticleMaxLifeTime = 0.55f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1.0f;
            defaultDescription.ParticleMinStartSize = .45f;
            defaultDescription.ParticleMaxStartSize = .55f;
            defaultDescription.ParticleMinEndSize = .65f;
            defaultDescription.ParticleMaxEndSize = .8f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1.0f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0.0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0.0f);
            defaultDescription.ParticlesPerSecond = 2500;
            defaultDescription.ParticleFixation = 1.0f;
        }

        private ParticleBoxToBox emitter;
        private readonly Entity parent;

        private readonly Vector3 color;

        // accessors
        
        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            // The bounds are rebuilt from the parent's current centre on each access. Their
            // 1.4-block half-extent matches the emitter's outer box.
            get { return new BoundingBox(parent.Center - new Vector3(GameConstants.BlockSize * 1.4f), parent.Center + new Vector3(GameConstants.BlockSize * 1.4f)); }
        }

        public ParticleBuildBlockEruption(Vector3 color, Entity parent, uint zones) : base(parent.Center, 1.0f, zones)
        {
            this.color = color;
            this.parent = parent;
            // The source box is one block wide, centred on the origin. The target box reaches 1.4
            // blocks in each direction. Both are local and are placed in the world by the
            // translation in Draw.
            this.emitter = new ParticleBoxToBox(
                defaultDescription,
                -new Vector3(GameConstants.HalfBlockSize),
                new Vector3(GameConstants.HalfBlockSize),
                -new Vector3(GameConstants.BlockSize * 1.4f),
                new Vector3(GameConstants.BlockSize * 1.4f)
            );
        }

        public override void DisposeEmitters()
        {
            this.emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // The last argument is 0 while the spot is fading out and 1 otherwise.
            this.emitter.Update(deltaSecs, 1.0f, 1.0f, this.Position, (FadingOut ? 0.0f : 1.0f));
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
			// Update passes this.Position, while Draw translates by parent.Center read each frame,
			// so the drawn effect follows a moving parent.
			this.emitter.Draw(
                Matrix.CreateTranslation(parent.Center),
                Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero,
                color, 1.0f,
                Vector3.Zero, Vector3.Zero,
                1.0f, 1.0f);
        }
    }
}
