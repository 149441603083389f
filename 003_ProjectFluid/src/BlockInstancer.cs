/*
 * Packs block entities into per-instance data for the generic Instancer. Each entry holds a world
 * position and a scale as half-precision vectors. Plain blocks get unit scale and w = 1, while
 * solid blocks carry their own scale and put UVScale in the position's w.
 * InitInstanceVertexDeclaration describes that layout as two texture-coordinate channels for the
 * shaders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ProjectFluid
{
    public class BlockInstancer : Instancer<BlockInstanceData>
    {
        public BlockInstancer(Renderer _Renderer, ProjFluidLogger _Logger, int _CacheSize)
            : base(_Renderer, _Logger, _CacheSize)
        {

        }

        public bool Add(BlockEntity ent)
        {
            BlockInstanceData data = default(BlockInstanceData);
            var pos = ent.Position;
            // w is fixed at 1 for plain blocks; the other overload stores a UV scale in this slot.
            data.WorldPosition = new HalfVector4(pos.X, pos.Y, pos.Z, 1.0f);
            data.Scale = new HalfVector4(1.0f, 1.0f, 1.0f, 1.0f);
            return Add(ref data);
        }

        public bool Add(SolidBlockEntity ent)
        {
            BlockInstanceData data;
            var pos = ent.Position;
            // The w component carries UVScale, so shaders read the position and the UV scale from
            // one element.
            data.WorldPosition = new HalfVector4(pos.X, pos.Y, pos.Z, ent.UVScale);
            var sc = ent.Scale;
            // The w component of the scale is unused here and set to 0.
            data.Scale = new HalfVector4(sc.X, sc.Y, sc.Z, 0);
            return Add(data);
        }

        protected override void InitInstanceVertexDeclaration()
        {
            var d = new VertexElement[2];
            d[0] = new VertexElement(0, VertexElementFormat.HalfVector4,
                    VertexElementUsage.TextureCoordinate, 0);
            // Offset 8 because a HalfVector4 holds four 2-byte halves, so the scale channel starts
            // right after the position.
            d[1] = new VertexElement(8, VertexElementFormat.HalfVector4,
                VertexElementUsage.TextureCoordinate, 1);
            instanceVertexDeclaration = new VertexDeclaration(d);
        }
    }
}
