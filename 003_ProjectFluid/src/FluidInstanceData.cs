/*
 * Per-instance data of 64 bytes: three Vector4 orientation rows and one Vector4 UV offset and
 * transition, 16 bytes each.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    [StructLayout(LayoutKind.Sequential, Size = 64, Pack = 4)]
    public struct FluidInstanceData
    {
        public Vector4 Orient0;
        public Vector4 Orient1;
        public Vector4 Orient2;

        public Vector4 UVOffsetTransition;
    }
}
