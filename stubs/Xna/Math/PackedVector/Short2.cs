// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Graphics.PackedVector.Short2 (own code, written from the
// game's callers): two signed 16-bit integers in 4 bytes, used as a vertex field.
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct Short2
    {
        private uint packedValue;

        public Short2(float x, float y)
        {
            packedValue = (ushort)(short)System.Math.Round(x) | ((uint)(ushort)(short)System.Math.Round(y) << 16);
        }
    }
}
