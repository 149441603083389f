// Stand-in for XNA 4.0 Microsoft.Xna.Framework.BoundingBox (own code, written from the game's callers).
// Axis-aligned; the faces belong to the box (touching counts as intersecting, a point on a face is contained).
using System;

namespace Microsoft.Xna.Framework
{
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>Fills the first 8 entries: the face at Max.Z, then the face at Min.Z.</summary>
        public void GetCorners(Vector3[] corners)
        {
            // A null array throws NullReferenceException, and one shorter than 8 is filled up to
            // its end and then throws IndexOutOfRangeException; XNA checks first and throws
            // ArgumentNullException or ArgumentOutOfRangeException.
            corners[0] = new Vector3(Min.X, Max.Y, Max.Z);
            corners[1] = new Vector3(Max.X, Max.Y, Max.Z);
            corners[2] = new Vector3(Max.X, Min.Y, Max.Z);
            corners[3] = new Vector3(Min.X, Min.Y, Max.Z);
            corners[4] = new Vector3(Min.X, Max.Y, Min.Z);
            corners[5] = new Vector3(Max.X, Max.Y, Min.Z);
            corners[6] = new Vector3(Max.X, Min.Y, Min.Z);
            corners[7] = new Vector3(Min.X, Min.Y, Min.Z);
        }

        public bool Intersects(BoundingBox box)
        {
            return Max.X >= box.Min.X && Min.X <= box.Max.X
                && Max.Y >= box.Min.Y && Min.Y <= box.Max.Y
                && Max.Z >= box.Min.Z && Min.Z <= box.Max.Z;
        }

        public bool Intersects(BoundingSphere sphere)
        {
            return DistanceSquaredTo(sphere.Center) <= sphere.Radius * sphere.Radius;
        }

        public PlaneIntersectionType Intersects(Plane plane)
        {
            PlaneIntersectionType result;
            Intersects(ref plane, out result);
            return result;
        }

        public void Intersects(ref Plane plane, out PlaneIntersectionType result)
        {
            // The corner furthest along the normal and the one furthest against it decide.
            Vector3 n = plane.Normal;
            Vector3 back = new Vector3(n.X >= 0f ? Min.X : Max.X, n.Y >= 0f ? Min.Y : Max.Y, n.Z >= 0f ? Min.Z : Max.Z);
            Vector3 front = new Vector3(n.X >= 0f ? Max.X : Min.X, n.Y >= 0f ? Max.Y : Min.Y, n.Z >= 0f ? Max.Z : Min.Z);
            if (plane.DotCoordinate(back) > 0f)
                result = PlaneIntersectionType.Front;
            else if (plane.DotCoordinate(front) < 0f)
                result = PlaneIntersectionType.Back;
            else
                result = PlaneIntersectionType.Intersecting;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            if (!Intersects(box))
                return ContainmentType.Disjoint;
            if (box.Min.X >= Min.X && box.Max.X <= Max.X
                && box.Min.Y >= Min.Y && box.Max.Y <= Max.Y
                && box.Min.Z >= Min.Z && box.Max.Z <= Max.Z)
                return ContainmentType.Contains;
            return ContainmentType.Intersects;
        }

        public ContainmentType Contains(Vector3 point)
        {
            if (point.X >= Min.X && point.X <= Max.X
                && point.Y >= Min.Y && point.Y <= Max.Y
                && point.Z >= Min.Z && point.Z <= Max.Z)
                return ContainmentType.Contains;
            return ContainmentType.Disjoint;
        }

        /// <summary>Squared distance from a point to the box (0 inside).</summary>
        internal float DistanceSquaredTo(Vector3 p)
        {
            float dx = Math.Max(Math.Max(Min.X - p.X, 0f), p.X - Max.X);
            float dy = Math.Max(Math.Max(Min.Y - p.Y, 0f), p.Y - Max.Y);
            float dz = Math.Max(Math.Max(Min.Z - p.Z, 0f), p.Z - Max.Z);
            return dx * dx + dy * dy + dz * dz;
        }
    }
}
