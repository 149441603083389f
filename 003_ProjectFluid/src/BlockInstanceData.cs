using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Two HalfVector4 fields of 8 bytes each fill 16 bytes; the declared Size keeps the stride at
    /// 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16, Pack = 4)]
    public struct BlockInstanceData
    {
        public Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 WorldPosition;
        public Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector4 Scale;
    }
}
