/*
 * Turns fluid entities into per-instance records for the generic Instancer cache. Each Add first
 * refreshes a dirty transform. It then copies the first three matrix columns, with the translation
 * in each w component, into three Vector4s, and appends the UV offset and an effect factor. The
 * record goes to the base Add, which returns false when the cache is full.
 * InitInstanceVertexDeclaration describes the record as four 16-byte Vector4 texture coordinates
 * with usage indices 1 to 4.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class FluidInstancer : Instancer<FluidInstanceData>
    {
        #region STRUCT DEFINITIONS
        #endregion

        public FluidInstancer(Renderer _Renderer, ProjFluidLogger _Logger, int _CacheSize) : base(_Renderer, _Logger, _CacheSize)
        {

        }

        /// <summary>
        /// Pulls Non-static prop data from the entity and sends it to the cache for rendering
        /// </summary>
        /// <param name="ent">A fluid entity to draw as an instance</param>
        public bool Add(FluidEntity ent)
        {
            // The transform fields are read directly below, so a stale matrix would place the
            // instance wrongly.
            if (ent.dirtyTransform)
            {
                ent.UpdateTransform();
            }
            // Each Vector4 is one matrix column, with the translation in w. Dotting it with
            // (x,y,z,1) yields one world coordinate.
            FluidInstanceData fd = new FluidInstanceData()
            {
                Orient0 = new Vector4(ent.transform.M11, ent.transform.M21, ent.transform.M31, ent.transform.M41), //NOTE: .net is row-major
                Orient1 = new Vector4(ent.transform.M12, ent.transform.M22, ent.transform.M32, ent.transform.M42),
                Orient2 = new Vector4(ent.transform.M13, ent.transform.M23, ent.transform.M33, ent.transform.M43),
                //length = 12

                UVOffsetTransition = new Vector4(ent.UVOffset, ent.FluidEffectFactor, 0.0f)
                //length = 16
            };
            // A false result means the cache was full and this entity was not queued.
            return Add(ref fd);
        }

        /// <summary>
        /// This works like the FluidEntity overload, except the effect factor is remapped for lava.
        /// </summary>
        public bool Add(LavaFluidEntity ent)
        {
            if (ent.dirtyTransform)
            {
                ent.UpdateTransform();
            }
            // Factors above 0.1 map to factor × 0.9 + 0.08, and factors at or below 0.1 become 0.
            // For example, 0.5 gives 0.53 and 1 gives 0.98.
            FluidInstanceData fd = new FluidInstanceData()
            {
                Orient0 = new Vector4(ent.transform.M11, ent.transform.M21, ent.transform.M31, ent.transform.M41), //NOTE: .net is row-major
                Orient1 = new Vector4(ent.transform.M12, ent.transform.M22, ent.transform.M32, ent.transform.M42),
                Orient2 = new Vector4(ent.transform.M13, ent.transform.M23, ent.transform.M33, ent.transform.M43),
                //length = 12

                UVOffsetTransition = new Vector4(ent.UVOffset, ent.FluidEffectFactor > 0.1f ? ent.FluidEffectFactor * 0.9f + 0.08f : 0.0f, 0.0f)
                //length = 16
            };
            return Add(ref fd);
        }

        #region Instancer overrides
        protected override void InitInstanceVertexDeclaration()
        {
            // The offsets 0, 16, 32 and 48 step by the size of one Vector4 and follow the field
            // order of the record built in Add.
            VertexElement[] instanceStreamElements =
            {
                new VertexElement(  0, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement( 16, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement( 32, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement( 48, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 4),
            };
            // This declaration is what Instancer uses when it creates its dynamic instance buffer.
            instanceVertexDeclaration = new VertexDeclaration(instanceStreamElements);
        }
        #endregion
    }
}
