// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Ray (own code, written from the game's callers).
using System;

namespace Microsoft.Xna.Framework
{
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        /// <summary>Distance along the ray (in units of Direction) to where it enters the box, 0 when
        /// it starts inside, null when it misses or the box lies behind it.</summary>
        public float? Intersects(BoundingBox box)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            if (!Slab(Position.X, Direction.X, box.Min.X, box.Max.X, ref tMin, ref tMax)
                || !Slab(Position.Y, Direction.Y, box.Min.Y, box.Max.Y, ref tMin, ref tMax)
                || !Slab(Position.Z, Direction.Z, box.Min.Z, box.Max.Z, ref tMin, ref tMax)
                || tMax < 0f)
                return null;
            return Math.Max(tMin, 0f);
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float tMin, ref float tMax)
        {
            if (dir == 0f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            if (t1 > t2)
            {
                float t = t1; t1 = t2; t2 = t;
            }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}
