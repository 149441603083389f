/*
 * Lights a trigger next to a movable block when all current pipes aimed at it are charged. On its
 * first visualization update it collects nearby CurrentPipe entities that lie along their own
 * Forward axis and keeps that list. Every update after that counts the charged pipes, sets
 * Triggered and passes the result to TriggerTargets. It also colours the light green or red with a
 * sine-pulsed intensity and starts or stops a sound. The mesh is drawn in the solid and depth
 * prepass stages. In the transparent stage, a marker coloured like the first target block is drawn
 * when one exists. Only Triggered is written as observation stats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ProjectFluid.Sounds;

using ProjectFluid.Util;

namespace ProjectFluid
{
    public class MovableBlockTriggerEntity : InvisibleTriggerEntity
    {
        public static Vector3 LIGHT_OFFSET = new Vector3( 0.8f, 1.2f, 0.13f );

        public static Vector3 LIGHT_ATTENUATION =
            new Vector3( 0, 0, 7 );

        public static Vector3 LIGHT_COLOR_OFF = new Vector3( 1, 0, 0 );
        public static Vector3 LIGHT_COLOR_ON = new Vector3( 0, 1, 0 );

        /// <summary>
        /// Indexed by GameManager.GameGraphics.BlockQualityLevel, so only levels 0 to 2 have a name
        /// here.
        /// </summary>
        protected static string[] BlockTechniques = new string[] { "Technique_Low", "Technique_Medium", "Technique_High" };

        public readonly string[] IDs;

        public class MBTriggerStats : EntityDetailedStats
        {
            public readonly bool Triggered;

            public override EntityType EntType { get { return EntityType.MovableBlockTrigger; } }

            public MBTriggerStats( bool triggered )
            {
                this.Triggered = triggered;
            }
        }

        
        public const int DRAWORDER = 1099;
        public const float LIGHT_INTENSITY = 2f;
        public const float LIGHT_RANGE = 0.1f;
        public const float LIGHT_SHAFT_INTENSITY = 0.6f;

        public readonly PointLightEntity light;
        private MarkerComp markerDraw;
        private readonly SoundEmitter soundEmitter;
        
        
        protected float absTime;

        protected EffectMeshComp effectMesh;

        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;

        protected override EntityType _type { get { return EntityType.MovableBlockTrigger; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _causesCollisions { get { return true; } }

        private List<Entity> inputPipes;
        public List<Entity> InputPipes
        {
            get { return inputPipes; }
            private set { inputPipes = value; }
        }

        private bool triggered;
        public bool Triggered
        {
            get { return triggered; }
            private set { triggered = value; }
        }

        public MovableBlockTriggerEntity( Vector3 pos, FluidScene scene, short blockID, short[] ids, float _TriggerTransitionTime )
            : base( pos, scene, ids, _TriggerTransitionTime, GameManager.EffectManager.Get( "SolidBumpEffectReloaded" ), blockID )
        {
            DrawOrder = DRAWORDER;

            borderColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("block_trigger");
            borderNormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>( "block_trigger_NM" );

            effectMesh = new EffectMeshComp( this, "movableblock_trigger" );

            ActiveRenderStages = RenderHelper.RENDER_STAGE_ZPRE | RenderHelper.RENDER_STAGE_HDRTRANSPARENT | RenderHelper.RENDER_STAGE_HDRSOLID;

            // The light starts red (LIGHT_COLOR_OFF) and is recoloured on every update.
            light = new PointLightEntity( pos + LIGHT_OFFSET, scene, null, LIGHT_COLOR_OFF, LIGHT_INTENSITY, ShadingMode.Phong, 1, Vector3.Zero, LIGHT_ATTENUATION, LIGHT_RANGE, 0, true, LIGHT_SHAFT_INTENSITY );

            scene.AddEntity( light );

            this.Scale = 1;

            // Pitch is a random value between -0.5 and 0.5 for each trigger. The emitter is
            // registered now but started only when Triggered becomes true.
            soundEmitter = GameManager.SoundManager.CreateGeneralSound( SoundManager.GeneralSound.BlockTrigger, Position, Forward, Up, false );
            soundEmitter.Pitch = QUARAREN.Helper.GetRandomSingle( -0.5f, 0.5f );
            GameManager.SoundManager.AddSound( soundEmitter );
        }

        public override void InitializeEntity()
        {
            // The base initialization runs first, before Targets is read below.
            base.InitializeEntity();
            effectMesh.Initialize();
            // The marker is built only if the first target is a MovableBlockEntity; otherwise
            // markerDraw stays null and the transparent stage gets no effect.
            if(Targets.Length > 0)
            {
                MovableBlockEntity at = Targets[0] as MovableBlockEntity;

                if( at != null )
                {
                    markerDraw = new MarkerComp( this, at.GetColor() );
                    markerDraw.Initialize();
                }
            }
        }

        public override void UpdateVisualization( float deltaSecs )
        {
            if ( markerDraw != null )
            {
                markerDraw.Update( deltaSecs );
            }

            effectMesh.Update( deltaSecs );

            // InputPipes is null only before the first update, so the search runs once and pipes
            // that appear nearby later are never added.
            if ( InputPipes == null )
            {
                // Candidates are CurrentPipe entities within one BlockSize of Center.
                List<Entity> allInputPipes = GameManager.Scene.GetDynamicEntitiesInRadius( Center,
                                                                                           1 * GameConstants.BlockSize,
                                                                                           EntityType.CurrentPipe );

                InputPipes = new List<Entity>();

                for ( int i = 0; i < allInputPipes.Count; i++ )
                {
                    Entity allInputPipe = allInputPipes[i];
                    Vector3 delta = allInputPipe.Position - this.Position;

                    // delta is not normalised, so the test weighs both direction and distance.
                    // With a unit Forward, a pipe whose offset lies along its Forward passes only
                    // when that offset is longer than 0.995, while an offset at right angles gives
                    // 0 and is skipped.
                    if ( Math.Abs( Vector3.Dot( delta, allInputPipe.Forward ) ) > 0.995f )
                        InputPipes.Add( allInputPipe );
                }
            }

            int charged = 0;

            for ( int i = 0; i < InputPipes.Count; i++ )
            {
                // Entities found with the CurrentPipe type are read as CurrentPipeBlockEntity to
                // get DrawCharged.
                CurrentPipeBlockEntity pipe = InputPipes[i] as CurrentPipeBlockEntity;

                if ( pipe.DrawCharged )
                    charged++;
            }

            // Example: 2 of 3 charged gives false, 3 of 3 gives true, and 0 of 0 also gives true.
            Triggered = charged == InputPipes.Count;     //trigger also if no pipes in vicinity
            light.Color = ( Triggered ? LIGHT_COLOR_ON : LIGHT_COLOR_OFF );
            // TriggerTargets receives the current state on every update, not only when it changes.
            TriggerTargets( Triggered );
            absTime += deltaSecs;
            // absTime grows each update, so intensity swings between 0 and 2 (LIGHT_INTENSITY)
            // with a period of 2 pi, about 6.3 seconds; at absTime 0 it is 1.
            light.Intensity = (float)( Math.Sin( absTime ) + 1f ) / 2f * LIGHT_INTENSITY;

            // The sound follows Triggered: it is started when triggered and not yet started, and
            // stopped when untriggered and running.
            if( Triggered && !soundEmitter.IsStarted )
            {
                soundEmitter.Start();
            }
            else if( !Triggered && soundEmitter.IsStarted )
            {
                soundEmitter.Stop(false);
            }

            base.UpdateVisualization( deltaSecs );
        }

        protected override Effect OnBeginDraw( int stage )
        {
            return OnBeginDraw( stage, false );
        }

        /// <summary>
        /// Picks the effect for each stage: the glow stage always gets null, and the transparent
        /// stage gets the marker's effect or null.
        /// </summary>
        protected virtual Effect OnBeginDraw( int stage, bool instanced )
        {
            Effect effectToDraw = effect;

            if ( stage == RenderHelper.RENDER_STAGE_GLOWMAP )
            {
                //no glow maps
                return null;
            }
            else if ( stage == RenderHelper.RENDER_STAGE_HDRSOLID )
            {
                string str = BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];

                // Worked names: quality level 2, not instanced, with tangents included gives
                // "Technique_High_TanIn"; level 0, instanced, without tangents gives
                // "Technique_Low_Instanced".
                effectToDraw.CurrentTechnique = effectToDraw.Techniques[str + ( instanced ? "_Instanced" : "" ) + ( GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "" )];

                effectToDraw.Parameters["COLORTEX"].SetValue( borderColorMap );
                effectToDraw.Parameters["NORMALSTEX"].SetValue( borderNormalMap );
            }
            else if ( stage == RenderHelper.RENDER_STAGE_ZPRE )
            {
                effectToDraw.CurrentTechnique = effectToDraw.Techniques["Technique_ZPre"];
            }
            else if ( stage == RenderHelper.RENDER_STAGE_HDRTRANSPARENT )
            {
                if ( markerDraw != null )
                {
                    return markerDraw.OnBeginDraw( stage );
                }

                return null;
            }

            // Reached for every stage except glow and transparent, which return early.
            EffectParameters.SetupStandardEffectParameters( effectToDraw, Transform );

            return effectToDraw;
        }

        protected override void DrawGeometry( int stage, EffectPass pass )
        {
            if ( stage == RenderHelper.RENDER_STAGE_HDRTRANSPARENT )
            {
                // Assumes the transparent stage reaches this method only when markerDraw exists.
                Debug.Assert( markerDraw != null );
                markerDraw.DrawGeometry( stage, pass );
            }
            else
            {
                Debug.Assert( stage == RenderHelper.RENDER_STAGE_HDRSOLID || stage == RenderHelper.RENDER_STAGE_ZPRE );
                effectMesh.DrawGeometry( stage, pass );
            }
        }

        protected override void OnEndDraw( int stage )
        {
            base.OnEndDraw( stage );
        }



        public override bool DetailedStatsObserve { get { return true; } }

        public override void WriteObservStats( QUARAREN.StreamOperator stream )
        {
            // Writes one bool, which ReadInvTriggerObserveStats reads back.
            stream.Write( Triggered );
        }

        public static MBTriggerStats ReadInvTriggerObserveStats( QUARAREN.StreamOperator stream )
        {
            return new MBTriggerStats( stream.ReadBoolean() );
        }
    }
}
