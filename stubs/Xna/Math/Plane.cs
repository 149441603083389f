// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Plane (own code, written from the game's callers).
// The plane holds the points p with Dot(Normal, p) + D = 0; the front side is where that sum is positive.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        internal Plane(float a, float b, float c, float d)
        {
            Normal = new Vector3(a, b, c);
            D = d;
        }

        /// <summary>Normal = normalized Cross(point2 - point1, point3 - point1): the points run
        /// counter-clockwise seen from the front.</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1));
            D = -Vector3.Dot(Normal, point1);
        }

        public void Normalize()
        {
            float inv = 1.0f / Normal.Length();
            Normal *= inv;
            D *= inv;
        }

        internal float DotCoordinate(Vector3 p)
        {
            return Normal.X * p.X + Normal.Y * p.Y + Normal.Z * p.Z + D;
        }
    }
}
