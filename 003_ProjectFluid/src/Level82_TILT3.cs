/*
 * Level logic whose OnSplash switches once to the in-game splash state, with splash index 3.
 */
using Jitter.LinearMath;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public class Level82_TILT3 : LevelLogicBase
    {
        public const int SPLASH_INDEX_GRAVITILT2 = 0x3;

        private bool triggeredSplash;

        public static Level82_TILT3 Create()
        {
            return new Level82_TILT3();
        }

		public Level82_TILT3() : base()
		{

		}

        /// <summary>
        /// With no GameStateManager it returns without setting the flag, so a later call can still
        /// fire.
        /// </summary>
        public void OnSplash()
        {
            if (GameStateManager == null || triggeredSplash)
                return;

            triggeredSplash = true;
            GameStateManager.SetNextSplashIndex(SPLASH_INDEX_GRAVITILT2);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
        }
    }
}
