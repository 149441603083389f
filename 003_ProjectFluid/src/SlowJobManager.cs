/*
 * Runs a background thread that sleeps about 50 ms per cycle until asked to stop, computes a time
 * value from a stopwatch and passes it to Update. Start and Stop work with that thread only
 * through the isUpdateRunning and requestUpdateStop flags, and Dispose just calls Stop. An
 * exception inside the loop is logged and ends the thread.
 */
#define DEBUG

using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using System.Windows.Forms;
using QUARAREN;
using QUARAREN.IO;

using ProjectFluid.Util;

namespace ProjectFluid
{
    public class SlowJobManager
    {
        private const int UPDATE_SLEEP_TIME = 50;

        private readonly FluidScene scene;
        private readonly ConductiveManager currentConnMgr;

        private Thread updateThread = null;
        /// <summary>
        /// Start sets this to true before the thread begins, and the thread sets it back to false
        /// when its loop ends, so Start creates no second thread while one is running.
        /// </summary>
        private bool isUpdateRunning = false;
        private bool requestUpdateStop = false;

        public SlowJobManager( FluidScene scene, ConductiveManager currentConnMgr )
        {
            this.scene = scene;
            this.currentConnMgr = currentConnMgr;
        }

        public void Dispose()
        {
            Stop();
        }

        public void Start()
        {
            if ( !isUpdateRunning )
            {
                updateThread = new Thread( UpdateLoop );
                updateThread.Name = "UpdateSlowJobsLoop-Thread";
                isUpdateRunning = true;
                updateThread.Start();

                GameManager.Logger.LogInformation( "SlowJob-Loop started" );
            }
        }

        public void Stop()
        {
            if ( isUpdateRunning )
            {
                requestUpdateStop = true;

                try
                {
                    // Waits at most 500 ms; if the thread has not finished by then, Stop returns
                    // anyway and leaves isUpdateRunning for the thread to clear.
                    updateThread.Join( 500 );
                }
                catch ( Exception e )
                {
                    GameManager.Logger.LogException( "SlowJobManager", "Sto- updateThread.Join", e );
                }
            }
        }

        private void UpdateLoop()
        {
            GameManager.Logger.LogInformation( "SlowJob-Loop started" );

            Stopwatch sw = new Stopwatch();
            float deltaSecs = 0;

            try
            {
                sw.Start();

                while ( !requestUpdateStop )
                {
                    Thread.Sleep( UPDATE_SLEEP_TIME );

                    sw.Stop();
                    // Elapsed time covers the sleep plus the previous Update, measured in QUARAREN
                    // ticks.
                    deltaSecs = sw.Elapsed.Ticks / (float)QUARAREN.QUARARENConstants.TICKS_IN_SECONDS;
                    sw.Start();

                    Update( deltaSecs );

                    sw.Stop();

                    sw.Stop();
                }
            }
            catch ( Exception e )
            {
                // Any exception from the loop is logged here and the method continues, so
                // isUpdateRunning is still cleared after a crash.
                GameManager.Logger.LogException( "SlowJobManager", "SlowJob-Loop crashed", e );
            }

            isUpdateRunning = false;
            GameManager.Logger.LogInformation( "SlowJob-Loop finished" );
        }

        private void Update(float deltaSecs)
        {

        }
    }
}
