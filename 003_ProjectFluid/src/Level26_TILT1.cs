/*
 * Level logic with one registered trigger, OnSplash. The first time it fires with a state manager
 * present, it queues splash index 2 and switches to the in-game splash state. The triggeredSplash
 * flag stops it from firing again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;


namespace ProjectFluid
{
    // factory that creates a logic object. this includes
    // QUARAREN level logic objects and main menu object
    public class Level26_TILT1 : LevelLogicBase
    { 
        public const int SPLASH_INDEX_GRAVITILT1 = 2; // see EngineData.xml

        private bool triggeredSplash;

        public static Level26_TILT1 Create()
        {
            return new Level26_TILT1();
        }

        public Level26_TILT1()
        {
            SetTriggers(new GameLogic.OnTrigger[]
            {
                OnSplash,
            });
        }

        #region Triggers

        public void OnSplash()
        {
            // If no state manager exists, the method returns before setting the flag, so a later
            // trigger can still show the splash.
            if (GameStateManager == null || triggeredSplash)
                return;
            triggeredSplash = true;

            GameStateManager.SetNextSplashIndex(SPLASH_INDEX_GRAVITILT1);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
        }

        #endregion
    }
}
