/*
 * Reads a saved statistics report for one level play from a StreamOperator, and can merge several
 * such reports into one summary. TryLoadReport consumes the stream in a fixed order: a version
 * number, identity and dates, system and game settings, three statistics blocks, a header of
 * observed entities, and then optional per-frame records. Each DetailedStatisticsReportFrame reads
 * its own record. It uses the entity header to know which entity blocks follow and in what order,
 * and it links to the previous frame so movement can be derived. Every frame flattens its values
 * into parallel name and value lists, and EntityDetailedStatsReport pairs an entity's identity
 * with its stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARAREN;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Statistics
{
    /// <summary>
    /// An instance is filled in one of two ways. The parameterless constructor followed by
    /// TryLoadReport sets it field by field from a stream. The merging constructor sets only
    /// LevelFinishedStatistics and leaves every other property at its default value.
    /// </summary>
    public class DetailedStatisticsReport
    {
        /// <summary>
        /// LevelStartDate and SaveDate are read as a pair by TryLoadReport, start first and then
        /// save. A merged report leaves both at DateTime's default.
        /// </summary>
        public DateTime LevelStartDate
        {
            get;
            private set;
        }

        public DateTime SaveDate
        {
            get;
            private set;
        }

        /// <summary>
        /// Read as a single boolean directly after the two dates; it stays false in a merged
        /// report.
        /// </summary>
        public bool LevelFinished
        {
            get;
            private set;
        }

        // Statistics environment
        public string AccountId
        {
            get;
            private set;
        }

        /// <summary>
        /// Present only in streams of version 1 or later; older streams get the fixed placeholder
        /// text set in TryLoadReport instead.
        /// </summary>
        public string AccountPersonaName
        {
            get;
            private set;
        }

        public string ProfileName
        {
            get;
            private set;
        }

        public string OSVersion
        {
            get;
            private set;
        }

        public int ProcessorCount
        {
            get;
            private set;
        }

        public string CLIVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Read as a 64-bit integer, while the other numeric system fields are 32-bit.
        /// </summary>
        public long WorkingSet
        {
            get;
            private set;
        }

        public string CurrentDirectory
        {
            get;
            private set;
        }

        /// <summary>
        /// Stored in the stream as a 32-bit integer and cast straight to the enum, so a number with
        /// no matching member is kept as is rather than rejected.
        /// </summary>
        public WindowMode WindowMode
        {
            get;
            private set;
        }

        public int Width
        {
            get;
            private set;
        }

        public int Height
        {
            get;
            private set;
        }

        public QualityLevel Quality
        {
            get;
            private set;
        }

        public TextureResolutionLevel TextureResolution
        {
            get;
            private set;
        }

        public int Fov
        {
            get;
            private set;
        }

        public bool NoSound
        {
            get;
            private set;
        }

        public bool NoVSync
        {
            get;
            private set;
        }

        /// <summary>
        /// MusicVolume, SoundVolume and Brightness are read back to back as single-precision
        /// floats, in that order.
        /// </summary>
        public float MusicVolume
        {
            get;
            private set;
        }

        public float SoundVolume
        {
            get;
            private set;
        }

        public float Brightness
        {
            get;
            private set;
        }

        public bool NoVibration
        {
            get;
            private set;
        }

        public bool YInverted
        {
            get;
            private set;
        }

        /// <summary>
        /// The last settings field read before the statistics blocks.
        /// </summary>
        public int ControllerSensitivity
        {
            get;
            private set;
        }
        // !Statistics environment

        // Level environment
        public string LevelName
        {
            get;
            private set;
        }
        // !Level environment

        // Account levelstats
        public GameStatistics AccountStatistics
        {
            get;
            private set;
        }
        // !Account levelstats

        // Profile stats
        public GameStatistics ProfileStatistics
        {
            get;
            private set;
        }
        // !Profile stats

        // End of level stats
        public LevelPlayStatistics LevelFinishedStatistics
        {
            get;
            private set;
        }
        // !End of level stats

        // Virtual stats
        public List<DetailedStatisticsReportFrame> StatsFrames
        {
            get;
            private set;
        }
        // !Virtual stats

        public DetailedStatisticsReport()
        {
        }

        /// <summary>
        /// Creates a new <see cref="DetailedStatisticsReport">report</see> from the given list of reports to be merged together
        /// </summary>
        /// <param name="reportsToMerge">List of reports to merge</param>
        public DetailedStatisticsReport(List<DetailedStatisticsReport> reportsToMerge)
        {
            // An empty list is rejected up front because the level index below comes from the
            // first entry, and GetMedian would index past the end of an empty list. Each report
            // must already have its LevelFinishedStatistics loaded, for example by TryLoadReport.
            if (reportsToMerge.Count == 0)
                throw new Exception("Cannot create DetailedStatisticsReport from empty list");

            // Initialize LevelFinishedStatistics
            this.LevelFinishedStatistics = new LevelPlayStatistics(reportsToMerge[0].LevelFinishedStatistics.LevelIndex, 0);

            // Populate arrays
            List<float> ints_collectedBuildBlocks = new List<float>(), ints_triggeredLavaThrowers = new List<float>(), ints_completionNumber = new List<float>(),
                        ints_hiddenPaintingsFound = new List<float>(), ints_graviShotsFired = new List<float>(), ints_graviShotsAnchored = new List<float>(),
                        floats_levelPlayTime = new List<float>(), floats_timeReverseTIme = new List<float>(), floats_timeReverseRatio = new List<float>(),
                        ints_deaths = new List<float>(), floats_walkedDistance = new List<float>(), ints_jumps = new List<float>();
            // Each report adds one value to each of the twelve lists, so every list has the same
            // length as reportsToMerge. Collection-based stats contribute their element counts.
            // Every value is widened to float so that one pair of helpers serves both integer and
            // float fields.
            foreach (DetailedStatisticsReport r in reportsToMerge)
            {
                ints_collectedBuildBlocks.Add(r.LevelFinishedStatistics.CollectedBuildBlocks.Count);
                ints_triggeredLavaThrowers.Add(r.LevelFinishedStatistics.TriggeredLavaThrowers.Count);
                ints_completionNumber.Add(r.LevelFinishedStatistics.CompletionNumber);
                ints_hiddenPaintingsFound.Add(r.LevelFinishedStatistics.HiddenPaintingsFound.Count);
                ints_graviShotsFired.Add(r.LevelFinishedStatistics.GraviShotsFired);
                ints_graviShotsAnchored.Add(r.LevelFinishedStatistics.GraviShotsAnchored);
                floats_levelPlayTime.Add(r.LevelFinishedStatistics.LevelPlayTime);
                floats_timeReverseTIme.Add(r.LevelFinishedStatistics.TimeReverseTime);
                floats_timeReverseRatio.Add(r.LevelFinishedStatistics.TimeReverseRatio);
                ints_deaths.Add(r.LevelFinishedStatistics.Deaths);
                floats_walkedDistance.Add(r.LevelFinishedStatistics.WalkedDistance);
                ints_jumps.Add(r.LevelFinishedStatistics.Jumps);
            }

            // Calculate MEAN / MEDIAN
            this.LevelFinishedStatistics.Hack_CollectedBuildBlocksCount = GetMean(ints_collectedBuildBlocks);
            // The three collection counts are averaged with GetMean and kept in float Hack_
            // fields, because their mean can be fractional. For example, counts 2, 3 and 5 give 10
            // / 3, about 3.33.
            this.LevelFinishedStatistics.Hack_TriggeredLavaThrowersCount = GetMean(ints_triggeredLavaThrowers);
            // All other fields take the median. Integer fields are cast back with (int), but no
            // fraction is lost: a median here is one of the input values, and those came from
            // integers. GetMedian sorts each list in place, so the lists no longer follow report
            // order after this block.
            this.LevelFinishedStatistics.CompletionNumber = (int)GetMedian(ints_completionNumber);
            this.LevelFinishedStatistics.Hack_HiddenPaintingsFoundCount = GetMean(ints_hiddenPaintingsFound);
            this.LevelFinishedStatistics.GraviShotsFired = (int)GetMedian(ints_graviShotsFired);
            this.LevelFinishedStatistics.GraviShotsAnchored = (int)GetMedian(ints_graviShotsAnchored);
            // Float fields keep the median unchanged. Play times 30, 10 and 20 sort to 10, 20, 30,
            // and the median is 20.
            this.LevelFinishedStatistics.LevelPlayTime = GetMedian(floats_levelPlayTime);
            this.LevelFinishedStatistics.TimeReverseTime = GetMedian(floats_timeReverseTIme);
            this.LevelFinishedStatistics.TimeReverseRatio = GetMedian(floats_timeReverseRatio);
            this.LevelFinishedStatistics.Deaths = (int)GetMedian(ints_deaths);
            this.LevelFinishedStatistics.WalkedDistance = GetMedian(floats_walkedDistance);
            this.LevelFinishedStatistics.Jumps = (int)GetMedian(ints_jumps);

            // Calculate Std Dev
            foreach (DetailedStatisticsReport r in reportsToMerge)
            {
                // The Hack_StdDev_ fields first serve as running sums of squared differences
                // between each report and the central value just stored. That central value is the
                // mean for the three collection counts and the median for the rest.
                this.LevelFinishedStatistics.Hack_StdDev_CollectedBuildBlocksCount += (float)Math.Pow(((float)r.LevelFinishedStatistics.CollectedBuildBlocks.Count - this.LevelFinishedStatistics.Hack_CollectedBuildBlocksCount), 2);
                this.LevelFinishedStatistics.Hack_StdDev_TriggeredLavaThrowersCount += (float)Math.Pow(((float)r.LevelFinishedStatistics.TriggeredLavaThrowers.Count - this.LevelFinishedStatistics.Hack_TriggeredLavaThrowersCount), 2);
                this.LevelFinishedStatistics.Hack_StdDev_CompletionNumber += (float)Math.Pow(((float)r.LevelFinishedStatistics.CompletionNumber - this.LevelFinishedStatistics.CompletionNumber), 2);
                this.LevelFinishedStatistics.Hack_StdDev_HiddenPaintingsFoundCount += (float)Math.Pow(((float)r.LevelFinishedStatistics.HiddenPaintingsFound.Count - this.LevelFinishedStatistics.Hack_HiddenPaintingsFoundCount), 2);
                this.LevelFinishedStatistics.Hack_StdDev_GraviShotsFired += (float)Math.Pow(((float)r.LevelFinishedStatistics.GraviShotsFired - this.LevelFinishedStatistics.GraviShotsFired), 2);
                this.LevelFinishedStatistics.Hack_StdDev_GraviShotsAnchored += (float)Math.Pow(((float)r.LevelFinishedStatistics.GraviShotsAnchored - this.LevelFinishedStatistics.GraviShotsAnchored), 2);
                // Float fields subtract directly. The integer fields above are cast to float
                // first, so their difference is also taken in floating point.
                this.LevelFinishedStatistics.Hack_StdDev_LevelPlayTime += (float)Math.Pow((r.LevelFinishedStatistics.LevelPlayTime - this.LevelFinishedStatistics.LevelPlayTime), 2);
                this.LevelFinishedStatistics.Hack_StdDev_TimeReverseTime += (float)Math.Pow((r.LevelFinishedStatistics.TimeReverseTime - this.LevelFinishedStatistics.TimeReverseTime), 2);
                this.LevelFinishedStatistics.Hack_StdDev_TimeReverseRatio += (float)Math.Pow((r.LevelFinishedStatistics.TimeReverseRatio - this.LevelFinishedStatistics.TimeReverseRatio), 2);
                this.LevelFinishedStatistics.Hack_StdDev_Deaths += (float)Math.Pow(((float)r.LevelFinishedStatistics.Deaths - this.LevelFinishedStatistics.Deaths), 2);
                this.LevelFinishedStatistics.Hack_StdDev_WalkedDistance += (float)Math.Pow((r.LevelFinishedStatistics.WalkedDistance - this.LevelFinishedStatistics.WalkedDistance), 2);
                this.LevelFinishedStatistics.Hack_StdDev_Jumps += (float)Math.Pow(((float)r.LevelFinishedStatistics.Jumps - this.LevelFinishedStatistics.Jumps), 2);
            }
            // Each sum is divided by the number of reports, not by one less, and then
            // square-rooted. For deaths of 2 and 4, the median is 4 and the squared differences
            // are 4 and 0; 4 / 2 = 2, giving about 1.41.
            this.LevelFinishedStatistics.Hack_StdDev_CollectedBuildBlocksCount = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_CollectedBuildBlocksCount / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_TriggeredLavaThrowersCount = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_TriggeredLavaThrowersCount / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_CompletionNumber = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_CompletionNumber / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_HiddenPaintingsFoundCount = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_HiddenPaintingsFoundCount / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_GraviShotsFired = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_GraviShotsFired / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_GraviShotsAnchored = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_GraviShotsAnchored / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_LevelPlayTime = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_LevelPlayTime / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_TimeReverseTime = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_TimeReverseTime / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_TimeReverseRatio = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_TimeReverseRatio / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_Deaths = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_Deaths / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_WalkedDistance = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_WalkedDistance / (float)reportsToMerge.Count);
            this.LevelFinishedStatistics.Hack_StdDev_Jumps = (float)Math.Sqrt(this.LevelFinishedStatistics.Hack_StdDev_Jumps / (float)reportsToMerge.Count);
        }

        /// <summary>
        /// Sorts the caller's list in place and returns the element at index Count / 2. For an odd
        /// count this is the middle value. For an even count it is the upper of the two middle
        /// values with no averaging: 1, 2, 3, 4 gives index 2 and the value 3. An empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static float GetMedian(List<float> values)
        {
            values.Sort();
            return values[values.Count / 2];
        }

        /// <summary>
        /// Sums in float and divides by the count. An empty list gives 0 / 0, which is NaN for
        /// floats rather than an exception.
        /// </summary>
        private static float GetMean(List<float> values)
        {
            float acc = 0;

            foreach (float v in values)
                acc += v;

            return acc / values.Count;
        }

        /// <summary>
        /// Reads one report in the exact field order of the stream format. Every read advances the
        /// stream, so reordering, adding or removing a read shifts all later fields. Exceptions
        /// from reads before the frames are not caught here. When loadFrames is false, StatsFrames
        /// is left untouched and reading stops just before the frame count.
        /// </summary>
        public void TryLoadReport(StreamOperator stream, bool loadFrames = true)
        {
            // Read stream version
            int streamVersion = stream.ReadInt32();

            // Read all the stuff
            this.AccountId = stream.ReadString();
            // Version 1 added two strings: the persona name after the account id and the level
            // name after the profile name. Older streams lack them, so those reads are skipped and
            // placeholder text fills the properties.
            if (streamVersion >= 1)
                this.AccountPersonaName = stream.ReadString();
            else
                this.AccountPersonaName = "[Accountname]";

            this.ProfileName = stream.ReadString();
            if (streamVersion >= 1)
                this.LevelName = stream.ReadString();
            else
                this.LevelName = "[Levelname]";

            // Read dates
            this.LevelStartDate = stream.ReadDateTime();
            this.SaveDate = stream.ReadDateTime();
            this.LevelFinished = stream.ReadBoolean();

            // Read system stuff
            this.OSVersion = stream.ReadString();
            this.ProcessorCount = stream.ReadInt32();
            this.CLIVersion = stream.ReadString();
            this.WorkingSet = stream.ReadInt64();
            this.CurrentDirectory = stream.ReadString();

            // Read game settings stuff
            this.WindowMode = (WindowMode)stream.ReadInt32();
            this.Width = stream.ReadInt32();
            this.Height = stream.ReadInt32();
            // Quality and TextureResolution are cast from integers the same way as WindowMode,
            // with no range check.
            this.Quality = (QualityLevel)stream.ReadInt32();
            this.TextureResolution = (TextureResolutionLevel)stream.ReadInt32();
            this.Fov = stream.ReadInt32();
            this.NoSound = stream.ReadBoolean();
            this.NoVSync = stream.ReadBoolean();
            this.MusicVolume = stream.ReadSingle();
            this.SoundVolume = stream.ReadSingle();
            this.Brightness = stream.ReadSingle();
            this.NoVibration = stream.ReadBoolean();
            this.YInverted = stream.ReadBoolean();
            this.ControllerSensitivity = stream.ReadInt32();

            // Read account stuff
            this.AccountStatistics = new GameStatistics(stream);
            // The three statistics blocks are read by constructors that take the stream, in the
            // order account, profile, end-of-level. This order is part of the format.
            this.ProfileStatistics = new GameStatistics(stream);
            this.LevelFinishedStatistics = new LevelPlayStatistics(stream);

            // Read stream-observe stuff
            List<EntityDetailedStatsReport> observeEnts = new List<EntityDetailedStatsReport>();
            // The header lists the entities whose state each frame records. It holds a count, then
            // for each entity a type stored as a 64-bit integer, a 16-bit unique id and an initial
            // position of three floats. No detailed stats exist yet at this point, so each entry
            // gets null for them.
            int observeEntitiesCount = stream.ReadInt32();
            // The pre-decrement runs the body exactly count times for a positive count; 3 gives
            // passes with 2, 1 and 0 remaining. It never runs for zero or a negative count.
            while (--observeEntitiesCount >= 0)
            {
                // The reads sit inside the argument list and rely on C# evaluating arguments left
                // to right, which matches the stream order: type, id, X, Y, Z.
                EntityDetailedStatsReport entityReport = new EntityDetailedStatsReport(
                    (EntityType)stream.ReadInt64(), stream.ReadInt16(),
                    new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle()),
                    null);

                observeEnts.Add(entityReport);
            }

            // Read stats frames (might take while)
            if (loadFrames)
            {
                // The list is assigned before any frame is read, so if reading fails part way, the
                // frames read so far stay in StatsFrames.
                this.StatsFrames = new List<DetailedStatisticsReportFrame>();
                // Starts as null so the first frame reports zero movement; each later frame
                // receives the one before it.
                DetailedStatisticsReportFrame lastFrame = null;
                int statsFramesCount = stream.ReadInt32();
                for (int i = 0; i < statsFramesCount; i++)
                {
                    try
                    {
                        // Every frame receives the same header list, and the order of that list
                        // fixes the order of the per-entity blocks inside the frame.
                        DetailedStatisticsReportFrame frame = new DetailedStatisticsReportFrame(stream, streamVersion, observeEnts, lastFrame);

                        lastFrame = frame;
                        this.StatsFrames.Add(frame);
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including a bad cast on entity stats, is rethrown with a
                        // 1-based frame number and the count of frames completed. A failure on the
                        // fifth of ten frames reports frame 5 and 4 read. Only the original
                        // message is carried over, not the original exception object.
                        throw new FailedReadFrameException("Failed to read frame " + (i + 1) + ". Only read " + i + "of " + statsFramesCount + " frames. Reason: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Thrown only by TryLoadReport's frame loop, carrying the message built there.
        /// </summary>
        public class FailedReadFrameException : Exception
        {
            public FailedReadFrameException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// One sampled moment of play. The constructor reads the frame's record from the stream,
        /// then flattens the values into five parallel lists, with one entry per stat at the same
        /// index in each list. A consumer can therefore walk all stats of a frame by index.
        /// </summary>
        public class DetailedStatisticsReportFrame
        {
            /// <summary>
            /// The previous frame, or null for the first, forming a backward chain through the
            /// whole recording. The PlayerMove stats use it.
            /// </summary>
            public readonly DetailedStatisticsReportFrame LastFrame;

            /// <summary>
            /// These eight floats are read in declaration order at the start of each frame record.
            /// </summary>
            public readonly float TimeSinceLastFrame;
            public readonly float LevelTime;
            public readonly float TotalTime;
            public readonly float Fps;
            public readonly float Ups;
            public readonly float Pps;
            public readonly float Udur;
            public readonly float Mem;

            /// <summary>
            /// A full LevelPlayStatistics read for every frame, holding the level stats at that
            /// moment.
            /// </summary>
            public readonly LevelPlayStatistics LevelStats;

            public readonly Vector3 PlayerPos;
            public readonly Quaternion PlayerRot;
            public readonly float PlayerHealth;
            public readonly bool PlayerIsJumping;
            public readonly bool PlayerIsDragging;
            public readonly bool PlayerTimereversing;

            /// <summary>
            /// One entry per header entity, in header order, each carrying the stats read for this
            /// frame. Unlike the other fields, this one is not readonly.
            /// </summary>
            public List<EntityDetailedStatsReport> EntityStats;

            /// <summary>
            /// Within this class these lists grow only through AddStat, which keeps them at equal
            /// length. Index i describes the same stat in each list.
            /// </summary>
            public readonly List<string> AllStatsNames;
            public readonly List<float> AllStatsValues;
            public readonly List<bool> AllStatsAutoMinY;
            public readonly List<bool> AllStatsAutoMaxY;
            public readonly List<float> AllStatsMaxY;

            public DetailedStatisticsReportFrame(StreamOperator stream, int streamVersion, List<EntityDetailedStatsReport> observeEnts, DetailedStatisticsReportFrame lastFrame)
            {
                this.LastFrame = lastFrame;
                this.TimeSinceLastFrame = stream.ReadSingle();
                this.LevelTime = stream.ReadSingle();
                this.TotalTime = stream.ReadSingle();
                this.Fps = stream.ReadSingle();
                this.Ups = stream.ReadSingle();
                this.Pps = stream.ReadSingle();
                this.Udur = stream.ReadSingle();
                this.Mem = stream.ReadSingle();

                // Position is read as three floats and rotation as four in X, Y, Z, W order,
                // matching the Quaternion constructor's parameters.
                this.PlayerPos = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
                this.PlayerRot = new Quaternion(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
                this.PlayerHealth = stream.ReadSingle();
                this.PlayerIsJumping = stream.ReadBoolean();
                this.PlayerIsDragging = stream.ReadBoolean();
                this.PlayerTimereversing = stream.ReadBoolean();

                this.LevelStats = new LevelPlayStatistics(stream);

                this.EntityStats = new List<EntityDetailedStatsReport>();
                // For each header entity, in header order, the stream holds one stats block whose
                // layout depends on the entity type. The header's count and order must therefore
                // match this frame's data exactly. Type, id and initial position are copied from
                // the header entry.
                foreach (EntityDetailedStatsReport ent in observeEnts)
                {
                    EntityDetailedStatsReport entityReport = new EntityDetailedStatsReport(
                        ent.Type, ent.UniqueId,
                        ent.InitialPosition,
                        Entity.ReadObserveStats(stream, ent.Type));

                    this.EntityStats.Add(entityReport);
                }

                // Populate all stats
                this.AllStatsNames = new List<string>();
                this.AllStatsValues = new List<float>();
                this.AllStatsAutoMinY = new List<bool>();
                this.AllStatsAutoMaxY = new List<bool>();
                this.AllStatsMaxY = new List<float>();

                // Timing stats can only be zero or positive, so only their upper axis bound is
                // automatic; autoYMin keeps its default of false.
                this.AddStat("FrameTime", this.TimeSinceLastFrame, autoYMax: true);
                this.AddStat("LevelTime", this.LevelTime, autoYMax: true);
                this.AddStat("TotalTime", this.TotalTime, autoYMax: true);
                this.AddStat("Fps", this.Fps, autoYMax: true);
                this.AddStat("Ups", this.Ups, autoYMax: true);
                this.AddStat("Pps", this.Pps, autoYMax: true);
                // Udur is capped at 100 in the list, so 250 becomes 100, while the Udur field
                // keeps the raw value.
                this.AddStat("Udur", this.Udur < 100 ? this.Udur : 100, autoYMax: true);
                this.AddStat("Mem", this.Mem, autoYMax: true);

                // Position and rotation components can be negative, so both axis bounds are
                // automatic.
                this.AddStat("PlayerPos.X", this.PlayerPos.X, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerPos.Y", this.PlayerPos.Y, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerPos.Z", this.PlayerPos.Z, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerRot.X", this.PlayerRot.X, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerRot.Y", this.PlayerRot.Y, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerRot.Z", this.PlayerRot.Z, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerRot.W", this.PlayerRot.W, autoYMin: true, autoYMax: true);

                // The look direction is the Forward vector of the rotation matrix built from
                // PlayerRot.
                Matrix r = Matrix.CreateFromQuaternion(this.PlayerRot);
                this.AddStat("PlayerLook.X", r.Forward.X, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerLook.Y", r.Forward.Y, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerLook.Z", r.Forward.Z, autoYMin: true, autoYMax: true);

                // Movement is this frame's position minus the previous frame's, and the first
                // frame reports zero. From (1, 0, 0) to (4, 4, 0), the vector is (3, 4, 0) and
                // PlayerMove is 5.
                Vector3 playerMoveVec = lastFrame == null ? Vector3.Zero : this.PlayerPos - lastFrame.PlayerPos;
                this.AddStat("PlayerMove.X", playerMoveVec.X, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerMove.Y", playerMoveVec.Y, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerMove.Z", playerMoveVec.Z, autoYMin: true, autoYMax: true);
                this.AddStat("PlayerMove", playerMoveVec == Vector3.Zero ? 0 : playerMoveVec.Length(), autoYMax: true);

                this.AddStat("LevelStats.GraviShotsFired", this.LevelStats.GraviShotsFired, autoYMax: true);
                this.AddStat("LevelStats.GraviShotsAnchored", this.LevelStats.GraviShotsAnchored, autoYMax: true);
                this.AddStat("LevelStats.LevelPlayTime", this.LevelStats.LevelPlayTime, autoYMax: true);
                this.AddStat("LevelStats.TimeReverseTime", this.LevelStats.TimeReverseTime, autoYMax: true);
                this.AddStat("LevelStats.Deaths", this.LevelStats.Deaths, autoYMax: true);
                this.AddStat("LevelStats.WalkedDistance", this.LevelStats.WalkedDistance, autoYMax: true);
                this.AddStat("LevelStats.Jumps", this.LevelStats.Jumps, autoYMax: true);
                // Collection stats are recorded as their element counts.
                this.AddStat("LevelStats.CollectedBuildBlocks", this.LevelStats.CollectedBuildBlocks.Count, autoYMax: true);
                this.AddStat("LevelStats.TriggeredLavaThrowers", this.LevelStats.TriggeredLavaThrowers.Count, autoYMax: true);
                this.AddStat("LevelStats.HiddenPaintingsFound", this.LevelStats.HiddenPaintingsFound.Count, autoYMax: true);
                this.AddStat("LevelStats.CompletionNumber", this.LevelStats.CompletionNumber, autoYMax: true);

                // Shot counters are totalled across all shot entities in this frame and added as
                // three stats after the loop, so they come after every per-entity stat in the
                // lists.
                int activeShots = 0, anchoredShots = 0, movingShots = 0;
                foreach (EntityDetailedStatsReport entReport in this.EntityStats)
                {
                    // Each case casts DetailedStats to the stats class of its entity type. A
                    // mismatch throws InvalidCastException, which TryLoadReport wraps in
                    // FailedReadFrameException. Types without a case add no stats. Names combine a
                    // type prefix with the entity's unique id, such as IB-7.State.
                    switch (entReport.Type)
                    {
                        case EntityType.Info:
                            {
                                InfoBlockEntity.InfoBlockDetailedStats ibStats = ((InfoBlockEntity.InfoBlockDetailedStats)entReport.DetailedStats);
                                // Info block stats use AddStat's defaults: a fixed lower bound and
                                // an automatic upper bound. The state enum is stored as its
                                // integer value.
                                this.AddStat("IB-" + entReport.UniqueId + ".State", (int)ibStats.State);
                                this.AddStat("IB-" + entReport.UniqueId + ".CurrentInfoIndex", ibStats.CurrentInfoIndex);
                                break;
                            }
                        case EntityType.InvisibleTrigger:
                            {
                                InvisibleTriggerEntity.InvTriggerStats stats = ((InvisibleTriggerEntity.InvTriggerStats)entReport.DetailedStats);
                                // Boolean flags are stored as 0 or 1 with both axis bounds fixed.
                                this.AddStat("IT-" + entReport.UniqueId + ".Trig", stats.Triggered ? 1 : 0, false, false);
                                break;
                            }
                        case EntityType.AchievementTrigger:
                            {
                                AchievementTriggerEntity.AchTriggerStats stats = ((AchievementTriggerEntity.AchTriggerStats)entReport.DetailedStats);
                                this.AddStat("AT-" + entReport.UniqueId + ".Trig", stats.Triggered ? 1 : 0, false, false);
                                break;
                            }
                        case EntityType.MovableBlockTrigger:
                            {
                                MovableBlockTriggerEntity.MBTriggerStats stats = ((MovableBlockTriggerEntity.MBTriggerStats)entReport.DetailedStats);
                                this.AddStat("MBT-" + entReport.UniqueId + ".Trig", stats.Triggered ? 1 : 0, false, false);
                                break;
                            }
                        case EntityType.AcidTrigger:
                            {
                                AcidityTriggerEntity.AcTrigTriggerStats stats = ((AcidityTriggerEntity.AcTrigTriggerStats)entReport.DetailedStats);
                                this.AddStat("AT-" + entReport.UniqueId + ".Trig", stats.Triggered ? 1 : 0, false, false);
                                this.AddStat("AT-" + entReport.UniqueId + ".DS", stats.DisplayState, false, false);
                                break;
                            }
                        case EntityType.TemperatureTrigger:
                            {
                                TemperatureTriggerEntity.TempTrigTriggerStats stats = ((TemperatureTriggerEntity.TempTrigTriggerStats)entReport.DetailedStats);
                                this.AddStat("TT-" + entReport.UniqueId + ".Trig", stats.Triggered ? 1 : 0, false, false);
                                this.AddStat("TT-" + entReport.UniqueId + ".DS", stats.DisplayState, false, false);
                                break;
                            }
                        case EntityType.WeightTrigger:
                            {
                                WeightTriggerEntity.WtTrigTriggerStats stats = ((WeightTriggerEntity.WtTrigTriggerStats)entReport.DetailedStats);
                                this.AddStat("WT-" + entReport.UniqueId + ".Trig", stats.Triggered ? 1 : 0, false, false);
                                this.AddStat("WT-" + entReport.UniqueId + ".DS", stats.DisplayState, false, false);
                                break;
                            }
                        case EntityType.ShotFluidEntity:
                            {
                                ShotFluidEntity.ShotEntityStats stats = (ShotFluidEntity.ShotEntityStats)entReport.DetailedStats;
                                // Each flag is tested on its own, so one shot can count toward
                                // more than one of the three totals in the same frame.
                                if (stats.IsActive)
                                    activeShots++;
                                if (stats.Anchored)
                                    anchoredShots++;
                                if (stats.IsInMoveMode)
                                    movingShots++;

                                this.AddStat("SFE-" + entReport.UniqueId + ".IsActive", stats.IsActive ? 1 : 0, autoYMin: false, autoYMax: false);
                                this.AddStat("SFE-" + entReport.UniqueId + ".Anchored", stats.Anchored ? 1 : 0, autoYMin: false, autoYMax: false);
                                this.AddStat("SFE-" + entReport.UniqueId + ".IsInMoveMode", stats.IsInMoveMode ? 1 : 0, autoYMin: false, autoYMax: false);
                                this.AddStat("SFE-" + entReport.UniqueId + ".IsOnNonAccepting", stats.IsOnNonAccepting ? 1 : 0, autoYMin: false, autoYMax: false);
                                this.AddStat("SFE-" + entReport.UniqueId + ".Position.X", stats.Position.X, autoYMax: true);
                                this.AddStat("SFE-" + entReport.UniqueId + ".Position.Y", stats.Position.Y, autoYMax: true);
                                this.AddStat("SFE-" + entReport.UniqueId + ".Position.Z", stats.Position.Z, autoYMax: true);
                                this.AddStat("SFE-" + entReport.UniqueId + ".TTL", stats.TTL, autoYMax: true);
                                this.AddStat("SFE-" + entReport.UniqueId + ".Scale", stats.Scale, autoYMax: true);
                                break;
                            }
                    }
                }
                // The totals use a fixed lower bound and an automatic upper bound.
                this.AddStat("ShotFluidEntity-ActiveShots", activeShots, autoYMin: false, autoYMax: true);
                this.AddStat("ShotFluidEntity-AnchoredShots", anchoredShots, autoYMin: false, autoYMax: true);
                this.AddStat("ShotFluidEntity-MovingShots", movingShots, autoYMin: false, autoYMax: true);
            }

            /// <summary>
            /// Appends one stat to all five lists together, keeping them aligned. Every call stores
            /// a max Y of 1 regardless of the value, and names are not checked for duplicates.
            /// </summary>
            private void AddStat(string name, float value, bool autoYMin = false, bool autoYMax = true)
            {
                this.AllStatsNames.Add(name);
                this.AllStatsValues.Add(value);
                this.AllStatsAutoMinY.Add(autoYMin);
                this.AllStatsAutoMaxY.Add(autoYMax);
                this.AllStatsMaxY.Add(1f);
            }
        }

        /// <summary>
        /// Pairs an observed entity's type, id and initial position with its detailed stats. Header
        /// entries from TryLoadReport hold null stats; entries in a frame's EntityStats hold the
        /// stats read for that frame.
        /// </summary>
        public class EntityDetailedStatsReport
        {
            public readonly EntityType Type;
            public readonly short UniqueId;
            public readonly Vector3 InitialPosition;
            public readonly Entity.EntityDetailedStats DetailedStats;

            public EntityDetailedStatsReport(EntityType type, short uniqueId, Vector3 initialPosition, Entity.EntityDetailedStats detailedStats)
            {
                this.Type = type;
                this.UniqueId = uniqueId;
                this.InitialPosition = initialPosition;
                this.DetailedStats = detailedStats;
            }

            /// <summary>
            /// Formats the detailed stats as "label: value" lines, one per field, by casting to the
            /// stats class of the entity type. It therefore needs DetailedStats to be filled, as it
            /// is for a frame's EntityStats entries. Booleans print through ToString as True or
            /// False. Entity types without a case return an empty list.
            /// </summary>
            public List<string> GetStatsStrings()
            {
                List<string> strings = new List<string>();

                switch (this.Type)
                {
                    case EntityType.Info:
                        InfoBlockEntity.InfoBlockDetailedStats ibStats = ((InfoBlockEntity.InfoBlockDetailedStats)this.DetailedStats);
                        strings.Add("State: " + (int)ibStats.State);
                        strings.Add("CurrentInfoIndex: " + ibStats.CurrentInfoIndex);
                        break;
                    case EntityType.InvisibleTrigger:
                        InvisibleTriggerEntity.InvTriggerStats itStats = ((InvisibleTriggerEntity.InvTriggerStats)this.DetailedStats);
                        strings.Add("Triggered: " + itStats.Triggered);
                        break;
                    case EntityType.AchievementTrigger:
                        AchievementTriggerEntity.AchTriggerStats atStats = ((AchievementTriggerEntity.AchTriggerStats)this.DetailedStats);
                        strings.Add("Triggered: " + atStats.Triggered);
                        break;
                    case EntityType.MovableBlockTrigger:
                        MovableBlockTriggerEntity.MBTriggerStats mbStats = ((MovableBlockTriggerEntity.MBTriggerStats)this.DetailedStats);
                        strings.Add("Triggered: " + mbStats.Triggered);
                        break;
                    case EntityType.AcidTrigger:
                        AcidityTriggerEntity.AcTrigTriggerStats acStats = ((AcidityTriggerEntity.AcTrigTriggerStats)this.DetailedStats);
                        strings.Add("Triggered: " + acStats.Triggered);
                        strings.Add("DisplayState: " + acStats.DisplayState);
                        break;
                    case EntityType.TemperatureTrigger:
                        TemperatureTriggerEntity.TempTrigTriggerStats tempStats = ((TemperatureTriggerEntity.TempTrigTriggerStats)this.DetailedStats);
                        strings.Add("Triggered: " + tempStats.Triggered);
                        strings.Add("DisplayState: " + tempStats.DisplayState);
                        break;
                    case EntityType.WeightTrigger:
                        WeightTriggerEntity.WtTrigTriggerStats wtStats = ((WeightTriggerEntity.WtTrigTriggerStats)this.DetailedStats);
                        strings.Add("Triggered: " + wtStats.Triggered);
                        strings.Add("DisplayState: " + wtStats.DisplayState);
                        break;
                    // Shot entities list their four flags first, then the position components,
                    // then TTL and Scale, in the same order the frame adds them as stats.
                    case EntityType.ShotFluidEntity:
                        ShotFluidEntity.ShotEntityStats shotStats = ((ShotFluidEntity.ShotEntityStats)this.DetailedStats);
                        strings.Add("IsActive: " + shotStats.IsActive);
                        strings.Add("Anchored: " + shotStats.Anchored);
                        strings.Add("IsInMoveMode: " + shotStats.IsInMoveMode);
                        strings.Add("IsOnNonAccepting: " + shotStats.IsOnNonAccepting);
                        strings.Add("Position.X: " + shotStats.Position.X);
                        strings.Add("Position.Y: " + shotStats.Position.Y);
                        strings.Add("Position.Z: " + shotStats.Position.Z);
                        strings.Add("TTL: " + shotStats.TTL);
                        strings.Add("Scale: " + shotStats.Scale);
                        break;
                }
                return strings;
            }
        }
    }
}
