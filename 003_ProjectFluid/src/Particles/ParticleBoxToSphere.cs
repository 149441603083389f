/*
 * Spawns particles that start at random points inside an axis-aligned box and are aimed at points
 * on the surface of a sphere. The emitter base calls CreateNewParticles with a count and scaling
 * values. Each particle then gets a start point from GetRandomVector3 between SourceBoxMin and
 * SourceBoxMax and an end point on the sphere around TargetSpherePosition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;
using ProjectFluid.Util;

namespace ProjectFluid.Particles
{
    public class ParticleBoxToSphere : ParticleEmitterLinear
    {
        private ParticleBoxToSphereDescription SphereDescription;

        /// <summary>
        /// These public fields are read on every CreateNewParticles call, so changing them moves
        /// where later particles start and end.
        /// </summary>
        public Vector3 SourceBoxMin;
        public Vector3 SourceBoxMax;
        public Vector3 TargetSpherePosition;
        public float TargetSphereRadius;

        public ParticleBoxToSphere(ParticleBoxToSphereDescription description, Vector3 sourceBoxMin, Vector3 sourceBoxMax, Vector3 targetSpherePosition, float targetSphereRadius) :
            base(description)
        {
            SphereDescription = description;

            SourceBoxMin = sourceBoxMin;
            SourceBoxMax = sourceBoxMax;
            TargetSpherePosition = targetSpherePosition;
            TargetSphereRadius = targetSphereRadius;
        }
        /// <summary>
        /// The radius is scaled by eAreaSize after moveDir is normalized. With TargetSphereRadius 2
        /// and eAreaSize 0.5, every end point lies 1 unit from TargetSpherePosition.
        /// </summary>
        protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation)
        {
            for (int i = 0; i < count; i++)
            {
                Vector3 moveDir = Vector3.Normalize(GMathHelper.CalculateDirectionFromAngles(
                    (float)Helper.Random.NextDouble(), (float)Helper.Random.NextDouble()));

                Vector3 dirOffset = moveDir * TargetSphereRadius * eAreaSize;

                CreateNewParticle(GetRandomVector3(SourceBoxMin, SourceBoxMax), TargetSpherePosition + dirOffset, lifeLengthFactor, startTranslation);
            }
        }
    }

    public class ParticleBoxToSphereDescription : ParticleEmitterLinearDescription
    {
        public ParticleBoxToSphereDescription(string textureName)
            : base(textureName)
        {

        }

        protected override short GetTypeCode()
        {
            return 3;
        }
    }
}
