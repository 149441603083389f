/*
 * A pool block that collides as a static box and pulls nearby fluid entities toward a point above
 * its centre. The constructor builds an effect mesh and a static box body. It also registers a
 * GravySpot at TargetPos with the scene's spot manager, with a range scaled by _Scale. Each
 * UpdateVisualization finds fluid entities near the pool top and gives each a negative fake Y
 * shift that is largest at the centre. It records those entities in fakeDepthList and resets any
 * entry whose shift was not refreshed this frame. The current player gets the same sinking shift
 * while standing over the pool. Drawing covers only the ZPre and Border stages, with techniques
 * chosen from quality and tangent settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;
using Jitter.LinearMath;
using System.Collections.Generic;
using System;
using ProjectFluid;

namespace ProjectFluid
{
    /// <summary>
    /// Simple mesh (non-object) entity to represent a water pool. Contains a solid one union block body
    /// as well as an effect mesh (ie, decal, transparent).
    /// </summary>
    public class FluidPoolEntity : OrientedEntity
    {
        public const int DRAWORDER = 1099; // Blocks are 0, this is 2nd-last

        public readonly EntityType EntType = EntityType.Fluid; //What the pool pulls in and snaps: the fluid spheres.

        /// <summary>
        /// This is the base distance for both the attraction spot and the per-frame neighbour
        /// search, multiplied by Scale at each use.
        /// </summary>
        public const float FLUIDPOOL_SNAPIN_RANGE = .6f;
        public const float FLUIDPOOL_SNAPIN_FORCE = 1f;
        public const float FLUIDPOOL_FAKE_DEPTH = 0.58f; //If you want to eliminate the fake depth effect just set this to 0.

        #region Field Definitions
        protected BoundingBox boundingBox;

        //Core properties
        protected StaticBodyComp bodyComp;
        protected EffectMeshComp effectMesh;

        //Effect properties
        protected Texture2D borderColorMap, borderNormalMap;
        protected string borderColorMapName, borderNormalMapName;

        /// <summary>
        /// Fluids currently given a fake shift by this pool. They must stay listed so their shift
        /// can be reset to 0 once they leave.
        /// </summary>
        protected List<FluidEntity> fakeDepthList;
        /// <summary>
        /// A scratch list that is cleared and refilled every frame to hold the radius query
        /// results.
        /// </summary>
        private List<Entity> neighbours;

        /// <summary>
        /// A snapin target position (not the real center). Curves the fluids towards the edges
        /// </summary>
        public Vector3 TargetPos { get; private set; }
        #endregion

        #region Constructors
        public FluidPoolEntity(
            Vector3 pos,
            FluidScene scene,
            float _Scale = 1.0f,
            float YOffset = 0.0f,
            Effect eSolid = null,
            float _ForceMultiplier = 1.0f, //Makes the fluid rush in with more energy
            float _DampingFactor = 1.0f) : //Preserves/reduces energy regardless of magnitude
            base(pos + new Vector3(0, YOffset, 0),
                scene,
                eSolid ?? GameManager.EffectManager.Get("SolidBumpEffectReloaded"),
                1)
        {
            // Draw order 1099 places the pool after blocks (0) and after transparent blocks
            // (1090).
            DrawOrder = DRAWORDER;
            borderColorMapName = "textures/concrete_floortile_bright";
            borderNormalMapName = "textures/concrete_floortile_NM";

            effectMesh = new EffectMeshComp(this, "acid_sensor_plate");
            // The pool takes part only in the depth pre-pass and the Border stage.
            ActiveRenderStages = (int)(Renderer.dbug_RenderStages.ZPre | Renderer.dbug_RenderStages.Border);
            Scale = _Scale;
            // _pos already includes YOffset, because the base constructor received the shifted
            // position.
            boundingBox = new BoundingBox(_pos, _pos + new Vector3(GameConstants.BlockSize) * _Scale);
            // The collision box is centred on the entity with no offset and has side Scale.
            bodyComp = new StaticBodyComp(this,
                Vector3.Zero, //offset
                new Jitter.Collision.Shapes.BoxShape(JitterConvert.Convert(
                    new Vector3(Scale, Scale, Scale))),
                GameConstants.MATERIAL_BLOCK_SURFACE
            );

            // TargetPos lies 0.4 × Scale above Center, so pulled fluids settle near the top
            // surface. For example, Scale 1 puts it 0.4 above Center.
            TargetPos = Center + new Vector3(0, Scale * .4f, 0);
            // The spot's reach grows with the pool, for example 0.6 at Scale 1. Its strength is 1
            // times the force multiplier, and it acts only on Fluid entities.
            scene.GravySpotMgr.AddSpot(new GravySpot(
                TargetPos,
                FLUIDPOOL_SNAPIN_RANGE * _Scale,
                1f * _ForceMultiplier,
                EntType,
                _Damping: _DampingFactor
                ));

            // The initial capacities only presize the lists, which can still grow.
            fakeDepthList = new List<FluidEntity>(8);
            neighbours = new List<Entity>(16);
        }
        #endregion

        #region Entity Overrides
        protected override EntityType _type
        {
            get { return EntityType.Pool; }
        }
        protected override bool _needUpdate
        {
            get { return true; }
        }

        protected override bool _isStatic { get { return false; } }

        protected override bool _isCollidableBodyParent { get { return false; } } // this will prevent collision with constructor-assigned body

        //Let things collide with me!
        protected override bool _causesCollisions { get { return true; } }

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public Vector3 CenterTop
        {
            get
            {
                // CenterTop is Center raised by half the bounding box height, which is the middle
                // of the top face.
                return Center + new Vector3(0, (boundingBox.Max.Y - boundingBox.Min.Y) * .5f, 0);
            }
        }
        #endregion

        #region IBaseEffectMeshEntity Overrides
        public override void InitializeEntity()
        {
            base.InitializeEntity();
            effectMesh.Initialize();
            bodyComp.Initialize();
        }

        /// <summary>
        /// Loads both border textures into their fields ahead of time. OnBeginDraw fetches them the
        /// same way if this never ran.
        /// </summary>
        protected void PrefetchTextures()
        {
            GameManager.TextureManager.GetSetTexture(ref borderColorMap, borderColorMapName);
            GameManager.TextureManager.GetSetTexture(ref borderNormalMap, borderNormalMapName);
        }
        #endregion

        #region Rigid body and child physics overrides
        public override void InitializePhysics()
        {
            base.InitializePhysics();
            // The body's pre-physics step runs once with zero elapsed time during physics setup,
            // before any real frame delta exists.
            bodyComp.PrePhysics(0.0f);
        }
        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);
        }
        #endregion UPDATE OVERRIDES

        #region Logical Update
        public override void UpdateVisualization(float deltaSecs)
        {
            effectMesh.Update(deltaSecs);
            bodyComp.Update(deltaSecs);
            base.UpdateVisualization(deltaSecs);

            // Try to snap into place and displace other fluids
            neighbours.Clear();
            // The search radius is the scaled snap-in range plus half a block, measured from the
            // top face and limited to Fluid-typed entities.
            GameManager.Scene.GetDynamicEntitiesInRadius(neighbours,
                CenterTop, FLUIDPOOL_SNAPIN_RANGE * Scale + GameConstants.HalfBlockSize, EntType);

            int thisFrame = GameManager.FrameIndex;

            float totalFactor = 0.0f;

            for (int i = 0; i < neighbours.Count; ++i)
            {
                Entity e = neighbours[i];
                // Each result is rechecked against the exact distance from CenterTop, using the
                // same radius, before it is processed.
                if (Vector3.Distance(CenterTop, e.Center) > FLUIDPOOL_SNAPIN_RANGE * Scale + GameConstants.HalfBlockSize)
                    continue;

                // This cast assumes every Fluid-typed entity is a FluidEntity. Any other type
                // would throw InvalidCastException.
                FluidEntity liq = (FluidEntity)e;
                totalFactor += liq.Factor;
                Vector3 pos = liq.Center;

                // Calculate Disp
                Vector3 to = TargetPos - pos;
                // toMag falls linearly with horizontal distance d from TargetPos: 2 × (0.5 −
                // d/Scale), clamped at 0. It is 1 at the centre and 0 at d = Scale/2. For example,
                // Scale 1 and d 0.25 give 0.5.
                double toMag = Math.Max(0, 2*(0.5 - Math.Sqrt(to.X * to.X + to.Z * to.Z) / Scale));
                // to.Y is negative when the fluid is above TargetPos. The shift applies fully up
                // to 1 unit above, fades to zero at 2 units above, and is clamped to 0..1. For
                // example, 1.5 above gives 0.5.
                float yMag = Math.Max(0, Math.Min(1, 2 + to.Y));

                // For example, at the centre with Scale 1 and yMag 1, the shift is −1 × 0.58 × 1 ×
                // 1 / 4 = −0.145.
                liq.SetFakeYShift((float)(-toMag * FLUIDPOOL_FAKE_DEPTH * yMag * Scale / 4));

                bool isInside = false;
                // A linear duplicate check keeps each fluid in the list only once.
                for (int j = 0, count = fakeDepthList.Count; j < count; j++)
                {
                    if (fakeDepthList[j] == liq)
                    {
                        isInside = true;
                        break;
                    }
                }

                if (!isInside)
                {
                    fakeDepthList.Add(liq);
                }
            }

            // Handle arbitrary removal from fakeDepthList
            for (int i = 0, count = fakeDepthList.Count; i < count; i++)
            {
                FluidEntity liq = fakeDepthList[i];
                // An entry whose FakeYShiftAge is not below this frame's index got a shift this
                // frame and stays listed.
                if (liq.FakeYShiftAge >= thisFrame) continue;

                liq.SetFakeYShift(0);
                fakeDepthList.RemoveAt(i);
                // Decrementing both i and count after RemoveAt keeps the element that slid into
                // slot i from being skipped.
                count--; i--;
            }

            // Player
            PlayerEntity player = GameManager.Scene.CurrentPlayer;
            if (player != null)
            {
                // Apply fake yShift
                // Calculate Disp
                Vector3 to = TargetPos - player.Position;
                // The player must be within 2 units vertically, and the horizontal distance must
                // be under Scale/2 (squared and times 4, compared with Scale²). For example, Scale
                // 1 requires a distance under 0.5.
                if (Math.Abs(to.Y) <= 2f && (to.X * to.X + to.Z * to.Z) * 4 < Scale * Scale)
                {
                    double toMag = Math.Max(0, 2 * (0.5 - Math.Sqrt(to.X * to.X + to.Z * to.Z) / Scale));
                    // Unlike the fluids, the player's shift is neither scaled by Scale/4 nor faded
                    // by height. At the centre it is −0.58.
                    player.SetFakeYShift((float)(-toMag * FLUIDPOOL_FAKE_DEPTH));
                }
                else if (player.GetFakeYShiftAge() < GameManager.FrameIndex - 1)
                {
                    player.SetFakeYShift(0);
                }
            }
        }
        #endregion

        #region OnStage Overrides

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced) {
            Effect e = effect;

            // The Transparent stage returns null, and the pool draws nothing there.
            if (stage == (int)Renderer.dbug_RenderStages.Transparent) //Uses a similar pattern to the Transparent draw calls
            {
                return null; //skip this one because it was already done in a previous batch.
            }
            else if (stage == (int)Renderer.dbug_RenderStages.Border)
            {
                // The technique name is the quality-level entry plus optional "_Instanced" and
                // "_TanIn" suffixes, so the effect must define every combination.
                string qualitySuffix = BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];
                e.CurrentTechnique = e.Techniques[qualitySuffix + (instanced ? "_Instanced" : "") + (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];

                // GetSetTexture fills the cached fields on first use, so the textures are loaded
                // lazily even without PrefetchTextures.
                e.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref borderColorMap, borderColorMapName));
                e.Parameters["NORMALSTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref borderNormalMap, borderNormalMapName));
            }
            else if (stage == (int)Renderer.dbug_RenderStages.ZPre)
            {
                e.CurrentTechnique = e.Techniques[ instanced ? "Technique_ZPre_Instanced" : "Technique_ZPre"];
            }
            // The world transform and standard parameters are set for every stage that reaches
            // this point, including any stage that matched no branch.
            EffectParameters.SetupStandardEffectParameters(e, Transform);
            return e;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Geometry comes from the effect mesh, not from the shared block cube.
            effectMesh.DrawGeometry(stage, pass);
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
        }
        #endregion
    }
}
