/*
 * Collects shadow-casting spheres and point and spot lights, then draws a sphere mesh for each
 * sphere with the ShadowRaytracer effect, blended into diffuse lighting. Callers fill the lists
 * through SetSphere, SetPointLight and SetSpotLight and then call DispatchShadows. The lists only
 * grow until Clear empties them. DispatchShadows runs one pass for point lights and one for spot
 * lights, each using at most the first four lights of its kind and a technique chosen by that
 * count. Light and sphere positions are moved into view space before reaching the shader, and the
 * "DepthG" target is bound as input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public class ShadowRaytracer
    {
        /// <summary>
        /// Initial list capacities; the lists still grow beyond these.
        /// </summary>
        public const int INITIAL_CACHE_SIZE = 100;
        public const int INITIAL_LIGHT_CACHE_SIZE = 10;
        /// <summary>
        /// View-space distance below which a sphere is drawn without culling.
        /// </summary>
        public const float SHADOW_TARGET_RANGE = 2.5f;
        /// <summary>
        /// Upper bound on lights per draw; it sets the number of techniques built in the
        /// constructor and the size of the light arrays.
        /// </summary>
        public const int MAX_SIMULTANEOUS_SHADOW_CASTERS = 4;

        /// <summary>
        /// Scale from a sphere's radius to the SHADOW_RADIUS shader parameter.
        /// </summary>
        private const float DEFAULT_SHADOW_RADIUS = 3.6f;

        /// <summary>
        /// Reused on each dispatch as shader arrays; slots at and above the current light count are
        /// not rewritten and keep earlier values.
        /// </summary>
        private readonly Vector4[] LIGHT_POS_RANGE = new Vector4[MAX_SIMULTANEOUS_SHADOW_CASTERS];
        private readonly Vector4[] LIGHT_DIR_ANGLE = new Vector4[MAX_SIMULTANEOUS_SHADOW_CASTERS];

        /// <summary>
        /// Each entry packs a sphere's world position in X, Y, Z and its radius in W.
        /// </summary>
        private readonly List<Vector4> spheres;
        private readonly List<PointShadowCasterStub> pointLights;
        private readonly List<PointShadowCasterStub> spotLights;

        private readonly string[] pointTechniqueNames;
        private readonly string[] spotTechniqueNames;

        private EffectMeshComp shadowMesh;
        private Effect shadowEffect;

        public ShadowRaytracer(int initial=INITIAL_CACHE_SIZE, int initialL=INITIAL_LIGHT_CACHE_SIZE)
        {
            spheres = new List<Vector4>(initial);
            pointLights = new List<PointShadowCasterStub>(initialL);
            spotLights = new List<PointShadowCasterStub>(initialL);

            shadowEffect = GameManager.EffectManager.Get("ShadowRaytracer");

            shadowMesh = new EffectMeshComp(null, "sphere", 0, 0);
            shadowMesh.Initialize();

            // Builds "Technique_1" to "Technique_4" and "Technique_Spot_1" to "Technique_Spot_4",
            // indexed by light count minus one.
            pointTechniqueNames = new string[MAX_SIMULTANEOUS_SHADOW_CASTERS];
            spotTechniqueNames = new string[MAX_SIMULTANEOUS_SHADOW_CASTERS];
            for (int n=0; n<MAX_SIMULTANEOUS_SHADOW_CASTERS; n++) {
                pointTechniqueNames[n] = "Technique_" + (n+1).ToString();
                spotTechniqueNames[n] = "Technique_Spot_" + (n+1).ToString();
            }
        }

        public void Clear()
        {
            spheres.Clear();
            pointLights.Clear();
            spotLights.Clear();
        }

        public void SetSphere(Vector4 posRadius)
        {
            spheres.Add(posRadius);
        }

        public void SetPointLight(Vector3 pos, float range)
        {
            var data = new PointShadowCasterStub();
            // Point lights store -1 as outer_angle and set no direction; the point-light pass
            // reads neither.
            data.outer_angle = -1;
            data.pos = pos;
            data.range = range;
            
            pointLights.Add(data);
        }

        public void SetSpotLight(Vector3 pos, float range, float angle, Vector3 dir)
        {
            SetSpotLight(ref pos, range, angle, ref dir);
        }

        /// <summary>
        /// The angle goes through Math.Cos in DispatchShadows, so it is in radians; dir is negated
        /// before upload.
        /// </summary>
        public void SetSpotLight(ref Vector3 pos, float range, float angle, ref Vector3 dir)
        {
            var data = new PointShadowCasterStub();
            data.outer_angle = angle;
            data.pos = pos;
            data.range = range;
            data.dir = dir;
            
            spotLights.Add(data);
        }

        /// <summary>
        /// The mesh is updated on every call, even when nothing is drawn; with no spheres, both
        /// light passes are skipped.
        /// </summary>
        public void DispatchShadows(float delta, DeferredLighting d)
        {
            shadowMesh.Update(delta);

            if (spheres.Count == 0) return;

            DispatchShadows(pointLights, false);
            DispatchShadows(spotLights, true);
        }

        private void DispatchShadows(List<PointShadowCasterStub> lights, bool is_spot)
        {
            Debug.Assert(spheres.Count != 0);
            if (lights.Count == 0) return;

            var renderer = GameManager.Renderer;
            var gdev = renderer.GraphicsDevice;
            var camera = GameManager.Camera;

            // Lights beyond the fourth are ignored; for example, six point lights give 4 and
            // select "Technique_4". The count is at least one because of the empty check above.
            int num_particles = Math.Min(lights.Count, MAX_SIMULTANEOUS_SHADOW_CASTERS);

            shadowEffect.CurrentTechnique =
                shadowEffect.Techniques[
                    is_spot
                        ? spotTechniqueNames[num_particles - 1]
                        : pointTechniqueNames[num_particles - 1]
                    ];

            var view = CameraStrategy.View;
            for (int i = 0; i<num_particles; i++) {
                // Transform into view space.
                var pos = lights[i].pos;
                Vector3.Transform(ref pos, ref view, out pos);

                LIGHT_POS_RANGE[i].X = pos.X;
                LIGHT_POS_RANGE[i].Y = pos.Y;
                LIGHT_POS_RANGE[i].Z = pos.Z;
                // W holds the inverse squared range; a range of 5 gives 1/25 = 0.04.
                LIGHT_POS_RANGE[i].W = 1 / (lights[i].range * lights[i].range);

                if (is_spot) {
                    // The direction is negated and transformed with TransformNormal, so the view
                    // matrix's translation does not apply to it. W then holds the cosine of the
                    // cone angle, for example 0.5 for an angle of pi/3.
                    pos = -lights[i].dir;
                    Vector3.TransformNormal(ref pos, ref view, out pos);

                    LIGHT_DIR_ANGLE[i].X = pos.X;
                    LIGHT_DIR_ANGLE[i].Y = pos.Y;
                    LIGHT_DIR_ANGLE[i].Z = pos.Z;
                    LIGHT_DIR_ANGLE[i].W = (float)Math.Cos(lights[i].outer_angle);

                }
            }

            shadowEffect.Parameters["LIGHT_POS_RANGE"].SetValue(LIGHT_POS_RANGE);
            if (is_spot)
                shadowEffect.Parameters["LIGHT_DIR_ANGLE"].SetValue(LIGHT_DIR_ANGLE);

            shadowEffect.Parameters["DEPTHG_TEX"].SetValue(renderer.SemanticTargetCache["DepthG"]);
            EffectParameters.SetupStandardEffectParameters_NoWorld(shadowEffect);

            // Each sphere draw is blended with the renderer's diffuse light blend state.
            gdev.BlendState = renderer.BlendState_ApplyLightsDiffuse;

            // Every sphere is drawn once per pass, so when both point and spot lights exist, each
            // sphere is drawn twice.
            for (int i = 0, cnt = spheres.Count; i < cnt; i++)
            {
                // set states.
                var pos = new Vector3(spheres[i].X, spheres[i].Y, spheres[i].Z);
                Vector3.Transform(ref pos, ref view, out pos);
            
                float near = ShadowRaytracer.SHADOW_TARGET_RANGE;
                // Within 2.5 units of the camera, culling is turned off so faces turned away from
                // the camera are drawn as well. A sphere at view-space distance 2 uses CullNone;
                // one at 3 uses CullCounterClockwise.
                if (pos.LengthSquared() < near*near)
                    gdev.RasterizerState = RasterizerState.CullNone;
                else
                    gdev.RasterizerState = RasterizerState.CullCounterClockwise;

                // For example, a sphere of radius 0.5 gets a shadow radius of 1.8, while
                // SPHERE_POS_RADIUS carries the view-space centre with the unscaled radius.
                shadowEffect.Parameters["SHADOW_RADIUS"].SetValue(spheres[i].W * DEFAULT_SHADOW_RADIUS);
                shadowEffect.Parameters["SPHERE_POS_RADIUS"].SetValue(new Vector4(pos.X, pos.Y, pos.Z, spheres[i].W));

                // Applied after the per-sphere parameters change, so the new values reach the
                // device before the draw.
                shadowEffect.CurrentTechnique.Passes[0].Apply();
                shadowMesh.DrawGeometry(
                    512,
                    shadowEffect.CurrentTechnique.Passes[0]);
            }
        }
    }
}
