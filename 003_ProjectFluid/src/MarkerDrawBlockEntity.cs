/*
 * A solid block whose visible surface is drawn by a MarkerComp in stage 4, while any other stage
 * still goes to SolidBlockEntity. It casts no shadow, and its per-frame update drives only the
 * marker.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class MarkerDrawBlockEntity : SolidBlockEntity
    {
        public const int DRAWORDER = 1101;

        private MarkerComp markerDraw;

        protected override EntityType _type { get { return EntityType.None; } }

        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }

        protected override bool _causesCollisions { get { return false; } }

        public MarkerDrawBlockEntity(Vector3 pos, FluidScene scene, short blockID, Vector3 color, Effect e = null, int _OcclusionBodyRef = -1,  int _ColorIndex = 0, int _TextureIndex = 0) : base (pos, scene, blockID, e, _OcclusionBodyRef, _TextureIndex)
        {
            markerDraw = new MarkerComp(this, color, true);
            // Overwrites the stages set by the base constructor, so only stage 4 stays active.
            ActiveRenderStages = 4;
        }

        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            // Do nothing...
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            markerDraw.Initialize();
        }

        public override void UpdateVisualization(float deltaSec)
        {
            // Does not call the base, so SolidBlockEntity's distance and BlockLod refresh and its
            // shared counter reset do not run for this entity.
            markerDraw.Update(deltaSec);
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Stage 4 goes to the marker for both geometry and effect setup; every other stage
            // goes to the block base class.
            if(stage == 4)
            {
                markerDraw.DrawGeometry(stage, pass);
            }
            else
            {
                base.DrawGeometry(stage, pass);
            }
        }

        protected override Effect OnBeginDraw(int stage, bool instanced)
        {
            if(stage == 4)
            {
                return markerDraw.OnBeginDraw(stage);
            }

            return base.OnBeginDraw(stage, instanced);
        }
    }
}
