/*
 * Holds per-material shading parameters; each new instance starts with default glossiness,
 * specular, bump and parallax height values.
 */
namespace ProjectFluid
{
    public class MaterialSettings
    {
        public float Glossiness;
        public float SpecularStrength;
        public float BumpStrength;
        public float ParallaxHeightScale;
        public float ParallaxHeightOffset;

        public MaterialSettings()
        {
            Glossiness = 16f;
            SpecularStrength = 0.4f;
            BumpStrength = 0.5f;
            ParallaxHeightScale = 0.02f;
            ParallaxHeightOffset = -0.01f;
        }
    }
}
