/*
 * Holds one account's progress and play counters and converts them to and from a versioned binary
 * stream. SaveToStream always writes the newest layout, StreamVersion. The stream constructor
 * reads the same fields in the same order and fills fields that older versions lack with defaults.
 * Any change to the written layout must be mirrored in the reading constructor, with a version
 * check for older data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid.Statistics
{
    public class GameStatistics
    {
        /// <summary>
        /// Versions 2, 3 and 4 each added fields: LevelStarts and LevelFinishs, then
        /// GraviShotsAnchored, then the per-cause death counters.
        /// </summary>
        private const int StreamVersion = 4;

        public readonly string AccountId;

        /// <summary>
        /// Sets keep each id at most once, so repeated unlocks or collections do not inflate the
        /// saved counts.
        /// </summary>
        public HashSet<uint> UnlockedLevels;
        public HashSet<uint> FinishedLevels;
        public HashSet<int> CollectedBuildBlocks;
        public HashSet<int> TriggeredLavaThrowers;
        public HashSet<string> HiddenPaintingsFound;

        public int GraviShotsFired;
        public int GraviShotsAnchored;
        public float PlayTime;
        public float TimeReverseTime;
        public int Deaths;
        public float WalkedDistance;
        public int Jumps;
        public int LevelStarts;
        public int LevelFinishs;
        public int DeathsFallDown;
        public int DeathsCurrent;
        public int DeathsLava;
        public int DeathsAcid;
        public int DeathsCrushed;

        public GameStatistics(string accountId)
        {
            AccountId = accountId;

            UnlockedLevels = new HashSet<uint>();
            FinishedLevels = new HashSet<uint>();

            GraviShotsFired = 0;
            GraviShotsAnchored = 0;
            PlayTime = 0;
            TimeReverseTime = 0;
            Deaths = 0;
            WalkedDistance = 0;
            Jumps = 0;

            CollectedBuildBlocks = new HashSet<int>();
            TriggeredLavaThrowers = new HashSet<int>();
            HiddenPaintingsFound = new HashSet<string>();

            LevelStarts = 0;
            LevelFinishs = 0;
            DeathsFallDown = 0;
            DeathsCurrent = 0;
            DeathsLava = 0;
            DeathsAcid = 0;
            DeathsCrushed = 0;
        }

        /// <summary>
        /// Reads the fields in exactly the order SaveToStream writes them. Each collection is a
        /// count followed by that many items, and a count of 0 or less reads none. Duplicate items
        /// in the stream collapse into one set entry.
        /// </summary>
        public GameStatistics(QUARAREN.StreamOperator streamToRead)
        {
            int streamVersion = streamToRead.ReadInt32();

            AccountId = streamToRead.ReadString();

            UnlockedLevels = new HashSet<uint>();
            int count = streamToRead.ReadInt32();
            for (; count > 0; count--)
            {
                UnlockedLevels.Add(streamToRead.ReadUInt32());
            }

            FinishedLevels = new HashSet<uint>();
            count = streamToRead.ReadInt32();
            for (; count > 0; count--)
            {
                FinishedLevels.Add(streamToRead.ReadUInt32());
            }

            // This int slot has no matching field: its value is read and discarded here.
            // SaveToStream writes 0 in the same place so the following fields stay aligned.
            int ignored = streamToRead.ReadInt32();

            GraviShotsFired = streamToRead.ReadInt32();
            // Version 3 added the anchored count. Older data copies the fired count, so 10 shots
            // fired gives 10 anchored.
            if (streamVersion >= 3)
            {
                GraviShotsAnchored = streamToRead.ReadInt32();
            }
            else
            {
                GraviShotsAnchored = GraviShotsFired;
            }
            PlayTime = streamToRead.ReadSingle();
            TimeReverseTime = streamToRead.ReadSingle();
            Deaths = streamToRead.ReadInt32();
            WalkedDistance = streamToRead.ReadSingle();
            Jumps = streamToRead.ReadInt32();

            CollectedBuildBlocks = new HashSet<int>();
            count = streamToRead.ReadInt32();
            for (; count > 0; count--)
            {
                CollectedBuildBlocks.Add(streamToRead.ReadInt32());
            }

            TriggeredLavaThrowers = new HashSet<int>();
            count = streamToRead.ReadInt32();
            for (; count > 0; count--)
            {
                TriggeredLavaThrowers.Add(streamToRead.ReadInt32());
            }

            HiddenPaintingsFound = new HashSet<string>();
            count = streamToRead.ReadInt32();
            for (; count > 0; count--)
            {
                HiddenPaintingsFound.Add(streamToRead.ReadString());
            }

            // Streams before version 2 lack these two counters, so they start at 0.
            if (streamVersion >= 2)
            {
                LevelStarts = streamToRead.ReadInt32();
                LevelFinishs = streamToRead.ReadInt32();
            }
            else
            {
                LevelStarts = 0;
                LevelFinishs = 0;
            }

            // The per-cause death counters exist from version 4. Older data leaves them at 0,
            // while Deaths keeps its stored total.
            if (streamVersion >= 4)
            {
                DeathsFallDown = streamToRead.ReadInt32();
                DeathsCurrent = streamToRead.ReadInt32();
                DeathsLava = streamToRead.ReadInt32();
                DeathsAcid = streamToRead.ReadInt32();
                DeathsCrushed = streamToRead.ReadInt32();               
            }
            else
            {
                DeathsFallDown = 0;
                DeathsCurrent = 0;
                DeathsLava = 0;
                DeathsAcid = 0;
                DeathsCrushed = 0;
            }
        }

        public void SaveToStream(QUARAREN.StreamOperator streamToWrite)
        {
            // The version goes first so the reader can choose which later fields to expect.
            streamToWrite.Write(StreamVersion);

            streamToWrite.Write(AccountId);

            streamToWrite.Write(UnlockedLevels.Count);
            foreach (uint i in UnlockedLevels)
                streamToWrite.Write(i);

            streamToWrite.Write(FinishedLevels.Count);
            foreach (uint i in FinishedLevels)
                streamToWrite.Write(i);

            // Placeholder for the int that the reader discards after FinishedLevels; removing it
            // would shift every later field for the reader.
            streamToWrite.Write(0);

            streamToWrite.Write(GraviShotsFired);
            streamToWrite.Write(GraviShotsAnchored);
            streamToWrite.Write(PlayTime);
            streamToWrite.Write(TimeReverseTime);
            streamToWrite.Write(Deaths);
            streamToWrite.Write(WalkedDistance);
            streamToWrite.Write(Jumps);

            streamToWrite.Write(CollectedBuildBlocks.Count);
            foreach (int i in CollectedBuildBlocks)
                streamToWrite.Write(i);

            streamToWrite.Write(TriggeredLavaThrowers.Count);
            foreach (int i in TriggeredLavaThrowers)
                streamToWrite.Write(i);

            streamToWrite.Write(HiddenPaintingsFound.Count);
            foreach (string s in HiddenPaintingsFound)
                streamToWrite.Write(s);

            streamToWrite.Write(LevelStarts);
            streamToWrite.Write(LevelFinishs);

            streamToWrite.Write(DeathsFallDown);
            streamToWrite.Write(DeathsCurrent);
            streamToWrite.Write(DeathsLava);
            streamToWrite.Write(DeathsAcid);
            streamToWrite.Write(DeathsCrushed);
        }
    }
}
