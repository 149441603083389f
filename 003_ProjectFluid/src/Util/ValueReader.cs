using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid.Util
{
    /// <summary>
    /// Reads XNA vectors from a stream as consecutive Single values (X, Y, Z[, W]), the layout
    /// ValueWriter writes.
    /// </summary>
    public static class ValueReader
    {
        public static Vector3 ReadVector3(StreamOperator stream)
        {
            float x = stream.ReadSingle();
            float y = stream.ReadSingle();
            float z = stream.ReadSingle();
            return new Vector3(x, y, z);
        }

        public static Vector4 ReadVector4(StreamOperator stream)
        {
            float x = stream.ReadSingle();
            float y = stream.ReadSingle();
            float z = stream.ReadSingle();
            float w = stream.ReadSingle();
            return new Vector4(x, y, z, w);
        }
    }
}
