/*
 * Per-instance mesh orientation as three Vector4 rows, 48 bytes.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public struct MeshInstanceData
    {
        public Vector4 Orient0;
        public Vector4 Orient1;
        public Vector4 Orient2;
    }
}
