/*
 * Spawns particles on a set of triangles. The constructor builds a subdivided triangle for each
 * description entry and a cumulative table of their Surface shares. Each spawn picks a triangle by
 * that table and asks it for a point, and every particle gets a zero normal.
 */
using System;

using QUARAREN;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
	public class ParticlePolygon : ParticleEmitter
	{
		#region Fields
		private ParticlePolygonDescription PolygonDescription;

		private PPolygon_SubTriangle[] Triangles;
		private float[] TriangleChances;
		#endregion Fields

		#region Constructors
		public ParticlePolygon(ParticlePolygonDescription description, string techName = "Particle") :
			base(description, techName)
		{
			this.PolygonDescription = description;

			this.Triangles = new PPolygon_SubTriangle[description.Triangles.Length];

			float allSurfacesSum = 0f;
			for (int i = 0; i < Triangles.Length; i++)
			{
				PPolygon_SubTriangle t = description.Triangles[i].CreateTriangle(this.PolygonDescription.ParticleResolution);
				allSurfacesSum += t.Surface;
				Triangles[i] = t;
			}

			// Needs at least one triangle, since index 0 is written unconditionally.
			this.TriangleChances = new float[description.Triangles.Length];
			this.TriangleChances[0] = 0f;
			for (int i = 1; i < Triangles.Length; i++)
			{
				// TriangleChances[i] is the combined share of all triangles before i: surfaces 1
				// and 3 give 0 and 0.25.
				TriangleChances[i] = TriangleChances[i - 1] + (Triangles[i - 1].Surface / allSurfacesSum);
			}
		}
		#endregion Constructors

		#region Methods
		protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, ref Matrix startWorld)
		{
			for (int i = 0; i < count; i++)
			{
				CreateNewParticle(RandomPointOnPolygon(), lifeLengthFactor, startTranslation, Vector3.Zero, ref startWorld);
			}
		}

		private Vector3 RandomPointOnPolygon()
		{
			if (Triangles.Length > 1)
			{
				float random = (float)Helper.Random.NextDouble();
				// Scanning downward finds the last start below random. With starts 0 and 0.25, a
				// draw of 0.6 picks triangle 1 and 0.1 picks triangle 0. Only a draw of exactly 0
				// passes every check and falls through to Vector3.Zero.
				for (int i = TriangleChances.Length - 1; i >= 0; i--)
				{
					if (random > TriangleChances[i])
						return this.Triangles[i].GetRandomPointOnTriangle(Helper.Random);
				}
				return Vector3.Zero;
			}
			else
			{
				return Triangles[0].GetRandomPointOnTriangle(Helper.Random);
			}
		}
		#endregion Methods
	}
}
