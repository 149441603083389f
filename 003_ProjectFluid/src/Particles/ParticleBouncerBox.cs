/*
 * Spark-like particle effect tied to a single point, drawn additively from one ParticleBox
 * emitter. Every instance shares one static description built in the static constructor. Update
 * advances the emitter with the spot's Force, or with zero while the spot is fading out. Draw
 * renders it with two factors that depend on Force. DisposeEmitters releases the emitter.
 */
#region using

using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ProjectFluid.Particles
{
    public class ParticleBouncerBox : ParticleSpot
    {
        private readonly BoundingBox bBox;
        /// <summary>
        /// One description object is shared by all instances and passed to every emitter this class
        /// creates.
        /// </summary>
        private static readonly ParticleSprayerDescription defaultDescription1;

        /// <summary>
        /// Runs once before the first instance is created, so the description is complete before
        /// any constructor hands it to ParticleBox.
        /// </summary>
        static ParticleBouncerBox()
        {
            #region sprayer Description

            defaultDescription1 = new ParticleSprayerDescription("particles\\spark02");
            defaultDescription1.AreaMin = new Vector3(-0.5f, -0.5f, -0.5f);
            defaultDescription1.AreaMax = new Vector3(0.5f, 0.5f, 0.5f);
            defaultDescription1.ParticleMinMoveDir = new Vector3(0f);
            defaultDescription1.ParticleMaxMoveDir = new Vector3(0f);

            defaultDescription1.ParticleMinStartVelocity = 0f;
            defaultDescription1.ParticleMaxStartVelocity = 0f;
            defaultDescription1.ParticleMinEndVelocity = 4f;
            defaultDescription1.ParticleMaxEndVelocity = 5f;

            defaultDescription1.UseAlpha = false;
            defaultDescription1.ProgressionPower = 1.2f;

            defaultDescription1.ParticleMinStartSize = 0.12f;
            defaultDescription1.ParticleMaxStartSize = 0.2f;
            defaultDescription1.ParticleMinEndSize = 0.2f;
            defaultDescription1.ParticleMaxEndSize = 0.35f;

            defaultDescription1.ParticleMinStartColor = new Vector4(new Vector3(0.55f, 0.05f, 0f), 0.9f);
            defaultDescription1.ParticleMaxStartColor = new Vector4(new Vector3(0.7f, 0.05f, 0f), 1f);
            defaultDescription1.ParticleMinEndColor = new Vector4(new Vector3(0.65f, 0f, 0f), 0f);
            defaultDescription1.ParticleMaxEndColor = new Vector4(new Vector3(0.8f, 0.08f, 0f), 0f);

            // At 1000 particles per second and lifetimes of 0.2 to 0.28 seconds, steady emission
            // keeps roughly 200 to 280 particles alive at once.
            defaultDescription1.ParticleMinLifeTime = 0.2f;
            defaultDescription1.ParticleMaxLifeTime = 0.28f;
            defaultDescription1.ParticlesPerSecond = 1000;
            defaultDescription1.ParticleMinStartRotation = -0f;
            defaultDescription1.ParticleMaxStartRotation = 0f;
            defaultDescription1.ParticleMinRotateSpeed = -0f;
            defaultDescription1.ParticleMaxRotateSpeed = 0f;
            defaultDescription1.ParticleFixation = 0f;
           #endregion
        }

        private ParticleBox emitter1;
        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox
        {
            get { return bBox; }
        }

        public ParticleBouncerBox(Vector3 position, float force, uint zones) : base(position, force, zones)
        {
            emitter1 = new ParticleBox(defaultDescription1, "Particle");
            // The box reaches 0.7 out from Position on each axis, a little past the 0.5 spawn
            // area; a spot at (1,2,3) gets corners (0.3,1.3,2.3) and (1.7,2.7,3.7).
            bBox = new BoundingBox(Position - new Vector3(0.7f), Position + new Vector3(0.7f));
        }

        public override void DisposeEmitters()
        {
            emitter1.Dispose();
        }

        public override void Update(float deltaSecs)
        {

            // In this class, the only effect of FadingOut is that 0 is passed here in place of
            // Force.
            emitter1.Update(deltaSecs, 1.0f, 1.0f, Position, FadingOut ? 0.0f : Force, Matrix.Identity);

        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // The last two arguments rise linearly with Force: Force 0 gives 0.2 and 0.5, Force
            // 0.5 gives 0.6 and 0.75, and Force 1 gives 1.0 and 1.0.
            emitter1.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1f, Vector3.Zero, Vector3.Zero, 0.2f + 0.8f * Force, 0.5f + 0.5f * Force);
        }
    }
}
