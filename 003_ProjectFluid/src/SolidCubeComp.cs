/*
 * Component that draws its owner as a textured cube with the SolidBlock effect. Textures and
 * material settings come from BlockTextureLibrary by texture index. The cube buffers are static
 * and are fetched from BlockEntity in Initialize, which must run before DrawGeometry. A caller
 * picks and configures the effect with an OnBeginDraw overload, applies a pass, then calls
 * DrawGeometry. Only the G-buffer fill and Z pre-pass stages produce an effect, and any other
 * stage yields null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class SolidCubeComp : IEntityComponent
    {
        Entity _Owner;
        public Entity Owner
        {
            get { return _Owner; }
            private set { _Owner = value; }
        }
        OrientedEntity _OrientedOwner;
        public OrientedEntity OrientedOwner
        {
            get
            {
                return _OrientedOwner;
            }
            private set
            {
                _OrientedOwner = value;
            }
        }

        /// <summary>
        /// SetTextureIndex changes ColorMap and NormalMap at once, but Material keeps the settings
        /// looked up in the constructor.
        /// </summary>
        protected int TextureIndex;

        protected Effect effect;
        /// <summary>
        /// Looked up once, from the texture index the component was built with.
        /// </summary>
        MaterialSettings Material;

        /// <summary>
        /// Shared by all instances, and each Initialize call assigns them again from GetCubeVB.
        /// </summary>
        protected static VertexBuffer cube_verts;
        protected static IndexBuffer cube_indices;

        public SolidCubeComp(OrientedEntity _Owner, int _TextureIndex)
        {
            this.OrientedOwner = _Owner;
            this.TextureIndex = _TextureIndex;
            effect = GameManager.EffectManager.Get("SolidBlock");
            Material = BlockTextureLibrary.GetBlockMaterialSettings(TextureIndex);
        }

        public virtual void Initialize()
        {
            BlockEntity.GetCubeVB(out cube_verts, out cube_indices);
        }

        public void SetTextureIndex(int index)
        {
            TextureIndex = index;
        }

        public Texture2D ColorMap
        {
            get
            {
                return BlockTextureLibrary.GetBlockColorMap(TextureIndex);
            }
        }
        public Texture2D NormalMap
        {
            get
            {
                return BlockTextureLibrary.GetBlockNormalMap(TextureIndex);
            }
        }

        public virtual void Update(float deltaSecs)
        { }

        public virtual void DrawGeometry(int stage, EffectPass pass)
        {
            var device = GameManager.GraphicsDevice;
            device.SetVertexBuffer(cube_verts);
            device.Indices = cube_indices;
            // The triangle count is the index count divided by three, so 36 indices draw 12
            // triangles.
            device.DrawIndexedPrimitives(
                PrimitiveType.TriangleList,
                0, 0, cube_verts.VertexCount, 0, cube_indices.IndexCount / 3);
            // Reported to the renderer after every draw.
            GameManager.Renderer.PushDrawCall();
        }

        public Effect OnBeginDraw(int stage, bool instanced = false)
        {
            if (stage == RenderStages.FrameGBufferFill) // rendering of standard geometry
            {
                // shader variation
                int index = GameManager.GameGraphics.BlockQualityLevel << 16;
                // The quality level sits from bit 16 upward, with bit 1 for tangents and bit 0 for
                // instanced. Quality 1 with tangents, not instanced, gives 0x10002.
                if (GameManager.SystemSettings.IncludeTangentsInVB) index |= 2;
                if (instanced) index |= 1;

                // Resolved through SolidBlockEntity's technique cache.
                effect.CurrentTechnique = effect.Techniques[SolidBlockEntity.GetCachedTechnique(index)];

                // samplers
                effect.Parameters["COLORTEX"].SetValue(ColorMap);
                // MATERIAL_SETTINGS, set next, scales glossiness by 1/255, so a glossiness of 255
                // becomes 1.0.
                effect.Parameters["NORMALSTEX"].SetValue(NormalMap);

                // parameters
                effect.Parameters["MATERIAL_SETTINGS"].SetValue(new Vector3(
                    Material.BumpStrength,
                    Material.SpecularStrength,
                    Material.Glossiness / 255F));
                effect.Parameters["PARALLAX_SCALE_BIAS"].SetValue(new Vector2(Material.ParallaxHeightScale, Material.ParallaxHeightOffset));
                // no texture repeats
                effect.Parameters["UV_SCALE"].SetValue(new Vector2(1F, 1F));

                // standard parameters
                if (instanced)
                {
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                }
                else
                {
                    // The direct path uses the owner's Transform, so OrientedOwner must be set.
                    EffectParameters.SetupStandardEffectParameters(effect, OrientedOwner.Transform);
                }
                return effect;
            }
            else if (stage == RenderStages.ZPrePass)
            {
                // shader variation
                effect.CurrentTechnique = effect.Techniques[instanced ? "Technique_ZPre_Instanced" : "Technique_ZPre"];

                // standard parameters
                if (instanced)
                {
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                }
                else
                {
                    EffectParameters.SetupStandardEffectParameters(effect, OrientedOwner.Transform);
                }
                return effect;
            }
            else return null;
        }

        /// <summary>
        /// Overload for a caller-supplied world matrix. It never draws instanced, so bit 0 stays
        /// clear and the Z pre-pass uses the plain technique.
        /// </summary>
        public Effect OnBeginDraw(int stage, Matrix transform)
        {
            if (stage == RenderStages.FrameGBufferFill) // rendering of standard geometry
            {
                // shader variation
                int index = GameManager.GameGraphics.BlockQualityLevel << 16;
                if (GameManager.SystemSettings.IncludeTangentsInVB) index |= 2;
                effect.CurrentTechnique = effect.Techniques[SolidBlockEntity.GetCachedTechnique(index)];

                // samplers
                effect.Parameters["COLORTEX"].SetValue(ColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(NormalMap);

                // parameters
                effect.Parameters["MATERIAL_SETTINGS"].SetValue(new Vector3(
                    Material.BumpStrength,
                    Material.SpecularStrength,
                    Material.Glossiness / 255F));
                effect.Parameters["PARALLAX_SCALE_BIAS"].SetValue(new Vector2(Material.ParallaxHeightScale, Material.ParallaxHeightOffset));
                // no texture repeats
                effect.Parameters["UV_SCALE"].SetValue(new Vector2(1F, 1F));

                // standard parameters
                EffectParameters.SetupStandardEffectParameters(effect, transform);
                return effect;
            }
            else if (stage == RenderStages.ZPrePass)
            {
                // shader variation
                effect.CurrentTechnique = effect.Techniques["Technique_ZPre"];

                // standard parameters
                EffectParameters.SetupStandardEffectParameters(effect, transform);
                return effect;
            }
            else return null;
        }
    }
}
