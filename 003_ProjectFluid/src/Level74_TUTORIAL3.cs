/*
 * Level logic whose OnGravigunSplash switches to splash screen 1 through GameStateManager, at most
 * once per instance.
 */
using System;
using Jitter.Dynamics;
using Jitter.Collision.Shapes;
using Jitter.LinearMath;
using Jitter.Collision;
using Jitter;
using Jitter.Dynamics.Constraints;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;

namespace ProjectFluid
{
    public class Level74_TUTORIAL3 : LevelLogicBase
    {
        public const Int32 SPLASH_INDEX_GRAVIGUN = 1;
        private Boolean triggeredSplash;

        public static Level74_TUTORIAL3 Create()
        {
            return new Level74_TUTORIAL3();
        }



        //Constructor
        public Level74_TUTORIAL3()
        {

        }





        public void OnGravigunSplash()
        {
            
            // A null state manager makes the call a no-op without setting the flag, so a later
            // call can still show the splash.
            if (GameStateManager == null || this.triggeredSplash)
                return;

            triggeredSplash = true;

            GameStateManager.SetNextSplashIndex(SPLASH_INDEX_GRAVIGUN);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
        }

    }


}
