/*
 * Drives an analog acidity gauge that acts as a trigger. The constructor picks a scale texture
 * from the trigger level, adds a spot light to the scene as a child entity, and sizes a static box
 * body from the oriented bounds. Each visualization update moves DisplayState part of the way
 * toward State once per TRIGGER_UPDATE_INTERVAL. Drawing turns the needle mesh according to
 * GetCursorDisplayState, then draws the scale with its own effect. Observation stats write
 * DisplayState and whether it is above TriggerTreshold, and ReadTriggerObserveStats reads them
 * back in the same order.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


using ProjectFluid.Util;

namespace ProjectFluid
{
    public class AcidityTriggerEntity : TriggerEntity
    {
        public readonly PointLightEntity light;

        /// <summary>
        /// Snapshot of one observed gauge, built by ReadTriggerObserveStats from the value and flag
        /// that WriteObservStats wrote.
        /// </summary>
        public class AcTrigTriggerStats : EntityDetailedStats
        {
            public readonly float DisplayState;
            public readonly bool Triggered;

            public override EntityType EntType { get { return EntityType.AcidTrigger; } }

            public AcTrigTriggerStats(float displayState, bool triggered)
            {
                DisplayState = displayState;
                Triggered = triggered;
            }
        }

        public const int DRAWORDER = 1099;
        public const float LIGHT_INTENSITY = 0.6f;
        public const float LIGHT_RANGE = 1.0f;
        public const float LIGHT_SHAFT_INTENSITY = 0.6f;
        public const float ACIDITY_TRIGGER_CONVERGE_SPEED = 0.91f; //lower values = faster
        public const float CURSOR_FORCE = 0.50f;
        /// <summary>
        /// Needle sweep limits in degrees; DrawGeometry maps a cursor display state of 0 to the
        /// first and 1 to the second before negating the result.
        /// </summary>
        public const float MIN_CURSOR_ANGLE = -80;
        public const float MAX_CURSOR_ANGLE = 62;

        public static Vector3 CURSOR_BASE = new Vector3(0.485f, 0.3f, 0.07f);
        public static Vector3 LIGHT_BASE = new Vector3(0.485f, 0.26f, 0.12f);
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0, 1, 0.2f);
        public static Vector3 LIGHT_COLOR = new Vector3(1, 1, 1);

        public const float DECELERATE_FACTOR = 0.50f;

        protected override EntityType _type { get { return EntityType.AcidTrigger; } }

        protected EffectMeshComp effectMesh;
        protected EffectMeshComp effectMeshGlass;
        protected EffectMeshComp effectMeshCursor;
        protected EffectMeshComp effectMeshScala;

        protected Effect scaleEffect;
        protected Texture2D scaleColorMap;

        private float displayStateUpdSecs = 0;
        private string scalaTex;

        private Entity[] childEntities;

        public AcidityTriggerEntity( Vector3 pos, FluidScene scene, string ID, float _Scale = 1, int _Rotation = 0, string _TargetPipeID = "", int _TriggerLevel = 3 )
            : base( pos, scene, ID, _Scale, _Rotation, _TargetPipeID, _TriggerLevel, null )
        {
            DrawOrder = DRAWORDER;
            // The suffix counts down by two per level: TriggerLevel 3 gives 6 - (1 + 2 * 2) = 1,
            // level 2 gives 3 and level 1 gives 5.
            scalaTex = "scala/acid_scala_" + (6 - (1 + (this.TriggerLevel - 1) * 2 ) );
            borderColorMapName = "analog_display";
            borderNormalMapName = "analog_display_nm";
            // Loads the scale texture into scaleColorMap through the ref argument; DrawGeometry
            // repeats the same call with the same name on each non-ZPre draw.
            GameManager.TextureManager.GetSetTexture( ref scaleColorMap, scalaTex );
            PrefetchTextures();
            effectMeshCursor = new EffectMeshComp( this, "analog_display_cursor", 0, 0 );
            effectMesh = new EffectMeshComp( this, "analog_display_solid", 0, 0 );
            effectMeshScala = new EffectMeshComp( this, "analog_display_scala", 0, 0 );
            scaleEffect = GameManager.EffectManager.Get( "SolidNormalEffect" );
            // The transparent stage is listed here, but DrawGeometry draws nothing in it.
            ActiveRenderStages = RenderHelper.RENDER_STAGE_HDRSOLID | RenderHelper.RENDER_STAGE_HDRTRANSPARENT |
                                 RenderHelper.RENDER_STAGE_ZPRE;
            
            // Scale must be set before the bounding box and body below, because both are sized
            // from it; the light uses _Scale directly.
            this.Scale = _Scale;

            // The light sits at LIGHT_BASE, rotated by Orientation and scaled, relative to pos;
            // the Vector2 passes two angles of pi/3 and pi/1.5 radians (60 and 120 degrees).
            light = new SpotLightEntity( pos + Vector3.TransformNormal( LIGHT_BASE, Orientation ) * _Scale, scene,
                                       null, LIGHT_COLOR, LIGHT_INTENSITY, ShadingMode.Gouraud, 1,
                                       Vector3.Zero, LIGHT_ATTENUATION, 1, new Vector2( (float)Math.PI / 3f, (float)Math.PI / 1.5f ),
                                       Vector3.UnitY, 0, false, 0, null, 0, false );

            // The light is returned as this entity's only child and is also registered with the
            // scene on the next line.
            childEntities = new Entity[] { light };

            scene.AddEntity( light );

            // The unrotated box runs from pos - (0, 0, 0.1) * Scale to pos + (1, 1, 0.12) * Scale,
            // so with Scale 1 it is 1 x 1 x 0.22.
            Vector3 basePosBorder = new Vector3( 1, 1, 0.12f );
            Vector3 posBorder = basePosBorder * Scale;
            Vector3 corner1 = new Vector3( 0, 0, 0.1f ) * Scale;
            Vector3 pos1 = pos - corner1;
            Vector3 pos2 = pos + posBorder;

            // Translating to the origin, applying Orientation and translating back rotates both
            // corners about pos rather than about the world origin.
            Matrix rot = Matrix.CreateTranslation( -pos ) * Orientation * Matrix.CreateTranslation( pos );

            pos1 = Vector3.Transform( pos1, rot );
            pos2 = Vector3.Transform( pos2, rot );

            // A rotation can swap which corner is smaller on an axis, so each axis takes the min
            // and max of the two transformed corners.
            boundingBox = new BoundingBox( new Vector3( ( float )Math.Min( pos1.X, pos2.X ), ( float )Math.Min( pos1.Y, pos2.Y ), ( float )Math.Min( pos1.Z, pos2.Z ) ),
                                           new Vector3( ( float )Math.Max( pos1.X, pos2.X ), ( float )Math.Max( pos1.Y, pos2.Y ), ( float )Math.Max( pos1.Z, pos2.Z ) ) );

            // The box shape takes the absolute per-axis difference of the transformed corners,
            // giving (1, 1, 0.22) for Scale 1 with no rotation, at a zero offset.
            bodyComp = new StaticBodyComp( this, Vector3.Zero, new Jitter.Collision.Shapes.BoxShape(
                                            JitterConvert.Convert(
                                                new Vector3( (float)Math.Abs( pos2.X - pos1.X ),
                                                             (float)Math.Abs( pos2.Y - pos1.Y ),
                                                             (float)Math.Abs( pos2.Z - pos1.Z ) ) ) ), GameConstants.MATERIAL_BLOCK_SURFACE );
        }

        public override Entity[] GetChildrenEntities()
        {
            return this.childEntities;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            effectMeshCursor.Initialize();
            effectMesh.Initialize();
            effectMeshScala.Initialize();
        }

        public override void UpdateVisualization( float deltaSecs )
        {
            effectMesh.Update( deltaSecs );
            effectMeshCursor.Update( deltaSecs );
            effectMeshScala.Update( deltaSecs );

            // The absolute value keeps the timer moving forward even if a negative delta is
            // passed.
            displayStateUpdSecs += Math.Abs( deltaSecs );

            if ( displayStateUpdSecs > TRIGGER_UPDATE_INTERVAL )
            {
                //do we reach our target state? Or shall we infinitely increment due to floating point precision?
                if ( Math.Abs( State - DisplayState ) > 0.001f )
                {
                    // The step closes a fraction 0.91^(1 + 1/t) of the gap, where t is the seconds
                    // since the last step. With t = 0.1 that is 0.91^11, about 0.35; with t = 0.5
                    // it is 0.91^3, about 0.75. Gaps of 0.001 or less are left alone, so repeated
                    // tiny steps stop.
                    DisplayState += ( State - DisplayState ) * ACIDITY_TRIGGER_CONVERGE_SPEED * ( float )Math.Pow( ACIDITY_TRIGGER_CONVERGE_SPEED, Math.Abs( 1 / displayStateUpdSecs ) );
                }

                // Reset after every interval, whether or not a step was taken.
                displayStateUpdSecs = 0;
            }

            base.UpdateVisualization( deltaSecs );
        }

        protected override void DrawGeometry( int stage, EffectPass pass )
        {
            if ( stage == RenderHelper.RENDER_STAGE_HDRTRANSPARENT )
            {
                //nothing drawn in the transparent stage
            }
            else
            {
                effectMesh.DrawGeometry( stage, pass );
                // Worked angles: a display state of 0 gives -(-80) = 80 degrees, 1 gives -62, and
                // 0.5 gives -(-80 + 71) = 9.
                double cursorDisplayState = GetCursorDisplayState();
                double cursorAngle = -( MIN_CURSOR_ANGLE + ( MAX_CURSOR_ANGLE - MIN_CURSOR_ANGLE ) * cursorDisplayState );
                    
                Matrix cursorRot = Matrix.CreateRotationZ( (float)( cursorAngle * Math.PI / 180f ) );
                // The needle is rotated about Z in model space before Transform, then moved by
                // CURSOR_BASE turned by Orientation and scaled, so it pivots at that offset.
                // pass.Apply is called again so the changed parameters take effect before the
                // needle mesh is drawn.
                EffectParameters.SetupStandardEffectParameters( effect, cursorRot * Transform *
                    Matrix.CreateTranslation( Vector3.TransformNormal( CURSOR_BASE, Orientation ) * Scale ) );
                pass.Apply();
                effectMeshCursor.DrawGeometry( stage, pass );

                Effect efct = scaleEffect;
                // The scale uses its own effect: the depth-only technique in the ZPre stage and
                // Technique1 otherwise. The colour texture is bound only outside ZPre.
                efct.CurrentTechnique = efct.Techniques[stage == RenderHelper.RENDER_STAGE_ZPRE ? "Technique_ZPre" : "Technique1" ];

                if( stage != RenderHelper.RENDER_STAGE_ZPRE )
                    efct.Parameters["COLORTEX"].SetValue( GameManager.TextureManager.GetSetTexture( ref scaleColorMap, scalaTex ) );

                EffectParameters.SetupStandardEffectParameters( efct, Transform );
                // Applies the scale effect's first pass with the plain Transform, so the needle's
                // world matrix does not carry over to the scale mesh.
                efct.CurrentTechnique.Passes[0].Apply();
                effectMeshScala.DrawGeometry( stage, pass );
            }
        }

        protected override void OnEndDraw( int stage )
        {
            base.OnEndDraw( stage );
        }



        public override bool DetailedStatsObserve { get { return true; } }

        /// <summary>
        /// Writes a float and then a bool; ReadTriggerObserveStats must read them in that same
        /// order.
        /// </summary>
        public override void WriteObservStats( QUARAREN.StreamOperator stream )
        {
            stream.Write( DisplayState );
            stream.Write( DisplayState > TriggerTreshold );
        }

        public static AcTrigTriggerStats ReadTriggerObserveStats( QUARAREN.StreamOperator stream )
        {
            return new AcTrigTriggerStats( stream.ReadSingle(), stream.ReadBoolean() );
        }
    }
}
