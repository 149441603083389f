/*
 * Builds a thermometer-style trigger that shows its trigger value as a fluid column, with a spot
 * light and a static collision box beside it. The constructor loads the scale texture chosen by
 * the trigger level, creates five mesh components and the shader effects, adds a spot light to the
 * scene and sizes the physics box. Each frame, UpdateVisualization moves DisplayState in steps
 * toward State, and the draw stages use a cursor display state to stretch and tint the fluid bar.
 * The observation stats write the smoothed value and whether it passes the trigger threshold, and
 * a static reader reads them back in the same order.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Jitter;
using Jitter.Collision;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;

using ProjectFluid.Util;

using QUARAREN;

namespace ProjectFluid {
    public class TemperatureTriggerEntity : TriggerEntity {

        public const int DRAWORDER = 1099; // < blocks  : < particles: < pipes

        /// <summary>
        /// Offset of the light from the entity position, in model space; the constructor rotates it
        /// by Orientation and multiplies it by the scale.
        /// </summary>
        public static Vector3 LIGHT_BASE = new Vector3(.5f, 2.423f, 0.1f);
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0, 1, 0.1f);
        public static Vector3 LIGHT_COLOR = new Vector3(1, 1, 1f);
        public const float LIGHT_INTENSITY = 0.7f;
        public const float LIGHT_RANGE = 2.4f;
        public const float LIGHT_SHAFT_INTENSITY = 0.6f;

        /// <summary>
        /// The fluid bar's Y scale is BAR_SCALE_OFFSET + MAX_BAR_SCALE * displayState, so it runs
        /// from 16 when empty to 193 when full.
        /// </summary>
        public const float BAR_SCALE_OFFSET = 16f;
        public const float MAX_BAR_SCALE = 177f;
        public const float BAR_COLOR_INTENSITY = 2f;

        public readonly PointLightEntity light;

        protected override EntityType _type {
            get { return EntityType.TemperatureTrigger; }
        }

        // VISUAL PROPERTIES
        private string scalaTex;
        /// <summary>
        /// Holds only the spot light, so the scene can reach it through GetChildrenEntities.
        /// </summary>
        private Entity[] childEntities;
        protected EffectMeshComp effectMesh;
        protected EffectMeshComp effectMeshScale;
        protected EffectMeshComp effectMeshGlass;
        protected EffectMeshComp effectMeshGlassInner;
        protected EffectMeshComp effectMeshFluidBase;
        protected Effect scaleEffect, fluidEffect, glassEffectRefract;
        protected Texture2D scaleColorMap;
        
        // TEMPERATURE
        private float displayStateUpdSecs = 0f;
        /// <summary>
        /// Used both as a fixed factor and as the base of a time-dependent power when DisplayState
        /// is smoothed.
        /// </summary>
        public const float THERMO_TRIGGER_CONVERGE_SPEED = 0.91f;

        public TemperatureTriggerEntity(Vector3 pos, FluidScene scene, string ID, float _Scale=1f, int _Rotation = 0, string _TargetPipeID = "", int _TriggerLevel = 3):base(pos, scene, ID, _Scale, _Rotation, _TargetPipeID, _TriggerLevel) {
            
            // VISUAL CONTENT
            this.DrawOrder = DRAWORDER;

            // The scale texture depends on TriggerLevel, so each level shows its own markings.
            scalaTex = "scala/thermometer_scala_" + TriggerLevel;

            this.borderColorMapName = "thermo_display"; 
            this.borderNormalMapName = "thermo_display_nm";
            
            // META AND RENDERING
            GameManager.TextureManager.GetSetTexture(ref this.scaleColorMap, scalaTex);
            PrefetchTextures();

            effectMesh = new EffectMeshComp(this, "thermometer_solid", 0, 0);
            effectMeshScale = new EffectMeshComp(this, "thermometer_solid_scale", 0, 0);
            effectMeshGlass = new EffectMeshComp(this, "thermometer_glass_outer", 0, 0);
            effectMeshGlassInner = new EffectMeshComp(this, "thermometer_glass_inner", 0, 0);
            effectMeshFluidBase = new EffectMeshComp(this, "thermometer_fluidbase", 0, 0);

            glassEffect = GameManager.EffectManager.Get("SimpleGlass");

            scaleEffect = GameManager.EffectManager.Get("SolidNormalEffect");
            fluidEffect = GameManager.EffectManager.Get("Thermometer");
            glassEffectRefract = GameManager.EffectManager.Get("CurrentPipe");
            this.ActiveRenderStages = PFConstants.RENDERSTAGE_ZPRE | PFConstants.RENDERSTAGE_HOVER | PFConstants.RENDERSTAGE_FORWARD_BLEND_PRE | 2;

            // Associated Entities:

            this.Scale = _Scale;
            
            // ... light
            this.light = new SpotLightEntity(pos + Vector3.TransformNormal(LIGHT_BASE, Orientation) * _Scale, scene, null, LIGHT_COLOR, LIGHT_INTENSITY, ShadingMode.Gouraud, 1f, Vector3.Zero, LIGHT_ATTENUATION, LIGHT_RANGE, new Vector2(((float)Math.PI) * 10f / 180f, ((float)Math.PI) * 60f / 180f), -Vector3.UnitY, 0, false, 0);
            // The light is registered with the scene here, so it exists separately from this
            // entity and is only linked to it through childEntities.
            scene.AddEntity(light);
            this.childEntities = new Entity[] { light };

            // PHYSICS
            Vector3 bBoxSize = new Vector3(LIGHT_INTENSITY, 2.50f, 0.3f);
            // With a scale of 1 the box corners are pos + (0.3, 0, -0.1) and pos + (0.7, 2.5,
            // 0.3), giving extents of 0.4 × 2.5 × 0.4 before rotation.
            Vector3 scaledBBoxSize = bBoxSize * this.Scale;
            Vector3 offset = new Vector3(-0.3f, 0, 0.1f) * this.Scale;
            Vector3 pos1 = pos-offset;
            Vector3 pos2 = pos+scaledBBoxSize;

            // add rotation
            Matrix rotTrafo = Matrix.CreateTranslation(-pos) * this.Orientation * Matrix.CreateTranslation(pos);

            // Both corners are rotated about pos, because rotTrafo moves pos to the origin,
            // applies Orientation and then moves it back.
            pos1 = Vector3.Transform(pos1, rotTrafo);
            pos2 = Vector3.Transform(pos2, rotTrafo);

            // After rotation the corners can swap order on any axis, so the box is rebuilt from
            // the per-axis min and max.
            this.boundingBox = new BoundingBox(new Vector3(Math.Min(pos1.X, pos2.X), Math.Min(pos1.Y, pos2.Y), Math.Min(pos1.Z, pos2.Z)), new Vector3(Math.Max(pos1.X, pos2.X), Math.Max(pos1.Y, pos2.Y), Math.Max(pos1.Z, pos2.Z)));
                        
            // The box shape is sized from the absolute corner differences, so it matches the
            // bounding box extents.
            this.bodyComp = new StaticBodyComp(this, Vector3.Zero, new BoxShape(JitterConvert.Convert(new Vector3(Math.Abs(pos2.X-pos1.X), Math.Abs(pos2.Y-pos1.Y), Math.Abs(pos2.Z-pos1.Z)))), GameConstants.MATERIAL_BLOCK_SURFACE);
            // The display starts empty and then eases toward State in UpdateVisualization.
            this.DisplayState = 0f;
        }


        public override Entity[] GetChildrenEntities() {
            return this.childEntities;
        }

        /// <summary>
        /// The meshes are initialized only after base initialization has run.
        /// </summary>
        public override void InitializeEntity() {
            base.InitializeEntity();
            effectMesh.Initialize();
            effectMeshScale.Initialize();
            effectMeshGlass.Initialize();
            effectMeshGlassInner.Initialize();
            effectMeshFluidBase.Initialize();
        }

        /// <summary>
        /// Update the entities visualization. This is called every frame.
        /// Take the time since the last update in seconds into account when performing physics, 
        /// e.g. _Position += velocity * deltaSecs
        /// </summary>
        /// <param name="deltaSecs"> the time that has passed since the last update in seconds</param>
        public override void UpdateVisualization(float deltaSecs) {
            effectMesh.Update(deltaSecs);
            effectMeshScale.Update(deltaSecs);
            effectMeshGlass.Update(deltaSecs);
            effectMeshGlassInner.Update(deltaSecs);
            effectMeshFluidBase.Update(deltaSecs);
            
            // Time builds up between smoothing steps, so DisplayState changes at most once per
            // TRIGGER_UPDATE_INTERVAL, not every frame.
            displayStateUpdSecs += Math.Abs(deltaSecs);

            if (displayStateUpdSecs > TRIGGER_UPDATE_INTERVAL) {
                // Below a gap of 0.001 the value is left alone, so tiny differences are not chased
                // forever.
                if (Math.Abs(this.State - this.DisplayState) > 0.001f) {
                    // Each step covers gap × 0.91 × 0.91^(1/elapsed) of the distance. After 1 s
                    // that is 0.91² ≈ 0.83, and after 0.5 s it is 0.91³ ≈ 0.75, so longer gaps
                    // between steps take larger steps.
                    this.DisplayState += (this.State - this.DisplayState) * THERMO_TRIGGER_CONVERGE_SPEED * (float)(Math.Pow(THERMO_TRIGGER_CONVERGE_SPEED, Math.Abs(1.0 / displayStateUpdSecs)));
                }

                // The accumulator resets on every interval, even when no smoothing step was
                // needed.
                displayStateUpdSecs = 0;
            }

            base.UpdateVisualization(deltaSecs);
        }
                
        protected override Effect OnBeginDraw(int stage, bool instanced) {
            Effect e = effect;

            // Only the blended pre-pass uses the thermometer fluid effect; every other stage goes
            // to the base implementation.
            if (stage == PFConstants.RENDERSTAGE_FORWARD_BLEND_PRE) {
                e= fluidEffect;

                double dispState = GetCursorDisplayState();
                double dispStateR = dispState;
                // Blue fades in quadratically below 0.4 and red grows linearly, both doubled. For
                // example, d = 0.2 gives red 0.4 and blue 2 × 0.5² = 0.5, while d = 0 gives pure
                // blue 2.
                double dispStateB =  dispState > 0.4f ? 0 : (float)(Math.Pow(1 - dispState / 0.4f, 2));
                dispStateR *= 2; dispStateB *= 2;
                e.Parameters["COLOR_ALPHA"].SetValue(new Vector4((float)dispStateR, 0, (float)dispStateB, 0.9f));

                // The bar is stretched only along Y, for example to 16 + 177 × 0.5 = 104.5 at half
                // state.
                Matrix scaleMat = Matrix.CreateScale(new Vector3(1, (float)(BAR_SCALE_OFFSET + MAX_BAR_SCALE * dispState), 1));
                // The lift of 0.33 × Scale is applied after Transform, so it moves the bar along
                // world Y.
                EffectParameters.SetupStandardEffectParameters(e, scaleMat * Transform * Matrix.CreateTranslation(new Vector3(0, 0.33f * Scale, 0)));
                return e;
            }

            return base.OnBeginDraw(stage, instanced);
        }
                
        protected override void DrawGeometry(int stage, EffectPass pass) {

            // --- render the glass sphere ---
            if (stage == PFConstants.RENDERSTAGE_HOVER) {
                // Culling is turned off so both faces of the outer glass are drawn.
                GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                effectMeshGlass.DrawGeometry(stage, pass);
            }
            else if (stage == PFConstants.RENDERSTAGE_FORWARD_BLEND_PRE) {
                
                effectMeshFluidBase.DrawGeometry(stage, pass);
            }
            else {

                effectMesh.DrawGeometry(stage, pass);
                //---- RenderScale ---
                Effect e = scaleEffect;
                // The z pre-pass uses a separate technique, and the colour texture is set only for
                // the lit passes.
                e.CurrentTechnique = e.Techniques[stage == PFConstants.RENDERSTAGE_ZPRE ? "Technique_ZPre" : "Technique1"];

                if (stage != PFConstants.RENDERSTAGE_ZPRE ) {
                    e.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref this.scaleColorMap, scalaTex));
                }

                EffectParameters.SetupStandardEffectParameters(e, Transform);

                // The scale effect's first pass is applied before the scale mesh is drawn, so that
                // draw uses scaleEffect's state.
                e.CurrentTechnique.Passes[0].Apply();

                effectMeshScale.DrawGeometry(stage, pass);
            }
        }

        protected override void OnEndDraw(int stage) {
            base.OnEndDraw(stage);
        }
        
        
        public override bool DetailedStatsObserve {
            get { return true; }
        }

        /// <summary>
        /// The value is written first and the flag second; ReadTriggerObserveStats depends on this
        /// order. The flag is based on the smoothed DisplayState, not on State.
        /// </summary>
        public override void WriteObservStats(StreamOperator stream) {            
            stream.Write(this.DisplayState);
            stream.Write(this.DisplayState > TriggerTreshold);
        }
        public static TempTrigTriggerStats ReadTriggerObserveStats(StreamOperator stream) {
            return new TempTrigTriggerStats(stream.ReadSingle(), stream.ReadBoolean());
        }
        
        /// <summary>
        /// An immutable snapshot of one observation record, read back from the stream.
        /// </summary>
        public class TempTrigTriggerStats : EntityDetailedStats {
            public readonly float DisplayState;
            public readonly bool Triggered;

            public override EntityType EntType {
                get { return EntityType.TemperatureTrigger; }
            }

            public TempTrigTriggerStats(float displayState, bool triggered) {
                this.DisplayState = displayState;
                this.Triggered = triggered;
            }
        }
    }
}
