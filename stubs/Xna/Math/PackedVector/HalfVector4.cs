// Stand-in for XNA 4.0 Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 (own code, written from
// the game's callers): four 16-bit floats in 8 bytes, X in the low bits, as the instance vertex data lays out.
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct HalfVector4
    {
        private ulong packedValue;

        public HalfVector4(float x, float y, float z, float w)
        {
            packedValue = ToHalf(x) | ((ulong)ToHalf(y) << 16) | ((ulong)ToHalf(z) << 32) | ((ulong)ToHalf(w) << 48);
        }

        /// <summary>IEEE 754 binary16, rounded to nearest; too large gives infinity, too small zero.</summary>
        internal static unsafe ushort ToHalf(float value)
        {
            uint bits = *(uint*)&value;
            uint sign = (bits >> 16) & 0x8000u;
            int exponent = (int)((bits >> 23) & 0xFF);
            uint mantissa = bits & 0x7FFFFFu;

            if (exponent == 0xFF) // infinity or NaN
                return (ushort)(sign | 0x7C00u | (mantissa != 0 ? 0x200u : 0u));

            int e = exponent - 127 + 15;
            if (e >= 31)
                return (ushort)(sign | 0x7C00u);
            if (e <= 0)
            {
                // Subnormal half: shift the mantissa (with its implicit 1) into place.
                if (e < -10)
                    return (ushort)sign;
                mantissa |= 0x800000u;
                int shift = 14 - e;
                uint half = mantissa >> shift;
                if (((mantissa >> (shift - 1)) & 1u) != 0)
                    half++;
                return (ushort)(sign | half);
            }
            uint result = ((uint)e << 10) | (mantissa >> 13);
            if ((mantissa & 0x1000u) != 0)
                result++; // a carry into the exponent is still the right rounding
            return (ushort)(sign | result);
        }
    }
}
