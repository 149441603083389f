using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Subpixel morphological anti-aliasing as a post pass in three steps: edge detection into an
    /// edges target, blending weights into a blend target (with the area and search lookup
    /// textures), then neighborhood blending into the destination. Render-only.
    /// </summary>
    public class SMAA : IDisposable
    {
        public enum Preset { LOW, MEDIUM, ULTRA }
        public enum Input { LUMA }

        private readonly GraphicsDevice device;
        private readonly ContentManager content;
        private readonly string shaderPrefix;
        private readonly Texture2D areaTex;
        private readonly Texture2D searchTex;
        private readonly RenderTarget2D edgesTarget;
        private readonly RenderTarget2D blendTarget;
        private readonly FullscreenQuad quad;
        private readonly Vector2 pixelSize;
        private Effect effect;

        /// <summary>
        /// The area and search textures are loaded from lutPrefix when none are given; the effect
        /// of a preset is shaderPrefix plus the preset name.
        /// </summary>
        public SMAA(GraphicsDevice device, int width, int height, Preset preset, ContentManager content,
            Texture2D areaTex, Texture2D searchTex, string shaderPrefix, string lutPrefix)
        {
            this.device = device;
            this.content = content;
            this.shaderPrefix = shaderPrefix;
            this.areaTex = areaTex ?? content.Load<Texture2D>(lutPrefix + "AreaTex");
            this.searchTex = searchTex ?? content.Load<Texture2D>(lutPrefix + "SearchTex");
            this.edgesTarget = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.None);
            this.blendTarget = new RenderTarget2D(device, width, height, false, SurfaceFormat.Color, DepthFormat.None);
            this.quad = new FullscreenQuad(device, 1);
            this.pixelSize = new Vector2(1f / width, 1f / height);
            SetPreset(preset);
        }

        public void SetPreset(Preset preset)
        {
            effect = content.Load<Effect>(shaderPrefix + preset.ToString());
        }

        /// <summary>
        /// Anti-aliases colorSrc into dest (the back buffer when dest is null); edgeSrc is the
        /// image the edges are detected in.
        /// </summary>
        public void Go(RenderTarget2D colorSrc, RenderTarget2D edgeSrc, RenderTarget2D dest, Input input)
        {
            effect.Parameters["PIXEL_SIZE"].SetValue(pixelSize);
            effect.Parameters["AREATEX"].SetValue(areaTex);
            effect.Parameters["SEARCHTEX"].SetValue(searchTex);

            device.SetRenderTarget(edgesTarget);
            device.Clear(new Color(0, 0, 0, 0));
            effect.Parameters["EDGESRCTEX"].SetValue(edgeSrc);
            Pass("LumaEdgeDetection");

            device.SetRenderTarget(blendTarget);
            device.Clear(new Color(0, 0, 0, 0));
            effect.Parameters["EDGESTEX"].SetValue(edgesTarget);
            Pass("BlendWeightCalculation");

            device.SetRenderTarget(dest);
            effect.Parameters["COLORTEX"].SetValue(colorSrc);
            effect.Parameters["BLENDTEX"].SetValue(blendTarget);
            Pass("NeighborhoodBlending");
        }

        private void Pass(string technique)
        {
            effect.CurrentTechnique = effect.Techniques[technique];
            effect.CurrentTechnique.Passes[0].Apply();
            quad.Draw();
        }

        public void Dispose()
        {
            edgesTarget.Dispose();
            blendTarget.Dispose();
        }
    }
}
