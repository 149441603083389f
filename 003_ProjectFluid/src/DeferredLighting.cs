/*
 * Accumulates lighting into the "LightAccum" render target from the G-buffer, then composites it
 * onto a result target. AccumulateDeferredLighting binds normals and depth on every light effect,
 * fills the target with static directional lights or a flat ambient clear, computes the frustum
 * corner, switches to additive blending and has the sorted list draw, then dispatches raytraced
 * shadows and effect lights. The Draw*Light methods set colour, view-space position or direction
 * and attenuation, pick a technique by name and draw a fullscreen quad or light-volume mesh.
 * ApplyDeferredLighting or ApplyDeferredLightingAndSSAO then reads the accumulated target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class DeferredLighting
    {
        /// <summary>
        /// Upper bound on point and spot light intensity when GameManager.PCQualityLevel is below
        /// 3.
        /// </summary>
        const float MAX_LOW_QUALI_INTENSITY = 1f;

        /// <summary>
        /// Light effects in LightType order: directional, point, spot; AREA has no entry, so only
        /// the first three values may index this array.
        /// </summary>
        Effect[] LightFX;
        /// <summary>
        /// Composite effect used by the two Apply methods to combine LightAccum with the scene.
        /// </summary>
        Effect Deferred;
        /// <summary>
        /// Builds the suffix used in technique names such as "TechniqueDirLight_Phong"; any mode
        /// not listed returns null, which concatenates as an empty string.
        /// </summary>
        public static string ShadingModeToString(ShadingMode sm)
        {
            switch (sm)
            {
                case ShadingMode.Phong:
                    return "Phong";
                case ShadingMode.Gouraud:
                    return "Gouraud";
                case ShadingMode.SmoothGouraud:
                    return "SmoothGouraud";
            }
            return null;
        }
        /// <summary>
        /// Number of entries from StaticLightColors and StaticLightDirs drawn by DrawStaticLights
        /// each frame; zero replaces that pass with a clear to AmbientLight.
        /// </summary>
        public int StaticLights = 0;
        /// <summary>
        /// A W component above 0.0001 marks a light as specular, and DrawStaticLights moves those
        /// lights to the front before drawing; RGB is squared into linear space at draw time.
        /// </summary>
        public Vector4[] StaticLightColors = new Vector4[] {
            new Vector4(0.1f,0.1f,0.1f,0),
            new Vector4(0.12f,0.1f,0.1f,0),
            new Vector4(0.15f,0.15f,0.2f,0) };
        /// <summary>
        /// World-space directions, paired with StaticLightColors by index; they are transformed to
        /// view space and normalized per draw, so they need not be unit length.
        /// </summary>
        public Vector3[] StaticLightDirs = new Vector3[] {
            new Vector3(0.6f, -0.2f, 0.3f),
            new Vector3(-0.3f, -0.8f, -0.4f),
			new Vector3(0.3f, 0.4f, 0.4f) };
        /// <summary>
        /// Clear colour for LightAccum when StaticLights is zero, multiplied by GlobalLightScale;
        /// the result is stored as a byte Color, so each channel is clamped to 0..1.
        /// </summary>
        public Vector3 AmbientLight = Vector3.Zero;
        public float GlobalLightScale = 1f;
        enum LightType { DIR, POINT, SPOT, AREA }
        /// <summary>
        /// Light-volume meshes for the geometry paths: a sphere scaled by range for point lights
        /// and a cone for spot lights.
        /// </summary>
        EffectMeshComp pointMesh;
        EffectMeshComp spotMesh;
        /// <summary>
        /// View-space far-plane corner of the frustum (half-width, half-height, far distance),
        /// recomputed in AccumulateDeferredLighting and passed as CORNER_FRUSTUM to the light
        /// shaders.
        /// </summary>
        Vector3 cornerFrustum;
        public readonly EffectLightFader EffectLights = new EffectLightFader();
        public readonly ShadowRaytracer ShadowRaytracer = new ShadowRaytracer(100, 10);

        Renderer Renderer;
        GraphicsDevice GraphicsDevice;
        EffectManager EffectManager;
        /// <summary>
        /// Fetches the composite and light effects by name and initializes both volume meshes, so
        /// the renderer's EffectManager must already hold those effects.
        /// </summary>
        public DeferredLighting(Renderer _Renderer)
        {
            Renderer = _Renderer;
            GraphicsDevice = Renderer.GraphicsDevice;
            EffectManager = Renderer.EffectManager;
            Deferred = EffectManager.Get("Deferred");
            LightFX = new Effect[] { EffectManager.Get("DirectionLight"), EffectManager.Get("PointLight"), EffectManager.Get("SpotLight") };

            pointMesh = new EffectMeshComp(null, "sphere");
            spotMesh = new EffectMeshComp(null, "cone");
            pointMesh.Initialize();
            spotMesh.Initialize();
        }
        /// <summary>
        /// Approximates gamma-to-linear conversion by squaring each channel, e.g. 0.5 becomes 0.25;
        /// 0 and 1 stay unchanged.
        /// </summary>
        public static Vector3 ToLinearSpace(Vector3 inp)
        {
            return new Vector3(inp.X * inp.X, inp.Y * inp.Y, inp.Z * inp.Z);
        }
        /// <summary>
        /// Squares RGB only; W is kept as is because DrawStaticLights uses it as the specular flag
        /// rather than a colour.
        /// </summary>
        public static Vector4 ToLinearSpace(Vector4 inp)
        {
            return new Vector4(inp.X * inp.X, inp.Y * inp.Y, inp.Z * inp.Z, inp.W);
        }
        /// <summary>
        /// Fullscreen directional light: dir is normalized and rotated into view space, colour is
        /// linearized and scaled by intensity, and specularIntensity travels in COLOR.W. The
        /// shading mode picks the technique, e.g. Gouraud selects "TechniqueDirLight_Gouraud".
        /// </summary>
        public void DrawDirectedLight(Vector3 dir, Vector3 color, float intensity = 1f, ShadingMode sm = ShadingMode.Phong, float specularIntensity = 1f)
        {
            Renderer renderer = this.Renderer;
            Effect effect = LightFX[0];
            EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
            dir.Normalize();
            color = ToLinearSpace(color);
            effect.Parameters["COLOR"].SetValue(new Vector4(color * intensity, specularIntensity));
            effect.Parameters["LIGHTDIR"].SetValue(Vector3.TransformNormal(dir, GameManager.Camera.View));
            effect.Parameters["CORNER_FRUSTUM"].SetValue(cornerFrustum);
            effect.CurrentTechnique = effect.Techniques["TechniqueDirLight_" + ShadingModeToString(sm)];

            renderer.DrawFullscreenQuad(effect, false, true, false, false, false);
            renderer.PushLightPass();
        }

        /// <summary>
        /// Caches technique names keyed by a packed int so the strings are not rebuilt for every
        /// light.
        /// </summary>
        Dictionary<int, string> pointTechniques = new Dictionary<int, string>(16);
        /// <summary>
        /// Decodes the key: the shading mode sits in the bits from 16 up, value 1 appends
        /// "_Separate" and value 2 appends "_Geo"; e.g. Phong with value 2 set gives
        /// "TechniquePointLight_Phong_Geo".
        /// </summary>
        string GetPointTechnique(int stringhash)
        {
            string ret;
            if (pointTechniques.TryGetValue(stringhash, out ret))
                return ret;
            ret = "TechniquePointLight_"
                + ShadingModeToString((ShadingMode)(stringhash >> 16));
            if ((stringhash & 1) != 0)
                ret += "_Separate";
            if ((stringhash & 2) != 0)
                ret += "_Geo";
            pointTechniques[stringhash] = ret;
            return ret;
        }

        /// <summary>
        /// Draws one point light. It first bounds the light on screen and skips it when wholly off
        /// screen, then uses a fullscreen quad when it covers most of the screen, the sphere mesh
        /// when favourGeometry is set, or a quad fitted to the bounds otherwise. att.Y and att.Z
        /// pass through unchanged; att.X is overwritten.
        /// </summary>
        public void DrawPointLight(Vector3 pos, Vector3 att, Vector3 color, float range, float intensity = 1f, ShadingMode sm = ShadingMode.Phong, float specularIntensity = 1f, bool favourGeometry = true)
        {
            Renderer renderer = this.Renderer;
            Effect effect = LightFX[1];
            // Lower quality levels cap intensity at MAX_LOW_QUALI_INTENSITY, e.g. 4 becomes 1.
            if (GameManager.PCQualityLevel < 3)
                intensity = Math.Min(MAX_LOW_QUALI_INTENSITY, intensity);
            // Scales the sphere to the light radius and moves it to pos; only the geometry path
            // draws with this world matrix.
            EffectParameters.SetupStandardEffectParameters(effect,
                Matrix.CreateScale(range) * Matrix.CreateTranslation(pos));

            ICamera camera = GameManager.Camera;
            Matrix ViewProjection = camera.ViewProjection;
            Matrix ViewMatrix = camera.View;

            // Projects the points one radius above, right, below and left of the light, along the
            // camera's own axes, into clip space to bound the light on screen.
            Vector4 TopScreenPos = Vector4.Transform(new Vector4(pos + (camera.Up * range), 1.0f), ViewProjection);
            Vector4 RightScreenPos = Vector4.Transform(new Vector4(pos + (camera.Right * range), 1.0f), ViewProjection);
            Vector4 BottomScreenPos = Vector4.Transform(new Vector4(pos - (camera.Up * range), 1.0f), ViewProjection);
            Vector4 LeftScreenPos = Vector4.Transform(new Vector4(pos - (camera.Right * range), 1.0f), ViewProjection);

            // After the divide by W, each edge of the rectangle is clamped to the -1..1 clip
            // range.
            Vector2 TopLeftRect = new Vector2(Math.Max(-1.0f, Math.Min(LeftScreenPos.X / LeftScreenPos.W,
                                                                       RightScreenPos.X / LeftScreenPos.W)),
                                              Math.Max(-1.0f, Math.Min(BottomScreenPos.Y / BottomScreenPos.W,
                                                                    TopScreenPos.Y / BottomScreenPos.W)));
            Vector2 BottomRightRect = new Vector2(Math.Min(1.0f, Math.Max(LeftScreenPos.X / RightScreenPos.W,
                                                                            RightScreenPos.X / RightScreenPos.W)),
                                               Math.Min(1.0f, Math.Max(BottomScreenPos.Y / TopScreenPos.W,
                                                                       TopScreenPos.Y / TopScreenPos.W)));

            // A rectangle whose minimum exceeds its maximum lies wholly outside the screen, so
            // nothing is drawn and no pass is counted.
            if (TopLeftRect.X > BottomRightRect.X || TopLeftRect.Y > BottomRightRect.Y)
                return;
            bool useQuad = false;
            // The clip-space screen is 2 by 2, area 4, so above 3.5 the light covers more than
            // 87.5% of it and one fullscreen pass is used.
            if ((BottomRightRect.X - TopLeftRect.X) * (BottomRightRect.Y - TopLeftRect.Y) > 3.5)
                useQuad = true;

            color = ToLinearSpace(color);
            // X carries the inverse range, e.g. range 10 gives 0.1.
            att.X = 1.0f / range;

            // Colour is linearized then scaled, e.g. (0.5,1,0) at intensity 2 gives (0.5,2,0),
            // with specularIntensity in W.
            effect.Parameters["COLOR"].SetValue(new Vector4(color * intensity, specularIntensity));
            // Position goes to the shader in view space, matching the view-space directions used
            // by the other lights.
            effect.Parameters["LIGHT_POS"].SetValue(Vector3.Transform(pos, ViewMatrix));
            effect.Parameters["ATTENUATION"].SetValue(att);
            effect.Parameters["CORNER_FRUSTUM"].SetValue(cornerFrustum);
            Viewport midSizeRT = GraphicsDevice.Viewport;
            effect.Parameters["INV_VIEWPORT_SIZE"].SetValue(
                new Vector2(1.0F / midSizeRT.Width, 1.0F / midSizeRT.Height));

            // Shading mode occupies the bits from 16 up of the technique key; flag bits are ORed
            // in below.
            int hash = ((int)sm) << 16;
            if (useQuad)
            {
                // draw a screenspace quad where we can to speed things up
                effect.CurrentTechnique = effect.Techniques[GetPointTechnique(hash)];

                effect.CurrentTechnique.Passes[0].Apply();
                renderer.DrawFullscreenQuad(effect, false, true, false, false, false);
            }
            else
            {
                Vector3 camorigin;
                if (favourGeometry)
                {
                    //Geometry rendering is better in terms of efficiency for this (unfortunately)
                    hash |= 2;
                    effect.CurrentTechnique = effect.Techniques[GetPointTechnique(hash)];
                    effect.CurrentTechnique.Passes[0].Apply();
                    camorigin = camera.Position;
                    // With the camera inside the sphere, culling is flipped so the sphere's inner
                    // faces are drawn instead of its outer ones.
                    if ((pos - camorigin).LengthSquared() < (range * range))//Inside sphere
                    {
                        GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;
                    }
                    else
                    {
                        GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    }
                    pointMesh.DrawGeometry(16, effect.CurrentTechnique.Passes[0]);
                }
                else
                {

                    effect.CurrentTechnique = effect.Techniques[GetPointTechnique(hash)];
                    effect.CurrentTechnique.Passes[0].Apply();
                    // A quad over just the projected rectangle limits shading to the pixels the
                    // light can reach.
                    ArbitraryQuad arbQuad = new ArbitraryQuad(GraphicsDevice,
                        TopLeftRect, BottomRightRect);
                    arbQuad.Draw();
                }
            }
            // Counted once per drawn light, whichever path ran.
            renderer.PushDrawCall();
            renderer.PushLightPass();
        }

        Dictionary<int, string> spotTechniques = new Dictionary<int, string>(16);
        /// <summary>
        /// Same packed key as point lights with more flags: value 1 "_Separate", 2 "_ShadowMap", 4
        /// "_Projector", 8 "_Geo", appended in that order, e.g. 2|4|8 gives
        /// "..._ShadowMap_Projector_Geo".
        /// </summary>
        string GetSpotTechnique(int stringhash)
        {
            string ret;
            if (spotTechniques.TryGetValue(stringhash, out ret))
                return ret;
            ret = "TechniqueSpotLight_"
                + ShadingModeToString((ShadingMode)(stringhash >> 16));
            if ((stringhash & 1) != 0)
                ret += "_Separate";
            if ((stringhash & 2) != 0)
            {
                ret += "_ShadowMap";
            }
            if ((stringhash & 4) != 0)
            {
                ret += "_Projector";
            }
            if ((stringhash & 8) != 0)
                ret += "_Geo";
            spotTechniques[stringhash] = ret;
            return ret;
        }

        /// <summary>
        /// Draws one spot light. The cosines of both angles go to CONES, and angles.Y also sizes
        /// the cone mesh and the shadow projection, so it acts as the outer half-angle in radians.
        /// A shadow map and a projector texture each add a technique flag and share one
        /// view-to-light projection.
        /// </summary>
        public void DrawSpotLight(Vector3 pos, Vector3 att, Vector3 color, float range,
            Vector3 dir, Vector2 angles,
            float intensity = 1f, ShadingMode sm = ShadingMode.Phong, float specularIntensity = 1f,
            bool favourGeometry = true, Texture2D projector = null, Texture2D shadowMap = null)
        {
            Renderer renderer = this.Renderer;
            Effect effect = LightFX[2];
            if (GameManager.PCQualityLevel < 3)
                intensity = Math.Min(MAX_LOW_QUALI_INTENSITY, intensity);

            ICamera camera = GameManager.Camera;
            Matrix viewMatrix = camera.View;

            color = ToLinearSpace(color);
            att.X = 1.0f / range;
            effect.Parameters["COLOR"].SetValue(new Vector4(color * intensity, specularIntensity));
            effect.Parameters["LIGHT_POS"].SetValue(Vector3.Transform(pos, viewMatrix));
            effect.Parameters["ATTENUATION"].SetValue(att);

            Viewport midSizeRT = GraphicsDevice.Viewport;
            effect.Parameters["INV_VIEWPORT_SIZE"].SetValue(
                new Vector2(1.0f / midSizeRT.Width, 1.0f / midSizeRT.Height));

            dir.Normalize();
            effect.Parameters["LIGHT_DIR"].SetValue(Vector3.TransformNormal(dir, viewMatrix));
            // Cosines of the half-angles, e.g. an angle of pi/3 gives 0.5.
            Vector2 Cone = new Vector2((float)Math.Cos(angles.X), (float)Math.Cos(angles.Y));
            
            effect.Parameters["CONES"].SetValue(Cone);

            int hash = ((int)sm) << 16;

            if (projector != null || shadowMap != null)
            {
                if (shadowMap != null)
                {
                    effect.Parameters["SHADOWTEX"].SetValue(shadowMap);
                    effect.Parameters["SHADOWMAP_SIZE"].SetValue(new Vector2((float)shadowMap.Width, (float)shadowMap.Height));
                    hash |= 2;
                }
                if (projector != null)
                {
                    effect.Parameters["PROJECTIONTEX"].SetValue(projector);
                    hash |= 4;
                }
                // The matrix takes view-space positions back to world (ViewInverse), into the
                // light's view, then through a square perspective of full angle 2*angles.Y
                // spanning 0.1 to range.
                Matrix lightView;
                GeoUtils.CreateLightView(out lightView, ref pos, ref dir);
                Matrix transformToShadow = GameManager.Camera.ViewInverse * lightView *
                    Matrix.CreatePerspectiveFieldOfView(angles.Y * 2.0f, 1, .1f, range);
                effect.Parameters["VIEW_TO_L_PROJECTION"].SetValue(transformToShadow);
            }

            // focusDraw holds when the camera is within about range of the light (squared range
            // padded by 2%) and lies roughly inside the cone; it forces the fullscreen path even
            // when geometry is favoured.
            Vector3 camorigin = camera.Position;
            Vector3 campointdir = camorigin - pos;
            campointdir.Normalize();
            dir.Normalize();
            //number 0.6 is a bit weird, I wouldn't rely on that
            bool focusDraw = (((pos - camorigin).LengthSquared() < (range * range * 1.02)) &&
                (Vector3.Dot(campointdir, dir) > Cone.Y * 0.6));
            if (favourGeometry && !focusDraw)
            {
                // The cone path culls clockwise whatever the camera position.
                GraphicsDevice.RasterizerState = RasterizerState.CullClockwise;

                hash |= 8;
                effect.CurrentTechnique = effect.Techniques[GetSpotTechnique(hash)];

                // Cone base width is twice range*tan(angles.Y), e.g. range 10 and a 45° half-angle
                // give 20.
                float space = range * (float)Math.Tan(angles.Y) * 2;

                // The mesh is stretched to that width and to range along Y, turned from +Y onto
                // dir, then moved to pos.
                Matrix world = Matrix.CreateScale(new Vector3(space, range, space))

                * GeoUtils.RotationMatrixBetweenVectors(new Vector3(0, 1, 0), dir) * Matrix.CreateTranslation(pos);

                EffectParameters.SetupStandardEffectParameters(effect, world);
                effect.CurrentTechnique.Passes[0].Apply();
                spotMesh.DrawGeometry(16, effect.CurrentTechnique.Passes[0]);
            }
            else
            {
                // The fullscreen path sets no world matrix and uses the technique without "_Geo".
                EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                effect.CurrentTechnique = effect.Techniques[GetSpotTechnique(hash)];
                effect.CurrentTechnique.Passes[0].Apply();
                renderer.DrawFullscreenQuad(effect, false, true, false, false, false);
            }
            renderer.PushLightPass();
        }
        /// <summary>
        /// Rebuilds LightAccum for the frame; it reads the NormalsG or NormalsGLDR and DepthG
        /// targets, so those must be filled first, and either Apply method reads the result
        /// afterwards.
        /// </summary>
        public void AccumulateDeferredLighting(EntityDrawList sorted)
        {
            ShadowRaytracer.Clear();

            Renderer renderer = this.Renderer;
            pointMesh.Update(sorted.elapsedSeconds);
            spotMesh.Update(sorted.elapsedSeconds);

            renderer.SetRenderTarget(renderer.SemanticTargetCache["LightAccum"]);
            // Binds the G-buffer on every light effect once, so the individual Draw*Light calls
            // need not; SolidEdgeBlur selects the alternative normals target.
            for (int a = 0; a < LightFX.Length; ++a)
            {
                Effect sfx = LightFX[a];
                if (this.Renderer.SolidEdgeBlur)
                {
                    sfx.Parameters["NORMALSG_TEX"].SetValue(renderer.SemanticTargetCache["NormalsGLDR"]);
                }
                else
                {
                    sfx.Parameters["NORMALSG_TEX"].SetValue(renderer.SemanticTargetCache["NormalsG"]);
                }
                sfx.Parameters["DEPTHG_TEX"].SetValue(renderer.SemanticTargetCache["DepthG"]);

            }
            #region Static Lights
            if (StaticLights > 0)
            {
                // Opaque blending lets the static light pass replace whatever LightAccum held,
                // acting as the clear.
                GraphicsDevice.BlendState = BlendState.Opaque;
                //Do a static lights draw
                DrawStaticLights(StaticLights);
            }
            else
            {
                GraphicsDevice.Clear(ClearOptions.Target, new Color(AmbientLight.X, AmbientLight.Y, AmbientLight.Z, 0) * GlobalLightScale, 1, 0);
            }
            #endregion

            ICamera cam = GameManager.Camera;
            cornerFrustum = Vector3.Zero;
            // FieldOfView is in degrees; e.g. 90° with far plane 100 gives half-height 100 and, at
            // aspect 1.5, half-width 150.
            cornerFrustum.Y = (float)Math.Tan(MathHelper.ToRadians(cam.FieldOfView) / 2) * cam.FarPlane;
            cornerFrustum.X = cornerFrustum.Y * cam.Aspect;
            cornerFrustum.Z = cam.FarPlane;

            // Lights drawn from here add into LightAccum with depth testing off.
            GraphicsDevice.BlendState = renderer.BlendState_AccumulateLights;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            //Draw lights
            sorted.Draw(4);

            //Now dispatch shadow raytrace calls
            if (GameManager.GameGraphics.ShadowQualityLevel > 2)
                ShadowRaytracer.DispatchShadows(sorted.elapsedSeconds, this);

            // Effect lights accumulate with the same additive blend, set again after the optional
            // shadow dispatch.
            GraphicsDevice.BlendState = renderer.BlendState_AccumulateLights;
            EffectLights.DispatchEffectLights(sorted.elapsedSeconds, this);
        }
        /// <summary>
        /// Draws static directional lights in at most two fullscreen passes, with lightCount
        /// clamped to StaticLightDirs.Length. Lights with W above 0.0001 are packed first and the
        /// rest after, keeping order within each group. E.g. W values 0, 0.5, 0 give order 1, 0, 2,
        /// a "TechniqueDirLight_SpecOnly_1" pass, then "TechniqueDirLight_Gouraud_3" over all
        /// three.
        /// </summary>
        public void DrawStaticLights(int lightCount)
        {
            Renderer renderer = this.Renderer;
            Effect effect = LightFX[(int)LightType.DIR];
            EffectParameters.SetupStandardEffectParameters(effect, Matrix.Identity);
            lightCount = Math.Min(StaticLightDirs.Length, lightCount);

            //Static lights have a boolean weight in the W component
            //  to specify whether they're a specular light
            //Therefore, have to sort that out
            Vector4[] PureSpec = new Vector4[lightCount];
            Vector3[] PureDir = new Vector3[lightCount];
            Matrix view = GameManager.Camera.View;
            int pureSpecs = 0;
            for (int i = 0; i < lightCount; ++i)
            {
                if (StaticLightColors[i].W > 0.0001f)
                {
                    PureSpec[pureSpecs] = ToLinearSpace(StaticLightColors[i]);
                    PureDir[pureSpecs] = Vector3.TransformNormal(StaticLightDirs[i], view);
                    PureDir[pureSpecs].Normalize();
                    ++pureSpecs;
                }
            }
            for (int i = 0, j = pureSpecs; i < lightCount; ++i)
            {
                if (StaticLightColors[i].W <= 0.0001f)
                {
                    PureSpec[j] = ToLinearSpace(StaticLightColors[i]);
                    PureDir[j] = Vector3.TransformNormal(StaticLightDirs[i], view);
                    PureDir[j].Normalize();
                    ++j;
                }
            }

            effect.Parameters["COLORS"].SetValue(PureSpec);
            effect.Parameters["LIGHTDIRS"].SetValue(PureDir);
            effect.Parameters["CORNER_FRUSTUM"].SetValue(cornerFrustum);
            Viewport midSizeRT = GraphicsDevice.Viewport;
            effect.Parameters["INV_VIEWPORT_SIZE"].SetValue(
                new Vector2(1.0F / midSizeRT.Width, 1.0F / midSizeRT.Height));

            // The spec-only pass draws with the caller's blend state, Opaque from
            // AccumulateDeferredLighting, then switches to additive so the next pass adds to it;
            // with no specular lights the main pass itself is opaque.
            if(pureSpecs > 0)
            {
                effect.CurrentTechnique = effect.Techniques["TechniqueDirLight_SpecOnly_" + pureSpecs.ToString()];
                renderer.DrawFullscreenQuad(effect, false, true, false, false, false);
                renderer.PushLightPass();

                GraphicsDevice.BlendState = renderer.BlendState_AccumulateLights;
            }
            
            //Draw the standard " at once" lights
            effect.CurrentTechnique = effect.Techniques["TechniqueDirLight_" + ShadingModeToString(ShadingMode.Gouraud)
                + (lightCount == 1 ? "" : "_" + lightCount.ToString())];

            renderer.DrawFullscreenQuad(effect, false, true, false, false, false);
            renderer.PushLightPass();
        }
        /// <summary>
        /// Composites LightAccum into result, or into the current target when result is null.
        /// Diffuse and specular are separate fullscreen quads with their own blend states; with
        /// both false it returns before changing any state.
        /// </summary>
        public void ApplyDeferredLighting(RenderTarget2D result, bool diffuse = true, bool specular = true)
        {
            if (!diffuse && !specular)
                return;
            Renderer renderer = this.Renderer;
            RenderTarget2D LightAccum = renderer.SemanticTargetCache["LightAccum"];
            if (result != null)
                renderer.SetRenderTarget(result);
            Viewport midSizeRT = GraphicsDevice.Viewport;
            Deferred.Parameters["INV_VIEWPORT_SIZE"].SetValue(
                new Vector2(1.0F / midSizeRT.Width, 1.0F / midSizeRT.Height));
            #region DiffuseLighting
            if (diffuse)
            {
                Deferred.Parameters["LIGHTTEX"].SetValue(LightAccum);
                Deferred.CurrentTechnique = Deferred.Techniques[renderer.LowResLighting ? "TechniqueApply_Linear" : "TechniqueApply"];
                Deferred.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.BlendState = renderer.BlendState_ApplyLightsDiffuse;
                renderer.DrawFullscreenQuad(Deferred, false, true, false, false, false);
            }
            #endregion
            #region SpecularLighting
            if (specular)
            {
                // LIGHTTEX is otherwise bound only in the diffuse block, so a specular-only call
                // binds it here.
                if (!diffuse)
                {
                    Deferred.Parameters["LIGHTTEX"].SetValue(LightAccum);
                }
                string specular_technique;
                // LowResLighting picks the _Linear variants, with the FromAlpha one when diffuse
                // is off; at full resolution TechniqueApplySpecularFromAlpha is chosen in both
                // cases.
                if (renderer.LowResLighting)
                {
                    if (!diffuse)
                        specular_technique = "TechniqueApplySpecularFromAlpha_Linear";
                    else
                        specular_technique = "TechniqueApplySpecular_Linear";

                }
                else
                {
                    bool checkForEdges = false;
                    if (diffuse == false)
                        checkForEdges = true;//Assumption: no diffuse means we're
                                             //rendering specular first, so need
                                             //to render over over blank background
                    if (checkForEdges)
                        specular_technique = "TechniqueApplySpecularFromAlpha";
                    else
                        specular_technique = "TechniqueApplySpecularFromAlpha";
                }
                Deferred.CurrentTechnique = Deferred.Techniques[specular_technique];
                Deferred.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.BlendState = renderer.BlendState_ApplyLightsSpecular;
                renderer.DrawFullscreenQuad(Deferred, false, true, true, true, false);
            }
            #endregion
        }
        /// <summary>
        /// One-pass composite of LightAccum with AlbedoG, and SSAO when given, into result. The
        /// technique adds "_Linear" for LowResLighting and "_SSAO" for an SSAO target, e.g. both
        /// give "TechniqueApplyJoint_Linear_SSAO". Unlike ApplyDeferredLighting, result is always
        /// passed to SetRenderTarget.
        /// </summary>
        public void ApplyDeferredLightingAndSSAO(RenderTarget2D result, RenderTarget2D SSAO = null)
        {
            Renderer renderer = this.Renderer;
            string tech;
            if (renderer.LowResLighting)
            {
                if (SSAO != null)
                {
                    tech = "TechniqueApplyJoint_Linear_SSAO";
                }
                else
                    tech = "TechniqueApplyJoint_Linear";
            }
            else
            {
                if (SSAO != null)
                {
                    tech = "TechniqueApplyJoint_SSAO";

                }
                else
                    tech = "TechniqueApplyJoint";
            }
            RenderTarget2D LightAccum = renderer.SemanticTargetCache["LightAccum"];
            RenderTarget2D AlbedoG = renderer.SemanticTargetCache["AlbedoG"];
            Deferred.CurrentTechnique = Deferred.Techniques[tech];
            Deferred.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.BlendState = renderer.BlendState_ApplyLightsDiffuse;
            renderer.SetRenderTarget(result);

            Deferred.Parameters["LIGHTTEX"].SetValue(LightAccum);
            Deferred.Parameters["ALBEDOTEX"].SetValue(AlbedoG);
            if (SSAO != null)
            {
                Deferred.Parameters["SSAOTEX"].SetValue(SSAO);
            }

            renderer.DrawFullscreenQuad(Deferred, false, true, true, false, false);
        }
    }
}
