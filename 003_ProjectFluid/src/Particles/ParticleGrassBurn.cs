/*
 * Draws a burning-grass fire from up to three particle sprayers: large flames, smaller flames and
 * sparks. All instances share three static sprayer descriptions built once in the static
 * constructor, and each instance makes its own sprayers from them. PcQualityLevel 0 runs only the
 * first sprayer, level 1 runs the first two, and higher levels run all three; Update and Draw use
 * the same gates. While FadingOut, every sprayer is updated with zero force.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ProjectFluid.Particles
{
    public class ParticleGrassBurn : ParticleSpot
    {
        /// <summary>
        /// Fixed at construction, 2 by 1 by 2 units around Position, and not moved afterwards.
        /// </summary>
        private readonly BoundingBox bBox;
        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.Additive; } }
        public override BoundingBox BoundingBox { get { return bBox; } }

        private ParticleSprayer emitter1;
        private ParticleSprayer emitter2;
        private ParticleSprayer emitter3;

        /// <summary>
        /// Shared, read-only presets; the sprayers created in the constructor take them as their
        /// descriptions.
        /// </summary>
        private static readonly ParticleSprayerDescription defaultDescription1;
        private static readonly ParticleSprayerDescription defaultDescription3;
        private static readonly ParticleSprayerDescription defaultDescription2;
        /// <summary>
        /// Runs once per type, before the first instance is built, so the descriptions are ready
        /// for the constructor.
        /// </summary>
        static ParticleGrassBurn()
        {
            defaultDescription1 = new ParticleSprayerDescription("particles\\fire04");
            // Spawn area is 1 unit wide in X and Z, centred on the spot, and 0.1 units tall.
            defaultDescription1.AreaMin =
                new Vector3(-0.5f, 0, -0.5f);
            defaultDescription1.AreaMax =
                new Vector3(+0.5f, 0.1f, +0.5f);
            // Directions lean upward, with Y from 0.8 to 1.0 and X and Z between -0.3 and 0.3.
            defaultDescription1.ParticleMinMoveDir =
                new Vector3(-0.3f, 0.8f, -0.3f);
            defaultDescription1.ParticleMaxMoveDir =
                new Vector3(+0.3f, 1.0f, +0.3f);
            // Start velocity is 0 and end velocity is 3 to 3.7.
            defaultDescription1.ParticleMinStartVelocity = 0.0f;
            defaultDescription1.ParticleMaxStartVelocity = 0.0f;
            defaultDescription1.ParticleMinEndVelocity = 3f;
            defaultDescription1.ParticleMaxEndVelocity = 3.7f;
            defaultDescription1.UseAlpha = false;
            defaultDescription1.ProgressionPower = 1.3f;
            // Flames grow from 0.5 to 0.7 at the start to 0.8 to 1.0 at the end.
            defaultDescription1.ParticleMinStartSize = 0.5f;
            defaultDescription1.ParticleMaxStartSize = 0.7f;
            defaultDescription1.ParticleMinEndSize = 0.8f;
            defaultDescription1.ParticleMaxEndSize = 1f;
            // Orange colours whose alpha goes from 0.9 to 1.0 at the start down to 0 at the end.
            defaultDescription1.ParticleMinStartColor =
                new Vector4(new Vector3(0.8f, 0.3f, 0.0f), 0.9f);
            defaultDescription1.ParticleMaxStartColor =
                new Vector4(new Vector3(1.0f, 0.4f, 0.0f), 1.0f);
            defaultDescription1.ParticleMinEndColor =
                new Vector4(new Vector3(0.9f, 0.4f, 0.0f), 0.0f);
            defaultDescription1.ParticleMaxEndColor =
                new Vector4(new Vector3(1.0f, 0.5f, 0.0f), 0.0f);
            // Lifetimes of 1.2 to 1.5 seconds at 25 particles per second, with start rotation
            // within ±0.3 and rotate speed within ±0.25.
            defaultDescription1.ParticleMinLifeTime = 1.2f;
            defaultDescription1.ParticleMaxLifeTime = 1.5f;
            defaultDescription1.ParticlesPerSecond = 25;
            defaultDescription1.ParticleMinStartRotation = -0.3f;
            defaultDescription1.ParticleMaxStartRotation = 0.3f;
            defaultDescription1.ParticleMinRotateSpeed = -0.25f;
            defaultDescription1.ParticleMaxRotateSpeed = 0.25f;

            defaultDescription1.ParticleFixation = 0f;


            // Second layer: same area, directions and velocities as the first, but with smaller
            // and dimmer flames.
            defaultDescription2 = new ParticleSprayerDescription("particles\\fire01");
            defaultDescription2.AreaMin =
                new Vector3(-0.5f, 0, -0.5f);
            defaultDescription2.AreaMax =
                new Vector3(+0.5f, 0.1f, +0.5f);
            defaultDescription2.ParticleMinMoveDir =
                new Vector3(-0.3f, 0.8f, -0.3f);
            defaultDescription2.ParticleMaxMoveDir =
                new Vector3(+0.3f, 1.0f, +0.3f);
            defaultDescription2.ParticleMinStartVelocity = 0.0f;
            defaultDescription2.ParticleMaxStartVelocity = 0.0f;
            defaultDescription2.ParticleMinEndVelocity = 3f;
            defaultDescription2.ParticleMaxEndVelocity = 3.7f;
            defaultDescription2.UseAlpha = false;
            // Progression power is 1.1 here, against 1.3 for the first layer.
            defaultDescription2.ProgressionPower = 1.1f;
            // Sizes go from 0.2 to 0.5 at the start to 0.4 to 0.7 at the end, with start colours
            // darker than the first layer's.
            defaultDescription2.ParticleMinStartSize = 0.2f;
            defaultDescription2.ParticleMaxStartSize = 0.5f;
            defaultDescription2.ParticleMinEndSize = 0.4f;
            defaultDescription2.ParticleMaxEndSize = 0.7f;
            defaultDescription2.ParticleMinStartColor =
                new Vector4(new Vector3(0.6f, 0.3f, 0.0f), 0.8f);
            defaultDescription2.ParticleMaxStartColor =
                new Vector4(new Vector3(0.7f, 0.4f, 0.0f), 1.0f);
            defaultDescription2.ParticleMinEndColor =
                new Vector4(new Vector3(0.8f, 0.4f, 0.0f), 0.0f);
            defaultDescription2.ParticleMaxEndColor =
                new Vector4(new Vector3(0.9f, 0.5f, 0.0f), 0.0f);
            // Shorter lifetimes of 0.9 to 1.4 seconds and a lower rate of 13 particles per second.
            defaultDescription2.ParticleMinLifeTime = 0.9f;
            defaultDescription2.ParticleMaxLifeTime = 1.4f;
            defaultDescription2.ParticlesPerSecond = 13;
            defaultDescription2.ParticleMinStartRotation = -0.3f;
            defaultDescription2.ParticleMaxStartRotation = 0.3f;
            defaultDescription2.ParticleMinRotateSpeed = -0.25f;
            defaultDescription2.ParticleMaxRotateSpeed = 0.25f;
            defaultDescription2.ParticleFixation = 0f;


            // Spark layer, drawn only at quality levels above 1.
            defaultDescription3 = new ParticleSprayerDescription("particles\\spark01");
            defaultDescription3.AreaMin =
                new Vector3(-0.5f, 0, -0.5f);
            defaultDescription3.AreaMax =
                new Vector3(+0.5f, 0.1f, +0.5f);
            // X and Z spread is ±1, wider than the flames' ±0.3, so sparks fan out more.
            defaultDescription3.ParticleMinMoveDir =
                new Vector3(-1f, 0.8f, -1f);
            defaultDescription3.ParticleMaxMoveDir =
                new Vector3(+1f, 1.0f, +1f);
            defaultDescription3.ParticleMinStartVelocity = 0.0f;
            defaultDescription3.ParticleMaxStartVelocity = 0.0f;
            // Faster end velocity than the flames, 3.5 to 5.5.
            defaultDescription3.ParticleMinEndVelocity = 3.5f;
            defaultDescription3.ParticleMaxEndVelocity = 5.5f;
            defaultDescription3.UseAlpha = false;
            defaultDescription3.ProgressionPower = 1.0f;
            // Tiny particles from 0.06 to 0.18, with progression power 1.0.
            defaultDescription3.ParticleMinStartSize = 0.06f;
            defaultDescription3.ParticleMaxStartSize = 0.12f;
            defaultDescription3.ParticleMinEndSize = 0.12f;
            defaultDescription3.ParticleMaxEndSize = 0.18f;
            defaultDescription3.ParticleMinStartColor =
                new Vector4(new Vector3(0.8f, 0.3f, 0.0f), 0.9f);
            defaultDescription3.ParticleMaxStartColor =
                new Vector4(new Vector3(1.0f, 0.5f, 0.0f), 1.0f);
            defaultDescription3.ParticleMinEndColor =
                new Vector4(new Vector3(0.9f, 0.4f, 0.0f), 0.0f);
            defaultDescription3.ParticleMaxEndColor =
                new Vector4(new Vector3(1.0f, 0.6f, 0.0f), 0.0f);
            // Lifetimes of 1.2 to 1.7 seconds at 17 particles per second.
            defaultDescription3.ParticleMinLifeTime = 1.2f;
            defaultDescription3.ParticleMaxLifeTime = 1.7f;
            defaultDescription3.ParticlesPerSecond = 17;
            // Start rotation and rotate speed are all 0, so sparks never rotate.
            defaultDescription3.ParticleMinStartRotation = 0f;
            defaultDescription3.ParticleMaxStartRotation = 0f;
            defaultDescription3.ParticleMinRotateSpeed = 0f;
            defaultDescription3.ParticleMaxRotateSpeed = 0f;
            defaultDescription3.ParticleFixation = 0f;
        }

        public ParticleGrassBurn(Vector3 position, float force, uint zones)
            : base(position, force, zones)
        {
            // All three sprayers are created whatever the quality level, so DisposeEmitters can
            // dispose each one unconditionally.
            emitter1 = new ParticleSprayer(defaultDescription1, "Particle");
            emitter2 = new ParticleSprayer(defaultDescription2, "Particle");
            emitter3 = new ParticleSprayer(defaultDescription3, "Particle");
            // The box spans -1 to +1 in X and Z and 0 to 1 in Y around Position.
            bBox = new BoundingBox(Position + new Vector3(-1, 0, -1), Position + new Vector3(1, 1, 1));
        }

        public override void DisposeEmitters()
        {
            emitter1.Dispose();
            emitter2.Dispose();
            emitter3.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Force is passed as zero while fading out; otherwise the spot's own Force is used.
            emitter1.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0f : Force, Matrix.Identity);
            // Quality 0 updates the first sprayer only, and quality 1 the first two.
            if (GameManager.PcQualityLevel == 0) return;
            emitter2.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0f : Force, Matrix.Identity);
            if (GameManager.PcQualityLevel == 1) return;
            emitter3.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0f : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // The penultimate argument runs from 0.5 at Force 0 to 1.0 at Force 1; e.g. Force 0.4
            // gives 0.7.
            emitter1.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f * Force, 1.0f);
            // Same quality gates as Update, so only sprayers that are being updated get drawn.
            if (GameManager.PcQualityLevel == 0) return;
            emitter2.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f * Force, 1.0f);
            if (GameManager.PcQualityLevel == 1) return;
            emitter3.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f * Force, 1.0f);
        }
    }
}
