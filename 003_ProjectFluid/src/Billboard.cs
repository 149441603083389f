/*
 * Keeps a four-vertex, six-index quad in GPU buffers and draws it as two triangles. It draws
 * either from the bound buffers after Setup, or straight from the arrays through DrawUP.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class Billboard
    {
        /// <summary>
        /// All positions are zero, so only the texture coordinates tell the four corners apart.
        /// </summary>
        private VertexPositionTexture[] billboardVertices = new[]{
                    new VertexPositionTexture(Vector3.Zero, new Vector2(0 , 0)),
                    new VertexPositionTexture(Vector3.Zero, new Vector2(1 , 0)),
                    new VertexPositionTexture(Vector3.Zero, new Vector2(1 , 1)),
                    new VertexPositionTexture(Vector3.Zero, new Vector2(0 , 1)),
                };

        /// <summary>
        /// Triangles 0-1-2 and 0-2-3 cover the quad with the same winding.
        /// </summary>
        private short[] indices = new[] { (short)0, (short)1, (short)2, (short)0, (short)2, (short)3 };

        public readonly VertexBuffer VB;
        public readonly IndexBuffer IB;

        public readonly GraphicsDevice GraphicsDevice;

        public Billboard(GraphicsDevice _GraphicsDevice)
        {
            this.GraphicsDevice = _GraphicsDevice;
            VB = new VertexBuffer(this.GraphicsDevice, VertexPositionTexture.VertexDeclaration, this.billboardVertices.Length, BufferUsage.WriteOnly);
         VB.SetData<VertexPositionTexture>(this.billboardVertices);

            IB = new IndexBuffer(this.GraphicsDevice, IndexElementSize.SixteenBits,
                this.indices.Length, BufferUsage.WriteOnly);
         IB.SetData<short>(this.indices);
        }

        public void Setup()
        {
            this.GraphicsDevice.SetVertexBuffer(VB);
            this.GraphicsDevice.Indices = IB; //no need to re-bind IBs many times for each quad in the same batch
        }

        public void Draw()
        {
            // Relies on Setup having bound VB and IB, and draws 4 vertices as 2 triangles starting
            // at index 0.
            this.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
        }

        public void DrawUP()
        {
            // Sends the arrays on each call, so it needs no Setup and ignores the bound buffers.
            this.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
                 PrimitiveType.TriangleList,
                 this.billboardVertices, 0, 4,
                 this.indices, 0, 2);
        }
    }
}
