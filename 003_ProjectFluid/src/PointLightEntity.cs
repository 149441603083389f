/*
 * Models a point light whose draw radius comes from its attenuation coefficients. It solves for
 * the distance at which attenuation falls to a threshold. The render threshold gives Range, which
 * is used for drawing and shadows. The stricter cull threshold gives a smaller CullRange, which
 * sizes the bounding box stored in the scene octree. In the light-shaft stage, Draw renders a
 * sphere mesh scaled to the light with a volumetric shaft effect. In other stages it submits the
 * light to the deferred lighting renderer and, for dynamic shadow casters, to the shadow
 * raytracer. The light's actual center is always Center or Position plus LocalPos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Jitter.Dynamics;
using Jitter.Collision;
using Jitter.LinearMath;
using Jitter.Collision.Shapes;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Simple Point Light
    /// </summary>
    public class PointLightEntity : LightEntity
    {
        /// <summary>
        /// Where it's better to stop drawing, but can still affect object culling
        /// </summary>
        public const float CULL_TRESHOLD = 0.07f;
        /// <summary>
        /// Where it's ok to stop rendering
        /// </summary>
        public const float RENDER_TRESHOLD = 0.05f;

        /// <summary>
        /// Offset added to Position wherever the light's center is needed, both in drawing and in
        /// the bounding box.
        /// </summary>
        public Vector3 LocalPos;

        /// <summary>
        /// Properties of the light - light params
        /// </summary>
        private Vector3 _Attenuation;
        private float _Range;
        private float _CullRange;
        /// <summary>
        /// Used to display volumetric light
        /// </summary>
        protected Effect shaftEffect;
        protected EffectMeshComp shaftMesh;

        protected override EntityType _type
        {
            get { return EntityType.None; }
        }


        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }
        private BoundingBox boundingBox;

        protected override bool _needUpdate
        {
            get { return false; }
        }

        public override Vector3 Forward
        {
            get { return Vector3.Forward; }
        }

        public override Vector3 Up
        {
            get { return Vector3.Up; }
        }

        /// <summary>
        /// Moves the light by writing pos directly and zeroing LocalPos, so pos alone becomes the
        /// center. The bounding box and octree entries are left as they were.
        /// </summary>
        public void SetGlobalPos(Vector3 v)
        {
            pos = v;
            LocalPos = Vector3.Zero;
        }

        /// <summary>
        /// Returns the distance d at which 1 / (Y·d + Z·d²) equals t, using the Y and Z parts of
        /// Attenuation; X plays no part. With no quadratic term it solves the linear case. If both
        /// terms are near zero it returns 0. Example: Y = 0, Z = 1, t = 0.05 gives c = -20, b = 2,
        /// a = √80 / 2 ≈ 4.472, so r0 ≈ 4.472, r1 ≈ -4.472, and the method returns 4.472.
        /// </summary>
        public float SolveAttenuationEquation(float t)
        {
            if (_Attenuation.Z < 1E-05f)
            {
                if (_Attenuation.Y < 1E-05f)
                    return 0.0f;
                else
                    return 1 / (t * _Attenuation.Y);
            }
            else
            {
                //Solve the equation of attenuation to get when the light dies out ...
                float c = -1 / t;

                // Because c is negative for positive t and Z is positive here, the discriminant is
                // at least Y², so the square root is real.
                float b = 2 * _Attenuation.Z;
                float a = ((float)Math.Sqrt(_Attenuation.Y * _Attenuation.Y - 4 * _Attenuation.Z * c)) / b;
                float r0 = -_Attenuation.Y / b + a;
                float r1 = -_Attenuation.Y / b - a; // The other answer

                // A root near zero or below is skipped so the positive one becomes the range;
                // otherwise the larger one is taken.
                if (r0 < 1E-05f) return r1;
                else
                    if (r1 < 1E-05f) return r0;
                    else return Math.Max(r1, r0);
            }
        }

        public Vector3 Attenuation
        {
            get { return _Attenuation; }
            private set { _Attenuation = value; }
        }

        public float Range
        {
            get { return _Range; }
            private set { _Range = value; }
        }

        public float CullRange
        {
            get { return _CullRange; }
            private set { _CullRange = value; }
        }

        public void SetAttenuation(Vector3 att)
        {
            _Attenuation = att;
            // A higher threshold gives a shorter distance, so CullRange comes out at most Range.
            // For example, with Z = 1 and Y = 0, Range ≈ 4.47 and CullRange = √(1/0.07) ≈ 3.78.
            Range = SolveAttenuationEquation(RENDER_TRESHOLD);
            CullRange = SolveAttenuationEquation(CULL_TRESHOLD);
            UpdateBB();
        }

        /// <summary>
        /// Replaces the derived ranges with fixed values and leaves Attenuation untouched. A
        /// negative cullRange, which is the default, makes CullRange equal to range.
        /// </summary>
        public void EnforceRange(float range, float cullRange = -1.0f)
        {
            if (cullRange < 0) { cullRange = range; }
            Range = range;
            CullRange = cullRange;
            UpdateBB();
        }

        /// <summary>
        /// Builds a cube with half-size CullRange around the light's center, then refreshes the
        /// octree entries so culling sees the new box.
        /// </summary>
        protected void UpdateBB()
        {
            boundingBox = new BoundingBox(Position + LocalPos - new Vector3(CullRange),
                Position + LocalPos + new Vector3(CullRange));

            UpdateEntityOctreeEntries();
        }

        public PointLightEntity(Vector3 _Position,FluidScene scene, string ID,
            Vector3 _Color,
            float _Intensity,
            ShadingMode _ShadingMode,
            float _SpecularIntensity,
            Vector3 _LocalPos,
            Vector3 _Attenuation,
            float _Range,
            int _ShadowLevel,
            bool _DrawLightShafts,
            float _ShaftIntensity,
            bool noInitShafts = false,
            int ShadowMapResBias = 0,
            bool _NoDynamicShadows = false)
            : base(_Position, scene, ID, _Color, _Intensity, _ShadingMode, _SpecularIntensity, _ShadowLevel, _DrawLightShafts, _ShaftIntensity, ShadowMapResBias, _NoDynamicShadows)
        {
            LocalPos = _LocalPos;

            // The ranges come only from the attenuation solve, at both thresholds. The box is
            // built inline here without an octree refresh.
            Attenuation = _Attenuation;
            Range = SolveAttenuationEquation(RENDER_TRESHOLD);
            CullRange = SolveAttenuationEquation(CULL_TRESHOLD);

            boundingBox = new BoundingBox(Position + LocalPos - new Vector3(CullRange),
                Position + LocalPos + new Vector3(CullRange));

            // When noInitShafts is true the sphere shaft setup is skipped, and a subclass can
            // supply its own mesh and effect instead.
            if (DrawLightShafts && !noInitShafts)
            {
                ActiveRenderStages |= DrawStage.LightShafts;
                shaftMesh = new EffectMeshComp(null, "sphere",0,0);
                shaftEffect = GameManager.EffectManager.Get("PointLightShaft");
            }
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // shaftMesh exists only when shafts were set up in the constructor, so lights without
            // shafts skip this step.
            if (shaftMesh != null)
            {
                shaftMesh.Initialize();
            }
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);

            if (shaftMesh != null)
            {
                shaftMesh.Update(deltaSec);
            }
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            var Renderer = GameManager.Renderer.Lighting;
            float Scale = UnaffectedByLightScale ? 1.0f : Renderer.GlobalLightScale;
            Vector3 cen = Center + LocalPos;
            if (stage == DrawStage.LightShafts)
            {
                // Shafts are skipped entirely at shaft quality 0 or when the shaft intensity is
                // negligible.
                if (GameManager.GameGraphics.ShaftQualityLevel == 0 || ShaftIntensity < 0.0001f)
                { return; }

                // The shaft sphere covers 60% of the lighting range.
                float r = Range * 0.6f;
                DebugRenderer Renderer_ = GameManager.Renderer;
                GraphicsDevice Gd = GameManager.Renderer.GraphicsDevice;
                
                ICamera cam = GameManager.Camera;
                Vector3 eye = cam.Position;
                Vector3.Subtract(eye, cen).Normalize();

                // When the camera is inside the sphere, culling is turned off so the inner faces
                // still draw, and the NoDiscard technique is chosen.
                bool pass = (cen - eye).LengthSquared()< r * r;
                
                if (pass)
                {
                    Gd.RasterizerState = RasterizerState.CullNone;
                }
                else
                {
                    Gd.RasterizerState = RasterizerState.CullCounterClockwise;
                }

                Matrix wMatrix = Matrix.CreateScale(r) *
                     Matrix.CreateTranslation(cen);

                shaftEffect.Parameters["DEPTHG_TEX"].SetValue(Renderer_.SemanticTargetCache["DepthG"] as Texture2D);
                Vector3 lColor = DeferredLighting.ToLinearSpace(Color);
                shaftEffect.Parameters["LIGHT_COLOR"].SetValue(lColor * ShaftIntensity * Scale
                    * /*downsampling adjustment*/(GameManager.GameGraphics.ShaftQualityLevel == 1 ? 0.95f : 1.5f));

                if (GameManager.GameGraphics.ShaftQualityLevel > 0)// medium or High
                {
                    // In view space, the direction to the center and the direction to a point r to
                    // its side give minCos, the cosine of the sphere's apparent half-angle.
                    // Example: a center at (0,0,-10) with r = 2 gives minCos = 10 / √104 ≈ 0.981
                    // and RCP_SCALE ≈ 51.5.
                    Vector3 vsPos = Vector3.Transform(cen, GameManager.Camera.View);
                    Vector3 circPt = vsPos + r * new Vector3(1, 0, 0);
                    circPt.Normalize();
                    Vector3 centreDir = vsPos;
                    centreDir.Normalize();

                    float minCos = Vector3.Dot(circPt,centreDir);
                    shaftEffect.Parameters["LIGHT_POS"].SetValue(centreDir);
                    shaftEffect.Parameters["MIN_COS"].SetValue(minCos);
                    shaftEffect.Parameters["RCP_SCALE"].SetValue(1.0f / (1.0f - minCos));
                    shaftEffect.CurrentTechnique
                        = shaftEffect.Techniques[pass ? "Technique_High_NoDiscard" : "Technique_High"];
                }
                else
                {
                    Vector3 vsPos = Vector3.Transform(cen, GameManager.Camera.View);
                    Vector3 centreDir = vsPos;
                    centreDir.Normalize();
                    shaftEffect.Parameters["LIGHT_POS"].SetValue(centreDir);
                    shaftEffect.CurrentTechnique
                        = shaftEffect.Techniques[pass ? "Technique_Low_NoDiscard" : "Technique_Low"];
                }

                // The world matrix and parameters must be set and the pass applied before the
                // geometry is drawn.
                EffectParameters.SetupStandardEffectParameters(shaftEffect, wMatrix);

                shaftEffect.CurrentTechnique.Passes[0].Apply();
                shaftMesh.DrawGeometry(DrawStage.LightShafts,shaftEffect.CurrentTechnique.Passes[0]);
            }
            else
            {
                if (Intensity < 0.0001f) { return; }

                // Scale multiplies both diffuse and specular intensity. Lights flagged
                // UnaffectedByLightScale use 1 instead of the global scale.
                Renderer.DrawPointLight(cen, Attenuation, Color, Range, Intensity * Scale, ShadingMode, SpecularIntensity * Scale, true);

                // Only lights that cast shadows at the current quality and do not have
                // NoDynamicShadows set are handed to the raytracer.
                if (IsDynamicShadowCaster) { Renderer.ShadowRaytracer.SetPointLight(cen, Range); }
            }
        }
    }
}
