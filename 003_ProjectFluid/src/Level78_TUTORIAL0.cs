/*
 * Level logic for a tutorial that shows three in-game splash screens, each at most once per
 * instance: a timepad splash, a ball splash and a hint splash. Each trigger returns early when
 * there is no GameStateManager or its own flag is already set. Otherwise it sets the flag, selects
 * the splash index and switches to the INGAME_SPLASH state. The hint needs two calls: the first
 * only records the current time, and a later call shows the hint once HINT_TIME seconds of
 * accumulated update time have passed.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public class Level78_TUTORIAL0 : LevelLogicBase
    {
        public const int SPLASH_INDEX_TIMEPAD = 0;

        private bool triggeredSplash = false;

        public const int SPLASH_INDEX_HINT = 4;

        /// <summary>
        /// wird fuer den hinweis verwendet
        /// </summary>
        private bool triggeredBallSplash = false;

        public const int SPLASH_INDEX_BALL = 6;

        /// <summary>
        /// zur statischen generierung
        /// </summary>
        /// <returns></returns>
        public static Level78_TUTORIAL0 Create() {
            return new Level78_TUTORIAL0();
        }

        /// <summary>
        /// Time des absoluten zeitpunkts des ersten ausloesens des hints
        /// </summary>
        private float firstTriggerTime = -1;

        /// <summary>
        /// Zeit absolut
        /// </summary>
        private float absTime = 0f;

        private bool triggeredHintSplash = false;
        public const float HINT_TIME = 75f;

        public void OnTimepadSplash()
        {
            // verhindertr teufelskreis
            if (GameStateManager == null || this.triggeredSplash)
            {
                return;
            }
            // The flag is set before the state change, so a repeated call arriving while the
            // splash is shown returns immediately.
            this.triggeredSplash = true;

            GameStateManager.SetNextSplashIndex(SPLASH_INDEX_TIMEPAD);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
        }

        public void OnBallSplash()
        {
            // verhindertr teufelskreis
            if (GameStateManager == null || this.triggeredBallSplash)
            {
                return;
            }
            this.triggeredBallSplash = true;

            GameStateManager.SetNextSplashIndex(SPLASH_INDEX_BALL);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
        }

        /// <summary>
        /// absTime adds the absolute value of elapsed, so negative frame times still move it
        /// forward and it never decreases.
        /// </summary>
        public override void OnUpdate(float elapsed)
        {
            base.OnUpdate(elapsed);

            // counts up without switching offs
            this.absTime += Math.Abs(elapsed);
        }

        public void OnHintSplash()
        {
            // verhindertr teufelskreis
            if (GameStateManager == null || this.triggeredHintSplash)
            {
                return;
            }

            // Worked example: the first call at absTime 10 stores 10, a call at 60 returns because
            // 50 < 75, and a call at 85 shows the hint.
            if (firstTriggerTime < 0)
            {
                // erster ausloesen
                firstTriggerTime = this.absTime;
                return;
            }

            // noch nicht lang genug her
            if (this.absTime - this.firstTriggerTime < HINT_TIME)
            {
                return;
            }

            this.triggeredHintSplash = true;
            
            GameStateManager.SetNextSplashIndex(SPLASH_INDEX_HINT);
            GameStateManager.NextState(GameState.INGAME_SPLASH);
            return;
        }
    }
}
