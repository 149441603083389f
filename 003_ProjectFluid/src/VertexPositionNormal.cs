using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Describes a custom vertex format structure that contains position and normal.
    /// </summary>
    public struct VertexPositionNormal : IVertexType
    {
        /// <summary>
        /// The position of this vertex.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// The normal of this vertex.
        /// </summary>
        public Vector3 Normal;

        public VertexPositionNormal(Vector3 _Position, Vector3 _Normal)
        {
            Position = _Position;
            Normal = _Normal;
        }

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
                    // Position is at byte 0 and the normal at 12, one Vector3 later, for a 24-byte
                    // vertex that must match the field order.
                    decl = new VertexDeclaration(new VertexElement[]
                        {
                          new VertexElement(0, VertexElementFormat.Vector3,
                              VertexElementUsage.Position, 0), 
                          new VertexElement(12, VertexElementFormat.Vector3,
                              VertexElementUsage.Normal, 0), 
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
