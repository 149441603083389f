/*
 * Builds an acid-sphere effect from two sphere emitters that share one description, prepared once
 * for the whole type. The static constructor sets the particle look, and the instance constructor
 * creates the two emitters. Each frame, Update copies the current Radius into both emitters before
 * they emit, and Draw renders both in the refractive pass. DisposeEmitters releases both emitters.
 */
using Jitter;
using Jitter.LinearMath;
using Jitter.Collision;
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleAcidSphere : ParticleSpot
    {
        /// <summary>
        /// Every instance shares this description and the static constructor fills it once, so each
        /// acid sphere emits the same small yellow-green particles that start still, speed up to
        /// 0.2–0.3 and fade to zero alpha.
        /// </summary>
        private static readonly ParticleSphereDescription defaultDescription;

        static ParticleAcidSphere()
        {
            defaultDescription = new ParticleSphereDescription("particles\\bubble");
            defaultDescription.ParticleMinMoveDir = new Vector3(-0.2f, 0.2f, -0.2f);
            defaultDescription.ParticleMaxMoveDir = new Vector3(0.2f, 0.2f, 0.2f);
            defaultDescription.ParticleMinStartVelocity = 0.0f;
            defaultDescription.ParticleMaxStartVelocity = 0.0f;
            defaultDescription.ParticleMinEndVelocity = 0.2f;
            defaultDescription.ParticleMaxEndVelocity = 0.3f;
            defaultDescription.UseAlpha = true;
            defaultDescription.ProgressionPower = 1.5f;
            defaultDescription.ParticleMinStartSize = 0.03f;
            defaultDescription.ParticleMaxStartSize = 0.035f;
            defaultDescription.ParticleMinEndSize = 0.035f;
            defaultDescription.ParticleMaxEndSize = 0.045f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(0.8f, 1.0f, 0.0f), 0.8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(1.0f, 1.0f, 0.0f), 1.0f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(0.8f, 1.0f, 0.0f), 0.0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(1.0f, 1.0f, 0.0f), 0.0f);
            defaultDescription.ParticleMinLifeTime = 0.37f;
            defaultDescription.ParticleMaxLifeTime = 0.45f;
            defaultDescription.ParticlesPerSecond = 100;
            // The quality level is read only once, when the type is first used, so later changes
            // do not alter the rate; level 2 gives 70 per second, level 1 gives 25, and any other
            // value keeps 100.
            if (GameManager.PCQualityLevel == 2) defaultDescription.ParticlesPerSecond = 70;
            else if (GameManager.PCQualityLevel == 1) defaultDescription.ParticlesPerSecond = 25;
            defaultDescription.ParticleMinStartRotation = 0.0f;
            defaultDescription.ParticleMaxStartRotation = 0.0f;
            defaultDescription.ParticleMinRotateSpeed = 0.0f;
            defaultDescription.ParticleMaxRotateSpeed = 0.0f;
            defaultDescription.ParticleFixation = 0.0f;
        }

        private ParticleSphere emitter1;
        private ParticleSphere emitter2;
        public float Radius;
        public Vector3 ColorFactor = Vector3.One;

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.Refractive; } }

        public ParticleAcidSphere(Vector3 position, float force, float radius, uint zones)
            : base(position, force, zones)
        {
            this.Radius = radius;

            // Both emitters take the same description and radius; they differ only in the boolean
            // argument.
            this.emitter1 = new ParticleSphere(defaultDescription, radius, false, Vector3.Up, 0.0f, "Particle_Smooth");
            this.emitter2 = new ParticleSphere(defaultDescription, radius, true, Vector3.Up, 0.0f, "Particle_Smooth");
        }

        public override void DisposeEmitters()
        {
            this.emitter1.Dispose();
            this.emitter2.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // Radius is a public field that callers may change between frames, so it is copied
            // into both emitters before each update.
            this.emitter1.Radius = this.Radius;
            this.emitter2.Radius = this.Radius;
            // Emission strength is Force scaled by Radius + 0.5 and drops to zero while fading
            // out; for example, Force 1 and Radius 0.5 give 1.0.
            this.emitter1.Update(deltaSecs, 1, 1, this.Position, (this.FadingOut ? 0 : this.Force) * (this.Radius + 0.5f), Matrix.Identity);
            this.emitter2.Update(deltaSecs, 1, 1, this.Position, (this.FadingOut ? 0 : this.Force) * (this.Radius + 0.5f), Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // The last argument grows with Force, from 0.7 at Force 0 to 1.0 at Force 1;
            // ColorFactor tints both emitters equally.
            this.emitter1.Draw(Matrix.Identity, this.Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, ColorFactor, 1.0f, Vector3.Zero, Vector3.Zero, 1.0f, 0.7f + 0.3f * this.Force);
            this.emitter2.Draw(Matrix.Identity, this.Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, ColorFactor, 1.0f, Vector3.Zero, Vector3.Zero, 1.0f, 0.7f + 0.3f * this.Force);
        }

        /// <summary>
        /// The box pads the radius by 0.3 on every axis, so Radius 1 at the origin gives corners at
        /// -1.3 and +1.3.
        /// </summary>
        public override BoundingBox BoundingBox { get { return new BoundingBox(Position - new Vector3(this.Radius + 0.3f), Position + new Vector3(this.Radius + 0.3f)); } }
    }
}
