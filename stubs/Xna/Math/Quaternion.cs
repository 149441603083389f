// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Quaternion (own code, written from the game's callers).
// Convention: (X, Y, Z) = axis * sin(angle / 2), W = cos(angle / 2); Matrix.CreateFromQuaternion and
// CreateFromRotationMatrix are each other's inverse and read the matrix in the layout Jitter's
// JQuaternion.CreateFromMatrix uses (the game stores body orientations that way and rebuilds them here).
using System;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion CreateFromRotationMatrix(Matrix m)
        {
            float trace = m.M11 + m.M22 + m.M33;
            float s;
            if (trace > 0f)
            {
                s = (float)Math.Sqrt(trace + 1f);
                float f = 0.5f / s;
                return new Quaternion((m.M23 - m.M32) * f, (m.M31 - m.M13) * f, (m.M12 - m.M21) * f, s * 0.5f);
            }
            if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33);
                float f = 0.5f / s;
                return new Quaternion(s * 0.5f, (m.M12 + m.M21) * f, (m.M13 + m.M31) * f, (m.M23 - m.M32) * f);
            }
            if (m.M22 > m.M33)
            {
                s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33);
                float f = 0.5f / s;
                return new Quaternion((m.M21 + m.M12) * f, s * 0.5f, (m.M32 + m.M23) * f, (m.M31 - m.M13) * f);
            }
            s = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22);
            float g = 0.5f / s;
            return new Quaternion((m.M31 + m.M13) * g, (m.M32 + m.M23) * g, s * 0.5f, (m.M12 - m.M21) * g);
        }

        /// <summary>Spherical interpolation along the shorter arc.</summary>
        public static Quaternion Slerp(Quaternion q1, Quaternion q2, float amount)
        {
            float dot = q1.X * q2.X + q1.Y * q2.Y + q1.Z * q2.Z + q1.W * q2.W;
            float sign = 1f;
            if (dot < 0f)
            {
                dot = -dot;
                sign = -1f;
            }

            float w1, w2;
            if (dot > 0.999999f)
            {
                // Nearly the same rotation: linear weights avoid dividing by sin(0).
                w1 = 1f - amount;
                w2 = amount;
            }
            else
            {
                double angle = Math.Acos(dot);
                double inv = 1.0 / Math.Sin(angle);
                w1 = (float)(Math.Sin((1.0 - amount) * angle) * inv);
                w2 = (float)(Math.Sin(amount * angle) * inv);
            }
            w2 *= sign;
            return new Quaternion(
                w1 * q1.X + w2 * q2.X,
                w1 * q1.Y + w2 * q2.Y,
                w1 * q1.Z + w2 * q2.Z,
                w1 * q1.W + w2 * q2.W);
        }
    }
}
