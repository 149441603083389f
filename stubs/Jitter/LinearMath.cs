// Stand-in for the Jitter physics engine: Jitter.LinearMath (JVector, JMatrix, JQuaternion, JBBox).
// Own code, written from the game's callers. Row-vector convention as Jitter: a vector v is
// transformed by a matrix M as v * M, so the rows of an orientation matrix are the body's local
// axes in world space.
using System;

namespace Jitter.LinearMath
{
    public struct JVector
    {
        public float X, Y, Z;

        public static readonly JVector Zero = new JVector(0, 0, 0);
        public static readonly JVector One = new JVector(1, 1, 1);
        public static readonly JVector Up = new JVector(0, 1, 0);

        public JVector(float x, float y, float z) { X = x; Y = y; Z = z; }
        public JVector(float xyz) { X = xyz; Y = xyz; Z = xyz; }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }
        public void Normalize() { this = Normalize(this); }
        public void Negate() { X = -X; Y = -Y; Z = -Z; }
        public bool IsNearlyZero() { return LengthSquared() < 1e-12f; }

        public static JVector Normalize(JVector v)
        {
            float l = v.Length();
            return new JVector(v.X / l, v.Y / l, v.Z / l);
        }

        public static float Dot(JVector a, JVector b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static float Dot(ref JVector a, ref JVector b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        internal static JVector Cross(JVector a, JVector b)
        {
            return new JVector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        /// <summary> v * m </summary>
        internal static JVector Transform(JVector v, JMatrix m)
        {
            // Only this internal by-value form exists here; Jitter's Transform is public and also
            // comes as an overload taking ref arguments and giving its result through an out
            // parameter.
            return new JVector(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                               v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                               v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        /// <summary> v * transpose(m): world to local for an orientation m. </summary>
        internal static JVector TransposedTransform(JVector v, JMatrix m)
        {
            // Internal here, while Jitter's TransposedTransform is public.
            return new JVector(v.X * m.M11 + v.Y * m.M12 + v.Z * m.M13,
                               v.X * m.M21 + v.Y * m.M22 + v.Z * m.M23,
                               v.X * m.M31 + v.Y * m.M32 + v.Z * m.M33);
        }

        internal static JVector Min(JVector a, JVector b) { return new JVector(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)); }
        internal static JVector Max(JVector a, JVector b) { return new JVector(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)); }

        public static JVector operator +(JVector a, JVector b) { return new JVector(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static JVector operator -(JVector a, JVector b) { return new JVector(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static JVector operator *(JVector v, float f) { return new JVector(v.X * f, v.Y * f, v.Z * f); }
        public static JVector operator *(float f, JVector v) { return new JVector(v.X * f, v.Y * f, v.Z * f); }
        public static bool operator ==(JVector a, JVector b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(JVector a, JVector b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is JVector && (JVector)obj == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString() { return "X=" + X + " Y=" + Y + " Z=" + Z; }
    }

    public struct JMatrix
    {
        public float M11, M12, M13, M21, M22, M23, M31, M32, M33;

        public static readonly JMatrix Identity = new JMatrix { M11 = 1, M22 = 1, M33 = 1 };
        public static readonly JMatrix Zero = new JMatrix();

        public static JMatrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new JMatrix { M11 = 1, M22 = c, M23 = s, M32 = -s, M33 = c };
        }

        public static JMatrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new JMatrix { M11 = c, M12 = s, M21 = -s, M22 = c, M33 = 1 };
        }

        internal JVector Row(int i)
        {
            return i == 0 ? new JVector(M11, M12, M13) : i == 1 ? new JVector(M21, M22, M23) : new JVector(M31, M32, M33);
        }

        internal static JMatrix FromRows(JVector a, JVector b, JVector c)
        {
            return new JMatrix { M11 = a.X, M12 = a.Y, M13 = a.Z, M21 = b.X, M22 = b.Y, M23 = b.Z, M31 = c.X, M32 = c.Y, M33 = c.Z };
        }

        internal static JMatrix Multiply(JMatrix a, JMatrix b)
        {
            // Internal in this stub; Jitter's JMatrix.Multiply is public.
            return FromRows(JVector.Transform(a.Row(0), b), JVector.Transform(a.Row(1), b), JVector.Transform(a.Row(2), b));
        }

        internal static JMatrix Transpose(JMatrix m)
        {
            // Internal in this stub; Jitter's JMatrix.Transpose is public.
            return new JMatrix { M11 = m.M11, M12 = m.M21, M13 = m.M31, M21 = m.M12, M22 = m.M22, M23 = m.M32, M31 = m.M13, M32 = m.M23, M33 = m.M33 };
        }
    }

    /// <summary> Rotation quaternion with the same convention as XNA's, so the game can slerp it there. </summary>
    public struct JQuaternion
    {
        public float X, Y, Z, W;

        public static JQuaternion CreateFromMatrix(JMatrix m)
        {
            JQuaternion q;
            float trace = m.M11 + m.M22 + m.M33;
            if (trace > 0)
            {
                float s = (float)Math.Sqrt(trace + 1f);
                q.W = s * 0.5f; s = 0.5f / s;
                q.X = (m.M23 - m.M32) * s; q.Y = (m.M31 - m.M13) * s; q.Z = (m.M12 - m.M21) * s;
            }
            else if (m.M11 >= m.M22 && m.M11 >= m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M11 - m.M22 - m.M33), h = 0.5f / s;
                q.X = 0.5f * s; q.Y = (m.M12 + m.M21) * h; q.Z = (m.M13 + m.M31) * h; q.W = (m.M23 - m.M32) * h;
            }
            else if (m.M22 > m.M33)
            {
                float s = (float)Math.Sqrt(1f + m.M22 - m.M11 - m.M33), h = 0.5f / s;
                q.X = (m.M21 + m.M12) * h; q.Y = 0.5f * s; q.Z = (m.M32 + m.M23) * h; q.W = (m.M31 - m.M13) * h;
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m.M33 - m.M11 - m.M22), h = 0.5f / s;
                q.X = (m.M31 + m.M13) * h; q.Y = (m.M32 + m.M23) * h; q.Z = 0.5f * s; q.W = (m.M12 - m.M21) * h;
            }
            return q;
        }
    }

    /// <summary> Axis-aligned bounding box in world space. </summary>
    public struct JBBox
    {
        public JVector Min;
        public JVector Max;
    }
}
