/*
 * Collects per-tester level feedback from a folder tree of tester data and turns it into one
 * summary per level. AnalyzeGameStatistics walks one subfolder per tester, parses each Level
 * folder's LevelFeedback.txt and optional Statistics.dstats, and files each result in
 * levelReports, keyed by level id and then by tester folder name.
 * GetAggregatedSortedLevelFeedbacks later reads that shared dictionary. For each level it averages
 * the ratings, computes their population standard deviation, joins the texts and merges the
 * detailed statistics, then returns the levels sorted by level pack position. Analysis has to fill
 * levelReports before aggregation, since the aggregate only sees what the dictionary holds.
 */
using System;
using System.Collections.Generic;
using ProjectFluid.Statistics;
using System.IO;
using QUARAREN.Security;
using ProjectFluid;
using QUARAREN;
using QUARAREN.IO;
using System.Windows.Forms;

using QUARAREN.GUI;

namespace ProjectFluidEditor
{
    public class GameStatisticsReport
    {
        /// <summary>
        /// Holds either one tester's feedback for one level or, after aggregation, the combined
        /// result for a level. CompareTo orders by LevelPackIndex alone, so List.Sort arranges
        /// levels in level pack order.
        /// </summary>
        public class LevelStatsReport : IComparable<LevelStatsReport>
        {
            public readonly uint LevelId;
            public string Name { get; set; }
            public uint LevelPackIndex { get; set; }
            public int PlayerCount { get; set; }
            /// <summary>
            /// Difficulty and Fun are per-tester scores of -1, 0 or 1 from the parser below; in
            /// aggregated reports they hold means.
            /// </summary>
            public LevelFeedbackStatistics Feedback { get; set; }
            /// <summary>
            /// Filled only in aggregated reports, where Difficulty and Fun hold standard deviations
            /// and Text is left unset.
            /// </summary>
            public LevelFeedbackStatistics Feedback_StdDev { get; set; }
            public DetailedStatisticsReport DStats { get; set; }

            public LevelStatsReport(uint levelId)
            {
                LevelId = levelId;
            }
            public int CompareTo(LevelStatsReport comparePart)
            {
                return this.LevelPackIndex.CompareTo(comparePart.LevelPackIndex);
            }
        }
        /// <summary>
        /// Text is the tester's comment followed by a tag with the tester folder name and both
        /// scores.
        /// </summary>
        public class LevelFeedbackStatistics
        {
            public float Difficulty { get; set; }
            public float Fun { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// The outer key is the level id parsed from the folder name and the inner key is the
        /// tester folder name, so each tester counts once per level.
        /// </summary>
        private Dictionary<uint, Dictionary<string, LevelStatsReport>> levelReports;
        public List<LevelStatsReport> GetAggregatedSortedLevelFeedbacks()
        {
            List<LevelStatsReport> feedbacks = new List<LevelStatsReport>();
            List<uint> gameLevels = EditorManager.LevelpackMgr.GetGameLevelList();
            foreach (KeyValuePair<uint, Dictionary<string, LevelStatsReport>> levelReport in levelReports)
            {
                float difficulty = 0f;
                float fun = 0f;
                string text = "";
                List<DetailedStatisticsReport> statistics = new List<DetailedStatisticsReport>();
                foreach (LevelStatsReport stat in levelReport.Value.Values)
                {
                    // First pass: sums both ratings and collects detailed statistics from the
                    // testers that have them.
                    difficulty += stat.Feedback.Difficulty;
                    fun += stat.Feedback.Fun;
                    // Each tester's text is followed by '|', so the joined text also ends with a
                    // separator.
                    text += stat.Feedback.Text + "|";
                    if (stat.DStats != null)
                        statistics.Add(stat.DStats);
                }
                // Float division, so three testers rating 1, 0 and 0 give a mean of 1/3.
                difficulty /= levelReport.Value.Count;
                fun /= levelReport.Value.Count;
                LevelStatsReport feedback = new LevelStatsReport(levelReport.Key);
                // A level that is not in the game level list gets the fixed index 999 instead of a
                // list position.
                feedback.LevelPackIndex = (uint)(gameLevels.Contains(levelReport.Key) ? gameLevels.IndexOf(levelReport.Key) : 999);
                feedback.Name = EditorManager.GetLevelDisplayName(feedback.LevelId, "Unknown");
                feedback.PlayerCount = levelReport.Value.Count;
                feedback.Feedback = new LevelFeedbackStatistics();
                feedback.Feedback.Difficulty = difficulty;
                feedback.Feedback.Fun = fun;
                feedback.Feedback.Text = text;
                feedback.Feedback_StdDev = new LevelFeedbackStatistics();
                // This second pass runs after the means are known. It sums squared deviations and
                // divides by the tester count (population deviation). For difficulties 1 and -1
                // the mean is 0, the sum is 2, and the deviation is sqrt(2/2) = 1.
                foreach (LevelStatsReport stat in levelReport.Value.Values)
                {
                    feedback.Feedback_StdDev.Difficulty += (float)Math.Pow(stat.Feedback.Difficulty - feedback.Feedback.Difficulty, 2);
                    feedback.Feedback_StdDev.Fun += (float)Math.Pow(stat.Feedback.Fun - feedback.Feedback.Fun, 2);
                }
                feedback.Feedback_StdDev.Difficulty = (float)Math.Sqrt(feedback.Feedback_StdDev.Difficulty / levelReport.Value.Count);
                feedback.Feedback_StdDev.Fun = (float)Math.Sqrt(feedback.Feedback_StdDev.Fun / levelReport.Value.Count);
                // A level with no detailed statistics from any tester keeps DStats null.
                if (statistics.Count > 0)
                    feedback.DStats = new DetailedStatisticsReport(statistics);
                feedbacks.Add(feedback);
            }
            // List.Sort is not stable, so levels sharing an index, such as several at 999, end up
            // in no defined order.
            feedbacks.Sort();
            return feedbacks;
        }

        /// <summary>
        /// Builds a report from a folder that holds one subfolder per tester, showing a progress
        /// window while it scans. Any exception stops the scan and shows an error box. The report
        /// is still returned with whatever was collected up to that point.
        /// </summary>
        public static GameStatisticsReport AnalyzeGameStatistics(string feedbackFolder)
        {
            GameStatisticsReport report = new GameStatisticsReport();
            try
            {
                DirectoryInfo statisticsFolder = new DirectoryInfo(feedbackFolder);
                QUARAREN.GUI.ProgressForm progressForm = new QUARAREN.GUI.ProgressForm("Please Wait", "", false, true);
                progressForm.UpdateProgress(0, 0);
                progressForm.Show();
                int progress = 0;
                foreach (DirectoryInfo statisticFolder in statisticsFolder.GetDirectories())
                {
                    string userName = statisticFolder.Name;
                    // Looks for TesterStats under Entropy Rising first and falls back to High
                    // Entropy. A tester with neither folder adds nothing but still advances the
                    // progress count.
                    DirectoryInfo appdata = new DirectoryInfo(statisticFolder.FullName + @"\Entropy Rising\TesterStats");
                    if (!appdata.Exists)
                        appdata = new DirectoryInfo(statisticFolder.FullName + @"\High Entropy\TesterStats");
                    if (appdata.Exists)
                    {
                        foreach (DirectoryInfo testerStats in appdata.GetDirectories())
                        {
                            if (testerStats.Name.StartsWith("Level"))
                            {
                                // Takes the text before the first '_' and drops the five-letter
                                // prefix, so "Level12_x" gives 12. A non-numeric remainder throws,
                                // which ends the whole scan through the catch below.
                                uint levelId = Convert.ToUInt32(testerStats.Name.Split('_')[0].Substring(5));
                                FileInfo levelFeedback = new FileInfo(testerStats.FullName + @"\LevelFeedback.txt");
                                if (levelFeedback.Exists)
                                {
                                    Dictionary<string, LevelStatsReport> levelFeedbacks;
                                    // The per-level dictionary is created the first time any
                                    // tester's feedback for that level is found.
                                    if (!report.levelReports.TryGetValue(levelId, out levelFeedbacks))
                                    {
                                        levelFeedbacks = new Dictionary<string, LevelStatsReport>();
                                        report.levelReports.Add(levelId, levelFeedbacks);
                                    }
                                    using (TextReader feedbackReader = new StreamReader(levelFeedback.FullName))
                                    {
                                        LevelStatsReport statistics = new LevelStatsReport(levelId);
                                        statistics.Feedback = new LevelFeedbackStatistics();
                                        // The first line is the difficulty rating and the second
                                        // the fun rating. Any other value, or a missing line
                                        // (null), leaves the score at 0, the same as MEDIUM or OK.
                                        switch (feedbackReader.ReadLine())
                                        {
                                            case "HARD":
                                                statistics.Feedback.Difficulty = 1;
                                                break;
                                            case "MEDIUM":
                                                statistics.Feedback.Difficulty = 0;
                                                break;
                                            case "EASY":
                                                statistics.Feedback.Difficulty = -1;
                                                break;
                                        }
                                        switch (feedbackReader.ReadLine())
                                        {
                                            case "GOOD":
                                                statistics.Feedback.Fun = 1;
                                                break;
                                            case "OK":
                                                statistics.Feedback.Fun = 0;
                                                break;
                                            case "FRUSTRATING":
                                                statistics.Feedback.Fun = -1;
                                                break;
                                        }
                                        string line;
                                        // Only the third line is taken as the comment; when that
                                        // line is absent, Text stays null.
                                        if ((line = feedbackReader.ReadLine()) != null)
                                        {
                                            // For example, comment "too long" from folder tester1
                                            // rated HARD and FRUSTRATING becomes "too
                                            // long(tester1,D=1,F=-1)".
                                            statistics.Feedback.Text = line + "(" + userName + ",D=" + statistics.Feedback.Difficulty + ",F=" + statistics.Feedback.Fun + ")";
                                        }

                                        FileInfo statisticsFile = new FileInfo(testerStats.FullName + @"\Statistics.dstats");
                                        if (statisticsFile.Exists)
                                        {
                                            // Detailed statistics are optional; a
                                            // DetailedStatisticsReport is attached only when the
                                            // file exists.
                                            using (StreamOperator binaryReader = FileStreamOperator.GetLoadStream(statisticsFile.FullName, EditorManager.GetLogger(), true, null))
                                            {
                                                statistics.DStats = new DetailedStatisticsReport();
                                                statistics.DStats.TryLoadReport(binaryReader, false);
                                            }
                                        }

                                        // The first feedback seen from a tester for a level is
                                        // stored whole.
                                        if (!levelFeedbacks.ContainsKey(userName))
                                            levelFeedbacks.Add(userName, statistics);
                                        else
                                        {
                                            LevelStatsReport testerFeedback = levelFeedbacks[userName];
                                            if (testerFeedback.Feedback.Difficulty != statistics.Feedback.Difficulty || testerFeedback.Feedback.Fun != statistics.Feedback.Fun)
                                            {
                                                EditorManager.GetLogger().LogInformation("Two different feedbacks for level in: " + userName + "\\" + testerStats.Name, 0);
                                            }
                                            // For a repeat entry from the same tester, only its
                                            // text is appended with '|'. Its ratings and detailed
                                            // statistics are dropped, so the first entry's scores
                                            // stand.
                                            testerFeedback.Feedback.Text += statistics.Feedback.Text + "|";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    progress++;
                    // The total for the progress bar is read again from disk at every step.
                    progressForm.UpdateProgress(progress, statisticsFolder.GetDirectories().Length);
                }
                progressForm.Close();
            }
            catch (Exception e)
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to analyze statistics: " + e.Message, MessageBoxButtons.OK);
            }
            return report;
        }
        public GameStatisticsReport()
        {
            levelReports = new Dictionary<uint, Dictionary<string, LevelStatsReport>>();
        }
        /// <summary>
        /// Starts with an empty report, like the parameterless constructor.
        /// </summary>
        public GameStatisticsReport(string statsFilePath)
        {
            levelReports = new Dictionary<uint, Dictionary<string, LevelStatsReport>>();
        }
        public void Save(string saveToFile)
        {
        }
    }
}
