/*
 * An additive burst of small block sprites from a one-block box, tinted with a given colour. As in
 * the eruption effect, a static description is shared by all instances. Each instance owns a
 * ParticleBox emitter, which Update advances with the spot's position and fade state, Draw renders
 * at the parent's centre, and DisposeEmitters releases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleBuildBlockExplosion : ParticleSpot
    {
        private static readonly ParticleSprayerDescription defaultDescription;

        static ParticleBuildBlockExplosion()
        {
            // Particles start at rest and reach an end velocity of 5 to 5.5, along directions
            // within ±0.7 per axis. With lifetimes of 0.2 to 0.24 s the burst is very short. End
            // alpha is 0.5 to 0.6 rather than 0, so particles stay partly visible to the end of
            // their life.
            defaultDescription = new ParticleSprayerDescription("particles\\block");
            defaultDescription.AreaMin = -new Vector3(GameConstants.HalfBlockSize);
            defaultDescription.AreaMax = new Vector3(GameConstants.HalfBlockSize);
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.7f, -0.7f, -0.7f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.7f, 0.7f, 0.7f);
            defaultDescription.ParticleMinStartVelocity = 0;
            defaultDescription.ParticleMaxStartVelocity = 0;
            defaultDescription.ParticleMinEndVelocity = 5;
            defaultDescription.ParticleMaxEndVelocity = 5.5f;
            defaultDescription.ParticleMinLifeTime = 0.2f;
            defaultDescription.ParticleMaxLifeTime = 0.24f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1.2f;
            defaultDescription.ParticleMinStartSize = .15f;
            defaultDescription.ParticleMaxStartSize = .22f;
            defaultDescription.ParticleMinEndSize = .2f;
            defaultDescription.ParticleMaxEndSize = .3f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f, 0.4f, 0.4f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 1.0f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f, 0.6f, 0.6f), 0.5f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.8f, 0.8f), 0.6f);
            defaultDescription.ParticlesPerSecond = 600;
            defaultDescription.ParticleFixation = 1.0f;
        }

        private ParticleBox emitter;
        private readonly Entity parent;

        private readonly Vector3 color;

        // accessors
        
        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            // The bounds reach one full block around the centre, twice the half-block spawn area,
            // which leaves room for the outward motion.
            get { return new BoundingBox(parent.Center - new Vector3(GameConstants.BlockSize), parent.Center + new Vector3(GameConstants.BlockSize)); }
        }

        public ParticleBuildBlockExplosion(Vector3 color, Entity parent, uint zones)
            : base(parent.Center, 1.0f, zones)
        {
            this.color = color;
            this.parent = parent;
            this.emitter = new ParticleBox(defaultDescription, "Particle_Smooth");
        }

        public override void DisposeEmitters()
        {
            this.emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Same fade rule as the eruption, where 0 means fading out. This emitter's Update also
            // takes a matrix, given as identity.
            this.emitter.Update(deltaSecs, 1.0f, 1.0f, this.Position, (FadingOut ? 0.0f : 1.0f), Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // The translation uses parent.Center each frame, so the burst stays on the parent as
            // it moves.
            this.emitter.Draw(
                Matrix.CreateTranslation(parent.Center),
                Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero,
                color, 1.0f,
                Vector3.Zero, Vector3.Zero,
                1.0f, 1.0f);
        }
    }
}
