/*
 * Renders a glowing connection between a magic entity and its target. Callers toggle visibility
 * and set a strength, and Draw feeds the color, the strength and cached scene render targets into
 * a shader before drawing a thin segment between the two centers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class MagicChain
    {
        public const float CONNECTION_THICKNESS = 0.1f;

        readonly IMagicEntity Magic;
        readonly IMagicChainTarget Target;
        readonly Effect connEffect;
        readonly Vector3 color;

        float strength;
        bool visible = false;

        public MagicChain(IMagicEntity magic, Vector3 color, IMagicChainTarget target)
        {
            Magic = magic;
            Target = target;
            this.color = color;
            connEffect = GameManager.EffectManager.Get("MagicString");
        }

        public void SetStrength(float f)
        {
            strength = f;
        }

        public void SetVisible(bool b)
        {
            visible = b;
        }

        public bool IsVisible()
        {
            return visible;
        }




        public void Draw()
        {
            // Strengths under 0.0001 count as off, so a faded-out chain costs no draw call.
            if (!visible ||  strength < 0.0001f)
            {
                return;
            }

            // Fluid quality 3 or higher picks the HQ technique, which also samples the depth
            // target bound below.
            bool useHighquality = GameManager.GameGraphics.FluidQualityLevel >= 3;

            DebugRenderer rend = GameManager.Renderer;

            connEffect.CurrentTechnique = connEffect.Techniques[useHighquality?"Technique_Normal_HQ":"Technique_Normal"];
            RenderTarget2D refractTex = rend.SemanticTargetCache["RefractionSource"];
            connEffect.Parameters["SCENETEX"].SetValue(refractTex);
            if (useHighquality)
            {
                RenderTarget2D depthTex = rend.SemanticTargetCache["DepthG"];
                connEffect.Parameters["DEPTHG_TEX"].SetValue(depthTex);
            }

            connEffect.Parameters["COLOR"].SetValue(color);
            connEffect.Parameters["STRENGTH"].SetValue(strength);
                       
            EffectParameters.SetupStandardEffectParameters_NoWorld(connEffect);
            // All parameters must be set before Apply, because the draw call below relies on the
            // state already applied.
            connEffect.CurrentTechnique.Passes[0].Apply();

            //DrawManager provides correct transformation data
            GameManager.CurrentDrawManager.DrawSingleAssumeStateSet(Magic.Center, Target.Center, CONNECTION_THICKNESS);
        }
    }
}
