/*
 * Emits particles on the faces of the axis-aligned box between AreaMin and AreaMax. A random point
 * inside the box has one coordinate snapped to a face chosen by a random index. That face's
 * outward normal is passed to CreateNewParticle along with the point.
 */
using QUARAREN;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;

namespace ProjectFluid.Particles
{
	public class ParticleBox : ParticleEmitter
	{
		#region Fields
		private ParticleSprayerDescription sprayerDescription;
		#endregion Fields

		#region Constructors
		public ParticleBox(ParticleSprayerDescription description, string techName = "Particle") :
			base(description, techName)
		{
			sprayerDescription = description;
		}
		#endregion Constructors

		protected override void CreateNewParticles(int count, float eAreaSize, float particleLifeTime, Vector3 startTranslation, ref Matrix startWorld)
		{
			for (int i = 0; i < count; i++)
			{
				Vector3 pos = GetRandomVector3(sprayerDescription.AreaMin, sprayerDescription.AreaMax);
				Vector3 normal;
				// Cases 0 to 4 map to the min X, max X, min Y, max Y and min Z faces, and any
				// other value lands on the max Z face.
				switch (Helper.GetRandomInt32(0, 6))
				{
					case 0: pos.X = sprayerDescription.AreaMin.X; normal = new Vector3(-1f, 0f, 0f); break;
					case 1: pos.X = sprayerDescription.AreaMax.X; normal = new Vector3(1f, 0f, 0f); break;
					case 2: pos.Y = sprayerDescription.AreaMin.Y; normal = new Vector3(0f, -1f, 0f); break;
					case 3: pos.Y = sprayerDescription.AreaMax.Y; normal = new Vector3(0f, 1f, 0f); break;
					case 4: pos.Z = sprayerDescription.AreaMin.Z; normal = new Vector3(0f, 0f, -1f); break;
					default: pos.Z = sprayerDescription.AreaMax.Z; normal = new Vector3(0f , 0f, 1f); break;
				}
				this.CreateNewParticle(pos, particleLifeTime, startTranslation, normal, ref startWorld);
			}
		}
	}
}
