using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Frustum test with plane coherency: a caller keeps a bitmask of planes a box already lies
    /// fully inside and passes it back so those planes are not tested again.
    /// </summary>
    public class PlaneCoherencyBoundingFrustum
    {
        /// <summary>
        /// Index order matters: bit i of the masks in Contains refers to planes[i], so Set and
        /// PlaneBits must keep the same left, right, top, bottom, far, near order.
        /// </summary>
        public Plane[] planes = new Plane[6];

        [Flags]
        public enum PlaneBits
        {
            LEFT = 1 << 0,
            RIGHT = 1 << 1,
            TOP = 1 << 2,
            BOTTOM = 1 << 3,
            FAR = 1 << 4,
            NEAR = 1 << 5
        }

        public PlaneCoherencyBoundingFrustum()
        {

        }

        public PlaneCoherencyBoundingFrustum(BoundingFrustum bf)
        {
            this.Set(bf);
        }

        public void Set(BoundingFrustum bf)
        {
            planes[0] = bf.Left;
            planes[1] = bf.Right;
            planes[2] = bf.Top;
            planes[3] = bf.Bottom;
            planes[4] = bf.Far;
            planes[5] = bf.Near;
        }

        /// <summary>
        /// Bits set in maskedPlanes are counted as passed without testing. A plane the box lies
        /// fully inside is added to maskedPlanesOut; on Disjoint the out mask is whatever was
        /// gathered before the early return.
        /// </summary>
        public ContainmentType Contains(BoundingBox bb, UInt32 maskedPlanes, out UInt32 maskedPlanesOut)
        {
            maskedPlanesOut = maskedPlanes;

            int totalIn = 0;

            // iBit doubles with i, so it always equals 1 << i for i in 0..5.
            for (uint i = 0, iBit = 1; i < 6; i++, iBit *= 2 /* little trick not to compute "1 << i" who requires computing */)
            {
                if ((maskedPlanes & iBit) != 0)
                {
                    totalIn++;
                    continue;
                }

                PlaneIntersectionType react;
                bb.Intersects(ref planes[i], out react);

                switch (react)
                {
                    // Front of an XNA frustum plane is outside the frustum, so one such plane is
                    // enough to reject the box and skip the rest.
                    case PlaneIntersectionType.Front:
                        return ContainmentType.Disjoint;

                    case PlaneIntersectionType.Back:
                        // Back is fully inside this plane, so the box is counted as "in" and later
                        // calls need not test the plane again.
                        totalIn++;
                        maskedPlanesOut |= iBit;
                        break;

                    case PlaneIntersectionType.Intersecting:
                        break;
                    default:
                        System.Diagnostics.Debug.Assert(false);
                        break;
                }

            }

            // Contains needs all six planes masked or lying fully inside; any plane the box
            // straddles gives Intersects.
            return ((totalIn == 6) ? ContainmentType.Contains : ContainmentType.Intersects);

        }

        /// <summary>
        /// Same test, but one plane chosen by failPlaneHint is checked first so a plane that
        /// rejected the box last time can reject it again early. failPlaneHint must be 0..5 and is
        /// tested even if its mask bit is set.
        /// </summary>
        public ContainmentType Contains( BoundingBox bb, uint maskedPlanes, out uint maskedPlanesOut, int failPlaneHint, out int failPlaneHintOut)
        {
            failPlaneHintOut = 0;
            maskedPlanesOut = maskedPlanes;

            int totalIn = 0;

            {
                PlaneIntersectionType react;
                bb.Intersects(ref planes[failPlaneHint], out react);

                switch (react)
                {
                    case PlaneIntersectionType.Front:
                        // Report the rejecting plane so the next call can try it first.
                        failPlaneHintOut = failPlaneHint;
                        return ContainmentType.Disjoint;

                    case PlaneIntersectionType.Back:
                        totalIn++;
                        maskedPlanesOut |= (uint)(1 << failPlaneHint);
                        break;

                    case PlaneIntersectionType.Intersecting:
                        failPlaneHintOut = failPlaneHint;
                        break;
                    default:
                        System.Diagnostics.Debug.Assert(false);
                        break;
                }
            }

            for (int i = 0, iBit = 1; i < 6; i++, iBit *= 2 /* little trick not to compute "1 << i" who requires computing */)
            {
                // The hinted plane was handled above, so it is not counted twice toward totalIn.
                if (i == failPlaneHint)
                    continue;

                if ((maskedPlanes & iBit) != 0)
                {
                    totalIn++;
                    continue;
                }

                PlaneIntersectionType react;
                bb.Intersects(ref planes[i], out react);

                switch (react)
                {
                    case PlaneIntersectionType.Front:
                        failPlaneHintOut = i;
                        return ContainmentType.Disjoint;

                    case PlaneIntersectionType.Back:
                        totalIn++;
                        maskedPlanesOut |= (uint)iBit;
                        break;

                    case PlaneIntersectionType.Intersecting:
                        failPlaneHintOut = i;
                        break;
                    default:
                        System.Diagnostics.Debug.Assert(false);
                        break;
                }

            }

            return ((totalIn == 6) ? ContainmentType.Contains : ContainmentType.Intersects);
        }




    }
}
