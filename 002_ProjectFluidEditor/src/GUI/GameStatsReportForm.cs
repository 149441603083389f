/*
 * Fills a statistics report window from a GameStatisticsReport. The constructor stores the report,
 * builds the controls, then fills them in one pass over the aggregated level feedbacks. Each level
 * becomes one text row in the feedback list, and each level with data also adds points to the
 * diagram viewers. The levelReports list keeps the rows and their source reports in step, so
 * clicking a row can open a per-level form for the matching entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    public partial class GameStatsReportForm : Form
    {
        /// <summary>
        /// Set once in the constructor and read by UpdateStatsView.
        /// </summary>
        private GameStatisticsReport report;

        /// <summary>
        /// Filled in the same order as lbLevelFeedbacks rows, so a selected row index maps straight
        /// to its report.
        /// </summary>
        List<GameStatisticsReport.LevelStatsReport> levelReports = new List<GameStatisticsReport.LevelStatsReport>();

        public GameStatsReportForm( GameStatisticsReport report )
        {
            this.report = report;
            // Must run before UpdateStatsView, which writes into the list boxes and diagram
            // viewers this call creates.
            InitializeComponent();
            UpdateStatsView();
        }

        private void UpdateStatsView()
        {
            lbLevelFeedbacks.Items.Clear();
            lbInfos.Items.Clear();

            diagramViewDifficulty.ClearPoints();
            diagramViewFun.ClearPoints();

            int levels = 0;
            float totalTime = 0f;

            foreach (GameStatisticsReport.LevelStatsReport s in report.GetAggregatedSortedLevelFeedbacks())
            {
                // Names are cut or padded to exactly 12 characters so the tab-separated columns
                // line up; for example "Cave" becomes "Cave" followed by 8 spaces.
                string name = s.Name.Length <= 12 ? s.Name : s.Name.Substring(0, 12);
                while (name.Length < 12)
                    name += " ";

                string text = name + "\t" + s.LevelPackIndex;

                // Levels without feedback show only the padded name and pack index.
                if (s.Feedback != null)
                    text += "  \tDiff: " + s.Feedback.Difficulty.ToString("0.00") +
                            "  \tFun: " + s.Feedback.Fun.ToString("0.00") +
                            "  \t Player: " + s.PlayerCount + 
                            "  \t" + s.Feedback.Text;

                // Added for every level, with or without feedback or DStats, so its index stays
                // equal to the row index added just after.
                levelReports.Add( s );
                lbLevelFeedbacks.Items.Add( text );

                if (s.Feedback != null)
                {
                    // Each level adds three points at x = LevelPackIndex: series 0 is the mean,
                    // series 1 the mean plus half the standard deviation, and series 3 the mean
                    // minus half. For example, difficulty 0.6 with std dev 0.4 gives 0.6, 0.8 and
                    // 0.4.
                    diagramViewDifficulty.AddPoint( new PointF( s.LevelPackIndex, s.Feedback.Difficulty ), 0 );
                    diagramViewDifficulty.AddPoint( new PointF( s.LevelPackIndex, s.Feedback.Difficulty + s.Feedback_StdDev.Difficulty/2 ), 1 );
                    diagramViewDifficulty.AddPoint( new PointF( s.LevelPackIndex, s.Feedback.Difficulty - s.Feedback_StdDev.Difficulty / 2 ), 3 );
                    
                    diagramViewFun.AddPoint( new PointF( s.LevelPackIndex, s.Feedback.Fun ), 0 );
                    diagramViewFun.AddPoint( new PointF( s.LevelPackIndex, s.Feedback.Fun + s.Feedback_StdDev.Fun / 2), 1 );
                    diagramViewFun.AddPoint( new PointF( s.LevelPackIndex, s.Feedback.Fun - s.Feedback_StdDev.Fun / 2), 3 );


                }

                // Only entries with DStats count toward levels and totalTime, which feed the x
                // range and the play time summary.
                if (s.DStats != null)
                {
                    levels++;

                    totalTime += s.DStats.LevelFinishedStatistics.LevelPlayTime;

                    dvCollectedBuildBlocks.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Hack_CollectedBuildBlocksCount ), 0 );
                    dvCollectedBuildBlocks.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Hack_CollectedBuildBlocksCount + s.DStats.LevelFinishedStatistics.Hack_StdDev_CollectedBuildBlocksCount / 2 ), 1 );
                    dvCollectedBuildBlocks.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Hack_CollectedBuildBlocksCount - s.DStats.LevelFinishedStatistics.Hack_StdDev_CollectedBuildBlocksCount / 2 ), 3 );

                    dvDeaths.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Deaths ), 0 );
                    dvDeaths.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Deaths + s.DStats.LevelFinishedStatistics.Hack_StdDev_Deaths/2 ), 1 );
                    dvDeaths.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Deaths - s.DStats.LevelFinishedStatistics.Hack_StdDev_Deaths / 2 ), 3 );

                    dvGravshots.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.GraviShotsAnchored ), 0 );
                    dvGravshots.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.GraviShotsAnchored + s.DStats.LevelFinishedStatistics.Hack_StdDev_GraviShotsAnchored / 2 ), 1 );
                    dvGravshots.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.GraviShotsAnchored - s.DStats.LevelFinishedStatistics.Hack_StdDev_GraviShotsAnchored / 2 ), 3 );

                    dvHiddenPaintingsFound.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Hack_HiddenPaintingsFoundCount ), 0 );
                    dvHiddenPaintingsFound.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Hack_HiddenPaintingsFoundCount + s.DStats.LevelFinishedStatistics.Hack_StdDev_HiddenPaintingsFound / 2 ), 1 );
                    dvHiddenPaintingsFound.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.Hack_HiddenPaintingsFoundCount - s.DStats.LevelFinishedStatistics.Hack_StdDev_HiddenPaintingsFound / 2 ), 3 );

                    // Play time is divided by 60 to match the "min" unit in the summary line. The
                    // half std dev is added or subtracted before dividing, so a 150 play time with
                    // std dev 60 plots 2.5, 3.0 and 2.0.
                    dvPlayTime.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.LevelPlayTime / 60 ), 0 );
                    dvPlayTime.AddPoint( new PointF( s.LevelPackIndex, (s.DStats.LevelFinishedStatistics.LevelPlayTime + s.DStats.LevelFinishedStatistics.Hack_StdDev_LevelPlayTime / 2) / 60 ) ,1);
                    dvPlayTime.AddPoint( new PointF( s.LevelPackIndex, (s.DStats.LevelFinishedStatistics.LevelPlayTime - s.DStats.LevelFinishedStatistics.Hack_StdDev_LevelPlayTime / 2) / 60 ), 3 );

                    dvReverseRatio.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.TimeReverseRatio), 0);
                    dvReverseRatio.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.TimeReverseRatio + s.DStats.LevelFinishedStatistics.Hack_StdDev_TimeReverseRatio / 2), 1);
                    dvReverseRatio.AddPoint( new PointF( s.LevelPackIndex, s.DStats.LevelFinishedStatistics.TimeReverseRatio - s.DStats.LevelFinishedStatistics.Hack_StdDev_TimeReverseRatio / 2 ), 3 );

                }
            }

            // The x range becomes the number of levels that had DStats, not the number of rows in
            // the list.
            diagramViewDifficulty.ScaleX_Max = levels;
            diagramViewFun.ScaleX_Max = levels;
            dvCollectedBuildBlocks.ScaleX_Max = levels;
            dvDeaths.ScaleX_Max = levels;
            dvGravshots.ScaleX_Max = levels;
            dvHiddenPaintingsFound.ScaleX_Max = levels;
            dvPlayTime.ScaleX_Max = levels;
            dvReverseRatio.ScaleX_Max = levels;

            // totalTime is shown divided by 60 as minutes, and again split across levels; for
            // example 1800 over 4 levels gives "Play Time: 30 min (7.5 min per level)".
            lbInfos.Items.Add( "Play Time: " + ((totalTime / 60).ToString( "0" ) + " min (" + ((totalTime/60)/ levels).ToString("0.0") + " min per level)" ));


        }

        private void lbLevelFeedbacks_Click( object sender, EventArgs e )
        {
            // SelectedIndex is -1 when nothing is selected, and the upper check keeps the lookup
            // inside levelReports.
            if (lbLevelFeedbacks.SelectedIndex >= 0 && lbLevelFeedbacks.SelectedIndex < levelReports.Count )
            {
                GameStatisticsReport.LevelStatsReport level = levelReports[lbLevelFeedbacks.SelectedIndex];

                GameStatsLevelForm f = new GameStatsLevelForm( level );
                // ShowDialog is modal, so this window waits until the level form closes.
                f.ShowDialog();
            }
        }

        private void btClose_Click( object sender, EventArgs e )
        {
            this.Close();
        }

        private void lbLevelFeedbacks_DoubleClick( object sender, EventArgs e )
        {
        }

    }
}
