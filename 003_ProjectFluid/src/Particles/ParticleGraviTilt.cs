/*
 * Renders an additive green particle effect for a GraviTiltEntity from six emitters: a
 * sphere-to-sphere emitter, a sphere emitter and four sprayers. The four sprayers share one
 * description and differ only by a quarter-turn about Y. The static constructor builds the shared
 * descriptions and the four rotations once for the type. Each Update spins the sphere emitter and
 * sprayers about Y; while the parent is tilting, it also passes them through the inverse
 * gravity-tilt matrix and the camera's XZ matrix before moving them to Position. Draw dims the
 * four sprayers to 0.8 while tilting.
 */
namespace ProjectFluid.Particles {
    using Microsoft.Xna.Framework;

    public class ParticleGraviTilt : ParticleSpot {
        private readonly BoundingBox bBox;

        private readonly GraviTiltEntity parent;

        /// <summary>
        /// Built once in the static constructor and passed to every instance's emitter1 and
        /// emitter2.
        /// </summary>
        private static readonly ParticleSphereToSphereDescription defaultDescription1;
        private static readonly ParticleSphereDescription defaultDescription2;

        /// <summary>
        /// Rotations about Y at 0°, 90°, 180° and 270°; applied to the sprayers' forward spray,
        /// they aim the four sprayers in four directions around the vertical.
        /// </summary>
        static ParticleGraviTilt() {
            transEmm2 = Matrix.Identity;
            transEmm3 = Matrix.CreateRotationY(MathHelper.PiOver2);
            transEmm4 = Matrix.CreateRotationY(MathHelper.Pi);
            transEmm5 = Matrix.CreateRotationY(MathHelper.PiOver2 * 3);
            transEmm2Tilt = Matrix.Identity;

            defaultDescription1 = new ParticleSphereToSphereDescription("particles\\spark02");
            defaultDescription1.ParticleMinLifeTime = 2.5f;
            defaultDescription1.ParticleMaxLifeTime = 3f;
            defaultDescription1.UseAlpha = false;
            defaultDescription1.ProgressionPower = 1f;
            defaultDescription1.ParticleMinStartSize = 0.06f;
            defaultDescription1.ParticleMaxStartSize = 0.07f;
            defaultDescription1.ParticleMinEndSize = 0.08f;
            defaultDescription1.ParticleMaxEndSize = 0.09f;
            // Green shades from start alpha 0.8–1 fading to end alpha 0; the other descriptions
            // copy these colors.
            defaultDescription1.ParticleMinStartColor = new Vector4(new Vector3(0.05f, 0.4f, 0.1f), 0.8f);
            defaultDescription1.ParticleMaxStartColor = new Vector4(new Vector3(0.08f, 0.6f, 0.15f), 1f);
            defaultDescription1.ParticleMinEndColor = new Vector4(new Vector3(0.07f, 0.6f, 0.15f), 0f);
            defaultDescription1.ParticleMaxEndColor = new Vector4(new Vector3(0.1f, 0.8f, 0.25f), 0f);
            defaultDescription1.ParticlesPerSecond = 400;
            defaultDescription1.ParticleFixation = 0f;

            defaultDescription2 = new ParticleSphereDescription("particles\\spark02");
            // Move direction spans ±0.2 in X and Z with a fixed 0.2 upward Y; velocity rises from
            // 0 to 1.1–1.4.
            defaultDescription2.ParticleMinMoveDir = new Vector3(-0.2f, 0.2f, -0.2f);
            defaultDescription2.ParticleMaxMoveDir = new Vector3(0.2f, 0.2f, 0.2f);
            defaultDescription2.ParticleMinStartVelocity = 0f;
            defaultDescription2.ParticleMaxStartVelocity = 0f;
            defaultDescription2.ParticleMinEndVelocity = 1.1f;
            defaultDescription2.ParticleMaxEndVelocity = 1.4f;
            defaultDescription2.ParticleMinLifeTime = 1.2f;
            defaultDescription2.ParticleMaxLifeTime = 1.7f;
            defaultDescription2.UseAlpha = false;
            defaultDescription2.ProgressionPower = 1.05f;
            defaultDescription2.ParticleMinStartSize = 0.06f;
            defaultDescription2.ParticleMaxStartSize = 0.07f;
            defaultDescription2.ParticleMinEndSize = 0.08f;
            defaultDescription2.ParticleMaxEndSize = 0.09f;
            defaultDescription2.ParticleMinStartColor = defaultDescription1.ParticleMinStartColor;
            defaultDescription2.ParticleMaxStartColor = defaultDescription1.ParticleMaxStartColor;
            defaultDescription2.ParticleMinEndColor = defaultDescription1.ParticleMinEndColor;
            defaultDescription2.ParticleMaxEndColor = defaultDescription1.ParticleMaxEndColor;
            defaultDescription2.ParticlesPerSecond = 600;
            defaultDescription2.ParticleFixation = 0f;
        }

        private ParticleSphereToSphere emitter1;
        private ParticleSphere emitter2;
        private ParticleSprayer emitter3;
        private ParticleSprayer emitter4;
        private ParticleSprayer emitter5;
        private ParticleSprayer emitter6;

        private static readonly Matrix transEmm2;
        private static readonly Matrix transEmm3;
        private static readonly Matrix transEmm4;
        private static readonly Matrix transEmm5;
        private static readonly Matrix transEmm2Tilt;

        public override ParticleDrawOrder DrawOrder {
            get { return ParticleDrawOrder.Additive; }
        }

        public override BoundingBox BoundingBox {
            get { return bBox; }
        }

        /// <summary>
        /// Seconds accumulated over Update calls; drives the Y spin.
        /// </summary>
        private float totalSecs = 0;

        public ParticleGraviTilt(Vector3 position, float scale, GraviTiltEntity parent, uint zones)
            : base(position, 1, zones) {

            this.parent = parent;

            // Computed once from Position at construction with half-size 1.5 × scale: scale 2
            // gives a cube 6 units on a side.
            this.bBox = new BoundingBox(Position - new Vector3(scale * 1.5f), Position + new Vector3(scale * 1.5f));

            emitter1 = new ParticleSphereToSphere(defaultDescription1, Vector3.Zero, 0.1f, Vector3.Zero, scale * 1.1f);
            emitter2 = new ParticleSphere(defaultDescription2, scale, 0f, "Particle_Smooth");

            // One description serves all four sprayers: a narrow forward cone using the shared
            // green colors.
            var the3DDescription = new ParticleSprayerDescription("particles\\spark02");
            the3DDescription.AreaMin = new Vector3(-0.05f);
            the3DDescription.AreaMax = new Vector3(0.05f);
            the3DDescription.ParticleMinMoveDir = Vector3.Forward - new Vector3(0.02f);
            the3DDescription.ParticleMaxMoveDir = Vector3.Forward + new Vector3(0.02f);
            the3DDescription.ParticleMinStartVelocity = 2.25f;
            the3DDescription.ParticleMaxStartVelocity = 2.4f;
            the3DDescription.ParticleMinEndVelocity = 3.5f;
            the3DDescription.ParticleMaxEndVelocity = 3.7f;
            the3DDescription.UseAlpha = false;
            the3DDescription.ProgressionPower = 0.85f;
            the3DDescription.ParticleMinStartSize = 0.055f;
            the3DDescription.ParticleMaxStartSize = 0.07f;
            the3DDescription.ParticleMinEndSize = 0.09f;
            the3DDescription.ParticleMaxEndSize = 0.11f;
            the3DDescription.ParticleMinStartColor = defaultDescription2.ParticleMinStartColor;
            the3DDescription.ParticleMaxStartColor = defaultDescription2.ParticleMaxStartColor;
            the3DDescription.ParticleMinEndColor = defaultDescription2.ParticleMinEndColor;
            the3DDescription.ParticleMaxEndColor = defaultDescription2.ParticleMaxEndColor;
            the3DDescription.ParticleMinLifeTime = 1.2f;
            the3DDescription.ParticleMaxLifeTime = 1.5f;
            the3DDescription.ParticlesPerSecond = 300;
            the3DDescription.ParticleFixation = 0f;

            // Overrides the 300 set above by quality level: 2 gives 250, 1 gives 150 and any other
            // value 400 per sprayer, i.e. 1000, 600 or 1600 per second across the four.
            if (GameManager.PCQualityLevel == 2) {
                the3DDescription.ParticlesPerSecond = 250;
            } else if (GameManager.PCQualityLevel == 1) {
                the3DDescription.ParticlesPerSecond = 150;
            } else {
                the3DDescription.ParticlesPerSecond = 400;
            }

            emitter3 = new ParticleSprayer(the3DDescription, "Particle");
            emitter4 = new ParticleSprayer(the3DDescription, "Particle");
            emitter5 = new ParticleSprayer(the3DDescription, "Particle");
            emitter6 = new ParticleSprayer(the3DDescription, "Particle");
        }

        public override void DisposeEmitters() {
            emitter1.Dispose();
            emitter2.Dispose();
            emitter3.Dispose();
            emitter4.Dispose();
            emitter5.Dispose();
            emitter6.Dispose();
        }

        public override void Update(float deltaSecs) {
            var matTransXZ = GameManager.Camera.GetCameraXZ_World();
            // The spin uses totalSecs from before this frame's increment, so the first Update has
            // no rotation; 1.8 rad/s is one turn in about 3.5 s.
            var matRotY = Matrix.CreateRotationY(totalSecs * 1.8f);
            totalSecs += deltaSecs;
            // Row-vector order applies the spin first, then (only while tilting) the inverse
            // physics gravity-tilt world matrix and the camera XZ matrix, and finally the
            // translation to Position.
            if (parent.CurrentTiltMode != GraviTiltEntity.TiltMode.Tilting) {
                matRotY = matRotY * Matrix.CreateTranslation(Position);
            } else {
                matRotY = matRotY * Matrix.Invert(GameManager.Scene.FlPhysics.GetGraviTiltMatrixWorld()) * matTransXZ * Matrix.CreateTranslation(Position);
            }

            // emitter1 gets no transform and emits at Position; emitter2 sits 0.5 above it and the
            // sprayers 0.22 above, each sprayer with its own quarter-turn before the shared spin.
            // Emission input is 0 while FadingOut.
            emitter1.Update(deltaSecs, 1f, 1, Position, FadingOut ? 0f : 1f);
            emitter2.Update(deltaSecs, 1f, 1, Position + new Vector3(0f, 0.5f, 0f), FadingOut ? 0f : 1f, transEmm2 * matRotY);
            emitter3.Update(deltaSecs, 1f, 1, Position + new Vector3(0f, 0.22f, 0f), FadingOut ? 0f : 1f, transEmm2 * matRotY);
            emitter4.Update(deltaSecs, 1f, 1, Position + new Vector3(0f, 0.22f, 0f), FadingOut ? 0f : 1f, transEmm3 * matRotY);
            emitter5.Update(deltaSecs, 1f, 1, Position + new Vector3(0f, 0.22f, 0f), FadingOut ? 0f : 1f, transEmm4 * matRotY);
            emitter6.Update(deltaSecs, 1f, 1, Position + new Vector3(0f, 0.22f, 0f), FadingOut ? 0f : 1f, transEmm5 * matRotY);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection) {
            // Only the four sprayers take this alpha; emitter1 and emitter2 always draw at 1.
            float alpha = parent.CurrentTiltMode == GraviTiltEntity.TiltMode.Tilting ? 0.8f : 1f;
            emitter2.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1, Vector3.Zero, Vector3.Zero, 1, 1);
            emitter3.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1, Vector3.Zero, Vector3.Zero, alpha, alpha);
            emitter1.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1, Vector3.Zero, Vector3.Zero, 1, 1);
            emitter4.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1, Vector3.Zero, Vector3.Zero, alpha, alpha);
            emitter5.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1, Vector3.Zero, Vector3.Zero, alpha, alpha);
            emitter6.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, 1, Vector3.Zero, Vector3.Zero, alpha, alpha);
        }
    }
}
