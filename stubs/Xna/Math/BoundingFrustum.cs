// Stand-in for XNA 4.0 Microsoft.Xna.Framework.BoundingFrustum (own code, written from the game's callers).
// Built from a view * projection matrix; the six plane normals point out of the frustum, so a box in
// front of any plane is outside.
using System;

namespace Microsoft.Xna.Framework
{
    public class BoundingFrustum
    {
        private readonly Plane[] planes = new Plane[6]; // near, far, left, right, top, bottom
        private readonly Vector3[] corners = new Vector3[8]; // near LT, RT, RB, LB, then far LT, RT, RB, LB

        public BoundingFrustum(Matrix value)
        {
            // Clip space (row vectors): inside when -w <= x <= w, -w <= y <= w and 0 <= z <= w,
            // where x, y, z, w are the dot products of the point with the matrix columns.
            Matrix m = value;
            planes[0] = new Plane(-m.M13, -m.M23, -m.M33, -m.M43);
            planes[1] = new Plane(m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44);
            planes[2] = new Plane(-m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41);
            planes[3] = new Plane(m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44);
            planes[4] = new Plane(m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44);
            planes[5] = new Plane(-m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42);
            for (int i = 0; i < 6; i++)
                planes[i].Normalize();

            for (int i = 0; i < 8; i++)
            {
                Plane depth = planes[i < 4 ? 0 : 1];
                Plane side = planes[(i & 3) == 0 || (i & 3) == 3 ? 2 : 3];
                Plane height = planes[(i & 3) < 2 ? 4 : 5];
                corners[i] = IntersectionPoint(ref depth, ref side, ref height);
            }
        }

        public Plane Near { get { return planes[0]; } }
        public Plane Far { get { return planes[1]; } }
        public Plane Left { get { return planes[2]; } }
        public Plane Right { get { return planes[3]; } }
        public Plane Top { get { return planes[4]; } }
        public Plane Bottom { get { return planes[5]; } }

        public bool Intersects(BoundingBox box)
        {
            return Contains(box) != ContainmentType.Disjoint;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            ContainmentType result;
            Contains(ref box, out result);
            return result;
        }

        public void Contains(ref BoundingBox box, out ContainmentType result)
        {
            bool straddles = false;
            for (int i = 0; i < 6; i++)
            {
                PlaneIntersectionType side;
                box.Intersects(ref planes[i], out side);
                if (side == PlaneIntersectionType.Front)
                {
                    result = ContainmentType.Disjoint;
                    return;
                }
                if (side == PlaneIntersectionType.Intersecting)
                    straddles = true;
            }
            if (!straddles)
                result = ContainmentType.Contains;
            else
                // The planes alone let a box pass that lies outside near an edge or corner of the
                // frustum: look for a separating axis among the box axes and the edge cross products.
                result = IsSeparated(ref box) ? ContainmentType.Disjoint : ContainmentType.Intersects;
        }

        private bool IsSeparated(ref BoundingBox box)
        {
            Vector3 center = (box.Min + box.Max) * 0.5f;
            Vector3 extents = (box.Max - box.Min) * 0.5f;
            Vector3[] boxAxes = { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
            Vector3[] edges =
            {
                corners[1] - corners[0], corners[2] - corners[1], corners[5] - corners[4], corners[6] - corners[5],
                corners[4] - corners[0], corners[5] - corners[1], corners[6] - corners[2], corners[7] - corners[3]
            };

            for (int a = 0; a < 3; a++)
            {
                if (SeparatedOn(boxAxes[a], ref center, ref extents))
                    return true;
                for (int e = 0; e < edges.Length; e++)
                {
                    Vector3 axis = Vector3.Cross(boxAxes[a], edges[e]);
                    if (axis.LengthSquared() > 1e-12f && SeparatedOn(axis, ref center, ref extents))
                        return true;
                }
            }
            return false;
        }

        private bool SeparatedOn(Vector3 axis, ref Vector3 center, ref Vector3 extents)
        {
            float c = Vector3.Dot(center, axis);
            float r = extents.X * Math.Abs(axis.X) + extents.Y * Math.Abs(axis.Y) + extents.Z * Math.Abs(axis.Z);
            float min = float.PositiveInfinity, max = float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                float d = Vector3.Dot(corners[i], axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
            return max < c - r || min > c + r;
        }

        private static Vector3 IntersectionPoint(ref Plane a, ref Plane b, ref Plane c)
        {
            Vector3 bc = Vector3.Cross(b.Normal, c.Normal);
            Vector3 ca = Vector3.Cross(c.Normal, a.Normal);
            Vector3 ab = Vector3.Cross(a.Normal, b.Normal);
            return (bc * -a.D + ca * -b.D + ab * -c.D) / Vector3.Dot(a.Normal, bc);
        }
    }
}
