/*
 * Builds a directional burst from two sprayers at the same Position: one uses spark01 particles
 * tinted by the caller's color, and one uses lightning01 particles kept white. Both aim along a
 * cone around direction. The constructor fixes every sprayer setting once. Update and Draw then
 * forward the spot's Position and Force to both sprayers each frame, and DisposeEmitters releases
 * both.
 */
using Microsoft.Xna.Framework;
namespace ProjectFluid.Particles
{
    public class ParticleCurrentBreak : ParticleSpot
    {
        readonly BoundingBox bBox;
        /// <summary>
        /// Both sprayers are created in the constructor and must be released through
        /// DisposeEmitters.
        /// </summary>
        ParticleSprayer emitter1, emitter2;

        public override ParticleDrawOrder DrawOrder { get { return ParticleDrawOrder.Additive; } }
        public override BoundingBox BoundingBox { get { return bBox; } }

        public ParticleCurrentBreak(Vector3 position, Vector3 direction, float force, uint zones, Vector3 color)
            : base(position, force, zones)
        {
            ParticleSprayerDescription emmDescription = new ParticleSprayerDescription("particles\\spark01");
            emmDescription.AreaMin = new Vector3(-0.09f);
            emmDescription.AreaMax = new Vector3(0.09f);
            // Direction is normalized first, so its length has no effect, and it must be nonzero.
            // The cone edges shift every component by 0.4: direction (0,1,0) gives edges along
            // (-0.4,0.6,-0.4) and (0.4,1.4,0.4) before the final normalize.
            emmDescription.ParticleMinMoveDir = Vector3.Normalize(Vector3.Normalize(direction) - new Vector3(0.4f));
            emmDescription.ParticleMaxMoveDir = Vector3.Normalize(Vector3.Normalize(direction) + new Vector3(0.4f));
            emmDescription.ParticleMinStartVelocity = 1f;
            emmDescription.ParticleMaxStartVelocity = 1.5f;
            emmDescription.ParticleMinEndVelocity = 1.6f;
            emmDescription.ParticleMaxEndVelocity = 2f;
            emmDescription.UseAlpha = false;
            emmDescription.ProgressionPower = 1.3f;
            emmDescription.ParticleMinStartSize = 0.01f;
            emmDescription.ParticleMaxStartSize = 0.12f;
            emmDescription.ParticleMinEndSize = 0.05f;
            emmDescription.ParticleMaxEndSize = 0.2f;
            // Every particle starts with alpha 0.9 to 1 and ends with alpha 0, while RGB stays at
            // 80 to 100 percent of color.
            emmDescription.ParticleMinStartColor = new Vector4(0.8f * color, 0.9f);
            emmDescription.ParticleMaxStartColor = new Vector4(1f * color, 1f);
            emmDescription.ParticleMinEndColor = new Vector4(0.9f * color, 0f);
            emmDescription.ParticleMaxEndColor = new Vector4(1f * color, 0f);
            emmDescription.ParticleMinLifeTime = 0.17f;
            emmDescription.ParticleMaxLifeTime = 0.2f;
            // Quality levels below 3 emit 200 particles per second, otherwise 500; the second
            // sprayer uses the same rule.
            emmDescription.ParticlesPerSecond = GameManager.PcQualityLevel<3 ? 200:500;
            emmDescription.ParticleMinStartRotation = -0.3f;
            emmDescription.ParticleMaxStartRotation = 0.3f;
            emmDescription.ParticleMinRotateSpeed = -0.25f;
            emmDescription.ParticleMaxRotateSpeed = 0.25f;

            ParticleSprayerDescription emmDescription2 = new ParticleSprayerDescription("particles\\lightning01");
            emmDescription2.AreaMin = new Vector3(-0.09f);
            emmDescription2.AreaMax = new Vector3(0.09f);
            // This cone uses a wider 0.5 offset than the spark cone, with faster velocities and
            // slightly longer lifetimes, so this layer reaches further.
            emmDescription2.ParticleMinMoveDir = Vector3.Normalize(Vector3.Normalize(direction) - new Vector3(0.5f));
            emmDescription2.ParticleMaxMoveDir = Vector3.Normalize(Vector3.Normalize(direction) + new Vector3(0.5f));
            emmDescription2.ParticleMinStartVelocity = 1.3f;
            emmDescription2.ParticleMaxStartVelocity = 1.7f;
            emmDescription2.ParticleMinEndVelocity = 2f;
            emmDescription2.ParticleMaxEndVelocity = 2.5f;
            emmDescription2.UseAlpha = false;
            emmDescription2.ProgressionPower = 1.3f;
            emmDescription2.ParticleMinStartSize = 0.034f;
            emmDescription2.ParticleMaxStartSize = 0.04f;
            emmDescription2.ParticleMinEndSize = 0.047f;
            emmDescription2.ParticleMaxEndSize = 0.055f;
            // These colors ignore the color parameter, so this layer stays white whatever tint is
            // passed.
            emmDescription2.ParticleMinStartColor = new Vector4(new Vector3(0.8f), 0.9f);
            emmDescription2.ParticleMaxStartColor = new Vector4(new Vector3(1f), 1f);
            emmDescription2.ParticleMinEndColor = new Vector4(new Vector3(0.9f), 0f);
            emmDescription2.ParticleMaxEndColor = new Vector4(new Vector3(1f), 0f);
            emmDescription2.ParticleMinLifeTime = 0.19f;
            emmDescription2.ParticleMaxLifeTime = 0.25f;
            emmDescription2.ParticlesPerSecond = GameManager.PcQualityLevel < 3 ? 200 : 500;
            emmDescription2.ParticleMinStartRotation = -0.3f;
            emmDescription2.ParticleMaxStartRotation = 0.3f;
            emmDescription2.ParticleMinRotateSpeed = -0.55f;
            emmDescription2.ParticleMaxRotateSpeed = 0.55f;
            emmDescription2.ParticleFixation = 0f;
            
            emitter1 = new ParticleSprayer(emmDescription, "Particle");
            emitter2 = new ParticleSprayer(emmDescription2, "Particle");

            // The box is a fixed 2 units wide and 2 deep but reaches only 1 unit upward from
            // Position. It does not follow direction or the particle settings.
            bBox = new BoundingBox(Position + new Vector3(-1f,0,-1f), Position + new Vector3(1f,1,1f));
        }

        public override void DisposeEmitters()
        {
            emitter1.Dispose(); emitter2.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            // When FadingOut is set the sprayers get force 0, while Position and Force themselves
            // are left unchanged.
            emitter1.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0 : Force, Matrix.Identity);
            emitter2.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0 : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // The argument 0.5 + 0.5 * Force maps Force 0 to 0.5 and Force 1 to 1.
            emitter1.Draw(Matrix.Identity, Position, ref view, ref projection,
                Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f*Force, 1);
            emitter2.Draw(Matrix.Identity, Position, ref view, ref projection,
                Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 0.5f + 0.5f * Force, 1);
        }
    }
}
