// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2 (own code, written from
// the game's callers): two 16-bit floats in 4 bytes, the texel of a HalfVector2 surface.
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct HalfVector2
    {
        private uint packedValue;
    }
}
