// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Matrix (own code, written from the game's callers).
// Right-handed, row vectors (v * M): row 1 is Right, row 2 Up, row 3 Backward (Forward = -row 3),
// row 4 the Translation.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14,
                      float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34,
                      float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get { return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1); }
        }

        public Vector3 Right
        {
            get { return new Vector3(M11, M12, M13); }
            set { M11 = value.X; M12 = value.Y; M13 = value.Z; }
        }

        public Vector3 Up
        {
            get { return new Vector3(M21, M22, M23); }
            set { M21 = value.X; M22 = value.Y; M23 = value.Z; }
        }

        public Vector3 Down
        {
            get { return new Vector3(-M21, -M22, -M23); }
            set { M21 = -value.X; M22 = -value.Y; M23 = -value.Z; }
        }

        public Vector3 Forward
        {
            get { return new Vector3(-M31, -M32, -M33); }
            set { M31 = -value.X; M32 = -value.Y; M33 = -value.Z; }
        }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x;
            m.M42 = y;
            m.M43 = z;
            return m;
        }

        public static Matrix CreateScale(float scale)
        {
            return CreateScale(scale, scale, scale);
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return CreateScale(scales.X, scales.Y, scales.Z);
        }

        public static void CreateScale(ref Vector3 scales, out Matrix result)
        {
            result = CreateScale(scales.X, scales.Y, scales.Z);
        }

        public static Matrix CreateScale(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M11 = x;
            m.M22 = y;
            m.M33 = z;
            return m;
        }

        // Rotations are counter-clockwise when looking down the axis towards the origin.
        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M22 = c; m.M23 = s;
            m.M32 = -s; m.M33 = c;
            return m;
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M13 = -s;
            m.M31 = s; m.M33 = c;
            return m;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s;
            m.M21 = -s; m.M22 = c;
            return m;
        }

        /// <summary>The axis is expected to be of unit length.</summary>
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X, y = axis.Y, z = axis.Z;
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1f - c;
            Matrix m = Identity;
            m.M11 = t * x * x + c; m.M12 = t * x * y + s * z; m.M13 = t * x * z - s * y;
            m.M21 = t * x * y - s * z; m.M22 = t * y * y + c; m.M23 = t * y * z + s * x;
            m.M31 = t * x * z + s * y; m.M32 = t * y * z - s * x; m.M33 = t * z * z + c;
            return m;
        }

        /// <summary>Same layout as the rotation that Quaternion.CreateFromRotationMatrix reads back.</summary>
        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, xz = q.X * q.Z, yz = q.Y * q.Z;
            float xw = q.X * q.W, yw = q.Y * q.W, zw = q.Z * q.W;
            Matrix m = Identity;
            m.M11 = 1f - 2f * (yy + zz); m.M12 = 2f * (xy + zw); m.M13 = 2f * (xz - yw);
            m.M21 = 2f * (xy - zw); m.M22 = 1f - 2f * (xx + zz); m.M23 = 2f * (yz + xw);
            m.M31 = 2f * (xz + yw); m.M32 = 2f * (yz - xw); m.M33 = 1f - 2f * (xx + yy);
            return m;
        }

        /// <summary>View matrix: the camera looks down its -Z axis.</summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(
                x.X, y.X, z.X, 0f,
                x.Y, y.Y, z.Y, 0f,
                x.Z, y.Z, z.Z, 0f,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1f);
        }

        /// <summary>Projection to clip space with depth 0 at the near and 1 at the far plane.</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            // No arguments are checked here: a field of view outside 0 to π, a near or far
            // distance that is not positive, or a near distance not below the far one still yields
            // a matrix, where XNA throws ArgumentOutOfRangeException; equal near and far distances
            // make depth 0, so M33 and M43 become infinite, or NaN when both are 0.
            float yScale = 1.0f / (float)Math.Tan(fieldOfView * 0.5f);
            float depth = nearPlaneDistance - farPlaneDistance;
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = farPlaneDistance / depth;
            m.M34 = -1f;
            m.M43 = nearPlaneDistance * farPlaneDistance / depth;
            return m;
        }

        public static Matrix CreateWorld(Vector3 position, Vector3 forward, Vector3 up)
        {
            Vector3 right = Vector3.Cross(forward, up);
            Vector3 realUp = Vector3.Cross(right, forward);
            Matrix m = Identity;
            m.Right = Vector3.Normalize(right);
            m.Up = Vector3.Normalize(realUp);
            m.Forward = Vector3.Normalize(forward);
            m.Translation = position;
            return m;
        }

        public static Matrix Transpose(Matrix m)
        {
            return new Matrix(
                m.M11, m.M21, m.M31, m.M41,
                m.M12, m.M22, m.M32, m.M42,
                m.M13, m.M23, m.M33, m.M43,
                m.M14, m.M24, m.M34, m.M44);
        }

        // 2x2 minors of the top two rows (s) and bottom two rows (c), shared by Determinant and Invert.
        private void Minors(out double s0, out double s1, out double s2, out double s3, out double s4, out double s5,
                            out double c0, out double c1, out double c2, out double c3, out double c4, out double c5)
        {
            // The minors, and so Determinant and Invert, are worked out in double and rounded to
            // float only at the end, while XNA works in float, so results can differ from XNA's in
            // the last bits.
            s0 = (double)M11 * M22 - (double)M21 * M12;
            s1 = (double)M11 * M23 - (double)M21 * M13;
            s2 = (double)M11 * M24 - (double)M21 * M14;
            s3 = (double)M12 * M23 - (double)M22 * M13;
            s4 = (double)M12 * M24 - (double)M22 * M14;
            s5 = (double)M13 * M24 - (double)M23 * M14;
            c5 = (double)M33 * M44 - (double)M43 * M34;
            c4 = (double)M32 * M44 - (double)M42 * M34;
            c3 = (double)M32 * M43 - (double)M42 * M33;
            c2 = (double)M31 * M44 - (double)M41 * M34;
            c1 = (double)M31 * M43 - (double)M41 * M33;
            c0 = (double)M31 * M42 - (double)M41 * M32;
        }

        public float Determinant()
        {
            double s0, s1, s2, s3, s4, s5, c0, c1, c2, c3, c4, c5;
            Minors(out s0, out s1, out s2, out s3, out s4, out s5, out c0, out c1, out c2, out c3, out c4, out c5);
            return (float)(s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
        }

        public static Matrix Invert(Matrix m)
        {
            double s0, s1, s2, s3, s4, s5, c0, c1, c2, c3, c4, c5;
            m.Minors(out s0, out s1, out s2, out s3, out s4, out s5, out c0, out c1, out c2, out c3, out c4, out c5);
            double inv = 1.0 / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
            return new Matrix(
                (float)((m.M22 * c5 - m.M23 * c4 + m.M24 * c3) * inv),
                (float)((-m.M12 * c5 + m.M13 * c4 - m.M14 * c3) * inv),
                (float)((m.M42 * s5 - m.M43 * s4 + m.M44 * s3) * inv),
                (float)((-m.M32 * s5 + m.M33 * s4 - m.M34 * s3) * inv),
                (float)((-m.M21 * c5 + m.M23 * c2 - m.M24 * c1) * inv),
                (float)((m.M11 * c5 - m.M13 * c2 + m.M14 * c1) * inv),
                (float)((-m.M41 * s5 + m.M43 * s2 - m.M44 * s1) * inv),
                (float)((m.M31 * s5 - m.M33 * s2 + m.M34 * s1) * inv),
                (float)((m.M21 * c4 - m.M22 * c2 + m.M24 * c0) * inv),
                (float)((-m.M11 * c4 + m.M12 * c2 - m.M14 * c0) * inv),
                (float)((m.M41 * s4 - m.M42 * s2 + m.M44 * s0) * inv),
                (float)((-m.M31 * s4 + m.M32 * s2 - m.M34 * s0) * inv),
                (float)((-m.M21 * c3 + m.M22 * c1 - m.M23 * c0) * inv),
                (float)((m.M11 * c3 - m.M12 * c1 + m.M13 * c0) * inv),
                (float)((-m.M41 * s3 + m.M42 * s1 - m.M43 * s0) * inv),
                (float)((m.M31 * s3 - m.M32 * s1 + m.M33 * s0) * inv));
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public static Matrix operator *(Matrix a, float s)
        {
            return new Matrix(
                a.M11 * s, a.M12 * s, a.M13 * s, a.M14 * s,
                a.M21 * s, a.M22 * s, a.M23 * s, a.M24 * s,
                a.M31 * s, a.M32 * s, a.M33 * s, a.M34 * s,
                a.M41 * s, a.M42 * s, a.M43 * s, a.M44 * s);
        }

        public static Matrix operator +(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 + b.M11, a.M12 + b.M12, a.M13 + b.M13, a.M14 + b.M14,
                a.M21 + b.M21, a.M22 + b.M22, a.M23 + b.M23, a.M24 + b.M24,
                a.M31 + b.M31, a.M32 + b.M32, a.M33 + b.M33, a.M34 + b.M34,
                a.M41 + b.M41, a.M42 + b.M42, a.M43 + b.M43, a.M44 + b.M44);
        }

        public static Matrix operator -(Matrix a, Matrix b)
        {
            return a + b * -1f;
        }
    }
}
