/*
 * Emits particles at random positions inside an axis-aligned box given by the description's
 * AreaMin and AreaMax, scaled about the box center by eAreaSize. The description stores that box,
 * writes it after the base emitter data, reads it back in the same order, and creates the matching
 * ParticleSprayer.
 */
using Microsoft.Xna.Framework;
using ProjectFluid.Util;
using QUARAREN;

namespace ProjectFluid.Particles
{
    public class ParticleSprayer : ParticleEmitter
    {
        /// <summary>
        /// Kept as the derived type so RandomPointInArea can reach AreaMin and AreaMax without
        /// casting the base description.
        /// </summary>
        private ParticleSprayerDescription sprayerDescription = null;

        public ParticleSprayer(ParticleSprayerDescription description, string techName = "Particle")
			: base(description, techName)
		{
            sprayerDescription = description;
        }

        protected override void CreateNewParticles(int count, float eAreaSize, float particleLifeTime, Vector3 startTranslation, ref Matrix startWorld)
        {
            // Each new particle gets its own random start point; the other arguments are shared by
            // the whole batch.
            for (int i = 0; i < count; i++)
                CreateNewParticle(RandomPointInArea(eAreaSize), particleLifeTime, startTranslation, Vector3.Zero, ref startWorld);
        }
        private Vector3 RandomPointInArea(float eAreaSize)
        {
            // Midpoint of the box on each axis.
            Vector3 center = new Vector3((sprayerDescription.AreaMin.X + sprayerDescription.AreaMax.X) / 2.0f,
                                         (sprayerDescription.AreaMin.Y + sprayerDescription.AreaMax.Y) / 2.0f,
                                         (sprayerDescription.AreaMin.Z + sprayerDescription.AreaMax.Z) / 2.0f);
            // Shrinks or grows the box about its center by eAreaSize. For example, AreaMin
            // (0,0,0), AreaMax (4,2,0) and eAreaSize 0.5 give center (2,1,0), min (1,0.5,0) and
            // max (3,1.5,0).
            Vector3 min = new Vector3(center.X - (center.X - sprayerDescription.AreaMin.X) * eAreaSize,
                                      center.Y - (center.Y - sprayerDescription.AreaMin.Y) * eAreaSize,
                                      center.Z - (center.Z - sprayerDescription.AreaMin.Z) * eAreaSize);
            // The half extent is center minus AreaMin, which equals AreaMax minus center, so the
            // scaled box stays centered.
            Vector3 max = new Vector3(center.X + (center.X - sprayerDescription.AreaMin.X) * eAreaSize,
                                      center.Y + (center.Y - sprayerDescription.AreaMin.Y) * eAreaSize,
                                      center.Z + (center.Z - sprayerDescription.AreaMin.Z) * eAreaSize);
            // Draws each axis separately with GetRandomFloat between the scaled bounds.
            return new Vector3(GetRandomFloat(min.X, max.X), 
                               GetRandomFloat(min.Y, max.Y), 
                               GetRandomFloat(min.Z, max.Z));
        }
    }

    public class ParticleSprayerDescription : ParticleEmitterDescription
    {
        public Vector3 AreaMin = Vector3.Zero;
        public Vector3 AreaMax = Vector3.Zero;

        /// <summary>
        /// Starts with a zero-size box, so every particle spawns at the same point until the bounds
        /// are set.
        /// </summary>
        public ParticleSprayerDescription(string textureName)
            : base(textureName)
        {
            AreaMin = new Vector3(0.0f, 0.0f, 0.0f);
            AreaMax = new Vector3(0.0f, 0.0f, 0.0f);
        }

        public ParticleSprayerDescription(StreamOperator stream, int version)
            : base(stream, version)
        {
            // Read after the base fields and in the same order WriteToStream writes them, so saved
            // data round-trips.
            AreaMin = ValueReader.ReadVector3(stream);
            AreaMax = ValueReader.ReadVector3(stream);
        }

        public override void WriteToStream(StreamOperator stream)
        {
            base.WriteToStream(stream);
            ValueWriter.Write(stream, AreaMin);
            ValueWriter.Write(stream, AreaMax);
        }

        public override ParticleEmitter CreateParticleEmitter()
        {
            return new ParticleSprayer(this);
        }

        protected override short GetTypeCode()
        {
            return 1;
        }
    }
}
