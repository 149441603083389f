/*
 * Emits a dark smoke plume for a spot particle effect, using one sprayer built from a shared
 * static description. The static constructor fills that description once for all instances. Each
 * instance wraps it in its own ParticleSprayer and fixes a bounding box around its position.
 * Update passes the current force to the sprayer, or zero while fading out. Draw derives tint,
 * size and alpha arguments from the same force. DisposeEmitters releases the sprayer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleGrassSmoke : ParticleSpot
    {
        #region Fields

        /// <summary>
        /// Computed once in the constructor from Position. It spans 4 units in X and Z and 4.5
        /// units upward from the spot.
        /// </summary>
        private readonly BoundingBox bBox;

        private static readonly ParticleSprayerDescription defaultDescription;

        private ParticleSprayer emitter;

        #endregion
        #region Properties

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.AlphaBlend; } }

        public override BoundingBox BoundingBox
        {
            get { return bBox; }
        }
        #endregion

        static ParticleGrassSmoke()
        {
            defaultDescription = new ParticleSprayerDescription("particles\\smoke02");

            defaultDescription.AreaMin = new Vector3(-0.5f, 0, -0.5f);
            defaultDescription.AreaMax = new Vector3(0.5f, 0.1f, 0.5f);

            // Y direction is at least 0.8, while X and Z range over -1 to 1, so particles rise
            // with some sideways spread.
            defaultDescription.ParticleMinMoveDir = new Vector3(-1f, 0.8f, -1f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(1f, 1, 1f);

            // Particles start at rest and reach 3 to 4 units of speed over their life.
            defaultDescription.ParticleMinStartVelocity = 0f;
            defaultDescription.ParticleMaxStartVelocity = 0f;
            defaultDescription.ParticleMinEndVelocity = 3;
            defaultDescription.ParticleMaxEndVelocity = 4;

            defaultDescription.UseAlpha = true;
            defaultDescription.ProgressionPower = 0.9f;

            defaultDescription.ParticleMinStartSize = 0.5f;
            defaultDescription.ParticleMaxStartSize = 0.8f;
            defaultDescription.ParticleMinEndSize = 1f;
            defaultDescription.ParticleMaxEndSize = 1.4f;

            // Start colours are near-black greys that are almost fully opaque. End alpha is 0, so
            // each particle fades to invisible.
            defaultDescription.ParticleMinStartColor =
                new Vector4(new Vector3(0.1f), 0.95f);
            defaultDescription.ParticleMaxStartColor =
                new Vector4(new Vector3(0.15f), 1f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.15f), 0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.2f), 0f);

            defaultDescription.ParticleMinLifeTime = 1.6f;
            defaultDescription.ParticleMaxLifeTime = 2.1f;

            // At 12 per second with lifetimes of 1.6 to 2.1 seconds, about 19 to 25 particles are
            // alive at the full rate.
            defaultDescription.ParticlesPerSecond = 12;

            defaultDescription.ParticleMinStartRotation = 0;
            defaultDescription.ParticleMaxStartRotation = 0;
            defaultDescription.ParticleMinRotateSpeed = 0;
            defaultDescription.ParticleMaxRotateSpeed = 0;

            // Rotation is fully disabled: start angle and spin speed are zero at both ends of
            // their ranges.
            defaultDescription.ParticleFixation = 0;
        }

        #region Ctors

        public ParticleGrassSmoke(Vector3 position, float force, UInt32 zones)
            : base(position, force, zones)
        {
            emitter = new ParticleSprayer(defaultDescription, "Particle_Smooth");
            bBox = new BoundingBox(Position + new Vector3(-2, 0, -2), Position + new Vector3(2, 4.5f, 2));
        }

        #endregion

        #region Methods

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // While FadingOut is true, the sprayer gets a force of zero instead of Force.
            emitter.Update(deltaSecs, 1, 1, Position, FadingOut ? 0 : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // With Force 1, the three force-derived arguments are 0.65 per channel, 1.0 and 1.0.
            // With Force 0, they are 1.0, 0.4 and 0.3.
            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero,
                         new Vector3(1f - Force * 0.35f), 0.4f + Force * 0.6f, Vector3.Zero, Vector3.Zero, 1f, 0.3f + Force * 0.7f);
        }

        #endregion
    }
}
