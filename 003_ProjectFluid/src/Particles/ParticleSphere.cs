/*
 * Spawns particles on a spherical shell around the emitter origin, or only on the half on one side
 * of a given normal. The two constructors differ only in the half-sphere settings. For each
 * requested particle, CreateNewParticles picks a direction from two random angles. It scales that
 * direction by a radius drawn between Radius - Thickness and Radius + Thickness, and by eAreaSize,
 * then passes position and direction to CreateNewParticle. The description class creates a
 * unit-radius full-sphere emitter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid.Particles
{
    public class ParticleSphere : ParticleEmitter
    {
        private ParticleSphereDescription SphereDescription;

        /// <summary>
        /// The radius of this sphere
        /// </summary>
        public float Radius;

        /// <summary>
        /// The thickness of this sphere
        /// </summary>
        public float Thickness;

        public bool IsHalfSphere;

        /// <summary>
        /// Normal of a plane through the origin; when IsHalfSphere is set, only directions on its
        /// non-negative side are kept.
        /// </summary>
        public Vector3 HSphereNormal;

        public ParticleSphere(ParticleSphereDescription description, float radius, float thickness = 0.0f, string techName = "Particle") : base(description, techName)
        {
            this.SphereDescription = description;
            this.Radius = radius;
            this.Thickness = thickness;
        }

        public ParticleSphere(ParticleSphereDescription description, float radius, bool isHalfSphere, Vector3 hSphereNormal, float thickness = 0.0f, string techName = "Particle") : base(description, techName)
        {
            this.SphereDescription = description;
            this.Radius = radius;
            this.Thickness = thickness;

            this.IsHalfSphere = isHalfSphere;
            this.HSphereNormal = hSphereNormal;
        }

        /// <summary>
        /// Example: radius 0.2, thickness 0 and eAreaSize 1 put every particle exactly 0.2 from the
        /// origin, moving along its outward direction.
        /// </summary>
        protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, ref Matrix startWorld)
        {
            for (int i = 0; i < count; i++)
            {
                Vector3 dir, p;
                if (IsHalfSphere)
                {
                    // Directions are redrawn until their signed distance to the plane is not
                    // negative, so each particle takes at least one draw.
                    do
                    {
                        dir = Vector3.Normalize(GMathHelper.CalculateDirectionFromAngles((float) QUARAREN.Helper.Random.NextDouble(), (float) QUARAREN.Helper.Random.NextDouble()));
                        p = dir * GetRandomFloat(Radius - Thickness, Radius + Thickness) * eAreaSize;
                    } while (GMathHelper.CalculateDistancePointPlane(dir, HSphereNormal, Vector3.Zero) < 0);
                    
                    CreateNewParticle(p, lifeLengthFactor, startTranslation, dir, ref startWorld);
                }
                else
                {
                    dir = Vector3.Normalize(GMathHelper.CalculateDirectionFromAngles((float)QUARAREN.Helper.Random.NextDouble(), (float)QUARAREN.Helper.Random.NextDouble()));
                    p = dir * GetRandomFloat(Radius - Thickness, Radius + Thickness) * eAreaSize;
                    CreateNewParticle(p, lifeLengthFactor, startTranslation, dir, ref startWorld);
                }
            }
        }
    }

    public class ParticleSphereDescription : ParticleEmitterDescription
    {

        public ParticleSphereDescription(string textureName) : base(textureName)
        { }

	    public ParticleSphereDescription(QUARAREN.StreamOperator stream, int version) : base(stream, version) { }

        public override ParticleEmitter CreateParticleEmitter()
        {
            // Builds an emitter with radius 1, zero thickness and no half-sphere limit.
            return new ParticleSphere(this, 1.0f);
        }

        protected override short GetTypeCode()
        {
            return 3;
        }
    }

}
