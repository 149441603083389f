/*
 * Produces a ray effect from one additive spark sprayer that emits along the local forward axis.
 * Each frame RotationMatrix orients the sprayer and the inherited Force drives it. The color is
 * fixed at construction, Force is passed into both Update and Draw, and DisposeEmitters releases
 * the sprayer.
 */
namespace ProjectFluid.Particles {
    using Microsoft.Xna.Framework;

    public class ParticleDragItemRay : ParticleSpot {
        private ParticleSprayer emitter3;

        public override ParticleDrawOrder DrawOrder {
            get { return ParticleDrawOrder.Additive; }
        }

        /// <summary>
        /// A 3-unit cube around the current Position, rebuilt on every read.
        /// </summary>
        public override BoundingBox BoundingBox {
            get { return new BoundingBox(Position - new Vector3(1.5f), Position + new Vector3(1.5f)); }
        }

        /// <summary>
        /// Orientation of the spray, passed to the sprayer on each Update.
        /// </summary>
        public Matrix RotationMatrix = Matrix.Identity;

        public float ParticleSize = 1f;

        public ParticleDragItemRay(Vector3 pos, Vector3 color, uint zones)
            : base(pos, 0, zones) {

            var the3DDescription = new ParticleSprayerDescription("particles\\spark02");
            the3DDescription.AreaMin = new Vector3(-0.05f);
            the3DDescription.AreaMax = new Vector3(0.05f);
            // Narrow cone around Vector3.Forward (±0.02 per axis); start and end color are both
            // the given color at full alpha, so particles keep one color through their 0.2–0.35 s
            // life.
            the3DDescription.ParticleMinMoveDir = Vector3.Forward - new Vector3(0.02f);
            the3DDescription.ParticleMaxMoveDir = Vector3.Forward + new Vector3(0.02f);
            the3DDescription.ParticleMinStartVelocity = 2.6f;
            the3DDescription.ParticleMaxStartVelocity = 3f;
            the3DDescription.ParticleMinEndVelocity = 3.5f;
            the3DDescription.ParticleMaxEndVelocity = 4f;
            the3DDescription.UseAlpha = false;
            the3DDescription.ProgressionPower = 0.85f;
            the3DDescription.ParticleMinStartSize = 0.07f;
            the3DDescription.ParticleMaxStartSize = 0.09f;
            the3DDescription.ParticleMinEndSize = 0.11f;
            the3DDescription.ParticleMaxEndSize = 0.15f;
            the3DDescription.ParticleMinStartColor = new Vector4(color, 1f);
            the3DDescription.ParticleMaxStartColor = new Vector4(color, 1f);
            the3DDescription.ParticleMinEndColor = new Vector4(color, 1f);
            the3DDescription.ParticleMaxEndColor = new Vector4(color, 1f);
            the3DDescription.ParticleMinLifeTime = 0.2f;
            the3DDescription.ParticleMaxLifeTime = 0.35f;
            the3DDescription.ParticlesPerSecond = 200;
            the3DDescription.ParticleFixation = 0f;

            emitter3 = new ParticleSprayer(the3DDescription, "Particle_Smooth");
        }

        public override void DisposeEmitters() {
            emitter3.Dispose();
        }

        public override void Update(float deltaSecs) {
            // Emission input drops to 0 while FadingOut, otherwise follows Force.
            emitter3.Update(deltaSecs, 1f, 1, Position, FadingOut ? 0f : Force, RotationMatrix);
        }

        /// <summary>
        /// Force feeds both the Vector3 argument and the last argument, 0.7 + 0.3 × Force, so Force
        /// 0.5 gives 0.85 and Force 0 still gives 0.7.
        /// </summary>
        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection) {
            emitter3.Draw(Matrix.Identity, Vector3.Zero, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One * Force, 1, Vector3.Zero, Vector3.Zero, ParticleSize, 0.7f + 0.3f * Force);
        }
    }
}
