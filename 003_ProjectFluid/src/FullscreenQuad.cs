using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ProjectFluid
{
    /// <summary>
    /// Represents a simple quad covering the screens full size. This class can be
	/// used for post processing effects or similar effects that require a image to
	/// be projected onto a quad covering the screen.
    /// </summary>
    public class FullscreenQuad
    {
        /// <summary>
        /// Vertex buffer containing the output fullscreen quad
        /// </summary>
        VertexBuffer vb;

        /// <summary>
        /// Index buffer
        /// </summary>
        IndexBuffer ib;

        /// <summary>
		/// The quad consits of two triangles and our indexed vertex data looks like this:
		/// 0 1
		/// X
		/// 3 2
		/// In the fashion: (0, 1, 2)(2, 3, 0), the index buffer is filled
        /// </summary>
        GraphicsDevice GraphicsDevice;

        /// <summary>
        /// sizeDivisor must not be zero; the integer division would throw.
        /// </summary>
        public FullscreenQuad(GraphicsDevice GraphicsDevice, int sizeDivisor)
        {
            this.GraphicsDevice = GraphicsDevice; 

            // Half a texel of the target reduced by sizeDivisor. The integer division happens
            // first, e.g. 1280/3 gives 426.
            Vector2 pixelOffset = Vector2.One * 0.5f / new Vector2((float)(GraphicsDevice.PresentationParameters.BackBufferWidth / sizeDivisor), (float)(GraphicsDevice.PresentationParameters.BackBufferHeight / sizeDivisor));
            
            // Vertex quad data
            VertexPositionTexture[] vertices = new VertexPositionTexture[] 
            {   //only one should be -, both sums up to zero                
                new VertexPositionTexture(new Vector3(1f - pixelOffset.X, -1f + pixelOffset.Y, 1f), Vector2.Zero),
                new VertexPositionTexture(new Vector3(-1f - pixelOffset.X, -1f + pixelOffset.Y, 1f), Vector2.Zero),
                new VertexPositionTexture(new Vector3(-1f - pixelOffset.X, 1f + pixelOffset.Y, 1f), Vector2.Zero),
                new VertexPositionTexture(new Vector3(1f - pixelOffset.X, 1f + pixelOffset.Y, 1f), Vector2.Zero),
            };

            // Index quad data
            short[] indices = new short[]
            {   
                0, 1, 2, // First triangle
                2, 3, 0  // Second triangle
            };

            // Create our buffers
            vb = new VertexBuffer(GraphicsDevice, VertexPositionTexture.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            vb.SetData<VertexPositionTexture>(vertices);

            ib = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            ib.SetData<short>(indices);
        }

		/// <summary>
		/// Setup the vertex and index buffer to quad
		/// </summary>
        public void Setup()
        {
			// Select the vertex buffer object to use to draw.
			GraphicsDevice.SetVertexBuffer(vb);

			// Select the index buffer object to use.
			GraphicsDevice.Indices = ib;
        }

		/// <summary>
		/// Draws the fullscreen quad
		/// </summary>
		public void Draw()
        {
			// Setup must be called first, because this draws from whatever vertex and index
			// buffers are bound: 4 vertices, 2 triangles.
			GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, /* minIndex = 0, indices = 0, */ 4, /* num vertices */0, 2);
		}
    }
}
