/*
 * Defines the two per-vertex layouts for particle buffers: one carrying a move direction, and one
 * carrying a target movement for linear emitters. In each struct, the field order, SizeInBytes and
 * the VertexDeclaration offsets describe the same 56 bytes, so changing one means changing the
 * other two.
 */
using System;
using System.Linq;

using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
	public struct ParticleVertex
	{
		/// <summary>
		/// 4 (Short2) + 12 + 4 + 12 + 4 + 4 + 16 (Vector4) = 56.
		/// </summary>
		public const int SizeInBytes = 56;

		public Short2 Corner;

		public Vector3 StartPosition;
		public float StartRotation;

		public Vector3 MoveDir;
		public float CreationTime;
		public float LifeLength;
		public Vector4 Random;

		public ParticleVertex(Short2 corner, Vector3 startPosition, float startRotation, Vector3 moveDir, float creationTime, float lifeLength, Vector4 random)
		{
			Corner = corner;
			StartPosition = startPosition;
			StartRotation = startRotation;
			MoveDir = moveDir;
			CreationTime = creationTime;
			LifeLength = lifeLength;
			Random = random;
		}

		/// <summary>
		/// The offsets follow field order because C# structs use sequential layout by default.
		/// Shaders bind by these usages, so MoveDir arrives as Normal 0 and Random as Color 0.
		/// </summary>
		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[] {
			new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0),
			new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
			new VertexElement(16, VertexElementFormat.Single, VertexElementUsage.Position, 2),
			new VertexElement(20, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),

			new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1),
			new VertexElement(40, VertexElementFormat.Vector4, VertexElementUsage.Color, 0)
		});
	}

	public struct ParticleVertexLinear
	{
		public const int SizeInBytes = 56;

		public Short2 Corner;

		public Vector3 StartPosition;
		public float StartRotation;

		public Vector3 TargetMove;
		public float CreationTime;
		public float LifeLength;
		public Vector4 Random;

		/// <summary>
		/// The parameter order puts targetMove before startRotation, unlike the field order, so
		/// positional arguments must follow this signature.
		/// </summary>
		public ParticleVertexLinear(Short2 corner, Vector3 startPosition, Vector3 targetMove, float startRotation, float creationTime, float lifeLength, Vector4 random)
		{
			Corner = corner;
			StartPosition = startPosition;
			StartRotation = startRotation;
			TargetMove = targetMove;
			CreationTime = creationTime;
			LifeLength = lifeLength;
			Random = random;
		}

		/// <summary>
		/// Same offsets as ParticleVertex; only TargetMove is bound as Position 3 instead of Normal
		/// 0.
		/// </summary>
		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[] {
			new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0),
			new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
			new VertexElement(16, VertexElementFormat.Single, VertexElementUsage.Position, 2),
			new VertexElement(20, VertexElementFormat.Vector3, VertexElementUsage.Position, 3),

			new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1),
			new VertexElement(40, VertexElementFormat.Vector4, VertexElementUsage.Color, 0)
		});
	}
}
