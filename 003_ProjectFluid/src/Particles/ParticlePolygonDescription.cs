/*
 * Describes a polygon emitter as a list of triangles plus a subdivision threshold, reads and
 * writes it in the stream format, and builds ParticlePolygon from it. Each triangle becomes a tree
 * of sub-triangles, split at edge midpoints until small enough. Random points are the centers of
 * leaves reached by a random walk down that tree.
 */
using QUARAREN;
using ProjectFluid.Util;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
	public class ParticlePolygonDescription : ParticleEmitterDescription
	{
		#region Fields
		public TriangleDescription[] Triangles;
		/// <summary>
		/// Largest Surface a sub-triangle may keep before it is split.
		/// </summary>
		public float ParticleResolution = 0.0001f;
		#endregion Fields
		
		#region Constructors
		public ParticlePolygonDescription(string textureName) :
			base(textureName)
		{
			// An empty list must be filled before CreateParticleEmitter, since ParticlePolygon
			// needs at least one triangle.
			this.Triangles = new TriangleDescription[] {};

			this.ParticleResolution = 0.0001f;
		}

		public ParticlePolygonDescription(StreamOperator stream, int version) :
			base(stream, version)
		{
			// The read order here must match WriteToStream: base data, triangle count, the corners
			// of each triangle, then ParticleResolution.
			this.Triangles = new TriangleDescription[stream.ReadInt32()];
			for (int i = 0; i < Triangles.Length; i++)
			{
				Triangles[i] = new TriangleDescription(stream);
			}
			
			this.ParticleResolution = stream.ReadSingle();
		}
		#endregion Constructors

		#region Methods
		public override void WriteToStream(StreamOperator stream)
		{
			base.WriteToStream(stream);

			stream.Write(Triangles.Length);
			foreach (TriangleDescription t in Triangles) t.WriteToStream(stream);
			stream.Write(ParticleResolution);
		}

		public override ParticleEmitter CreateParticleEmitter()
		{
			return new ParticlePolygon(this);
		}
		
		protected override short GetTypeCode()
		{
			return 5;
		}
		#endregion Methods
	}

	public struct TriangleDescription
	{
		#region Fields
		public readonly Vector3 Corner1;
		public readonly Vector3 Corner2;
		public readonly Vector3 Corner3;
		#endregion Fields

		#region Constructors
		public TriangleDescription(Vector3 corner1, Vector3 corner2, Vector3 corner3)
		{
			this.Corner1 = corner1;
			this.Corner2 = corner2;
			this.Corner3 = corner3;
		}
		#endregion Constructors

		#region Methods
		public PPolygon_SubTriangle CreateTriangle(float maxSurface)
		{
			return new PPolygon_SubTriangle(Corner1, Corner2, Corner3, maxSurface);
		}

		#region Load/Write
		public TriangleDescription(StreamOperator stream)
		{
			this.Corner1 = ValueReader.ReadVector3(stream);
			this.Corner2 = ValueReader.ReadVector3(stream);
			this.Corner3 = ValueReader.ReadVector3(stream);
		}

		public void WriteToStream(StreamOperator stream)
		{
			ValueWriter.Write(stream, Corner1);
			ValueWriter.Write(stream, Corner2);
			ValueWriter.Write(stream, Corner3);
		}
		#endregion Load/Write
		#endregion Methods
	}

	public struct PPolygon_SubTriangle
	{
		#region Fields
		public readonly PPolygon_SubTriangle[] Children;

		public readonly Vector3 Corner1;
		public readonly Vector3 Corner2;
		public readonly Vector3 Corner3;

		/// <summary>
		/// Squared length of the cross product of two edges, which is the square of twice the area,
		/// not the area.
		/// </summary>
		public readonly float Surface;

		public readonly Vector3 Center;
		#endregion Fields

		#region Constructors
		public PPolygon_SubTriangle(Vector3 corner1, Vector3 corner2, Vector3 corner3, float maxSurface)
		{
			this.Corner1 = corner1;
			this.Corner2 = corner2;
			this.Corner3 = corner3;

			this.Center = (Corner1 + Corner2 + Corner3) / 3f;
			// A right triangle with unit legs gives 1. Each midpoint split halves every edge, so a
			// child's value is a sixteenth of its parent's. With resolution 0.0001 this triangle
			// splits four times (1/4096 is still above it) into 256 leaves.
			this.Surface = Vector3.Cross(Corner2 - Corner1, Corner3 - Corner1).LengthSquared();

			if (Surface > maxSurface)
			{
				Vector3 center1 = (Corner1 + Corner2) / 2f;
				Vector3 center2 = (Corner2 + Corner3) / 2f;
				Vector3 center3 = (Corner3 + Corner1) / 2f;

				// The three corner triangles and the middle one are equal in size, so all four
				// split to the same depth. A degenerate triangle has Surface 0 and stays a leaf.
				Children = new PPolygon_SubTriangle[4];
				Children[0] = new PPolygon_SubTriangle(Corner1, center1, center3, maxSurface);
				Children[1] = new PPolygon_SubTriangle(center3, center1, center2, maxSurface);
				Children[2] = new PPolygon_SubTriangle(center1, Corner2, center2, maxSurface);
				Children[3] = new PPolygon_SubTriangle(center3, center2, Corner3, maxSurface);
			}
			else Children = null;
		}
		#endregion Constructors

		#region Methods
		/// <summary>
		/// Picks one of four children at each level until a leaf and returns that leaf's center.
		/// Results therefore always come from a fixed grid of leaf centers.
		/// </summary>
		public Vector3 GetRandomPointOnTriangle(ThreadSafeRandom random)
		{
			if (this.Children != null)
			{
				return Children[random.Next(4)].GetRandomPointOnTriangle(random);
			}
			else return Center;
		}
		#endregion Methods
	}
}
