// Stand-in for XNA 4.0 Microsoft.Xna.Framework.BoundingSphere (own code, written from the game's callers).
namespace Microsoft.Xna.Framework
{
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>Contains when all eight corners lie in the sphere, Disjoint when the box's
        /// nearest point lies outside it.</summary>
        public ContainmentType Contains(BoundingBox box)
        {
            float r2 = Radius * Radius;
            if (box.DistanceSquaredTo(Center) > r2)
                return ContainmentType.Disjoint;

            // The corner furthest from the centre decides containment.
            float dx = System.Math.Max(Center.X - box.Min.X, box.Max.X - Center.X);
            float dy = System.Math.Max(Center.Y - box.Min.Y, box.Max.Y - Center.Y);
            float dz = System.Math.Max(Center.Z - box.Min.Z, box.Max.Z - Center.Z);
            return dx * dx + dy * dy + dz * dz <= r2 ? ContainmentType.Contains : ContainmentType.Intersects;
        }
    }
}
