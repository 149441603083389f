/*
 * Drives a small tinted puff at a fixed point. Each instance builds its own sprayer description,
 * so the colours passed to the constructor can tint it. Update steps the sprayer, Draw renders it
 * with Force-scaled values, and DisposeEmitters releases it. Once FadingOut is set, Update passes
 * zero in place of Force.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleMiniExplosion : ParticleSpot
    {
        #region Fields

        private readonly BoundingBox bBox;  
        /// <summary>
        /// Kept per instance rather than static because its colours depend on constructor
        /// arguments.
        /// </summary>
        private readonly ParticleSprayerDescription description;
        private ParticleSprayer emitter;

        #endregion

        #region Properties

        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.AlphaBlend; }
        }

        public override BoundingBox BoundingBox
        {
            get { return bBox; }
        }

        #endregion

        static ParticleMiniExplosion()
        {
        }

        public ParticleMiniExplosion(Vector3 position, float force, uint zones, Vector3 pStartColor, Vector3 pEndColor)
            : base(position, force, zones)
        {
            // Compared with the block explosion, particles spawn in half the area (±0.0625) and
            // move slower, from 0.8–1 rising to 2–3.5. They live only 0.15–0.25 seconds, stay
            // smaller, and get a random start rotation of ±0.3 with a spin of ±0.25.
            description = new ParticleSprayerDescription("particles\\smoke01");
            description.AreaMin = new Vector3(-0.0625f);
            description.AreaMax = new Vector3(0.0625f);
            description.ParticleMinMoveDir = new Vector3(-0.7f, -0.7f, -0.7f);
            description.ParticleMaxMoveDir = new Vector3(0.7f, 0.7f, 0.7f);
            description.ParticleMinStartVelocity = 0.8f;
            description.ParticleMaxStartVelocity = 1f;
            description.ParticleMinEndVelocity = 2f;
            description.ParticleMaxEndVelocity = 3.5f;
            description.ParticleMinLifeTime = 0.15f;
            description.ParticleMaxLifeTime = 0.25f;
            description.UseAlpha = true;
            description.ProgressionPower = 1.2f;
            description.ParticleMinStartSize = 0.07f;
            description.ParticleMaxStartSize = 0.2f;
            description.ParticleMinEndSize = 0.15f;
            description.ParticleMaxEndSize = 0.35f;
            description.ParticleMinStartColor = new Vector4(new Vector3(0.4f), 0.3f);
            description.ParticleMaxStartColor = new Vector4(new Vector3(0.6f), 0.4f);
            description.ParticleMinEndColor = new Vector4(new Vector3(0.6f), 0f);
            description.ParticleMaxEndColor = new Vector4(new Vector3(0.8f), 0f);
            description.ParticleMinStartRotation = -0.3f;
            description.ParticleMaxStartRotation = 0.3f;
            description.ParticleMinRotateSpeed = -0.25f;
            description.ParticleMaxRotateSpeed = 0.25f;
            description.ParticlesPerSecond = 200;
            description.ParticleFixation = 1;

            // Start and end colours are multiplied per channel by the given tints. For pStartColor
            // (1, 0.5, 0), the start RGB ranges from (0.8, 0.4, 0) to (1, 0.5, 0) with alpha
            // 0.4–0.8, and end alpha is 0 at both bounds.
            description.ParticleMinStartColor = new Vector4(new Vector3(0.8f)*pStartColor, 0.4f);
            description.ParticleMaxStartColor = new Vector4(new Vector3(1f) * pStartColor, 0.8f);
            description.ParticleMinEndColor = new Vector4(new Vector3(0.8f) * pEndColor, 0f);
            description.ParticleMaxEndColor = new Vector4(new Vector3(1f) * pEndColor, 0f);

            emitter = new ParticleSprayer(description, "Particle_Smooth");

            // Same footprint as the block explosion: ±2 in X and Z, and 0 to 4.5 above Position in
            // Y.
            this.bBox = new BoundingBox(this.Position + new Vector3(-2.000f, 0.000f, -2.000f), this.Position + new Vector3(2.000f, 4.500f, 2.000f));

         
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            emitter.Update(deltaSecs, 1, 1, Position, FadingOut ? 0 : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // Force 0.5 gives a colour of 0.825 per channel and factors of 0.7 and 0.65.
            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, new Vector3(1-Force*0.35f), 0.4f + Force * 0.6f, Vector3.Zero, Vector3.Zero, 1.0f, 0.3f + Force*0.7f);

        }
    }
}
