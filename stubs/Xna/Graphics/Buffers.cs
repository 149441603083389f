// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics VertexBuffer, DynamicVertexBuffer, IndexBuffer, VertexBufferBinding); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A vertex buffer that keeps its declaration, its size and a copy of the vertices set on it.
    /// </summary>
    public class VertexBuffer : GraphicsResource
    {
        private Array data;

        public VertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage)
        {
            VertexDeclaration = vertexDeclaration;
            VertexCount = vertexCount;
        }

        public VertexDeclaration VertexDeclaration { get; private set; }

        public int VertexCount { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(data, 0, data.Length);
        }

        protected void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            T[] copy = this.data as T[] ?? new T[VertexCount];
            Array.Copy(data, startIndex, copy, 0, elementCount);
            this.data = copy;
        }

        public static implicit operator VertexBufferBinding(VertexBuffer vertexBuffer)
        {
            return new VertexBufferBinding(vertexBuffer, 0, 0);
        }
    }

    /// <summary>
    /// A vertex buffer rewritten often. Its content is never lost in the stand-in, so ContentLost is never raised.
    /// </summary>
    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage)
            : base(graphicsDevice, vertexDeclaration, vertexCount, usage)
        {
        }

        public event EventHandler<EventArgs> ContentLost
        {
            add { }
            remove { }
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
            SetData(data, startIndex, elementCount);
        }
    }

    /// <summary>
    /// An index buffer that keeps its size and a copy of the indices set on it.
    /// </summary>
    public class IndexBuffer : GraphicsResource
    {
        private Array data;

        public IndexBuffer(GraphicsDevice graphicsDevice, IndexElementSize indexElementSize, int indexCount, BufferUsage usage)
        {
            IndexCount = indexCount;
        }

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int indexCount, BufferUsage usage)
        {
            IndexCount = indexCount;
        }

        public int IndexCount { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            this.data = (T[])data.Clone();
        }
    }

    public struct VertexBufferBinding
    {
        public VertexBufferBinding(VertexBuffer vertexBuffer, int vertexOffset, int instanceFrequency)
            : this()
        {
            VertexBuffer = vertexBuffer;
            VertexOffset = vertexOffset;
            InstanceFrequency = instanceFrequency;
        }

        public VertexBuffer VertexBuffer { get; private set; }

        public int VertexOffset { get; private set; }

        public int InstanceFrequency { get; private set; }
    }
}
