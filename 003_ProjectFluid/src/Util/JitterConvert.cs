using Jitter.LinearMath;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Util
{
    /// <summary>
    /// Conversions between XNA and Jitter math types, callable as JitterConvert.Convert(x) or as
    /// x.Convert(). Both libraries use row vectors, so matrices copy element by element.
    /// </summary>
    public static class JitterConvert
    {
        public static JVector Convert(this Vector3 v)
        {
            return new JVector(v.X, v.Y, v.Z);
        }

        public static Vector3 Convert(this JVector v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static BoundingBox Convert(this JBBox box)
        {
            return new BoundingBox(Convert(box.Min), Convert(box.Max));
        }

        /// <summary>
        /// The 3x3 orientation becomes the rotation part of a matrix without translation.
        /// </summary>
        public static Matrix Convert(this JMatrix m)
        {
            return new Matrix(
                m.M11, m.M12, m.M13, 0f,
                m.M21, m.M22, m.M23, 0f,
                m.M31, m.M32, m.M33, 0f,
                0f, 0f, 0f, 1f);
        }

        /// <summary>
        /// Writes the orientation into the rotation part of result; its translation row and
        /// column are left as they are.
        /// </summary>
        public static void Convert(this JMatrix m, ref Matrix result)
        {
            result.M11 = m.M11; result.M12 = m.M12; result.M13 = m.M13;
            result.M21 = m.M21; result.M22 = m.M22; result.M23 = m.M23;
            result.M31 = m.M31; result.M32 = m.M32; result.M33 = m.M33;
        }

        /// <summary>
        /// Keeps the upper 3x3 part; translation is dropped.
        /// </summary>
        public static JMatrix Convert(this Matrix m)
        {
            JMatrix r = new JMatrix();
            r.M11 = m.M11; r.M12 = m.M12; r.M13 = m.M13;
            r.M21 = m.M21; r.M22 = m.M22; r.M23 = m.M23;
            r.M31 = m.M31; r.M32 = m.M32; r.M33 = m.M33;
            return r;
        }
    }
}
