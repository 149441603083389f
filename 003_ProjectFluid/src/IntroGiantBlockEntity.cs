/*
 * Draws a large static block for the intro with the IntroGiantBlock effect. The base is placed at
 * pos minus 1000 on each axis, while the mesh is drawn at a separate blockModelPos built from pos,
 * BlockSize and drawTrans. It draws only in the ZPre and solid HDR stages. In the solid stage it
 * hands the shader the cubeCut vector together with the concrete colour and normal textures. The
 * entity needs no updates, is static and causes collisions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ProjectFluid
{
    public class IntroGiantBlockEntity : OrientedEntity
    {
        public const int DEFAULT_CACHE_SIZE = 200;
        public const int DEFAULT_CACHE_SIZE_SEPARATE = 20;

        protected EffectMeshComp effectMesh;
        protected Texture2D colorMap;
        protected Texture2D normalMap;

        protected string colorMapName;
        protected string normalMapName;

        BoundingBox boundingBox;
        readonly Vector3 blockModelPos;
        public readonly Integer3 Scale;
        public readonly float UVScale;

        private readonly Vector3 cubeCut;

        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return false; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _causesCollisions { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return false; } }

        public override bool AlwaysVisible { get { return true; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        public IntroGiantBlockEntity( Vector3 pos, FluidScene scene, Vector3 cubeCut, Vector3 drawTrans )
            : base( pos - new Vector3( 1000 ), scene, GameManager.EffectManager.Get( "IntroGiantBlock" ), 1000 )
        {
            // Draw origin: pos shifted by -1000 + BlockSize + 12 on Y and by BlockSize on Z, plus
            // the caller's drawTrans offset.
            this.blockModelPos = pos + new Vector3( 0, ( -1000L + GameConstants.BlockSize ) + 12, GameConstants.BlockSize ) + drawTrans;
            this.Scale = new Integer3( 1000 );
            // The box spans -Scale to +Scale on each axis around the world origin, not around pos.
            boundingBox = new BoundingBox( -Scale.Vector, Scale.Vector );

            DrawOrder = 0;
            ActiveRenderStages = RenderHelper.RENDER_STAGE_HDRSOLID | RenderHelper.RENDER_STAGE_ZPRE;

            colorMapName = "textures/concrete_floortile_bright";
            normalMapName = "textures/concrete_floortile_NM";
            effectMesh = new EffectMeshComp( this, "giant_cube" );
            this.cubeCut = cubeCut;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            effectMesh.Initialize();
        }

        public override void UpdateVisualization( float deltaSec )
        {
            base.UpdateVisualization( deltaSec );
            effectMesh.Update( deltaSec );
        }

        protected override Effect OnBeginDraw( int stage )
        {
            // Techniques and parameters set on effectToDraw stay on that effect object after this
            // call returns.
            Effect effectToDraw = effect;
            if ( stage == RenderHelper.RENDER_STAGE_ZPRE )
            {
                effectToDraw.CurrentTechnique = effectToDraw.Techniques["Technique_ZPre"];
            }
            else if ( stage == RenderHelper.RENDER_STAGE_HDRSOLID )
            {
                effectToDraw.CurrentTechnique = effectToDraw.Techniques["Technique_High"];
                // CUBE_CUT and the textures are set only in the solid stage; the ZPre technique
                // gets none of them.
                effectToDraw.Parameters["CUBE_CUT"].SetValue( this.cubeCut );
                // GetSetTexture fills colorMap and normalMap by name through the ref fields.
                effectToDraw.Parameters["COLORTEX"].SetValue( GameManager.TextureManager.GetSetTexture( ref colorMap, colorMapName ) );
                effectToDraw.Parameters["NORMALSTEX"].SetValue( GameManager.TextureManager.GetSetTexture( ref normalMap, normalMapName ) );
            }

            Matrix transform = this.Transform;
            // Keeps the rotation and scale of Transform but replaces its translation, so the mesh
            // is drawn at blockModelPos rather than at the base position pos - 1000.
            transform.Translation = this.blockModelPos;
            EffectParameters.SetupStandardEffectParameters( effectToDraw, transform );

            return effectToDraw;
        }

        protected override void DrawGeometry( int stage, EffectPass pass )
        {
            effectMesh.DrawGeometry( stage, pass );
        }

        protected override void OnEndDraw( int stage )
        {
            base.OnEndDraw( stage );
        }
    }
}
