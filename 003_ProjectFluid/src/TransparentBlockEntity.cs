/*
 * Draws a see-through block in the Refract and Reflection stages, paired with a child steel border
 * block added to the scene at the same position. The glass cube is scaled to 0.975 and moved by
 * 0.0125 per axis, so it sits centred inside a unit cell (0.0125 + 0.975 + 0.0125 = 1). Blocks
 * share one static BlockInstancer. Each Draw tries to queue the block and draws it singly if
 * queuing fails. The last entity in a run with the same DrawOrder dispatches the whole batch using
 * the instanced technique.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Transparent blocks differ from death blocks in that they cannot be destroyed.
    /// </summary>
    public class TransparentBlockEntity : BlockEntity
    {

        public TransparentBlockEntity(
            Vector3 pos,
            FluidScene scene,
            short blockID,
            Effect eTrans = null,
            Effect eSolid = null)
            : base(pos, scene, blockID, eSolid ?? GameManager.EffectManager.Get("SolidBumpEffect"), -1, 1.0f)
        {
            DrawOrder = DRAWORDER;
            transparentEffect = eTrans ?? GameManager.EffectManager.Get("TransparentBlock");
            ActiveRenderStages = (int)(Renderer.dbug_RenderStages.Refract
                | Renderer.dbug_RenderStages.Reflection);

            // The border gets a fresh block ID and full scale, and it is returned by
            // GetChildrenEntities.
            BorderSteelBlockEntity borderEnt = new BorderSteelBlockEntity(pos, scene, GameManager.NewBlockID(), 1f);
            childEntities = new Entity[] { borderEnt };

            scene.AddEntity(borderEnt, false);

            // The Scale setter marks the transform dirty, while the bounding box keeps the scale-1
            // size computed by the base constructor.
            Scale = 0.975f;
            // This works only because this class overrides the Position setter. BlockEntity's
            // setter throws.
            Position += new Vector3(0.0125f);

            // The shared instancer is created by the first block constructed. Its initial cache of
            // 16 grows when a frame overflows it.
            if (DefaultInstancer == null)
            {
                DefaultInstancer = new BlockInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE);
            }
            Instancer = DefaultInstancer; //Comment this line out to disable instancing
        }

        public const int DRAWORDER = 1090; // Blocks are 0.

        //Instancing - override of BlockEntity
        public const float DRAW_EPSILON = .025f;
        /// <summary>
        /// The only child is the steel border block created in the constructor.
        /// </summary>
        private Entity[] childEntities;

        public override Entity[] GetChildrenEntities()
        {
            return childEntities;
        }

        protected Effect transparentEffect;


        //For this debugging case, we want to share a lot of instance data since (almost) nothing is dynamic.
        public const int DEFAULT_CACHE_SIZE = 16;
        /// <summary>
        /// One instancer is shared by every TransparentBlockEntity, so the Draw calls of all such
        /// blocks fill the same cache.
        /// </summary>
        public static BlockInstancer DefaultInstancer;
        protected BlockInstancer Instancer;

        protected Texture2D borderColorMap, borderNormalMap;

        #region Entity Overrides
        protected override EntityType _type
        {
            get { return EntityType.None; }
        }
        protected override bool _needUpdate
        {
            get { return false; }
        }



        public override Vector3 Position
        {
            get
            {
                return _pos;
            }
            protected set
            {
                _pos = value;
            }
        }

        protected override bool _causesCollisions { get { return true; } }
        #endregion

        #region Draw Flow
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami) {
            //if not instanced, draw one by one.
            if (Instancer == null || !Instancer.Add(this)) base.Draw(deltaSec, stage, ents, whoami);
            // The dispatch happens at the end of a run, either on the last entity or when the next
            // entity's DrawOrder differs, which assumes ents is sorted by DrawOrder. For example,
            // with five glass blocks in a row, only the fifth dispatches.
            if ((whoami == ents.Count - 1 ||
                ents[whoami + 1].DrawOrder != this.DrawOrder) //We have filled the buffer on a stage swap.
                && Instancer != null)
            {
                // The instanced technique is selected and its first pass applied before Dispatch,
                // because Dispatch does not set up materials.
                Effect e = OnBeginDraw(stage, true);
                e.CurrentTechnique.Passes[0].Apply(); //pre-rule for dispatch
                // Passing clear=true empties the cache, so the next run starts from zero.
                Instancer.Dispatch(cube_verts, cube_indices, true);
            }
        }
        //State change
        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced) {
            Effect e = transparentEffect;

            if (stage == (int)Renderer.dbug_RenderStages.Transparent)
            {
                return null;
            }
            else if (stage == (int)Renderer.dbug_RenderStages.Refract)
            {
                // The instanced Refract technique uses the "_Instanced" suffix.
                e.CurrentTechnique = e.Techniques["TechniqueBack" + (instanced ? "_Instanced" : "")]; //Cull Front (draw back faces). Only occurs at moments like this, the transparents are rare.
            }
            else if (stage == (int)Renderer.dbug_RenderStages.Reflection)
            {
                DebugRenderer renderer = GameManager.Renderer;
                // The refraction source render target becomes SCENETEX for the reflection pass.
                Texture2D colorRef = renderer.SemanticTargetCache["RefractionSource"];
                string techName = null;

                if (instanced)
                {
                    if (renderer.EnableFog) techName = "TechniqueFrontReflectionBlur_Instanced_Fog";
                    else techName = "TechniqueFrontReflectionBlur_Instanced";
                }
                else
                {
                    if (renderer.EnableFog) techName = "TechniqueFrontReflectionBlur_Fog";
                    else techName = "TechniqueFrontReflectionBlur";
                }
                if (GameManager.PCQualityLevel == 4) techName += "_HQ"; //Don't like magic numbers like that.

                e.CurrentTechnique = e.Techniques[techName];

                if (renderer.EnableFog) renderer.SetFogParameters(e, false);
                e.Parameters["SCENETEX"].SetValue(colorRef);
                e.Parameters["DEPTHG_TEX"].SetValue(GameManager.Renderer.SemanticTargetCache["DepthG"]);
                // The reciprocal of the current render target size is passed to the shader. For
                // example, a width of 1280 gives 1/1280.
                e.Parameters["INV_SCREENDIM"].SetValue(new Vector2(1.0f / GameManager.Renderer.currentRTWidth, 1.0f / GameManager.Renderer.currentRTHeight));
            }

            // Instanced draws take their world matrices from the instance stream, so no per-entity
            // world matrix is set.
            if (instanced) EffectParameters.SetupStandardEffectParameters_NoWorld(e);
            else EffectParameters.SetupStandardEffectParameters(e, Transform);
            return e;
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
        }
        #endregion

        protected static string[] BlockTechniques = new string[]
        {
            "Technique_Low", //Mapped to constant 0
            "Technique_Medium", //Mapped to constant 1
            "Technique_High", //mapped to constant 2
        };
    }
}
