/*
 * Draws debug overlays on top of the renderer: a refreshed-on-a-timer readout of frame, update and
 * physics rates plus managed memory, a red text block of draw statistics and quality stage, and
 * labelled thumbnails of the base class's named render targets. Every position is a fraction of
 * the back buffer size, multiplied componentwise by a resolution vector, so the layout follows the
 * window size. The inherited PPSpriteBatch is created on demand by DrawFPS and DrawDebugTargets,
 * but DrawOSD does not create it, so one of those two must have run first. Target thumbnails are
 * drawn in two sprite batch passes, split by whether each target has a floating-point surface
 * format.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace ProjectFluid
{
    /// <summary>
    /// Renderer subclass that adds debug drawing only; the constructor passes every argument
    /// through to the base and then sets up the version text and refresh timer.
    /// </summary>
    public class DebugRenderer : Renderer
    {
        /// <summary>
        /// Assembly version text, read once at construction and drawn on every DrawFPS call.
        /// </summary>
        readonly string versionString;
        /// <summary>
        /// Times the interval between refreshes of the cached readout strings, so the numbers
        /// change about ten times a second instead of flickering every frame.
        /// </summary>
        readonly Stopwatch fpsUpdateSW = new Stopwatch();
        /// <summary>
        /// Cached readout strings, recomputed only when the stopwatch interval has passed and
        /// redrawn unchanged on every call in between; they stay empty until the first refresh.
        /// </summary>
        string fpsMemStr = "";
        string upsMemStr = "";
        string ppsMemStr = "";
        string udurMemStr = "";
        string uscdurMemStr = "";
        string allocMemStr = "";
        public DebugRenderer(	GraphicsDevice			_GraphicsDevice,
						EffectManager			_EffectManager,
						ContentManager			_Content,
						ProjFluidLogger			_Logger,
						ICamera					_Cam,
                        float scale
						) :
            base(
					_GraphicsDevice,
					_EffectManager,
					_Content,
					_Logger,
					_Cam,
                    scale)
        {
            // Version of the assembly that contains this class, formatted by Version.ToString as
            // dotted numbers.
            versionString = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Started here, so the first refresh in DrawFPS happens once more than 100 ms have
            // passed since construction.
            fpsUpdateSW.Start();

        }

        /// <summary>
        /// Shows timing and memory figures in the top right; elapsedSeconds is the last frame's
        /// duration, and FPS is its reciprocal.
        /// </summary>
        public void DrawFPS(float elapsedSeconds)
        {
            var pp = GraphicsDevice.PresentationParameters;
            Vector2 resolutionVector = new Vector2(pp.BackBufferWidth, pp.BackBufferHeight);
            // ContentManager caches loaded assets, so loading the font on every call returns the
            // same instance after the first load.
            SpriteFont font = Content.Load<SpriteFont>(GameConstants.DefaultFontResName);
            if (PPSpriteBatch == null)
                PPSpriteBatch = new SpriteBatch(GraphicsDevice);
            // The 100 ms check throttles the refresh, and the elapsedSeconds check avoids dividing
            // by zero; for example, 0.016 s gives "FPS: 62.5".
            if (fpsUpdateSW.ElapsedMilliseconds > 100 && elapsedSeconds > 0.0001f)
            {
                fpsMemStr = "FPS: " + (1.0f / elapsedSeconds);
                // Each reciprocal is guarded by the same 0.0001 threshold; below it the text falls
                // back to "0" instead of a huge or infinite value.
                if (GameManager.LastUpdateTime > 0.0001f)
                    upsMemStr = "UPS: " + (1.0f / GameManager.LastUpdateTime);
                else
                    upsMemStr = "UPS: 0";
                if (GameManager.Scene.Aver_PhysUpdTime > 0.0001f)
                    ppsMemStr = "PPS: " + (1.0f / GameManager.Scene.Aver_PhysUpdTime);
                else
                    ppsMemStr = "PPS: 0";
                // UDur shows the update duration itself, not a rate.
                if (GameManager.LastUpdateDur > 0.0001f)
                    udurMemStr = "UDur: " + (GameManager.LastUpdateDur);
                else
                    udurMemStr = "UDur: 0";
                uscdurMemStr = "";
                // GetTotalMemory(false) returns bytes without forcing a collection; the integer
                // division by 1024 truncates to whole KB before the float division by 1024 gives
                // megabytes, e.g. 52,428,800 bytes gives 51200, then 50.
                allocMemStr = "Mem: " + (GC.GetTotalMemory(false) / 1024 / 1024f);
                // Reset stops the stopwatch and zeroes it, so Start is needed to begin timing the
                // next interval.
                fpsUpdateSW.Reset();
                fpsUpdateSW.Start();
            }
            // Immediate mode draws each string as it is submitted, with alpha blending for the
            // glyph edges.
            PPSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // Three columns at x 0.7, 0.8 and 0.9 and rows at y 0.02 and 0.04; on a 1280x720 back
            // buffer, (0.7, 0.02) lands at pixel (896, 14.4).
            TextUtils.TryDrawString(PPSpriteBatch, font, fpsMemStr, new Vector2(0.7f, 0.02f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, upsMemStr, new Vector2(0.8f, 0.02f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, ppsMemStr, new Vector2(0.9f, 0.02f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, udurMemStr, new Vector2(0.7f, 0.04f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, uscdurMemStr, new Vector2(0.8f, 0.04f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, allocMemStr, new Vector2(0.9f, 0.04f) * resolutionVector, Color.Yellow);

            TextUtils.TryDrawString(PPSpriteBatch, font, versionString, new Vector2(0.93f, 0.06f) * resolutionVector, Color.Yellow);

            TextUtils.TryDrawString(PPSpriteBatch, font, versionString, new Vector2(0.93f, 0.06f) * resolutionVector, Color.Yellow);
            PPSpriteBatch.End();
        }

        /// <summary>
        /// Shows renderer statistics in red near the top centre; unlike DrawFPS, the text is
        /// rebuilt on every call with no timer.
        /// </summary>
        public void DrawOSD(float elapsedSeconds)
        {
            var pp = GraphicsDevice.PresentationParameters;
            Vector2 resolutionVector = new Vector2(pp.BackBufferWidth, pp.BackBufferHeight);
            SpriteFont font = Content.Load<SpriteFont>(GameConstants.DefaultFontResName);
            // The embedded "\n" sequences split the text into lines, and the PVS cull rate is
            // shown as a percentage with two decimals, e.g. 0.4567 becomes "45.67".
            string osdString = "DrawJobs:" + GameManager.Renderer.LastDrawJobCount + " \nDrawCalls:" + GameManager.Renderer.DrawStatsDescriptionString + " \n" + GameManager.Renderer.PostProcessingDescriptionString+" \nQuality: "+GameManager.QualityManager.CurrentStage+"/"+GameManager.QualityManager.StageCount + " - PVS: "+ (GameManager.CurrentPVSCullRate *100f).ToString("0.00");
            PPSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            TextUtils.TryDrawString(PPSpriteBatch, font, osdString, new Vector2(0.4f, 0.09f) * resolutionVector, Color.Red);

            PPSpriteBatch.End();
        }

        /// <summary>
        /// Draws thumbnails of the cached render targets, then their labels and, when HDR is on,
        /// luminance values; the thumbnail passes come first so the text lands on top.
        /// </summary>
        public void DrawDebugTargets(float elapsedSeconds)
        {
            var pp = GraphicsDevice.PresentationParameters;
            Vector2 resolutionVector = new Vector2(pp.BackBufferWidth, pp.BackBufferHeight);
            if (PPSpriteBatch == null)
                PPSpriteBatch = new SpriteBatch(GraphicsDevice);
            // Fetch Opaque targets

            PPSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            // Pass 0 draws only targets with non-floating-point formats, using the default sampler
            // and opaque blending, so each thumbnail's alpha channel does not hide its colour.
            DrawDebugTargetsToSpriteBatch(0, resolutionVector);
            PPSpriteBatch.End();

            // Pass 1 draws only floating-point targets, sampled with PointClamp.
            PPSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp,null,null);
            DrawDebugTargetsToSpriteBatch(1, resolutionVector);
            PPSpriteBatch.End();

            // Labels use a separate alpha-blended batch; their fractional positions match the
            // thumbnail positions used in DrawDebugTargetsToSpriteBatch.
            PPSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SpriteFont font = Content.Load<SpriteFont>(GameConstants.DefaultFontResName);
            TextUtils.TryDrawString(PPSpriteBatch, font, "AlbedoG", new Vector2(0.05f, 0.25f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "FinalAlbedoG", new Vector2(0.05f, 0.05f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "LightAccum", new Vector2(0.45f, 0.05f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "RefractSource2", new Vector2(0.45f, 0.25f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "RefractSource1", new Vector2(0.45f, 0.45f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "SSAO", new Vector2(0.05f, 0.45f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "SSAOBlurred", new Vector2(0.25f, 0.45f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "DepthG", new Vector2(0.05f, 0.65f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "NormalsG", new Vector2(0.25f, 0.05f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "BlockEdgeBuf", new Vector2(0.25f, 0.05f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "2x2BlurPingPong", new Vector2(0.65f, 0.05f) * resolutionVector, Color.Yellow);
            TextUtils.TryDrawString(PPSpriteBatch, font, "4x4BlurPingPong", new Vector2(0.80f, 0.05f) * resolutionVector, Color.Yellow);
            // The three luminance readouts are fetched from the base class only when HDR is
            // enabled.
            if (HDRQualityLevel > 0)
            {
                float curLuminance = FetchHDRLuminance();
                TextUtils.TryDrawString(PPSpriteBatch, font, "RawHDRLum: " + curLuminance, new Vector2(0.6f, 0.80f) * resolutionVector, Color.Red);
                curLuminance = FetchAdaptedHDRLuminance();
                TextUtils.TryDrawString(PPSpriteBatch, font, "AdaptedHDRLum: " + curLuminance, new Vector2(0.6f, 0.85f) * resolutionVector, Color.OrangeRed);
                curLuminance = FetchOldAdaptedHDRLuminance();
                TextUtils.TryDrawString(PPSpriteBatch, font, "OldAdaptedHDRLum: " + curLuminance, new Vector2(0.6f, 0.90f) * resolutionVector, Color.OrangeRed);
            }
            PPSpriteBatch.End();
        }

        /// <summary>
        /// Returns true when the named target exists in the cache and its format belongs to this
        /// pass. Targets that are not in the cache are skipped in both passes, and any other target
        /// is drawn in exactly one pass.
        /// </summary>
        private bool CheckTargetDebugDraw(int pass, string target)
        {
            if (!SemanticTargetCache.ContainsKey(target))
                return false;
            // The cached entry is cast to Texture only to read its surface format.
            SurfaceFormat format = ((Texture)SemanticTargetCache[target]).Format;
            if (pass == 0 && !IsFPFormat(format))
                return true;
            if (pass == 1 && IsFPFormat(format))
                return true;
            return false;
        }

        /// <summary>
        /// Draws every known target that passes the check for this pass, each at a fixed fractional
        /// screen position. The scale argument multiplies the texture's own size, not the screen's,
        /// so a 1280x720 target at 0.2 becomes a 256x144 thumbnail.
        /// </summary>
        private void DrawDebugTargetsToSpriteBatch(int pass, Vector2 screenSize)
        {
            if (CheckTargetDebugDraw(pass, "AlbedoG"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["AlbedoG"], new Vector2(0.05f, 0.05f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "AlbedoGCopy"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["AlbedoGCopy"], new Vector2(0.05f, 0.25f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "NormalsG"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["NormalsG"], new Vector2(0.25f, 0.05f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "TempHalf_2"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["TempHalf_2"], new Vector2(0.25f, 0.25f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "LightAccum"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["LightAccum"], new Vector2(0.45f, 0.05f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "LightAccumSpec"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["LightAccumSpec"], new Vector2(0.25f, 0.65f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "RefractionSource"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["RefractionSource"], new Vector2(0.45f, 0.25f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "RefractionSourceCopy"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["RefractionSourceCopy"], new Vector2(0.45f, 0.45f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "SSAO"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["SSAO"], new Vector2(0.05f, 0.45f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "SSAOBlurred"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["SSAOBlurred"], new Vector2(0.25f, 0.45f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);
            // These targets use scale 0.3, so their thumbnails are larger relative to their own
            // size than the 0.2 ones.
            if (CheckTargetDebugDraw(pass, "TempHalf_0"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["TempHalf_0"], new Vector2(0.65f, 0.05f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.3f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "TempHalf_1"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["TempHalf_1"], new Vector2(0.65f, 0.2f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.3f, SpriteEffects.None, 1f);
            // The four Quad targets stack down a column at x 0.8 in steps of 0.15, each at scale
            // 0.6.
            if (CheckTargetDebugDraw(pass, "QuadA"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["QuadA"], new Vector2(0.8f, 0.05f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.6f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "QuadB"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["QuadB"], new Vector2(0.8f, 0.2f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.6f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "QuadC"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["QuadC"], new Vector2(0.8f, 0.35f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.6f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "QuadD"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["QuadD"], new Vector2(0.8f, 0.5f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.6f, SpriteEffects.None, 1f);

            if (CheckTargetDebugDraw(pass, "DepthG"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["DepthG"], new Vector2(0.05f, 0.65f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 0.2f, SpriteEffects.None, 1f);

            // The luminance targets get much larger scales because scale multiplies texture size;
            // at 25.6, a 10-pixel-wide texture is shown about 256 pixels wide.
            if (CheckTargetDebugDraw(pass, "LumDown1"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["LumDown1"], new Vector2(0.80f, 0.70f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 1.6f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "LumDown2"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["LumDown2"], new Vector2(0.80f, 0.80f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 25.6f, SpriteEffects.None, 1f);
            if (CheckTargetDebugDraw(pass, "RawLuminance"))
                PPSpriteBatch.Draw((Texture2D)SemanticTargetCache["RawLuminance"], new Vector2(0.90f, 0.80f) * screenSize, null, Color.White, 0f, new Vector2(0f, 0f), 25.6f, SpriteEffects.None, 1f);
        }
    }
}
