/*
 * Extends the point light with a direction, cone angles, an optional projected texture and a
 * static shadow map. The base constructor is told to skip its sphere shafts, and the spot light
 * sets up its own cone meshes and shaft effect instead. Outside the editor, PrepareEntity builds
 * the shadow map once. UpdateVisualization rebuilds the map when it is missing or when the
 * renderer has reset since the last build. It also releases the map when the light stops casting
 * shadows, and DisposeEntity releases it as well. Draw follows the point light's two-stage
 * pattern, using a cone mesh for the shaft stage and a deferred spot light for the lighting stage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;
using Jitter.Collision;
using Jitter.Collision.Shapes;

namespace ProjectFluid
{
    /// <summary>
    /// Angles: X = inner cone angle, Y = outer cone angle, in radians
    /// </summary>
    public class SpotLightEntity : PointLightEntity
    {
        /// <summary>
        /// These are full cone angles, and they are halved wherever they are handed to the renderer
        /// or the shadow raytracer.
        /// </summary>
        public Vector2 Angles;
        /// <summary>
        /// Direction of spot
        /// </summary>
        public Vector3 Direction;

        public Texture2D Texture;
        public Texture2D ShadowMap;
        protected EffectMeshComp shaftMeshCap;

        /// <summary>
        /// Holds the frame index at which the shadow map was last built. UpdateVisualization
        /// compares it with the renderer's last reset frame.
        /// </summary>
        private int _lastShadowMapUpdateIndex;

        protected override bool _needUpdate
        {
            get { return true; }
        }

        public override Vector3 Forward
        {
            get { return Direction; }
        }

        public SpotLightEntity(Vector3 _Position,FluidScene scene, string ID,
            Vector3 _Color,
            float _Intensity,
            ShadingMode _ShadingMode,
            float _SpecularIntensity,
            Vector3 _LocalPos,
            Vector3 _Attenuation,
            float _Range,
            Vector2 _Angles,
            Vector3 _Direction,
            int _ShadowLevel,
            bool _DrawLightShafts,
            float _ShaftIntensity,
            string texture = null,
            int ShadowMapResBias = 0,
            bool _NoDynamicShadows = false)
            : base(_Position, scene, ID, _Color, _Intensity, _ShadingMode, _SpecularIntensity, _LocalPos, _Attenuation, _Range,
            _ShadowLevel, _DrawLightShafts, _ShaftIntensity,true, ShadowMapResBias,_NoDynamicShadows)
        {
            Angles = _Angles;

            Direction = _Direction;
            // Direction is normalized only here, so values assigned to the public field later are
            // used exactly as given.
            Direction.Normalize();

            // A null or empty texture name leaves Texture null, and the light then draws without a
            // projected texture.
            if (texture != null && texture != "")
            {
                this.Texture = GameManager.TextureManager.LoadNoAsync<Texture2D>(texture, null) as Texture2D;
            }

            // Both cone meshes are created together, and InitializeEntity relies on this by
            // asserting that the cap mesh exists whenever shaftMesh does.
            if (DrawLightShafts)
            {
                ActiveRenderStages |= DrawStage.LightShafts;
                shaftMesh = new EffectMeshComp(null, "cone_nocap",0,0);
                shaftMeshCap = new EffectMeshComp(null, "cone",0,0);
                shaftEffect = GameManager.EffectManager.Get("SpotLightShaft");
            }
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            if (shaftMesh != null)
            {
                Debug.Assert(shaftMeshCap != null);
                shaftMesh.Initialize();
                shaftMeshCap.Initialize();
            }
        }

        /// <summary>
        /// The shadow map is built here only outside the editor, and only when the light casts
        /// shadows, shadow mapping is enabled and no map exists yet.
        /// </summary>
        public override void PrepareEntity()
        {
            if (GameManager.IsEditor)
            {

            }
            else
            {
                if (IsShadowCaster)
                {
                    if (ShadowMap == null && scene.EnableShadowMapping)
                    { UpdateShadowMap(); }
                }
            }
        }

        /// <summary>
        /// Records the build frame, then looks from the light's center along Direction. The
        /// projection uses the full outer angle as its field of view, a square aspect, a near plane
        /// of 0.1 and a far plane of Range. The mapper receives ShadowMap by reference, so it can
        /// create or replace the texture.
        /// </summary>
        public void UpdateShadowMap()
        {
            _lastShadowMapUpdateIndex = GameManager.FrameIndex;
            Matrix LightMatrix;
            Vector3 Pos = this.pos + LocalPos;

            GeoUtils.CreateLightView(out LightMatrix, ref Pos, ref Direction);

            LightMatrix *= Matrix.CreatePerspectiveFieldOfView(Angles.Y, 1, 0.1f, Range);

            GameManager.Renderer.StaticShadowMapper.CreateSpotShadowMap(ref ShadowMap, ref LightMatrix, ShadowMapResLog2);
        }

        public override void DisposeEntity()
        {
            base.DisposeEntity();
            if (ShadowMap != null)
            {
                // The map is released through the same mapper that created it.
                GameManager.Renderer.StaticShadowMapper.DestroyShadowMap(ref ShadowMap);
            }
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);

            if (IsShadowCaster)
            {
                // A renderer reset newer than the last build forces a rebuild, as does a missing
                // map, provided shadow mapping is enabled.
                if ((ShadowMap == null || GameManager.Renderer.LastResetFrameIndex > _lastShadowMapUpdateIndex) && scene.EnableShadowMapping)
                {
                    UpdateShadowMap();
                }
            }
            else
            {
                // When shadow quality drops below this light's level the map is freed. The branch
                // above rebuilds it if the quality rises again.
                if (ShadowMap != null)
                {
                    ShadowMap.Dispose();
                    ShadowMap = null;
                }
            }

            if (shaftMesh != null)
            {
                shaftMesh.Update(deltaSec);
                shaftMeshCap.Update(deltaSec);
            }
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            var Renderer = GameManager.Renderer.Lighting;
            float Scale = UnaffectedByLightScale ? 1.0f : Renderer.GlobalLightScale;
            Vector3 cen = Center + LocalPos;
            if (stage == DrawStage.LightShafts)
            {
                if(GameManager.GameGraphics.ShaftQualityLevel == 0 || ShaftIntensity < 0.0001f)
                { return; }

                DebugRenderer Renderer_ = GameManager.Renderer;
                GraphicsDevice Gd = GameManager.Renderer.GraphicsDevice;

                ICamera cam = GameManager.Camera;
                Vector3 eye = cam.Position;
                Vector3.Subtract(eye, cen).Normalize();

                EffectMeshComp mesh = shaftMesh;
                string paramString = "";
                // Unlike the point light, the cone is always drawn without culling, whether or not
                // the camera is inside it.
                Gd.RasterizerState = RasterizerState.CullNone;

                // The cone's base width at distance Range is 2·Range·tan(outer/2). For example,
                // Range 10 with an outer angle of π/2 gives r = 20. The mesh is scaled to (r,
                // Range, r) and rotated so that +Y points along Direction.
                float r = Range * (float)Math.Tan(Angles.Y * 0.5f) * 2;

                Matrix wMatrix = Matrix.CreateScale(new Vector3(r, Range, r)) *
                     GeoUtils.RotationMatrixBetweenVectors(new Vector3(0, 1, 0), Direction) *
                     Matrix.CreateTranslation(cen);

                shaftEffect.Parameters["DEPTHG_TEX"].SetValue(Renderer_.SemanticTargetCache["DepthG"] as Texture2D);
                Vector3 lColor = DeferredLighting.ToLinearSpace(Color);
                // The multiplier is 0.75 times 0.6 at quality 1, 1.2 at quality 2, and 1.0 at any
                // other quality.
                shaftEffect.Parameters["LIGHT_COLOR"].SetValue(lColor * ShaftIntensity * Scale
                    * 0.75f/*it's not handled the same way as PointLights because the mesh conical*/
                    * (GameManager.GameGraphics.ShaftQualityLevel == 1 /*downsampling adjustment*/? 0.6f 
                        : (GameManager.GameGraphics.ShaftQualityLevel == 2 ? 1.2f : 1.0f)));

                // Shaft quality 1 uses the Low technique here; only quality 2 and above uses High.
                if (GameManager.GameGraphics.ShaftQualityLevel > 1)// medium or High
                {
                    Matrix v = GameManager.Camera.View;
                    Vector3 vsPos = Vector3.Transform(cen, v);
                    Vector3 vsDir = Vector3.TransformNormal(Direction, v);

                    // pn lies in the plane spanned by the light direction and the view-space light
                    // position, and is perpendicular to the light direction.
                    Vector3 ax = Vector3.Cross(vsDir, vsPos);
                    Vector3 pn = Vector3.Cross(ax, vsDir);
                    pn.Normalize();

                    shaftEffect.Parameters["LIGHT_POS"].SetValue(vsPos);
                    shaftEffect.Parameters["LIGHT_DIR"].SetValue(vsDir);
                    shaftEffect.Parameters["PROJ_NORMAL"].SetValue(pn);
                    // The cone cosines use 80% of each half-angle. The third component passes the
                    // inverse of Range.
                    shaftEffect.Parameters["CONES_RANGE"].SetValue(
                        new Vector3(
                        (float)Math.Cos(Angles.X * 0.5f * 0.8f),/*inner angle*/
                        (float)Math.Cos(Angles.Y * 0.5f * 0.8f),/*outer angle*/
                        1.0f / Range));
                    shaftEffect.CurrentTechnique
                        = shaftEffect.Techniques["Technique_High" + paramString];
                }
                else
                {
                    shaftEffect.CurrentTechnique
                        = shaftEffect.Techniques["Technique_Low" + paramString];
                }

                EffectParameters.SetupStandardEffectParameters(shaftEffect, wMatrix);

                shaftEffect.CurrentTechnique.Passes[0].Apply();

                mesh.DrawGeometry(DrawStage.LightShafts,shaftEffect.CurrentTechnique.Passes[0]);
            }
            else
            {
                if (Intensity < 0.0001f) { return; }

                // Half-angles are passed here. Texture and ShadowMap may each be null.
                Renderer.DrawSpotLight(cen, Attenuation, Color, Range, Direction, Angles * 0.5f, Intensity * Scale,
                    ShadingMode, SpecularIntensity * Scale, true, Texture, ShadowMap);

                // The raytracer receives the outer half-angle only.
                if (IsDynamicShadowCaster) { Renderer.ShadowRaytracer.SetSpotLight(ref cen, Range, Angles.Y * 0.5f, ref Direction); }
            }
        }

        public override string ToString()
        {
            return "SpotLightEntity";
        }
    }
}
