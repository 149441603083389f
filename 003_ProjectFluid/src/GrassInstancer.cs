/*
 * Turns each grass entity's world transform into a compact per-instance record and tells the GPU
 * how that record is laid out. Add splits the 4x4 matrix into three half-precision rows and passes
 * the record by reference to the base Instancer's Add. InitInstanceVertexDeclaration exposes the
 * same three rows as texture coordinates 1 to 3 of the instance stream, so the field order and the
 * element offsets must stay in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ProjectFluid
{
    /// <summary>
    /// Instance data for grass tufts is the transposed transform as three half-precision rows,
    /// 24 bytes per instance.
    /// </summary>
    public class GrassInstancer : Instancer<GrassInstanceData>
    {
        public GrassInstancer(Renderer _Renderer, ProjFluidLogger _Logger, int _CacheSize) : base(_Renderer, _Logger, _CacheSize)
        {
        }

        public bool Add(GrassEntity ent)
        {
            var t = ent.Transform;
            // Each row takes one matrix column, so the translation (M41..M43) ends up in the W
            // components; a tuft at (5, 0, 2) gives Orient0.W = 5, Orient1.W = 0 and Orient2.W =
            // 2.
            GrassInstanceData gd = new GrassInstanceData()
            {
                Orient0 = new HalfVector4(t.M11, t.M21, t.M31, t.M41),
                Orient1 = new HalfVector4(t.M12, t.M22, t.M32, t.M42),
                Orient2 = new HalfVector4(t.M13, t.M23, t.M33, t.M43),
            };
            // The result is the base Instancer's answer for this record.
            return Add(ref gd);
        }

        protected override void InitInstanceVertexDeclaration()
        {
            // Offsets follow the three 8-byte HalfVector4 fields of GrassInstanceData.
            VertexElement[] instanceStreamElements =
            {
                new VertexElement(  0, VertexElementFormat.HalfVector4, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(  8, VertexElementFormat.HalfVector4, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement( 16, VertexElementFormat.HalfVector4, VertexElementUsage.TextureCoordinate, 3),
            };
            // Three 8-byte elements make a 24-byte instance stride.
            instanceVertexDeclaration = new VertexDeclaration(instanceStreamElements);
        }
    }
}
