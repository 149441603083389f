/*
 * Draws particles that start in a box a little larger than a block and converge on its centre. A
 * ParticleBoxToBox emitter holds them. Update turns the spot's Force into an emission strength,
 * and Draw scales size and alpha with Force. FadingOut stops new particles while the living ones
 * finish their path.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// Block particles drawn together into the build block, with strength rising with Force.
    /// </summary>
    public class ParticleBuildBlockImplosion : ParticleSpot
    {
        /// <summary>
        /// One description is shared by every instance, so changing its fields affects all
        /// implosions.
        /// </summary>
        private static readonly ParticleBoxToBoxDescription defaultDescription;

        static ParticleBuildBlockImplosion()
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
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1.0f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0.0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0.0f);
            defaultDescription.ParticlesPerSecond = 1000;
            defaultDescription.ParticleFixation = 1.0f;
        }

        private ParticleBoxToBox emitter;
        private readonly Entity parent;
        private readonly Vector3 color;

        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            get { return new BoundingBox(parent.Center - new Vector3(GameConstants.BlockSize), parent.Center + new Vector3(GameConstants.BlockSize)); }
        }

        public ParticleBuildBlockImplosion(Vector3 color, MagicBuildBlockEntity parent, uint zones) : base(parent.Center, 1.0f, zones)
        {
            this.color = color;
            this.parent = parent;
            // The source box reaches 1.25 half-blocks from the centre on each axis, so particles
            // start a quarter beyond the block's faces. The target box is the single point zero,
            // so every particle ends at startTranslation.
            this.emitter = new ParticleBoxToBox(defaultDescription,
                -new Vector3(GameConstants.HalfBlockSize * 1.25f), new Vector3(GameConstants.HalfBlockSize * 1.25f),
                Vector3.Zero, Vector3.Zero);
        }

        public override void DisposeEmitters()
        {
            this.emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Forces up to 0.3 emit nothing, and above that (Force - 0.3) / 0.7 maps 0.3..1 onto
            // 0..1. Force 0.65 gives 0.5, or 500 particles per second at this description's rate
            // of 1000.
            this.emitter.Update(deltaSecs, 1.0f, 1.0f, this.Position, FadingOut ? 0.0f : (Force > 0.3f ? (Force - 0.3f) / 0.7f : 0.0f));
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // Size and alpha factors run from 0.4 at Force 0 to 1.0 at Force 1; Force 0.5 gives
            // 0.7.
            this.emitter.Draw(
                Matrix.CreateTranslation(parent.Center),
                Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero,
                color, 1.0f,
                Vector3.Zero, Vector3.Zero,
                0.4f + 0.6f * Force, 0.4f + 0.6f * Force);
        }
    }
}
