/*
 * Holds per-level target values that play records are compared against: the sets of collectable
 * build blocks, hidden paintings and lava throwers, plus counters and times. It is built either
 * from supplied values or from a stream. SaveToStream writes the same fields in the order the
 * stream constructor reads them, each set as a count followed by its elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid.Statistics
{
    public class LevelBestPossibleStatistics
    {
        public readonly uint LevelIndex;

        /// <summary>
        /// BuildBlocks that count for the star counter
        /// </summary>
        public readonly HashSet<int> CollectableBuildBlocks;

        /// <summary>
        /// Unlike the other fields, this one is not readonly and can be replaced after
        /// construction.
        /// </summary>
        public HashSet<string> HiddenPaintingsToFind;
        public readonly HashSet<int> TriggerableLavaThrowers;

        public readonly int GraviShotsAnchored;
        public readonly float LevelPlayTime;
        public readonly float TimeReverseTime;
        public readonly float WalkedDistance;
        public readonly int Jumps;
        
        #region create template
        /// <summary>
        /// Create Template 
        /// </summary>
        public LevelBestPossibleStatistics(uint _levelIndex, HashSet<string> hiddenPaintingsToFind,
            int graviShotsFired, float levelPlayTime, float timeReverseTime,
            float walkedDistance, int jumps, HashSet<int> _collectableBuildBlocks,
            HashSet<int> _triggerableLavaThrowers)
        {
            // The sets are stored by reference, so later changes to the passed sets show up here.
            // The graviShotsFired argument is stored as GraviShotsAnchored.
            LevelIndex = _levelIndex;
            HiddenPaintingsToFind = hiddenPaintingsToFind;
            GraviShotsAnchored = graviShotsFired;
            LevelPlayTime = levelPlayTime;
            TimeReverseTime = timeReverseTime;
            WalkedDistance = walkedDistance;
            Jumps = jumps;
            CollectableBuildBlocks = _collectableBuildBlocks;
            TriggerableLavaThrowers = _triggerableLavaThrowers;
        }
        #endregion
        #region create from Stream
        public LevelBestPossibleStatistics(QUARAREN.StreamOperator streamToRead)
        {
            // The version number is read and ignored, so every stream is parsed with the same
            // layout.
            streamToRead.ReadInt32(); // statStreamVersion

            #region read the different attribute values
            LevelIndex = streamToRead.ReadUInt32();
            HiddenPaintingsToFind = new HashSet<string>();
            int cnt = streamToRead.ReadInt32();            
            // The count prefix gives how many entries follow. A count of zero or less reads none,
            // and duplicate entries collapse into one set element.
            for (; cnt > 0; cnt--)
            {
                HiddenPaintingsToFind.Add(streamToRead.ReadString());
            }
            GraviShotsAnchored = streamToRead.ReadInt32();
            LevelPlayTime = streamToRead.ReadSingle();
            TimeReverseTime = streamToRead.ReadSingle();
            WalkedDistance = streamToRead.ReadSingle();
            Jumps = streamToRead.ReadInt32();
            CollectableBuildBlocks = new HashSet<int>();
            cnt = streamToRead.ReadInt32();
            for (; cnt > 0; cnt--)
            {
                CollectableBuildBlocks.Add(streamToRead.ReadInt32());
            }
            TriggerableLavaThrowers = new HashSet<int>();
            cnt = streamToRead.ReadInt32();
            for (; cnt > 0; cnt--)
            {
                TriggerableLavaThrowers.Add(streamToRead.ReadInt32());
            }


            #endregion


        }
        #endregion


        #region SaveToStream
        public void SaveToStream(QUARAREN.StreamOperator streamToWrite)
        {
            // Version 0 is written ahead of the data, and the reading constructor skips it.
            streamToWrite.Write(0); // StreamVersion
            streamToWrite.Write(LevelIndex);
            // Each set is written as its element count, followed by the elements in the set's
            // enumeration order; the reader accepts them in any order.
            streamToWrite.Write(HiddenPaintingsToFind.Count);
            foreach (string painting in HiddenPaintingsToFind)
            {
                streamToWrite.Write(painting);
            }
            streamToWrite.Write(GraviShotsAnchored);
            streamToWrite.Write(LevelPlayTime);
            streamToWrite.Write(TimeReverseTime);
            streamToWrite.Write(WalkedDistance);
            streamToWrite.Write(Jumps);
            streamToWrite.Write(CollectableBuildBlocks.Count);
            foreach (int block in CollectableBuildBlocks)
            {
                streamToWrite.Write(block);
            }
            streamToWrite.Write(TriggerableLavaThrowers.Count);
            foreach (int throwers in TriggerableLavaThrowers)
            {
                streamToWrite.Write(throwers);
            }
        }
        #endregion
    }
}
