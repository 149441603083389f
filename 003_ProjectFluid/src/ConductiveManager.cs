/*
 * Tracks every conductive component of the scene's entities in a list and in a map keyed by ID. It
 * refreshes their connections round-robin under a fixed wall-clock budget per call. EntityAdded
 * and EntityRemoved keep both collections in step. UpdateConnections resumes where the previous
 * call stopped and passes each component the ticks of a stopwatch started at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ProjectFluid
{
    public class ConductiveManager
    {
        private readonly List<ConductiveComponent> cunductives = new List<ConductiveComponent>();
        /// <summary>
        /// Keyed by ConductiveID. Adding a duplicate ID throws, and GetConductiveByConductiveID
        /// throws on a missing ID, unlike the Try variant.
        /// </summary>
        private readonly Dictionary<int, ConductiveComponent> cunductivesByParentIDs = new Dictionary<int, ConductiveComponent>();

        private readonly Stopwatch swAbsoluteTime = new Stopwatch();

        public ConductiveManager()
        {
            this.swAbsoluteTime.Start();
        }

        public ConductiveComponent GetConductiveByConductiveID(int condID)
        {
            return this.cunductivesByParentIDs[condID];
        }

        public bool TryGetConductiveByConductiveID(int condID, out ConductiveComponent conductive)
        {
            return this.cunductivesByParentIDs.TryGetValue(condID, out conductive);
        }

        public void EntityAdded(Entity addedEntity)
        {
            if(addedEntity.IsConductive)
            {
                ConductiveComponent cond = addedEntity.GetConductiveComp();
                Debug.Assert(!this.cunductives.Contains(cond));
                this.cunductives.Add(cond);
                this.cunductivesByParentIDs.Add(cond.ConductiveID, addedEntity.GetConductiveComp());

                // These are raw Stopwatch ticks, not TimeSpan ticks. The same clock feeds
                // UpdateConnections, so the values are comparable.
                cond.ResetUpdateConnectionsAbsTime(this.swAbsoluteTime.ElapsedTicks);
            }
        }

        public void EntityRemoved(Entity removedEntity)
        {
            if(removedEntity.IsConductive)
            {
                ConductiveComponent cond = removedEntity.GetConductiveComp();
                Debug.Assert( this.cunductives.Contains(cond));
                this.cunductives.Remove(cond);
                this.cunductivesByParentIDs.Remove(cond.ConductiveID);
            }
        }

        public void ClearEntities()
        {
            //actually entities should be all gone at this point but whatever
            this.cunductives.Clear();
            this.cunductivesByParentIDs.Clear();
        }

        static readonly TimeSpan MAX_UPDATE_TIME = new TimeSpan(10000);//1ms

        /// <summary>
        /// Round-robin cursor kept between calls. It wraps to 0 once it passes the end, which also
        /// covers the list shrinking after removals.
        /// </summary>
        private int iGes = 0;
        readonly Stopwatch swUpdateTime = new Stopwatch();
        public void UpdateConnections(float deltaSecs)
        {
            if(this.cunductives.Count > 0)
            {
                this.swUpdateTime.Reset();
                this.swUpdateTime.Start();
                // The loop count allows at most one visit per component per call, and the time
                // check can stop it earlier. At least one component runs, because the budget is
                // checked before any work is done. Example: with 5 components, the cursor at 3 and
                // time for three updates, components 3, 4 and 0 run and the cursor ends at 1.
                for(int i=0; i < this.cunductives.Count && this.swUpdateTime.Elapsed < MAX_UPDATE_TIME; ++i)
                {
                    if (this.iGes >= this.cunductives.Count)
                    {
                        this.iGes = 0;
                    }

                    this.cunductives[this.iGes].UpdateConnectionsAbsTime(this.swAbsoluteTime.ElapsedTicks);

                    this.iGes++;
                }
                this.swUpdateTime.Stop();
            }
        }
    }
}
