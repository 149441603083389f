/*
 * Defines quality stages that each apply one graphics change on Enter and undo it on Leave. One
 * resets the renderer to its minimum settings, and the other sets a global shaft quality level.
 */
namespace ProjectFluid
{
    #region Settings

    internal class QualityStage_InitialReset : QualityStage
    {
        private readonly Renderer Renderer;

        public QualityStage_InitialReset(Renderer _Renderer)
        {
            Renderer = _Renderer;
        }

        public void Enter()
        {
            Renderer.SetMinimumSettings();
        }
        public void Leave() { }
    }

    internal class QualityStage_ShaftLevel : QualityStage
    {
        private readonly int ShaftLevel;
        private readonly Renderer Renderer;

        public QualityStage_ShaftLevel(int _ShaftLevel, Renderer _Renderer)
        {
            ShaftLevel = _ShaftLevel;
            Renderer = _Renderer;
            System.Diagnostics.Debug.Assert(ShaftLevel > 0 && ShaftLevel <= GameManager.GameGraphics.ShaftMaximumQualityLevel);
        }

        public void Enter()
        {
            System.Diagnostics.Debug.Assert(Renderer.BloomQualityLevel > 0 && Renderer.PostProcessingEnabled);
            GameManager.GameGraphics.ShaftQualityLevel = ShaftLevel;
        }

        public void Leave()
        {
            // Leave steps down to the level just below this stage rather than restoring the value
            // seen on Enter, so stage 3 always leaves shaft quality at 2.
            GameManager.GameGraphics.ShaftQualityLevel = ShaftLevel - 1;
        }
    }

    #endregion
}
