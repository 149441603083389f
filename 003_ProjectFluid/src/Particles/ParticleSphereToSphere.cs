/*
 * Emits particles that travel from one sphere to another. Each particle gets a start point on the
 * source sphere and an end point on the target sphere, both radii scaled by eAreaSize, and both
 * points go to the linear emitter base. Sphere centers and radii are public fields read on every
 * batch, so changing them moves later particles.
 */
using System;

using QUARAREN;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;

namespace ProjectFluid.Particles
{
	public class ParticleSphereToSphere : ParticleEmitterLinear
	{
		#region Fields
		private ParticleSphereToSphereDescription SphereDescription;

		public Vector3 SourceSpherePosition;
		public float SourceSphereRadius;

		public Vector3 TargetSpherePosition;
		public float TargetSphereRadius;
		#endregion Fields

		#region Constructors
		public ParticleSphereToSphere(ParticleSphereToSphereDescription description, Vector3 sourceSpherePosition, float sourceSphereRadius,
			Vector3 targetSpherePosition, float targetSphereRadius) :
			base(description)
		{
			this.SphereDescription = description;

			this.SourceSpherePosition = sourceSpherePosition;
			this.SourceSphereRadius = sourceSphereRadius;

			this.TargetSpherePosition = targetSpherePosition;
			this.TargetSphereRadius = targetSphereRadius;
		}
		#endregion Constructors

		#region Methods
		protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation)
		{
			for (int i = 0; i < count; i++)
			{
				// Two NextDouble values feed CalculateDirectionFromAngles. Normalizing makes the
				// offset length exactly radius * eAreaSize, so points land on the sphere's surface
				// rather than inside it.
				Vector3 direction1 = Vector3.Normalize(GMathHelper.CalculateDirectionFromAngles((float)Helper.Random.NextDouble(), (float)Helper.Random.NextDouble()));
				Vector3 directionOffset1 = direction1 * SourceSphereRadius * eAreaSize;

				// The end direction is drawn independently of the start direction, so a particle's
				// path need not run parallel to the line between the centers.
				Vector3 direction2 = Vector3.Normalize(GMathHelper.CalculateDirectionFromAngles((float)Helper.Random.NextDouble(), (float)Helper.Random.NextDouble()));
				Vector3 directionOffset2 = direction2 * TargetSphereRadius * eAreaSize;

				this.CreateNewParticle(SourceSpherePosition + directionOffset1, TargetSpherePosition + directionOffset2, lifeLengthFactor, startTranslation);
			}
		}
		#endregion Methods
	}

	/// <summary>
	/// Has no fields or stream overrides of its own, so its stored data is whatever
	/// ParticleEmitterLinearDescription handles.
	/// </summary>
	public class ParticleSphereToSphereDescription : ParticleEmitterLinearDescription
	{
		#region Fields
		#endregion Fields

		#region Constructors
		public ParticleSphereToSphereDescription(string textureName) :
			base(textureName)
		{
		}
		#endregion Constructors

		#region Methods
		#region Load/Write
		#endregion Load/Write

		protected override short GetTypeCode()
		{
			return 3;
		}
		#endregion Methods
	}
}
