using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// Linear emitter whose particles start at random points in one box and travel to random
    /// points in another.
    /// </summary>
    public class ParticleBoxToBox : ParticleEmitterLinear
    {
        public Vector3 SourceBoxMin;
        public Vector3 SourceBoxMax;
        public Vector3 TargetBoxMin;
        public Vector3 TargetBoxMax;

        public ParticleBoxToBox(ParticleBoxToBoxDescription description, Vector3 sourceBoxMin, Vector3 sourceBoxMax, Vector3 targetBoxMin, Vector3 targetBoxMax)
            : base(description)
        {
            SourceBoxMin = sourceBoxMin;
            SourceBoxMax = sourceBoxMax;
            TargetBoxMin = targetBoxMin;
            TargetBoxMax = targetBoxMax;
        }

        /// <summary>
        /// eAreaSize scales the target box about the origin.
        /// </summary>
        protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation)
        {
            for (int i = 0; i < count; i++)
            {
                CreateNewParticle(GetRandomVector3(SourceBoxMin, SourceBoxMax),
                    GetRandomVector3(TargetBoxMin, TargetBoxMax) * eAreaSize, lifeLengthFactor, startTranslation);
            }
        }
    }

    public class ParticleBoxToBoxDescription : ParticleEmitterLinearDescription
    {
        public ParticleBoxToBoxDescription(string textureName)
            : base(textureName)
        {
        }

        protected override short GetTypeCode()
        {
            return 3;
        }
    }
}
