/*
 * Renders a steam plume at a spot's position by running two smoke sprayers side by side: a small,
 * short-lived, faster layer and a larger, slower, longer-lived layer. The two sprayer settings are
 * built once in the static constructor, and every instance hands those same description objects to
 * its own pair of sprayers. Update drives both sprayers each frame from Position and Force,
 * zeroing the force while the spot fades out. Draw renders both with the same matrices, and
 * DisposeEmitters must release both sprayers once the spot is done.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    public class ParticleSteamSpot : ParticleSpot
    {
        /// <summary>
        /// Settings for the inner layer: small particles that live 1.1 seconds, spawn 15 per second
        /// and speed up to 3–5 units per second.
        /// </summary>
        private static readonly ParticleSprayerDescription defaultDescription1;

        /// <summary>
        /// Settings for the outer layer: larger particles that live 2–3 seconds, spawn 6 per second
        /// and reach only 2–3 units per second.
        /// </summary>
        private static readonly ParticleSprayerDescription defaultDescription2;

        private ParticleSprayer emitter1;
        private ParticleSprayer emitter2;

        public override ParticleDrawOrder DrawOrder
        {
            get
            {
                return ParticleDrawOrder.AlphaBlend;
            }
        }

        /// <summary>
        /// Box 3 units wide and deep and 4 tall, with the plume's base at Position; for Position
        /// (10, 0, 5) it spans (8.5, 0, 3.5) to (11.5, 4, 6.5).
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                return new BoundingBox(
                    Position + new Vector3(-1.5f, 0.0f, -1.5f),
                    Position + new Vector3(1.5f, 4.0f, 1.5f));
            }
        }

        static ParticleSteamSpot()
        {
            defaultDescription1 = new ParticleSprayerDescription("particles\\smoke01");

            defaultDescription1.AreaMin = Vector3.One * -0.1f;
            defaultDescription1.AreaMax = Vector3.One * 0.1f;
            // The y range of 0.7 to 1 stays positive while x and z span -1 to 1, so particles rise
            // and spread sideways.
            defaultDescription1.ParticleMinMoveDir = new Vector3(-1.0f, 0.7f, -1.0f);
            defaultDescription1.ParticleMaxMoveDir = new Vector3(1.0f, 1.0f, 1.0f);
            // A start velocity of zero with a positive end velocity makes particles begin at rest
            // and accelerate over their lifetime.
            defaultDescription1.ParticleMinStartVelocity = 0.0f;
            defaultDescription1.ParticleMaxStartVelocity = 0.0f;
            defaultDescription1.ParticleMinEndVelocity = 3.0f;
            defaultDescription1.ParticleMaxEndVelocity = 5.0f;
            defaultDescription1.UseAlpha = true;
            defaultDescription1.ProgressionPower = 1.2f;
            defaultDescription1.ParticleMinStartSize = 0.3f;
            defaultDescription1.ParticleMaxStartSize = 0.5f;
            defaultDescription1.ParticleMinEndSize = 1.7f;
            defaultDescription1.ParticleMaxEndSize = 2.3f;
            // White particles whose alpha goes from about 0.5 down to 0, so each puff fades out
            // completely by the end of its life.
            defaultDescription1.ParticleMinStartColor = new Vector4(Vector3.One, 0.5f);
            defaultDescription1.ParticleMaxStartColor = new Vector4(Vector3.One, 0.6f);
            defaultDescription1.ParticleMinEndColor = new Vector4(Vector3.One, 0.0f);
            defaultDescription1.ParticleMaxEndColor = new Vector4(Vector3.One, 0.0f);
            defaultDescription1.ParticleMinLifeTime = 1.1f;
            defaultDescription1.ParticleMaxLifeTime = 1.1f;
            defaultDescription1.ParticlesPerSecond = 15;

            defaultDescription2 = new ParticleSprayerDescription("particles\\smoke01");

            defaultDescription2.AreaMin = Vector3.One * -0.1f;
            defaultDescription2.AreaMax = Vector3.One * 0.1f;
            // This lower y minimum of 0.6 lets the outer layer spread a little wider than the
            // inner one.
            defaultDescription2.ParticleMinMoveDir = new Vector3(-1.0f, 0.6f, -1.0f);
            defaultDescription2.ParticleMaxMoveDir = new Vector3(1.0f, 1.0f, 1.0f);
            defaultDescription2.ParticleMinStartVelocity = 0.0f;
            defaultDescription2.ParticleMaxStartVelocity = 0.0f;
            defaultDescription2.ParticleMinEndVelocity = 2.0f;
            defaultDescription2.ParticleMaxEndVelocity = 3.0f;
            defaultDescription2.UseAlpha = true;
            defaultDescription2.ProgressionPower = 1.0f;
            defaultDescription2.ParticleMinStartSize = 0.7f;
            defaultDescription2.ParticleMaxStartSize = 1.2f;
            defaultDescription2.ParticleMinEndSize = 2.0f;
            defaultDescription2.ParticleMaxEndSize = 2.8f;
            defaultDescription2.ParticleMinStartColor = new Vector4(Vector3.One, 0.4f);
            defaultDescription2.ParticleMaxStartColor = new Vector4(Vector3.One, 0.6f);
            defaultDescription2.ParticleMinEndColor = new Vector4(Vector3.One, 0.0f);
            defaultDescription2.ParticleMaxEndColor = new Vector4(Vector3.One, 0.0f);
            defaultDescription2.ParticleMinLifeTime = 2.0f;
            defaultDescription2.ParticleMaxLifeTime = 3.0f;
            defaultDescription2.ParticlesPerSecond = 6;
        }

        public ParticleSteamSpot(Vector3 position, float force, uint zones)
            : base(position, force, zones)
        {
            // Each instance gets its own sprayers, although they share the static descriptions.
            emitter1 = new ParticleSprayer(defaultDescription1, "Particle");
            emitter2 = new ParticleSprayer(defaultDescription2, "Particle");
        }

        public override void DisposeEmitters()
        {
            // Both sprayers must be disposed, and the spot should not be updated or drawn
            // afterwards.
            emitter1.Dispose();
            emitter2.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // The inner layer gets Force as its fifth argument and the outer layer gets its square
            // root; with Force 4 they get 4 and 2, with Force 0.25 they get 0.25 and 0.5. While
            // FadingOut is set, both get 0.
            emitter1.Update(deltaSecs, 1.0f, 1f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);
            emitter2.Update(deltaSecs, 1.0f, 1f, Position, FadingOut ? 0.0f : (float)Math.Sqrt(Force), Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // Draw passes Force unchanged to both sprayers, without the square root used in Update
            // or the FadingOut check.
            emitter1.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 1.0f, 1.0f);
            emitter2.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 1.0f, 1.0f);
        }
    }
}
