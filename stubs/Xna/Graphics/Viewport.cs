// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.Viewport); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Graphics
{
    public struct Viewport
    {
        public Viewport(int x, int y, int width, int height)
            : this()
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
