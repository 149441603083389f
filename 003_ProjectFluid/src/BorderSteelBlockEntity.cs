/*
 * Draws steel border blocks with rusty border textures and batches them through one shared mesh
 * instancer. Each visualization update clears the block's queued flag. Draw then queues the block
 * once per frame, or draws it directly if the instancer refuses it. When the next entity in the
 * draw list has a different draw order, or the list ends, the queued geometry is dispatched with
 * the instanced shader variant. Only the G-buffer fill and Z pre-pass stages are active, and the
 * opaque blend stage gets no effect.
 */
using System.Collections.Generic;
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class BorderSteelBlockEntity : BlockEntity
    {
        /// <summary>
        /// Shared by all these blocks. Draw relies on them sitting next to each other in the
        /// ordered list so it can find the last block of a run.
        /// </summary>
        public const int DRAWORDER = 1091;
        public const int INSTANCER_INITIAL_CACHE_SIZE = 32;

        /// <summary>
        /// Created by the first block constructed; every later block uses the same object.
        /// </summary>
        public static MeshInstancer DefaultInstancer = null;

        private MeshInstancer instancer = null;
        /// <summary>
        /// True once this block has been queued since the last UpdateVisualization, so Draw in a
        /// second stage does not queue it again.
        /// </summary>
        private bool inInstancer = false;
        /// <summary>
        /// Dispatch in this stage passes clear as true, and dispatch in every other stage passes
        /// false.
        /// </summary>
        private int lastInstancedStage;
        protected EffectMeshComp effectMesh;
        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;

        public BorderSteelBlockEntity(Vector3 pos, FluidScene scene, short blockID,
            float _Scale = 1F, Effect eSolid = null)
            : base(pos, scene, blockID, eSolid ?? GameManager.EffectManager.Get("SolidBumpEffect"), -1, 1F)
        {
            DrawOrder = DRAWORDER;
            borderColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_a");
            borderNormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_nm");
            effectMesh = new EffectMeshComp(this, "glass_border");
            // The other stages are not listed, which matches OnBeginDraw returning null for
            // OpaqueBlend.
            ActiveRenderStages = RenderStages.FrameGBufferFill | RenderStages.ZPrePass;
            lastInstancedStage = RenderStages.FrameGBufferFill;

            Scale = _Scale;

            if (DefaultInstancer == null)
            {
                DefaultInstancer = new MeshInstancer(
                    GameManager.Renderer,
                    GameManager.Logger,
                    INSTANCER_INITIAL_CACHE_SIZE,
                    false);
            }
            instancer = DefaultInstancer;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            effectMesh.Initialize();
        }

        protected override EntityType _type
        {
            get { return EntityType.None; }
        }
        protected override bool _needUpdate
        {
            get { return true; }
        }
        protected override bool _isStatic
        {
            get { return false; }
        }
        protected override bool _causesCollisions
        {
            get { return true; }
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            effectMesh.Update(deltaSecs);
            // Reset every frame so the block is queued again on its next Draw.
            inInstancer = false;
            base.UpdateVisualization(deltaSecs);
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if (!inInstancer)
            {
                // When Add returns false, this block alone falls back to the base drawing path.
                if (!instancer.Add(this))
                {
                    base.Draw(deltaSec, stage, ents, whoami);
                }
                else
                {
                    inInstancer = true;
                }
            }

            // whoami is this entity's index in ents, so only the last block of a run flushes the
            // batch. Example: with border blocks at 4, 5 and 6 and another draw order at 7, only
            // entity 6 dispatches.
            if (whoami == ents.Count - 1 || ents[whoami + 1].DrawOrder != DRAWORDER)
            {
                DrawInstancedGeometry(stage, stage == lastInstancedStage);
            }
        }

        protected void DrawInstancedGeometry(int stage, bool clear)
        {
            Effect pass = OnBeginDraw(stage, true);
            // Null comes back for OpaqueBlend, so nothing is dispatched in that stage.
            if (pass == null) return;
            pass.CurrentTechnique.Passes[0].Apply();
            effectMesh.DispatchToInstancer(instancer, stage, clear);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            Effect effect = this.effect;
            if (stage == RenderStages.OpaqueBlend)
            {
                return null;
            }
            else if (stage == RenderStages.FrameGBufferFill)
            {
                // shader variation
                int index = GameManager.GameGraphics.BlockQualityLevel << 16;
                // The quality level sits from bit 16 upward, with bit 0 for instanced and bit 1
                // for tangents. Quality 2 with both flags gives 0x20003.
                if (instanced) index |= 1;
                if (GameManager.SystemSettings.IncludeTangentsInVB) index |= 2;

                // The index is turned into a technique name through CurrentPipeBlockEntity's
                // cache, not through a table of this class.
                effect.CurrentTechnique = effect.Techniques[CurrentPipeBlockEntity.GetCachedTechnique(index)];

                // samplers
                effect.Parameters["COLORTEX"].SetValue(borderColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(borderNormalMap);
            }
            else if (stage == RenderStages.ZPrePass)
            {
                // shader variation
                effect.CurrentTechnique = effect.Techniques[instanced ? "Technique_ZPre_Instanced_2" : "Technique_ZPre"];
            }

            if (instanced)
            {
                // The instanced path sets no world transform, while the direct path passes this
                // entity's Transform.
                EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
            }
            else
            {
                EffectParameters.SetupStandardEffectParameters(effect, Transform);
            }

            return effect;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            effectMesh.DrawGeometry(stage, pass);
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
        }

        protected static string[] BlockTechniques = new string[] { "Technique_Low", "Technique_Medium", "Technique_Medium" };
    }
}
