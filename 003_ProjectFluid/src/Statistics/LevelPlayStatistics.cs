/*
 * Records the results for one level and derives star achievements from them. A record comes either
 * from a stream or from a template with zeroed counters. MergeBest folds two records into a
 * best-of record, keeping the maximum or union for accomplishments and the minimum for counts and
 * times, and Clone makes an independent copy. The Achieved properties compare the record against
 * the level's best possible statistics, which are fetched from the level header on each access.
 */
using System;
using System.Collections.Generic;
using QUARAREN;
using System.Linq;

namespace ProjectFluid.Statistics
{
    public class LevelPlayStatistics
    {
        /// <summary>
        /// SaveToStream writes this first, and the reader uses it to decide whether
        /// GraviShotsAnchored is present.
        /// </summary>
        const int StreamVersion = 2;

        public readonly uint LevelIndex;

        #region the following properties count the accomplishments/failures
        #region reset on each try
        public HashSet<int> CollectedBuildBlocks;
        public HashSet<int> TriggeredLavaThrowers;
        #endregion

        #region reset LevelDone() (new higher values are stored)
        public int CompletionNumber;
        public HashSet<string> HiddenPaintingsFound;
        #endregion

        #region reset LevelDone() or OnLevelStart() (new lower values are stored)
        public int GraviShotsFired;
        public int GraviShotsAnchored;
        public float LevelPlayTime;
        /// <summary>
        /// TimeReverseRatio is not saved; it is recomputed from the two times when a record is
        /// read.
        /// </summary>
        public float TimeReverseTime; public float TimeReverseRatio;
        public int Deaths;
        public float WalkedDistance;
        public int Jumps;
        #endregion
        #endregion

        #region the following are obsolete
        public float Hack_CollectedBuildBlocksCount, Hack_TriggeredLavaThrowersCount,   Hack_HiddenPaintingsFoundCount;
        public float Hack_StdDev_CollectedBuildBlocksCount, Hack_StdDev_HiddenPaintingsFoundCount, Hack_StdDev_TriggeredLavaThrowersCount, Hack_StdDev_CompletionNumber, Hack_StdDev_HiddenPaintingsFound, Hack_StdDev_GraviShotsFired, Hack_StdDev_GraviShotsAnchored, Hack_StdDev_LevelPlayTime, Hack_StdDev_TimeReverseTime, Hack_StdDev_TimeReverseRatio, Hack_StdDev_Deaths, Hack_StdDev_WalkedDistance, Hack_StdDev_Jumps;
        #endregion

        #region == Create from Stream ==
        public LevelPlayStatistics(StreamOperator streamToRead) 
        {
            int statStreamVersion = streamToRead.ReadInt32();

            #region read the different attribute values
            LevelIndex = streamToRead.ReadUInt32();
            CompletionNumber = streamToRead.ReadInt32();
            HiddenPaintingsFound = new HashSet<string>();
            int cnt = streamToRead.ReadInt32();
            for(; cnt > 0; cnt--)
            {
                HiddenPaintingsFound.Add(streamToRead.ReadString());
            }
            GraviShotsFired = streamToRead.ReadInt32(); 
            // Version 1 streams have no anchored count, so the fired count is reused for it.
            if (statStreamVersion >= 2) GraviShotsAnchored = streamToRead.ReadInt32(); else GraviShotsAnchored = GraviShotsFired;
            LevelPlayTime = streamToRead.ReadSingle();
            // The ratio uses float division, so a play time of 0 gives NaN or infinity rather than
            // an exception. Example: 12 reverse units in 60 play units give 0.2.
            TimeReverseTime = streamToRead.ReadSingle(); TimeReverseRatio = TimeReverseTime / LevelPlayTime;
            Deaths = streamToRead.ReadInt32();
            WalkedDistance = streamToRead.ReadSingle();
            Jumps = streamToRead.ReadInt32();
            CollectedBuildBlocks = new HashSet<int>();
            cnt = streamToRead.ReadInt32();
            for (; cnt > 0; cnt--)
            {
                CollectedBuildBlocks.Add(streamToRead.ReadInt32());
            }
            TriggeredLavaThrowers = new HashSet<int>();
            cnt = streamToRead.ReadInt32();
            for (; cnt > 0; cnt--)
            {
                TriggeredLavaThrowers.Add(streamToRead.ReadInt32());
            }
            #endregion
        }
        #endregion
        #region == Create Template ==
        /// <summary>
        /// Counters start at zero and sets start empty; TimeReverseRatio stays 0.
        /// </summary>
        public LevelPlayStatistics(uint _levelIndex, int completionNumber)
        {
            LevelIndex = _levelIndex; 
            CollectedBuildBlocks = new HashSet<int>();
            TriggeredLavaThrowers = new HashSet<int>();
            CompletionNumber = completionNumber;
            HiddenPaintingsFound = new HashSet<string>();
            GraviShotsFired = 0;
            GraviShotsAnchored = 0;
            LevelPlayTime = 0;
            TimeReverseTime = 0;
            Deaths = 0;
            WalkedDistance = 0;
            Jumps = 0;
        }
        #endregion
        

        #region == SaveToStream ==
        public void SaveToStream(StreamOperator streamToWrite) 
        {
            // Fields are written in the order the stream constructor reads them at version 2, so a
            // change on one side needs the same change on the other.
            streamToWrite.Write(StreamVersion);   
            streamToWrite.Write(LevelIndex);
            streamToWrite.Write(CompletionNumber);
            streamToWrite.Write(HiddenPaintingsFound.Count);
            foreach (string painting in HiddenPaintingsFound)
            {
                streamToWrite.Write(painting);
            }
            streamToWrite.Write(GraviShotsFired);
            streamToWrite.Write(GraviShotsAnchored);
            streamToWrite.Write(LevelPlayTime);
            streamToWrite.Write(TimeReverseTime);
            streamToWrite.Write(Deaths);
            streamToWrite.Write(WalkedDistance);
            streamToWrite.Write(Jumps);
            streamToWrite.Write(CollectedBuildBlocks.Count);
            foreach (int block in CollectedBuildBlocks)
            {
                streamToWrite.Write(block);
            }
            streamToWrite.Write(TriggeredLavaThrowers.Count);
            foreach (int throwers in TriggeredLavaThrowers)
            {
                streamToWrite.Write(throwers);
            }
        }
        #endregion

        #region == MergeBest with another record ==
        public static LevelPlayStatistics MergeBest(LevelPlayStatistics statA, LevelPlayStatistics statB)
        {
            if (statA.LevelIndex != statB.LevelIndex) throw new Exception("Cannot merge statistics from different levels");            
            // The best values may come from different runs. Example: A with time 80 and 3 deaths
            // and B with time 95 and 1 death merge to time 80 and 1 death.
            LevelPlayStatistics merged = new LevelPlayStatistics(statA.LevelIndex, Math.Max(statA.CompletionNumber, statB.CompletionNumber));            
            // The template's empty sets are replaced by fresh unions, so the merged record shares
            // no set with either input.
            merged.CollectedBuildBlocks = new HashSet<int>(statA.CollectedBuildBlocks); merged.CollectedBuildBlocks.UnionWith(statB.CollectedBuildBlocks);
            merged.TriggeredLavaThrowers = new HashSet<int>(statA.TriggeredLavaThrowers); merged.TriggeredLavaThrowers.UnionWith(statB.TriggeredLavaThrowers);
            merged.HiddenPaintingsFound = new HashSet<string>(statA.HiddenPaintingsFound); merged.HiddenPaintingsFound.UnionWith(statB.HiddenPaintingsFound);
            // Each counter and time takes the minimum of the two records. TimeReverseRatio is not
            // set and stays 0.
            merged.GraviShotsFired = Math.Min(statA.GraviShotsFired, statB.GraviShotsFired);
            merged.GraviShotsAnchored = Math.Min(statA.GraviShotsAnchored, statB.GraviShotsAnchored);
            merged.LevelPlayTime = Math.Min(statA.LevelPlayTime, statB.LevelPlayTime);
            merged.TimeReverseTime = Math.Min(statA.TimeReverseTime, statB.TimeReverseTime);
            merged.Deaths = Math.Min(statA.Deaths, statB.Deaths);
            merged.WalkedDistance = Math.Min(statA.WalkedDistance, statB.WalkedDistance);
            merged.Jumps = Math.Min(statA.Jumps, statB.Jumps);

            return merged;
        }
        #endregion
        #region == Clone ==
        public static LevelPlayStatistics Clone(LevelPlayStatistics toClone)
        {
            // Every saved field is copied, with each set copied into a new instance.
            // TimeReverseRatio and the Hack_ fields keep their defaults.
            LevelPlayStatistics newStat = new LevelPlayStatistics(toClone.LevelIndex, toClone.CompletionNumber);
            newStat.CollectedBuildBlocks = new HashSet<int>(toClone.CollectedBuildBlocks);
            newStat.TriggeredLavaThrowers = new HashSet<int>(toClone.TriggeredLavaThrowers);
            newStat.HiddenPaintingsFound = new HashSet<string>(toClone.HiddenPaintingsFound);
            newStat.GraviShotsFired = toClone.GraviShotsFired;
            newStat.GraviShotsAnchored = toClone.GraviShotsAnchored;
            newStat.LevelPlayTime = toClone.LevelPlayTime;
            newStat.TimeReverseTime = toClone.TimeReverseTime;
            newStat.Deaths = toClone.Deaths;
            newStat.WalkedDistance = toClone.WalkedDistance;
            newStat.Jumps = toClone.Jumps;

            return newStat;
        }
        #endregion

        #region == Convenient accessors for star state
        /// <summary>
        /// Every star below requires a completed level, meaning a CompletionNumber above 0.
        /// </summary>
        public bool AchievedCompletedLevel { get { return this.CompletionNumber > 0; } }
        /// <summary>
        /// Only the counts are compared, not the block IDs, so the star holds whenever the
        /// collected set has as many entries as the collectable set.
        /// </summary>
        public bool AchievedAllBlocksCollected { get { return this.AchievedCompletedLevel && CollectedBuildBlocks.Count == BestPossible.CollectableBuildBlocks.Count; } }
        public bool AchievedAllHiddenPaintingsFound { get { return this.AchievedCompletedLevel && HiddenPaintingsFound.Count == BestPossible.HiddenPaintingsToFind.Count; } }
        /// <summary>
        /// The comparison is strictly less: matching the best time exactly does not earn this star,
        /// while the gravity-shot star below accepts equality.
        /// </summary>
        public bool AchievedMinTime { get { return this.AchievedCompletedLevel && LevelPlayTime < BestPossible.LevelPlayTime; } }
        /// <summary>
        /// Any reverse time below 0.001 counts as no reverse used.
        /// </summary>
        public bool AchievedNotUsedReverse { get { return this.AchievedCompletedLevel && TimeReverseTime < 0.001f; } }
        public bool AchievedNoDie { get { return this.AchievedCompletedLevel && Deaths == 0; } }
        public bool AchievedMinGravshots { get { return this.AchievedCompletedLevel && GraviShotsAnchored <= BestPossible.GraviShotsAnchored; } }
        /// <summary>
        /// True only when all six individual stars are achieved.
        /// </summary>
        public bool AchievedThreeStars { get { return this.AchievedCompletedLevel && AchievedAllBlocksCollected && AchievedAllHiddenPaintingsFound && AchievedMinTime && AchievedNotUsedReverse && AchievedNoDie && AchievedMinGravshots; } }

        public LevelBestPossibleStatistics BestPossible
        {
            get
            {
                // The lookup runs through GameManager on every access, so each Achieved property
                // that uses it repeats the lookup.
                return GameManager.LevelPackMgr.GetLevelHeader(LevelIndex).BestPossibleStatistics;
            }
        }
        #endregion
    }
}
