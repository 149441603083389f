/*
 * Produces a small, rising cloud of fading smoke particles at a fixed position, scaled by the
 * spot's Force. All instances share one sprayer description, built once in the static constructor.
 * Each instance wraps its own ParticleSprayer: Update advances it, Draw renders it with
 * Force-scaled intensity, and DisposeEmitters releases it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Particles;

namespace ProjectFluid.Particles
{
    public class ParticleDustSpot : ParticleSpot
    {
        private static readonly ParticleSprayerDescription defaultDescription;
        private ParticleSprayer emitter;

        public override ParticleSpot.ParticleDrawOrder DrawOrder { get { return ParticleSpot.ParticleDrawOrder.AlphaBlend; } }

        /// <summary>
        /// Particles start motionless and speed up to 0.7–0.9 along directions whose Y component is
        /// 0.5–1. Their alpha falls to 0 by the end color, so each puff rises and vanishes.
        /// </summary>
        static ParticleDustSpot()
        {
            defaultDescription = new ParticleSprayerDescription("particles\\smoke02");
            defaultDescription.AreaMin = Vector3.One * -0.1f;
            defaultDescription.AreaMax = Vector3.One * 0.1f;
            defaultDescription.ParticleMinMoveDir = new Vector3(-1, 0.5f, -1);
            defaultDescription.ParticleMaxMoveDir = new Vector3(1, 1, 1);
            defaultDescription.ParticleMinStartVelocity = 0.0f;
            defaultDescription.ParticleMaxStartVelocity = 0.0f;
            defaultDescription.ParticleMinEndVelocity = 0.7f;
            defaultDescription.ParticleMaxEndVelocity = 0.9f;
            defaultDescription.UseAlpha = true;
            defaultDescription.ProgressionPower = 0.7f;
            defaultDescription.ParticleMinStartSize = 0.35f;
            defaultDescription.ParticleMaxStartSize = 0.55f;
            defaultDescription.ParticleMinEndSize = 0.55f;
            defaultDescription.ParticleMaxEndSize = 0.7f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f), 0.2f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.7f), 0.4f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.4f), 0);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.7f), 0);
            defaultDescription.ParticleMinLifeTime = 0.7f;
            defaultDescription.ParticleMaxLifeTime = 1.0f;

            // The spawn rate depends on the quality level: 9 per second at level 2, 5 at level 1,
            // and 12 for any other level. It is fixed once, when the static constructor runs, so a
            // later quality change does not affect it.
            defaultDescription.ParticlesPerSecond = 12;
            if (GameManager.PCQualityLevel == 2)
                defaultDescription.ParticlesPerSecond = 9;
            else if (GameManager.PCQualityLevel == 1)
                defaultDescription.ParticlesPerSecond = 5;

            defaultDescription.ParticleFixation = 0f;
        }

        public ParticleDustSpot(Vector3 position, float force, uint zones)
            : base(position, force, zones)
        {
            emitter = new ParticleSprayer(defaultDescription, "Particle");
        }

        public override BoundingBox BoundingBox
        {
            get
            {
                // The spawn area is widened by 0.8 on every axis to cover drifting particles. At
                // the origin, the box spans -0.9 to 0.9.
                return new BoundingBox(Position + defaultDescription.AreaMin - new Vector3(0.8f), Position + defaultDescription.AreaMax + new Vector3(0.8f));
            }
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Intensity is 0 while fading out or at zero Force, and between 0.7 and 1.0 otherwise;
            // Force 0.5 gives 0.85.
            float intFactor = FadingOut || Force == 0 ? 0 : 0.7f + 0.3f * Force;
            emitter.Update(deltaSecs, 1, 1, Position, intFactor, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // Both override values grow linearly with Force: Force 0 gives (0.6, 0.5) and Force 1
            // gives (1, 1). The scalar argument runs from 0.3 to 1 in the same way.
            Vector2 overrideIntensity = new Vector2(0.6f + 0.4f * Force, 0.5f + 0.5f * Force);

            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 0.3f + 0.7f * Force, Vector3.Zero, Vector3.Zero, overrideIntensity.X, overrideIntensity.Y);
        }
    }
}
