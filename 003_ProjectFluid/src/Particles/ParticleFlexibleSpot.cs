/*
 * Configures one sprayer entirely from caller parameters, spreading each value into a range with a
 * single dispersion factor. The same inputs also set its draw order, alpha setting, effect name
 * and bounding box. Update and Draw forward Position and Force each frame, with force 0 while
 * fading out.
 */
using Microsoft.Xna.Framework;
using System;
namespace ProjectFluid.Particles
{
    public class ParticleFlexibleSpot : ParticleSpot
    {
        readonly ParticleDrawOrder drawOrder;
        readonly BoundingBox bBox;
        ParticleSprayerDescription emmDescription;
        ParticleSprayer emitter;

        public override ParticleDrawOrder DrawOrder { get { return drawOrder; } }
        public override BoundingBox BoundingBox { get { return bBox; } }

        public ParticleFlexibleSpot(Vector3 position, ParticleDrawOrder drawOrder, ParticleTexture texture, int particlesPerSec,
            float particleLifeLength, Vector3 destAreaMin, Vector3 destAreaMax,
            float dispersion, Vector3 moveDir, float startVel, float endVel,
            float startSize, float endSize, Vector4 startColor, Vector4 endColor,
            float progressionPower, bool smoothFading, uint zones)
            : base(position, 1f, zones)
        {
            this.drawOrder = drawOrder;
            // The texture path is the enum member name, so ParticleTexture.smoke01 gives
            // "particles\\smoke01".
            emmDescription = new ParticleSprayerDescription("particles\\" + texture.ToString());
            emmDescription.AreaMin = destAreaMin;
            emmDescription.AreaMax = destAreaMax;
            // Every min/max pair below is the value times (1 - dispersion) and (1 + dispersion);
            // startVel 2 with dispersion 0.25 gives 1.5 to 2.5. Here moveDir (0,2,0) with
            // dispersion 0.5 gives (0,1,0) and (0,3,0) before normalizing.
            emmDescription.ParticleMinMoveDir = Vector3.Normalize(moveDir - moveDir * dispersion);
            emmDescription.ParticleMaxMoveDir = Vector3.Normalize(moveDir + moveDir * dispersion);
            emmDescription.ParticleMinStartVelocity = startVel - startVel * dispersion;
            emmDescription.ParticleMaxStartVelocity = startVel + startVel * dispersion;
            emmDescription.ParticleMinEndVelocity = endVel - endVel * dispersion;
            emmDescription.ParticleMaxEndVelocity = endVel + endVel * dispersion;
            // Alpha is on for AlphaBlend and Refractive spots and off for Additive.
            emmDescription.UseAlpha = (drawOrder != ParticleDrawOrder.Additive);
            emmDescription.ProgressionPower = progressionPower;
            emmDescription.ParticleMinStartSize = startSize - startSize * dispersion;
            emmDescription.ParticleMaxStartSize = startSize + startSize * dispersion;
            emmDescription.ParticleMinEndSize = endSize - endSize * dispersion;
            emmDescription.ParticleMaxEndSize = endSize + endSize * dispersion;
            // Colors scale all four channels, alpha included, so dispersion 0.5 on (1,1,1,1) gives
            // a maximum of 1.5 per channel.
            emmDescription.ParticleMinStartColor = startColor - startColor * dispersion;
            emmDescription.ParticleMaxStartColor = startColor + startColor * dispersion;
            emmDescription.ParticleMinEndColor = endColor - endColor * dispersion;
            emmDescription.ParticleMaxEndColor = endColor + endColor * dispersion;
            emmDescription.ParticleMinLifeTime = particleLifeLength - particleLifeLength * dispersion;
            emmDescription.ParticleMaxLifeTime = particleLifeLength + particleLifeLength * dispersion;
            emmDescription.ParticlesPerSecond = particlesPerSec;
            emitter = new ParticleSprayer(emmDescription, smoothFading ? "Particle_Smooth" : "Particle");

            // Each side is padded by the larger max velocity plus 0.75 of the larger max size.
            // Velocities up to 2 and sizes up to 0.2 pad the box by 2.15 beyond AreaMin and
            // AreaMax.
            bBox = new BoundingBox(Position + emmDescription.AreaMin - new Vector3(Math.Max(emmDescription.ParticleMaxStartVelocity, emmDescription.ParticleMaxEndVelocity) + Math.Max(emmDescription.ParticleMaxStartSize, emmDescription.ParticleMaxEndSize) * 0.75f),
                Position + emmDescription.AreaMax + new Vector3(Math.Max(emmDescription.ParticleMaxStartVelocity, emmDescription.ParticleMaxEndVelocity) + Math.Max(emmDescription.ParticleMaxStartSize, emmDescription.ParticleMaxEndSize) * 0.75f));
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        public override void Update(float deltaSecs)
        {
            emitter.Update(deltaSecs, 1f, 1f, Position, FadingOut ? 0 : Force, Matrix.Identity);
        }

        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            // Unlike ParticleCurrentBreak, the factor passed here is fixed at 1 and does not
            // depend on Force.
            emitter.Draw(Matrix.Identity, Position, ref view, ref projection, Vector3.Zero, Vector3.Zero, Vector3.One, Force, Vector3.Zero, Vector3.Zero, 1, 1);
        }
    }
}
