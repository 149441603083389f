/*
 * Builds a screen-aligned rectangle from two corners given in the -1..1 range and draws it as two
 * triangles through the stored GraphicsDevice. The constructor derives each corner's texture
 * coordinate from its position, so a full-screen quad samples the whole texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class ArbitraryQuad
    {
        private VertexPositionTexture[] points;
        private GraphicsDevice GraphicsDevice;
        /// <summary>
        /// Two triangles over the four corners, 0-1-2 and 2-3-0, shared by every quad.
        /// </summary>
        public static int[] indices = new int[] { 0, 1, 2, 2, 3, 0 };

        public ArbitraryQuad(GraphicsDevice _GraphicsDevice, Vector2 BottomLeft, Vector2 TopRight)
        {
            GraphicsDevice = _GraphicsDevice;
            points = new VertexPositionTexture[4];
            // Maps the -1..1 range to 0..1, and the V lines below flip it. For example, BottomLeft
            // (-1,-1) gives (0,0) and V = 1, and TopRight (1,1) gives (1,1) and V = 0.
            var topLeftTex = (BottomLeft + Vector2.One) * 0.5f;
            var bottomRightTex = (TopRight + Vector2.One) * 0.5f;
            points[0] = new VertexPositionTexture(new Vector3(TopRight.X, BottomLeft.Y, 0.0f), new Vector2(bottomRightTex.X, 1.0f - topLeftTex.Y));
            points[1] = new VertexPositionTexture(new Vector3(BottomLeft.X, BottomLeft.Y, 0.0f), new Vector2(topLeftTex.X, 1.0f - topLeftTex.Y));
            points[2] = new VertexPositionTexture(new Vector3(BottomLeft.X, TopRight.Y, 0.0f), new Vector2(topLeftTex.X, 1.0f - bottomRightTex.Y));
            points[3] = new VertexPositionTexture(new Vector3(TopRight.X, TopRight.Y, 0.0f), new Vector2(bottomRightTex.X, 1.0f - bottomRightTex.Y));
        }

        public void Draw()
        {
            // Draws 6 / 3 = 2 triangles straight from the vertex and index arrays, with no vertex
            // buffer.
            GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, points, 0, 4, indices, 0, indices.Length / 3);
        }
    }
}
