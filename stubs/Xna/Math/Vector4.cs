// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Vector4 (own code, written from the game's callers).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// ToString is not overridden here, so it gives the type name, unlike XNA's "{X:.. Y:.. Z:..
    /// W:..}" form.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(Vector3 value, float w)
        {
            X = value.X;
            Y = value.Y;
            Z = value.Z;
            W = w;
        }

        public Vector4(Vector2 value, float z, float w)
        {
            X = value.X;
            Y = value.Y;
            Z = z;
            W = w;
        }

        public static Vector4 Zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

        /// <summary>v * M with the full 4x4 matrix (no divide by W).</summary>
        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43,
                v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }

        /// <summary>A Vector3 is taken as a point (W = 1).</summary>
        public static Vector4 Transform(Vector3 position, Matrix m)
        {
            return Transform(new Vector4(position, 1f), m);
        }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
        public static Vector4 operator /(Vector4 a, float d) { float inv = 1.0f / d; return new Vector4(a.X * inv, a.Y * inv, a.Z * inv, a.W * inv); }
    }
}
