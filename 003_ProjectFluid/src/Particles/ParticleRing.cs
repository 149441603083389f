/*
 * Emits particles at random points on a ring whose radii and thickness come from a ring
 * description, each scaled by the emitter's area size. CreateNewParticles places every new
 * particle through RandomPointOnCircle.
 */
using System;
using Microsoft.Xna.Framework;

using QUARAREN;

namespace ProjectFluid.Particles
{
    public class ParticleRing : ParticleEmitter
    {
        private ParticleRingDescription ringDescription;

        public ParticleRing(ParticleRingDescription description, string techName = "Particle")
            :
            base(description, techName)
        {
            ringDescription = description;
        }

        protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, ref Matrix startWorld)
        {
            for (int i = 0; i < count; i++)
                CreateNewParticle(RandomPointOnCircle(eAreaSize), lifeLengthFactor, startTranslation, Vector3.Zero, ref startWorld);
        }

        private Vector3 RandomPointOnCircle(float eAreaSize)
        {
            // Points between inner and outer radius are more dense than at the end
            // Thus calc random float first and multiply the area with it.

            float average = (ringDescription.InnerRadius + ringDescription.OuterRadius)/2.0f;
            // min works out to InnerRadius and max to OuterRadius. With radii 8 and 12, the
            // average is 10, min is 10−2 = 8 and max is 10+2 = 12.
            float min = average - (average - ringDescription.InnerRadius);
            float max = average + (average - ringDescription.InnerRadius);

            float radius = GetRandomFloat(min, max) * eAreaSize;
            // The ring lies in the XY plane. Z is a random offset up to half the Thickness either
            // way, so Thickness 0 gives a flat ring.
            double angle = Helper.Random.NextDouble() * Math.PI * 2.0;
            return new Vector3((float)Math.Cos(angle) * radius,
                               (float)Math.Sin(angle) * radius,
                               GetRandomFloat(-ringDescription.Thickness/2.0f, ringDescription.Thickness/2.0f) * eAreaSize);
        }
    }
}
