namespace ProjectFluid
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Gives an oriented entity a sphere mesh that draws as a fill-normal-depth pass, a colour pass
    /// or a screen-space refraction pass, depending on the render stage. The owner calls Initialize
    /// and Update, then for each draw calls OnBeginDraw to set up the shared effect and
    /// DrawGeometry to apply the cull mode and draw the mesh.
    /// </summary>
    public class GraviSphereComp : IEntityComponent
    {
        public readonly OrientedEntity OrientedOwner;
        private readonly bool cull_mode;
        private EffectMeshComp mesh;
        private Effect effect;

        /// <summary>
        /// Owner and OrientedOwner end up as the same object, and without an effect argument the
        /// "Shot" effect is used.
        /// </summary>
        public GraviSphereComp(OrientedEntity _Owner, Effect _effect = null, bool hires = false, bool flip_cull = false)
        {
            this.Owner = this.OrientedOwner = _Owner;
            this.mesh = new EffectMeshComp(this.OrientedOwner, hires ? "sphere_highres2" : "sphere", 0, 0);
            this.effect = _effect ?? GameManager.EffectManager.Get("Shot");
            // The cull flag is inverted for the low-res sphere; for example, hires false with
            // flip_cull false gives true, which selects clockwise culling.
            this.cull_mode = hires ? flip_cull : !flip_cull;
        }

        public void DrawGeometry(int stage, EffectPass pass)
        {
            GameManager.Renderer.GraphicsDevice.RasterizerState = this.cull_mode ? RasterizerState.CullClockwise : RasterizerState.CullCounterClockwise;
            this.mesh.DrawGeometry(stage, pass);
        }

        public int GetRenderStages()
        {
            // Returns a different stage bitmask for quality levels 0, 1 and above; any level other
            // than 0 or 1 gets the last mask.
            switch (GameManager.GameGraphics.FluidQualityLevel)
            {
                case 0:
                    return 1;
                case 1:
                    return 0x15;
            }
            return 0x117;
        }

        public void Initialize()
        {
            this.mesh.Initialize();
        }

        public Effect OnBeginDraw(int stage, Vector2 UVOffset)
        {
            Effect effect = this.effect;
            int fluidQualityLevel = GameManager.GameGraphics.FluidQualityLevel;
            // The effect instance is shared, so each stage overwrites its technique and parameters
            // before drawing.
            if (stage == 2)
            {
                effect.CurrentTechnique = this.effect.Techniques["TechniqueFillNorDepth"];
            }
            else if (stage != 4)
            {
                if (stage != 0x100)
                {
                    // Stages other than the three handled ones return null, so the sphere does not
                    // draw in them.
                    return null;
                }
                effect.Parameters["UV_OFFSET"].SetValue(UVOffset);
                // Projects the owner's position and divides by W to get screen coordinates in the
                // range −1 to 1.
                Vector4 ndcCenter = Vector4.Transform(this.OrientedOwner.Position, GameManager.Camera.ViewProjection);
                ndcCenter.X /= ndcCenter.W;
                ndcCenter.Y /= ndcCenter.W;
                // The on-screen size shrinks with the view depth W, and the third component passes
                // the inverse half-size to the shader.
                float width = this.OrientedOwner.Scale / ndcCenter.W;
                // The coordinates are mapped to 0..1, so an NDC x of 0 gives u 0.5; with Scale 2
                // and W 10, width is 0.2 and the third component is 10.
                effect.Parameters["CENTER_UV"].SetValue(new Vector3((ndcCenter.X + 1f) * 0.5f, (ndcCenter.Y + 1f) * 0.5f, 1f / (width * 0.5f)));
                DebugRenderer renderer = GameManager.Renderer;
                // The depth-clamped variant needs both an HDR level above 1 and a shot quality
                // above 0, and only then is the "DepthG" target bound.
                bool isHiRes = (renderer.HDRQualityLevel > 1) && (GameManager.GameGraphics.ShotQualityLevel > 0);
                effect.Parameters["HDR_INTENSITY_SCALE"].SetValue(renderer.HDRHighLuminanceScale);
                // For example, an HDR level of 2 with a shot quality of 1 selects
                // "TechniqueColorRefract_HDR_DepthClamp".
                effect.CurrentTechnique = this.effect.Techniques["TechniqueColorRefract" + ((renderer.HDRQualityLevel > 1) ? "_HDR" : "") + (isHiRes ? "_DepthClamp" : "")];
                RenderTarget2D target = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
                effect.Parameters["SCENETEX"].SetValue(target);
                if (isHiRes)
                {
                    RenderTarget2D target2 = GameManager.Renderer.SemanticTargetCache["DepthG"];
                    effect.Parameters["DEPTHG_TEX"].SetValue(target2);
                }
            }
            else
            {
                effect.Parameters["UV_OFFSET"].SetValue(UVOffset);
                effect.Parameters["HDR_INTENSITY_SCALE"].SetValue(GameManager.Renderer.HDRHighLuminanceScale);
                effect.CurrentTechnique = this.effect.Techniques["TechniqueColor" + ((GameManager.Renderer.HDRQualityLevel > 1) ? "_HDR" : "")];
            }
            // Every stage that draws ends with the owner's full Transform as the world matrix.
            EffectParameters.SetupStandardEffectParameters(effect, this.OrientedOwner.Transform);
            return effect;
        }

        public void Update(float deltaSecs)
        {
            this.mesh.Update(deltaSecs);
        }

        public Entity Owner { get; private set; }
    }
}
