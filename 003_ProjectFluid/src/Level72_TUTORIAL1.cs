/*
 * Level logic that shows tutorial splash 5 once, on the first OnSplash trigger that arrives at
 * least HINT_TIME of accumulated update time after the first trigger. OnUpdate advances the clock
 * that the trigger registered in the constructor reads, and the state change goes through
 * GameStateManager.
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
    public class Level72_TUTORIAL1 : LevelLogicBase
    {
        public const Int32 SPLASH_INDEX = 5;
        /// <summary>
        /// Measured in the same units as the elapsed values passed to OnUpdate.
        /// </summary>
        public const Single HINT_TIME = 90;

        private Single absTime;
        /// <summary>
        /// -1 means no trigger has been seen yet; a recorded time is never negative because absTime
        /// only grows.
        /// </summary>
        private Single firstTriggerTime = -1;
        private Boolean triggeredSplash;

        public static Level72_TUTORIAL1 Create()
        {
            return new Level72_TUTORIAL1();
        }



        //Constructor
        public Level72_TUTORIAL1()
        {
            SetTriggers(new GameLogic.OnTrigger[] { this.OnSplash });
        }

        public override void OnUpdate(float elapsed)
        {
            base.OnUpdate(elapsed);

            // Abs keeps the clock increasing even if a negative elapsed is passed.
            absTime += Math.Abs(elapsed);
        }



        public void OnSplash()
        {
            // Without a state manager the call is ignored and does not start the timer.
            if (GameStateManager == null || this.triggeredSplash)
                return;

            //Trigger initial timer
            if (firstTriggerTime < 0)
            {
                firstTriggerTime = absTime;
                return;
            }

            //Delay
            if (absTime - firstTriggerTime < HINT_TIME)
                return;

            // Set before the state change so later triggers return at the top.
            triggeredSplash = true;

            GameStateManager.SetNextSplashIndex(SPLASH_INDEX);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
        }

    }


}
