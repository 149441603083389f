using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Current quality levels with their fixed upper bounds; each level should stay between 0 and
    /// its matching maximum.
    /// </summary>
    public class GraphicsSettings
    {
        /// <summary>
        /// Whether a vignette should be rendered
        /// </summary>
        public readonly bool DrawVignette = false;

        /// <summary>
        /// Quality Level for BlockEntities, 0: cheap, 1: medium, 2: best
        /// </summary>
        public int BlockQualityLevel = 0;
        /// <summary>
        /// Fixed bound on BlockQualityLevel that lists of block techniques must cover.
        /// </summary>
        public readonly int BlockMaximumQualityLevel = 2;

        /// <summary>
        /// Quality Level for FluidEntities, 0: simple shading, 1: faster barycentric-based silhouette, 2: accurate cubelet-based outline, 3: accurate cubelet+alpha-mask outline
        /// </summary>
        public int FluidQualityLevel = 0;
        public readonly int FluidMaximumQualityLevel = 3;

        /// <summary>
        /// Quality Level for FluidMeshEntities, 0: no normals in VBuffer (uses macro, 1: verts, 2: verts + subdiv
        /// </summary>
        public int FluidMeshQualityLevel = 0;
        public readonly int FluidMeshMaximumQualityLevel = 2;

        /// <summary>
        /// Quality Level for Reflections, 0: none, 1: Scene reflections
        /// </summary>
        public int ReflectionQualityLevel = 0;
        public readonly int ReflectionMaximumQualityLevel = 1;

        /// <summary>
        /// Quality Level for Shafts, 0: none, 1: low, 2: high
        /// </summary>
        public int ShaftQualityLevel = 1;
        public readonly int ShaftMaximumQualityLevel = 2;

        /// <summary>
        /// Quality Level for Shotsystem FX, 0: cheap, 1: best
        /// </summary>
        public int ShotQualityLevel = 0;
        public readonly int ShotMaximumQualityLevel = 1;

        /// <summary>
        /// Quality Level for Shadows, 0: Cheap, 5: Best
        /// </summary>
        public int ShadowQualityLevel = 0;
        /// <summary>
        /// Shadows range over six levels, 0 through 5, unlike the other settings.
        /// </summary>
        public readonly int ShadowMaximumQualityLevel = 5;

        /// <summary>
        /// Quality Level for Lightning, 0: Cheap, 1: Good
        /// </summary>
        public int LightningQualityLevel = 0;
        public readonly int LightningMaximumQualityLevel = 1;
    }
}
