/*
 * Per-instance grass orientation as three half-precision Vector4 rows of 8 bytes each, 24 bytes in
 * total, which the declared Size fixes as the stride.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    [StructLayout(LayoutKind.Sequential, Size = 24, Pack = 4)]
    public struct GrassInstanceData
    {
        public Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 Orient0;
        public Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 Orient1;
        public Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 Orient2;
    }
}
