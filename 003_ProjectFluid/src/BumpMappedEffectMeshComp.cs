using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// EffectMeshComp that also sets up its effect for bump-mapped drawing: a color map and a
    /// normal map, the block technique of the current quality in the solid stage and the z
    /// pre-pass technique in the depth stage.
    /// </summary>
    public class BumpMappedEffectMeshComp : EffectMeshComp
    {
        private readonly Effect effect;
        private Texture2D colorMap;
        private Texture2D normalMap;
        private readonly string colorMapName;
        private readonly string normalMapName;

        public BumpMappedEffectMeshComp(Entity _Owner, string name, Effect _Effect, string _ColorMapName, string _NormalMapName)
            : base(_Owner, name, -1, 0)
        {
            effect = _Effect;
            colorMapName = _ColorMapName;
            normalMapName = _NormalMapName;
        }

        public Effect OnBeginDraw(int stage)
        {
            if (stage == (int)GameRenderStages.Ghost)
            {
                effect.CurrentTechnique = effect.Techniques["Technique_ZPre"];
            }
            else
            {
                effect.CurrentTechnique = effect.Techniques[BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel]
                    + (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];
                effect.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref colorMap, colorMapName));
                effect.Parameters["NORMALSTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref normalMap, normalMapName));
            }
            return effect;
        }
    }
}
