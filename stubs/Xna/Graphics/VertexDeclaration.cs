// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics VertexDeclaration, VertexElement, IVertexType and the vertex structs the code uses); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexDeclaration
    {
        /// <summary>
        /// XNA derives VertexStride from these elements (20 bytes for position plus texture
        /// coordinate, 32 with a normal) and returns them from GetVertexElements. This stub keeps
        /// its copy but offers neither.
        /// </summary>
        private readonly VertexElement[] elements;

        public VertexDeclaration(params VertexElement[] elements)
        {
            this.elements = (VertexElement[])elements.Clone();
        }
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex)
            : this()
        {
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public int Offset { get; private set; }

        public VertexElementFormat VertexElementFormat { get; private set; }

        public VertexElementUsage VertexElementUsage { get; private set; }

        public int UsageIndex { get; private set; }
    }

    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    public struct VertexPositionTexture : IVertexType
    {
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }

    public struct VertexPositionNormalTexture : IVertexType
    {
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }
}
