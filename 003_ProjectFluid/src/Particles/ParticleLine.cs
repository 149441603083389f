/*
 * Emitter that spawns particles at uniformly random points along a segment, each moving in a
 * random direction taken from its description.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// Emits particles at random points of the line from Point1 to Point2.
    /// </summary>
    public class ParticleLine : ParticleEmitter
    {
        public Vector3 Point1;
        public Vector3 Point2;

        public ParticleLine(ParticleLineDescription description, Vector3 point1, Vector3 point2, string techName = "Particle")
            : base(description, techName)
        {
            Point1 = point1;
            Point2 = point2;
        }

        protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, ref Matrix startWorld)
        {
            for (int i = 0; i < count; i++)
            {
                // A random t in 0..1 picks a point on the segment, and eAreaSize scales it about
                // the emitter origin. Points (0,0,0) to (2,0,0) with eAreaSize 0.5 yield points
                // between (0,0,0) and (1,0,0).
                Vector3 pos = Vector3.Lerp(Point1, Point2, GetRandomFloat(0f, 1f)) * eAreaSize;
                CreateNewParticle(pos, lifeLengthFactor, startTranslation, Vector3.Zero, ref startWorld);
            }
        }
    }
}
