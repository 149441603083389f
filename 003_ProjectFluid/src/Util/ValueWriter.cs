using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid.Util
{
    /// <summary>
    /// Writes XNA vectors to a stream as consecutive Single values (X, Y, Z[, W]).
    /// </summary>
    public static class ValueWriter
    {
        public static void Write(StreamOperator stream, Vector3 v)
        {
            stream.Write(v.X);
            stream.Write(v.Y);
            stream.Write(v.Z);
        }

        public static void Write(StreamOperator stream, Vector4 v)
        {
            stream.Write(v.X);
            stream.Write(v.Y);
            stream.Write(v.Z);
            stream.Write(v.W);
        }
    }
}
