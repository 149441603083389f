/*
 * Batches billboard sprites through the generic Instancer. Each Add packs a view-relative position
 * and a four-float payload into one BillboardInstanceData entry. The vertex declaration tells the
 * GPU how those per-instance entries are laid out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ProjectFluid
{
    public class BillboardInstancer : Instancer<BillboardInstanceData>
    {
        public BillboardInstancer(Renderer _Renderer, ProjFluidLogger _Logger, int _CacheSize) : base(_Renderer, _Logger, _CacheSize)
        {

        }

        /// <summary>
        /// Add a sprite, the position is relative to the current viewport
        /// </summary>
        public bool Add(Vector3 Pos, Vector4 Payload)
        {
            BillboardInstanceData dat = new BillboardInstanceData();
            // The position is stored in half precision with W fixed at 1.
            dat.ViewPos = new HalfVector4(Pos.X, Pos.Y, Pos.Z, 1);
            dat.Payload = Payload;
            return Add(ref dat);
        }

        /// <summary>
        /// Add a sprite, the position is relative to the current viewport
        /// </summary>
        public bool Add(ref Vector3 Pos, ref Vector4 Payload)
        {
            // This does the same packing as the overload above; taking the arguments by ref avoids
            // copying the vectors at the call.
            BillboardInstanceData dat = new BillboardInstanceData();
            dat.ViewPos = new HalfVector4(Pos.X, Pos.Y, Pos.Z, 1);
            dat.Payload = Payload;
            return Add(ref dat);
        }

        protected override void InitInstanceVertexDeclaration()
        {
            VertexElement[] vd = new VertexElement[2];
            // HalfVector4 occupies 8 bytes, so the payload Vector4 starts at offset 8; usage
            // indices 1 and 2 feed the TEXCOORD1 and TEXCOORD2 shader inputs.
            vd[0] = new VertexElement(0, VertexElementFormat.HalfVector4, VertexElementUsage.TextureCoordinate, 1);
            vd[1] = new VertexElement(8, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2);
            instanceVertexDeclaration = new VertexDeclaration(vd);
        }
    }
}
