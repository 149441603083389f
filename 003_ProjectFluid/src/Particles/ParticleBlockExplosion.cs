/*
 * Drives a smoke burst at a fixed point: one sprayer, built from a description shared by all
 * instances, is stepped by Update and rendered by Draw with values scaled by the instance's Force,
 * and DisposeEmitters releases it. Once FadingOut is set, Update passes zero in place of Force.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleBlockExplosion : ParticleSpot
    {
        #region Fields

        private readonly BoundingBox bBox;  
        /// <summary>
        /// Built once in the static constructor and handed to each instance's sprayer, so every
        /// block explosion starts from the same settings.
        /// </summary>
        private static readonly ParticleSprayerDescription defaultDescription;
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

        #region Constructor


        static ParticleBlockExplosion()
        {
            // Particles spawn within ±0.125 of the origin and move in directions up to ±0.7 per
            // axis. Over a 0.4 to 0.6 second life they speed up from 2–3 to 5–6 and grow from
            // 0.2–0.5 to 0.7–1.2. End alpha is 0 at both colour bounds.
            defaultDescription = new ParticleSprayerDescription("particles\\smoke01");
            defaultDescription.AreaMin = new Vector3(-0.125f);
            defaultDescription.AreaMax = new Vector3(0.125f);
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.7f, -0.7f, -0.7f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.7f, 0.7f, 0.7f);
            defaultDescription.ParticleMinStartVelocity = 2f;
            defaultDescription.ParticleMaxStartVelocity = 3f;
            defaultDescription.ParticleMinEndVelocity = 5f;
            defaultDescription.ParticleMaxEndVelocity = 6f;
            defaultDescription.ParticleMinLifeTime = 0.4f;
            defaultDescription.ParticleMaxLifeTime = 0.6f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1.2f;
            defaultDescription.ParticleMinStartSize = 0.2f;
            defaultDescription.ParticleMaxStartSize = 0.5f;
            defaultDescription.ParticleMinEndSize = 0.7f;
            defaultDescription.ParticleMaxEndSize = 1.2f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.4f), 0.6f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(0.6f), 0.9f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.6f), 0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(0.8f), 0f);
            defaultDescription.ParticlesPerSecond = 300;
            defaultDescription.ParticleFixation = 1;
        }

        public ParticleBlockExplosion(Vector3 position, float force, uint zones)
            : base(position, force, zones)
        {

            emitter = new ParticleSprayer(defaultDescription, "Particle_Smooth");

            // The box spans 2 units either side of Position in X and Z, and runs from Position up
            // to 4.5 units above it in Y.
            this.bBox = new BoundingBox(this.Position + new Vector3(-2.000f, 0.000f, -2.000f), this.Position + new Vector3(2.000f, 4.500f, 2.000f));

         
        }
        #endregion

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
            // With Force 1 this passes a colour of 0.65 per channel and factors of 1.0 and 1.0;
            // with Force 0 it passes 1.0, 0.4 and 0.3.
            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, new Vector3(1-Force*0.35f), 0.4f + Force * 0.6f, Vector3.Zero, Vector3.Zero, 1.0f, 0.3f + Force*0.7f);

        }
    }
}
