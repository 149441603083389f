#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using QUARAREN;
   
#endregion
namespace ProjectFluid 
{
    /// <summary>
    /// Defines the overall quality level and determines
    /// the "distribution" of the instances per zone.
    /// The number of stages is definable.
    /// </summary>
    public class QualityManager
    {

        #region Private fields
        /// <summary>
        /// The logging instance.
        /// </summary>
        private ProjFluidLogger Logger;
    
        //PROPERTIES START
        private List<QualityStage> _stages;
        /// <summary>
        /// The stages in increasing order: 1 is the lowest and n the most precise
        /// </summary>
        public List<QualityStage> Stages
        {
            get { return _stages; }
            private set { _stages = value; }
        }
        /// <summary>
        /// Returns the current count of stages.
        /// </summary>
        public int StageCount
        {
            get { return Stages.Count; }
        }

        private int _currentStage;
        /// <summary>
        /// Returns the overall quality stage - the lowest instance of all zones current quality stage
        /// </summary>
        public int CurrentStage
        {
            get { return _currentStage; }
            private set { _currentStage =  value; }
        }
        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="_Stages">A filled List object with QualitySettings. 1 is the lowest and n the highest</param>
        /// <param name="_CurrentStage">The zone position of the initial quaility stage list count. -1 is default setting meaning half way</param>
        public QualityManager(ProjFluidLogger _Logger, List<QualityStage> _Stages, int _CurrentStage = -1)
        {
            // CurrentStage counts entered stages, from 0 (none) to Stages.Count (all); stage i is
            // active when CurrentStage > i.
            CurrentStage = 0;
            Stages = _Stages;
            Logger = _Logger;
            if (_CurrentStage == -1)
            {
                // With 5 stages the default start is 5 / 2 = 2, so the first two stages are
                // entered.
                _CurrentStage = Stages.Count / 2;
            }

            // Stages are entered one by one from the bottom so each Enter runs in order; a target
            // above Stages.Count stops growing once Up hits the maximum, so the loop never ends.
            while (CurrentStage < _CurrentStage)
                Up();
        }

        public void SetStage(int stage)
        {
            //same stage
            if (stage == CurrentStage)
            {
                return;
            }

            //Need to upgrade
            if (stage > CurrentStage)
            {
                // Each Up enters one stage in ascending order, so stages are never skipped.
                while (stage > CurrentStage)
                    Up();
            }
            //Need to downgrade
            else
            {
                // Each Down leaves the topmost active stage first, undoing entries in reverse
                // order.
                while (stage < CurrentStage)
                    Down();
            }
            return;
        }

        #region Stage managment methods
        /// <summary>
        /// Called when quality setting is increased.
        /// </summary>
        public void Up()
        {
            // Up and Down each log instead of throwing at the boundaries, so repeated calls at a
            // limit are harmless.
            if (CurrentStage == Stages.Count)
            {
                Logger.LogInformation("QualityManager.Up: Maximum quality stage already active", 0);
                return;
            }
                

            // Enters the stage at the old count, then increments, e.g. from 2 it enters Stages[2]
            // and CurrentStage becomes 3.
            Stages[CurrentStage++].Enter();
        }

        /// <summary>
        /// Called when quality setting is decreased.
        /// </summary>
        public void Down()
        {
            if (CurrentStage == 0)
            {
                Logger.LogInformation("QualityManager.Down: Minimum quality stage already active", 0);
                return;
            }

            // Decrements first, so it leaves the same stage the matching Up entered, e.g. from 3
            // it leaves Stages[2].
            Stages[--CurrentStage].Leave();
        }
        #endregion
    }
}
