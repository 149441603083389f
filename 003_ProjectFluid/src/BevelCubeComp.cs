/*
 * Renders one bevelled cube block with the "SolidBumpEffectReloaded" effect and the colour and
 * normal textures of its block texture index. All instances share one static model, loaded by
 * Initialize, whose first mesh part is either drawn directly by DrawGeometry or handed to a block
 * or mesh instancer. OnBeginDraw must run before drawing: it picks the technique for the render
 * stage and sets textures and transforms. It returns null for any stage other than the normal and
 * depth-prepass stages, so the caller gets no effect for those stages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class BevelCubeComp : IEntityComponent
    {
        public readonly int TextureIndex;
        protected Effect effect;
        private MaterialSettings Material;
        /// <summary>
        /// Set by setUsesBlockInstancer and never cleared in this class; it selects the
        /// block-instancer variants of the instanced techniques in OnBeginDraw.
        /// </summary>
        private bool usesBlockInstancer = false;

        private Entity _Owner;
        public Entity Owner { get { return _Owner; } private set { _Owner = value; } }

        private OrientedEntity _Parent;
        public OrientedEntity OrientedOwner { get { return _Parent; } private set { _Parent = value; } }

        public BevelCubeComp(OrientedEntity _Owner, int _TextureIndex)
        {
            OrientedOwner = _Owner;
            
            TextureIndex = _TextureIndex;
            effect = GameManager.EffectManager.Get("SolidBumpEffectReloaded");
            Material = BlockTextureLibrary.GetBlockMaterialSettings(TextureIndex);
        }

        /// <summary>
        /// Loads the shared static model through the content manager. Every dispatch and draw path
        /// reads model.Meshes[0].MeshParts[0], so this must run before any of them.
        /// </summary>
        public void Initialize()
        {
            CreateModel();
        }

        public void setUsesBlockInstancer() {
            usesBlockInstancer = true;
        }

        public void Update(float deltaSecs)
        {
        }

        public Texture2D ColorMap
        {
            get { return BlockTextureLibrary.GetBlockColorMap(TextureIndex); }
        }

        public Texture2D NormalMap
        {
            get { return BlockTextureLibrary.GetBlockNormalMap(TextureIndex); }
        }

        public void DispatchToInstancer(BlockInstancer instancer, int stage, bool clear = true)
        {
            System.Diagnostics.Debug.Assert(model != null);
            ModelMeshPart part = model.Meshes[0].MeshParts[0];

            instancer.Dispatch(part.VertexBuffer, part.IndexBuffer, clear, true);
        }

        public void DispatchToInstancer(MeshInstancer instancer, int stage, bool clear = true)
        {
            System.Diagnostics.Debug.Assert(model != null);
            instancer.Dispatch(model.Meshes[0].MeshParts[0], clear);
        }

        /// <summary>
        /// Binds the first mesh part's buffers and draws it without instancing, passing the part's
        /// VertexOffset as base vertex so its indices address the part's own vertices.
        /// </summary>
        public void DrawGeometry(int stage, EffectPass pass)
        {
            GameManager.Renderer.FixNullSamplerBug();
            ModelMeshPart part = model.Meshes[0].MeshParts[0];

            GraphicsDevice device = GameManager.GraphicsDevice;
            device.SetVertexBuffer(part.VertexBuffer);
            device.Indices = part.IndexBuffer;

            device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                part.VertexOffset, 0,
                part.NumVertices,
                part.StartIndex,
                part.PrimitiveCount);

            GameManager.Renderer.PushDrawCall();
        }

        public Effect OnBeginDraw(int stage, bool instanced = false)
        {
            if (stage == Renderer.RS_NORMAL)
            {
                int technique;
                // Key layout: the quality level sits in bits 16 and up, 2 means tangents in the
                // vertex buffer, 1 means instanced, and 4 means block instancer (only together
                // with instanced). For example, quality 2 with tangents, block-instanced, gives
                // (2<<16)|2|1|4 = 131079.
                technique = (GameManager.GameGraphics.BlockQualityLevel << 16);
                if (GameManager.SystemSettings.IncludeTangentsInVB)
                    technique |= 2;
                if (instanced)
                {
                    technique |= 1;
                    if (usesBlockInstancer)
                        technique |= 4;
                }

                // The cached lookup turns the bit key into the index used on effect.Techniques.
                effect.CurrentTechnique = effect.Techniques[CurrentPipeBlockEntity.GetCachedTechnique(technique)];
                effect.Parameters["COLORTEX"].SetValue(ColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(NormalMap);

                // Instanced draws set no world matrix; single draws use the owner's transform.
                if (instanced)
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                else
                    EffectParameters.SetupStandardEffectParameters(effect, OrientedOwner.Transform);

                return effect;
            }
            else if (stage == Renderer.RS_ZPRE_NEWAGE)
            {
                // Depth prepass: the block instancer gets Technique_Instanced_ZPre, the mesh
                // instancer gets Technique_Instanced_ZPre_2, and non-instanced draws get
                // Technique_ZPre. No textures are set for this stage.
                effect.CurrentTechnique = effect.Techniques[
                    instanced ?
                    (usesBlockInstancer ?
                    "Technique_Instanced_ZPre" :
                    "Technique_Instanced_ZPre_2") :
                    "Technique_ZPre"];

                if (instanced)
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                else
                    EffectParameters.SetupStandardEffectParameters(effect, OrientedOwner.Transform);

                return effect;
            }

            return null;
        }

        /// <summary>
        /// Non-instanced variant that takes an explicit transform instead of the owner's, so its
        /// technique key never has bits 1 or 4 set.
        /// </summary>
        public Effect OnBeginDraw(int stage, ref Matrix transform)    
        {
            if (stage == Renderer.RS_NORMAL)
            {
                int technique = (GameManager.GameGraphics.BlockQualityLevel << 16);
                if (GameManager.SystemSettings.IncludeTangentsInVB)
                    technique |= 2;

                effect.CurrentTechnique = effect.Techniques[SolidBlockEntity.GetCachedTechnique(technique)];
                effect.Parameters["COLORTEX"].SetValue(ColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(NormalMap);
                EffectParameters.SetupStandardEffectParameters(effect, ref transform);

                return effect;
            }
            else if (stage == Renderer.RS_ZPRE_NEWAGE)
            {
                effect.CurrentTechnique = effect.Techniques["Technique_ZPre"];
                EffectParameters.SetupStandardEffectParameters(effect, ref transform);
                return effect;
            }

            return null;
        }

        private static string modelName = "bevel_cube";
        /// <summary>
        /// Static, so one model is shared by every BevelCubeComp; each Initialize call loads it
        /// again.
        /// </summary>
        private static Model model;
        protected static void CreateModel()
        {
            model = GameManager.GameContentManager.Load<Model>(modelName);
        }
    }
}
