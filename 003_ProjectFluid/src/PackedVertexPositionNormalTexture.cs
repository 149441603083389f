/*
 * Declares two vertex structs that hold cube and mesh vertices, plus the layout the GPU needs to
 * read the second. The first copies the three fields of an XNA VertexPositionNormalTexture. The
 * second packs each of its five attributes into a HalfVector4 (half-precision floats). Its static
 * InstanceVertexDeclaration gives the matching byte layout for a vertex buffer holding these
 * structs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ProjectFluid
{
    /// <summary>
    /// Cube vertex as stored in the cube vertex buffer; the buffer is read through
    /// VertexPositionNormalTexture.VertexDeclaration, so the layout is that of
    /// VertexPositionNormalTexture (position, normal, texture coordinate).
    /// </summary>
    public struct PackedVertexPositionNormalTexture
    {
        /// <summary>
        /// The field order has to stay position, normal, texture coordinate, or the fields stop
        /// lining up with the declaration the buffer is read through.
        /// </summary>
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public PackedVertexPositionNormalTexture(VertexPositionNormalTexture v)
        {
            Position = v.Position;
            Normal = v.Normal;
            TextureCoordinate = v.TextureCoordinate;
        }
    }

    /// <summary>
    /// VertexPositionNormalTextureTangentBitangent with every element as a HalfVector4, 40 bytes
    /// instead of 56.
    /// </summary>
    public struct PackedVertexPositionNormalTextureTangentBitangent
    {
        public HalfVector4 Position;
        public HalfVector4 Normal;
        public HalfVector4 TextureCoordinate;
        public HalfVector4 Tangent;
        public HalfVector4 Bitangent;

        public PackedVertexPositionNormalTextureTangentBitangent(VertexPositionNormalTextureTangentBitangent v)
        {
            // Position gets W = 1 and the direction vectors get W = 0, so a 4x4 transform moves
            // points but only rotates directions. Half precision keeps about three significant
            // digits; between 512 and 1024 the step is 0.5, so large coordinates are rounded.
            Position = new HalfVector4(v.Position.X, v.Position.Y, v.Position.Z, 1f);
            Normal = new HalfVector4(v.Normal.X, v.Normal.Y, v.Normal.Z, 0f);
            TextureCoordinate = new HalfVector4(v.TextureCoordinate.X, v.TextureCoordinate.Y, 0f, 0f);
            Tangent = new HalfVector4(v.Tangent.X, v.Tangent.Y, v.Tangent.Z, 0f);
            Bitangent = new HalfVector4(v.Bitangent.X, v.Bitangent.Y, v.Bitangent.Z, 0f);
        }

        private static VertexDeclaration decl;

        public static VertexDeclaration InstanceVertexDeclaration
        {
            get
            {
                if (decl == null)
                {
                    // Each HalfVector4 takes 8 bytes, so the offsets 0, 8, 16, 24 and 32 follow
                    // the field order and the stride is 40. The declaration is built on the first
                    // access and then reused.
                    decl = new VertexDeclaration(new VertexElement[]
                        {
                          new VertexElement(0, VertexElementFormat.HalfVector4, VertexElementUsage.Position, 0),
                          new VertexElement(8, VertexElementFormat.HalfVector4, VertexElementUsage.Normal, 0),
                          new VertexElement(16, VertexElementFormat.HalfVector4, VertexElementUsage.TextureCoordinate, 0),
                          new VertexElement(24, VertexElementFormat.HalfVector4, VertexElementUsage.Tangent, 0),
                          new VertexElement(32, VertexElementFormat.HalfVector4, VertexElementUsage.Binormal, 0),
                        });
                }
                return decl;
            }
        }
    }
}
