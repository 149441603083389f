using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Describes a custom vertex format structure that contains position, normal, texture, tangent and bitangent.
    /// </summary>
    public struct VertexPositionNormalTextureTangentBitangent : IVertexType
    {
        /// <summary>
        /// The position of this vertex.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// The normal of this vertex.
        /// </summary>
        public Vector3 Normal;

        /// <summary>
        /// The texture coordinate of this vertex.
        /// </summary>
        public Vector2 TextureCoordinate;

        public Vector3 Tangent;

        public Vector3 Bitangent;

        /// <summary>
        /// Returns the Vertex Declaration.
        /// </summary>
        public VertexDeclaration VertexDeclaration
        {
            get
            {
                return InstanceVertexDeclaration;
            }
        }

        /// <summary>
        /// The instance of the VertexDeclaration of this vertex type.
        /// </summary>
        public static VertexDeclaration InstanceVertexDeclaration
        {
            get
            {
                // Built once on first use and shared by every vertex of this type.
                if (decl == null)
                {
                    // Offsets are byte sizes running in order: two Vector3 of 12 bytes, a Vector2
                    // of 8, then two more Vector3, for 56 bytes in all.
                    decl = new VertexDeclaration(new VertexElement[]
                        {
                          new VertexElement(0, VertexElementFormat.Vector3,
                              VertexElementUsage.Position, 0), 
                          new VertexElement(12, VertexElementFormat.Vector3,
                              VertexElementUsage.Normal, 0), 
                          new VertexElement(24, VertexElementFormat.Vector2,
                              VertexElementUsage.TextureCoordinate, 0), 
                          new VertexElement(32, VertexElementFormat.Vector3, 
                              VertexElementUsage.Tangent, 0), 
                          new VertexElement(44, VertexElementFormat.Vector3, 
                              VertexElementUsage.Binormal, 0), 
                        });
                }

                return decl;
            }
        }

        /// <summary>
        /// The vertex declaration instance.
        /// </summary>
        private static VertexDeclaration decl;
    }
}
