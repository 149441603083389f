/*
 * Menu, toolbar and dialog handlers for the level editor form. Most handlers check for an active
 * level, then either pass the work to EditorManager or open a dialog, keeping one instance of each
 * tool window in a field or list that its FormClosing handler clears. The stats overlay handler
 * walks the per-user beta feedback folders, reads each saved statistics report for the current
 * level index, and turns the frames into coloured, sized overlay points stored in GameManager. The
 * tile clipboard methods move tiles between the selected tile, the recent-brush list and the
 * level, asking for a display update and save after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ProjectFluid;
using QUARAREN;
using QUARAREN.IO;
using System.IO;
using Microsoft.Xna.Framework;
using QUARAREN.GUI;
using System.Drawing;

using QUARAREN.Security;
using ProjectFluid.Statistics;
using OverlayPoint = ProjectFluid.LevelStatsOverlay.OverlayPoint;
using OverlayMode = ProjectFluid.LevelStatsOverlay.OverlayMode;

using XNA = Microsoft.Xna.Framework;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// The main editor form
    /// </summary>
    public partial class EditorForm : System.Windows.Forms.Form
    {
        public void SetSuffix(string suffix)
        {
            // A null suffix leaves just the stored caption, so passing null clears any suffix
            // shown earlier.
            this.Text = oldCaption + (suffix ?? "");
        }

        // ******************************************************************
        #region Event Handlers

        private void OnNewLevel(object sender, EventArgs e) {
            EditorManager.CreateNewLevel();
        }

        private void importLevelToolStripMenuItem_Click(object sender, EventArgs e) {
            EditorManager.ImportLevel();
        }

        private void quitToolStripMenuItem_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void newLevelpackToolStripMenuItem_Click(object sender, EventArgs e) {
            EditorManager.CreateNewLevelpack(false);
        }

        private void manageLevelpackToolStripMenuItem_Click(object sender, EventArgs e) {
            // The levelpack dialog below opens whether or not this notice is shown.
            if (!EditorManager.LevelpackMgr.LevelpackLoaded || EditorManager.LevelpackMgr.LevelpackName == null) {
                MessageboxHelper.ShowEditorInfoMessage("No levelpack active", MessageBoxButtons.OK);
            }
            ManageLevelpackForm mlForm = new ManageLevelpackForm();

            mlForm.ShowDialog();
        }

        private void publishLevelpackToolStripMenuItem_Click(object sender, EventArgs e) {
            EditorManager.PublishLevelpack();
        }

        private void levelPropertiesToolStripMenuItem_Click(object sender, EventArgs e) {
            if (EditorManager.Level != null) {
                // A properties window that is still open is reused: it is moved back to 200,200
                // and focused rather than a second one being made for the same level.
                if (levelPropertiesForm != null && !levelPropertiesForm.IsDisposed) {
                    levelPropertiesForm.SetDesktopLocation(200, 200);
                    levelPropertiesForm.Select();
                }
                else {
                    // The window is bound to the level active at this moment; switching levels
                    // later does not rebind it.
                    levelPropertiesForm = new LevelPropertiesForm(EditorManager.Level);
                    levelPropertiesForm.SetDesktopLocation(200, 200);
                    levelPropertiesForm.Show();
                }
            }
            else {
                MessageboxHelper.ShowEditorMessage("No level active", MessageBoxButtons.OK);
            }
        }

        private void setSizeToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.Level == null) {
                MessageboxHelper.ShowEditorMessage("No level selected", MessageBoxButtons.OK);
                return;
            }
            // The dialog is modal, so the layer count read below already reflects any resize made
            // in it.
            SetLevelSizeForm setSize = new SetLevelSizeForm(Level);

            setSize.ShowDialog();
            // The flag is held true only while the layer controls' ranges and the current layer
            // are brought in line with the new size.
            settingLevel = true;
            // The up-down and track bar ranges top out at the highest layer index, which is one
            // less than the layer count.
            nudChangeCurrentLayer.Maximum = (decimal)(this.editedLevel.LayerCount - 1);
            tbChangeCurrentLayer.Maximum = (int)this.editedLevel.LayerCount - 1;
            // Shrinking the level can leave the current layer past the top: with 5 layers cut to
            // 3, a current layer of 4 is moved down to 2.
            if (this.Layer > (this.editedLevel.LayerCount - 1)) {
                this.Layer = (this.editedLevel.LayerCount - 1);
            }
            settingLevel = false;
            // The panel is redrawn only after the flag is lowered, so it shows the level at its
            // new size.
            this.levelEditorPanel.Refresh(true);
        }

        private void tileOperationsToolStripMenuItem_Click(object sender, EventArgs e) {
            if (this.Level == null) {
                MessageboxHelper.ShowEditorMessage("No level selected", MessageBoxButtons.OK);
                return;
            }
            TileOperationForm tof = new TileOperationForm(Level);
            // Shown modeless, so the editor stays usable while tile operations are open.
            tof.Show();
        }

        private void copyThisLayerUpToolStripMenuItem_Click(object sender, EventArgs e) {
            CopySceneUp(sender, e);
        }
        private void toolStripButton2_Click(object sender, EventArgs e) {
            levelPropertiesToolStripMenuItem_Click(sender, e);
        }
        private void copyCurrentLayerDownToolStripMenuItem_Click(object sender, EventArgs e) {
            CopySceneDown(sender, e);
        }
        private void fillToolStripMenuItem_Click(object sender, EventArgs e) {
            fillLayer(sender, e);
        }

        private void showSelectedLevelLayerToolStripMenuItem_Click(object sender, EventArgs e) {
            if (Level != null) {
                // The "Selected" view is never looked up before being created, so each click opens
                // another such window; only the "LevelAbove" and "LevelBelow" views are kept to
                // one at a time.
                LevelLayerForm form = new LevelLayerForm(Level, LevelLayerForm.LevelLayerForm_Mode.Select, Layer);
                // Every layer window removes itself from levelLayerForms on closing, so the Tag
                // searches below never return a closed form.
                form.FormClosing += new FormClosingEventHandler(LevelLayerForm_FormClosing);
                form.Tag = "Selected";
                form.SetDesktopLocation(150, 150);
                form.Show();
                levelLayerForms.Add(form);
            } else {
                MessageboxHelper.ShowEditorMessage("No level active", MessageBoxButtons.OK);
            }
        }

        private void showLevelLayerAboveToolStripMenuItem_Click(object sender, EventArgs e) {
            if (Level != null) {
                LevelLayerForm form = null;
                // Finds an open "LevelAbove" window by its Tag; the first match found ends the
                // search.
                foreach (LevelLayerForm iForm in levelLayerForms) {
                    if ((string)iForm.Tag == "LevelAbove") {
                        form = iForm;
                        break;
                    }
                }
                // An existing window is moved back to 150,150 and focused instead of opening a
                // duplicate.
                if (form != null) {
                    form.SetDesktopLocation(150, 150);
                    form.Select();
                }
                else {
                    // Built from the current layer; the Tag set below is what later lookups match
                    // on.
                    form = new LevelLayerForm(Level, LevelLayerForm.LevelLayerForm_Mode.Above, this.Layer);
                    form.FormClosing += new FormClosingEventHandler(LevelLayerForm_FormClosing);
                    form.Tag = "LevelAbove";
                    form.SetDesktopLocation(150, 150);
                    form.Show();
                    levelLayerForms.Add(form);
                }
            } else {
                MessageboxHelper.ShowEditorMessage("No level active", MessageBoxButtons.OK);
            }
        }

        private void showLevelLayerBelowToolStripMenuItem_Click(object sender, EventArgs e) {
            if (Level != null) {
                LevelLayerForm form = null;
                // Same reuse scheme as the "LevelAbove" view, keyed on the "LevelBelow" tag.
                foreach (LevelLayerForm iForm in levelLayerForms) {
                    if ((string)iForm.Tag == "LevelBelow") {
                        form = iForm;
                        break;
                    }
                }
                if (form != null) {
                    form.SetDesktopLocation(150, 150);
                    form.Select();
                }
                else {
                    form = new LevelLayerForm(Level, LevelLayerForm.LevelLayerForm_Mode.Below, this.Layer);
                    form.FormClosing += new FormClosingEventHandler(LevelLayerForm_FormClosing);
                    form.Tag = "LevelBelow";
                    form.SetDesktopLocation(150, 150);
                    form.Show();
                    levelLayerForms.Add(form);
                }
            }
            else {
                MessageboxHelper.ShowEditorMessage("No level active", MessageBoxButtons.OK);
            }
        }
        private void showTileAssistantToolStripMenuItem_Click(object sender, EventArgs e) {
            // The assistant is built once and kept in tileAssistForm until it closes, so repeated
            // clicks reuse the same window.
            if (tileAssistForm == null) {
                tileAssistForm = new TileAssistantForm(this.CurrentBrush);
                // Manual start position is needed for the Location set next to take effect when
                // the form is shown.
                tileAssistForm.StartPosition = FormStartPosition.Manual;
                tileAssistForm.Location = new System.Drawing.Point(100, 600);
                // Brush changes made in the assistant come back through OnTileAssistChange and
                // become the editor's current brush.
                tileAssistForm.OnBrushChanged += new TileAssistantForm.BrushChangedEvent(OnTileAssistChange);
                tileAssistForm.FormClosing += new FormClosingEventHandler(TileAssistForm_FormClosing);
            }
            // Show is skipped for an already visible window; Show(this) makes the editor its
            // owner.
            if (!tileAssistForm.Visible) {
                tileAssistForm.Show(this);
            }
        }

        private void showMagicPathViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same single-instance scheme as the tile assistant: kept in magicPathForm until
            // closed, placed at 300,600.
            if (magicPathForm == null)
            {
                magicPathForm = new MagicPathView();
                magicPathForm.StartPosition = FormStartPosition.Manual;
                magicPathForm.Location = new System.Drawing.Point(300, 600);
                magicPathForm.FormClosing += new FormClosingEventHandler(ShowMagicpathForm_FormClosing);
            }
            if (!magicPathForm.Visible)
            {
                magicPathForm.Show(this);
            }
        }

        private void TileAssistForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Detaches the assistant's OnTileSet from EditorManager.OnTileSetEvent before dropping
            // the field, so the closed window no longer receives tile-set events and the next menu
            // click builds a fresh one.
            EditorManager.OnTileSetEvent -= tileAssistForm.OnTileSet;
            tileAssistForm = null;
        }

        private void ShowMagicpathForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing the field makes the next menu click build a new view rather than show the
            // closed one.
            magicPathForm = null;
        }

        private void LevelLayerForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Keeps levelLayerForms limited to open windows.
            levelLayerForms.Remove((LevelLayerForm)sender);
        }

        private void sceneSoundMenuItem_TextChanged(object sender, EventArgs e) {
            ToolStripTextBox tb = sender as ToolStripTextBox;
            if (tb != null) {
                try {

                    // Every keystroke tries to parse the box; empty or partly typed text that is
                    // not a number throws and lands in the catch below.
                    EditorManager.SceneSoundVolume = Convert.ToSingle(tb.Text);
                } catch (Exception ex) {
                    MessageboxHelper.ShowEditorErrorMessage("Unable to set SceneSoundVolume: " + ex.Message, System.Windows.Forms.MessageBoxButtons.OK);
                    // On failure the box is put back to the volume currently held by
                    // EditorManager, which raises this handler again with text that parses.
                    tb.Text = EditorManager.SceneSoundVolume.ToString();
                }
            }
        }

        private void quickstartTrackingToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void startConfigureTrackingToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void stopTrackingToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void showTracksToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void cutTracksToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void quickstartPathTrackingToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void startConfigTrackingToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void stopTrackingToolStripMenuItem1_Click(object sender, EventArgs e) {

        }

        private void playCamPathToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void toolStripComboBox_LoggingLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo box position is used directly as the logger's detail level, so the order
            // of its items sets the mapping.
            EditorManager.GetLogger().Detailedness = this.toolStripComboBox_LoggingLevel.SelectedIndex;

            // The confirmation is logged after the change, so it is written under the new detail
            // level.
            EditorManager.GetLogger().LogInformation("Set LoggerDetailedness: " + EditorManager.GetLogger().Detailedness.ToString());
        }

        private void logStackTraceToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the menu item's check state into the logger's stack-trace option and logs
            // the new value.
            EditorManager.GetLogger().StackLogging = this.logStackTraceToolStripMenuItem.Checked;

            EditorManager.GetLogger().LogInformation("Set StackLogging: " + EditorManager.GetLogger().StackLogging.ToString());
        }

        private void generateLevelFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks first for the number of levels and then for a name; cancelling either dialog
            // creates nothing.
            QUARAREN.GUI.EnterNumberForm enumNumbers = new QUARAREN.GUI.EnterNumberForm(0, 1, 100, "Anzahl der Levels");
            if (enumNumbers.ShowDialog() == DialogResult.OK)
            {
                QUARAREN.GUI.EnterTextForm enumTxt = new QUARAREN.GUI.EnterTextForm("Editor", "Levelname");
                if (enumTxt.ShowDialog() == DialogResult.OK)
                {
                    // The loop runs as many times as the entered count, building one level per
                    // pass.
                    for (uint i = 0; i < enumNumbers.EnteredValue; i++)
                    {
                        // Each pass builds a level at one above EditorManager.HighestLevelIndex as
                        // read at that moment, using the entered name; the created object is not
                        // kept here.
                        EditorLevel testLevel = new EditorLevel((EditorManager.HighestLevelIndex) + 1, this, false, null, enumTxt.EnteredText, true);
                    }
                }
            }
        }

        private void exportAllGameLevelsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // One target per configured export directory, each pointing at that directory's
            // LevelPacks folder for the active levelpack name.
            string[] asExportDirectories = new string[EditorManager.ExportDirectories.Length];
            for (int i = 0; i < asExportDirectories.Length; i++)
            {
                asExportDirectories[i] = EditorManager.ExportDirectories[i] + "\\LevelPacks\\" + EditorManager.LevelpackMgr.LevelpackName;
            }
            // Success is only reported when ExportLevelpack returns true; a false result ends the
            // handler without any message from here.
            if (EditorManager.ExportLevelpack(asExportDirectories))
            {
                MessageboxHelper.ShowEditorInfoMessage("All game levels successfully exported", System.Windows.Forms.MessageBoxButtons.OK);
            }
        }

        private void achievementFinderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The finder dialog supplies a level-name filter and a trigger filter; the search runs
            // only if it is confirmed with OK.
            AchievementFinderForm form = new AchievementFinderForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                ProgressForm prog = new ProgressForm("Editor", "Finding Achievement Triggers", false, true);
                prog.Show();
                try
                {
                    // Every level file is listed up front so the progress bar knows the total.
                    FileInfo[] fiFiles = EditorManager.GetAllLevelFiles().ToArray();
                    prog.UpdateProgress(0, fiFiles.Length);
                    for (int i = 0; i < fiFiles.Length; i++)
                    {
                        FileInfo fiFile = fiFiles[i];
                        // Only .bin files are loaded; others are skipped but still advance the
                        // progress bar.
                        if (fiFile.Extension == ".bin")
                        {
                            try
                            {
                                // The level index is the file name minus its four-character ".bin"
                                // extension: "37.bin" gives "37", parsed to 37. A name that is not
                                // a number throws and is logged by the catch below.
                                EditorLevel lLoadLevel = new EditorLevel(Convert.ToUInt32(fiFile.Name.Substring(0, fiFile.Name.Length - 4)), this, false);
                                // An empty filter or "*" matches every level; otherwise the filter
                                // text must appear, case-sensitively, in either the display name
                                // or the internal name.
                                if (string.IsNullOrEmpty(form.LevelNameFilter)
                                    || form.LevelNameFilter == "*"
                                    || lLoadLevel.Name.Contains(form.LevelNameFilter)
                                    || lLoadLevel.InternalName.Contains(form.LevelNameFilter))
                                {
                                    foreach (KeyValuePair<string, Integer3> iAchievementTrigger in lLoadLevel.GetAchievementTriggers())
                                    {
                                        // The trigger filter follows the same rule: empty or "*"
                                        // matches all, otherwise the key must contain the text.
                                        if (string.IsNullOrEmpty(form.AchTriggerFilter)
                                            || form.AchTriggerFilter == "*"
                                            || iAchievementTrigger.Key.Contains(form.AchTriggerFilter))
                                        {
                                            // Every matching trigger gets its own modal message,
                                            // so the search pauses until each one is acknowledged.
                                            MessageboxHelper.ShowEditorMessage("Achievement Trigger in level " + lLoadLevel.Index + "("+lLoadLevel.Name+"/"+ lLoadLevel.InternalName + "):\r\n\""+ iAchievementTrigger.Key+"\" at "+iAchievementTrigger.Value, System.Windows.Forms.MessageBoxButtons.OK);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A level that fails to load or scan is logged and skipped; the
                                // search goes on with the next file.
                                EditorManager.GetLogger().LogError(this.ToString(), "ExportAll", "Unable to export level \"" + fiFile.Name + "\": " + ex.Message);
                            }
                        }
                        prog.UpdateProgress(i, fiFiles.Length);
                    }
                    MessageboxHelper.ShowEditorMessage("Search finished", System.Windows.Forms.MessageBoxButtons.OK);
                }
                finally
                {
                    // The progress window is closed even if listing the files throws.
                    prog.Close();
                } 
            }
        }

        private void detailedStatsViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void analyzeStatsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private bool TryAnalyzeStats()
        {
            // Analysis runs only when the beta feedback folder exists; otherwise an error is shown
            // and false is returned.
            if (Directory.Exists(EditorManager.GetBetaFeedbackPath()))
            {
                // The report is cached in gameStatsReport, so later calls to show stats reuse it
                // without reading the folder again.
                this.gameStatsReport = GameStatisticsReport.AnalyzeGameStatistics(EditorManager.GetBetaFeedbackPath());

                // A null result from the analysis counts as failure.
                return (this.gameStatsReport != null);
            }
            MessageboxHelper.ShowEditorErrorMessage("Cannot find Feedback folder", System.Windows.Forms.MessageBoxButtons.OK);
            return false;
        }

        private void showStatsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Short-circuit order matters: the folder is only analysed when no report is cached
            // yet.
            if (this.gameStatsReport != null || TryAnalyzeStats())
            {
                GameStatsReportForm form = new GameStatsReportForm(this.gameStatsReport);
                form.ShowDialog();
            }
            else
            {
                MessageboxHelper.ShowEditorErrorMessage("Cannot show stats: Unable to analyze stats", System.Windows.Forms.MessageBoxButtons.OK);
            }
        }

        private void levelStatsOverlayToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // Each overlay menu item shares this handler; its Tag string picks the overlay mode.
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem tsMenuItem = sender as ToolStripMenuItem;
                LevelStatsOverlay.OverlayMode overlayMode;
                // A Tag not listed here returns at once, leaving the overlays and the scene
                // untouched.
                switch ((string)tsMenuItem.Tag)
                {
                    case "pos":
                        overlayMode = LevelStatsOverlay.OverlayMode.Position;
                        break;
                    case "fps":
                        overlayMode = LevelStatsOverlay.OverlayMode.FPS;
                        break;
                    case "deaths":
                        overlayMode = LevelStatsOverlay.OverlayMode.Deaths;
                        break;
                    case "fired":
                        overlayMode = LevelStatsOverlay.OverlayMode.ShotsFired;
                        break;
                    case "anchored":
                        overlayMode = LevelStatsOverlay.OverlayMode.ShotsAnchored;
                        break;
                    case "reverse":
                        overlayMode = LevelStatsOverlay.OverlayMode.TimeReverse;
                        break;
                    case "bblocks":
                        overlayMode = LevelStatsOverlay.OverlayMode.BuildblocksCollect;
                        break;
                    case "thrower":
                        overlayMode = LevelStatsOverlay.OverlayMode.LavaThrows;
                        break;
                    default:
                        return;
                }
                // Any existing overlay for this mode is dropped first, so unchecking removes it
                // and checking replaces it, and the Add further down never meets an entry for this
                // mode.
                if (GameManager.ActiveLeveStatsOverlays.ContainsKey(overlayMode))
                {
                    GameManager.ActiveLeveStatsOverlays.Remove(overlayMode);
                }

                // Only a checked item rebuilds the overlay; an unchecked one stops after the
                // removal above and the scene reset.
                if (tsMenuItem.Checked)
                {
                    // add and load overlay
                    try
                    {
                        List<OverlayPoint> overlayPoints = new List<OverlayPoint>();

                        // Each subfolder of the beta feedback folder is one tester's data.
                        DirectoryInfo diBFeedback = new DirectoryInfo(EditorManager.GetBetaFeedbackPath());
                        ProgressForm prog = new ProgressForm("Please Wait", "", false, true);
                        // The bar starts at 0 of 0 because the folder count is not known until the
                        // loop starts.
                        prog.UpdateProgress(0, 0);
                        prog.Show();
                        int iUniqueStatsAnalyzed = 0;
                        foreach (DirectoryInfo diUserFolder in diBFeedback.GetDirectories())
                        {
                            string sUserFolder = diUserFolder.Name;
                            // Looks for the tester stats under the first game folder name and
                            // falls back to the second when it is missing.
                            DirectoryInfo diTesterStatsFolder = new DirectoryInfo(diUserFolder.FullName + @"\Entropy Rising\TesterStats");
                            if (!diTesterStatsFolder.Exists)
                            {
                                diTesterStatsFolder = new DirectoryInfo(diUserFolder.FullName + @"\High Entropy\TesterStats");
                            }
                            if (diTesterStatsFolder.Exists)
                            {
                                foreach (DirectoryInfo diLevelStatsFolder in diTesterStatsFolder.GetDirectories())
                                {
                                    // Only folders whose names start with "Level" are parsed;
                                    // others are ignored.
                                    if (diLevelStatsFolder.Name.StartsWith("Level"))
                                    {
                                        // The level id is the text after "Level" up to the first
                                        // underscore: "Level12_run3" splits to "Level12", and
                                        // Substring(5) leaves "12". A folder whose id is not a
                                        // number throws and ends the whole analysis in the catch
                                        // below.
                                        uint iLevelId = Convert.ToUInt32(diLevelStatsFolder.Name.Split('_')[0].Substring(5));
                                        // Only reports recorded for the level now open in the
                                        // editor are used.
                                        if (iLevelId == EditorManager.LevelIndex)
                                        {
                                            FileInfo fiStats = new FileInfo(diLevelStatsFolder.FullName + @"\Statistics.dstats");
                                            if (fiStats.Exists)
                                            {
                                                // The stream is disposed after each report, before
                                                // the next folder is read.
                                                using (StreamOperator seFile = FileStreamOperator.GetLoadStream(fiStats.FullName, EditorManager.GetLogger(), true, null))
                                                {
                                                    DetailedStatisticsReport dsrReport = new DetailedStatisticsReport();
                                                    dsrReport.TryLoadReport(seFile, true);

                                                    // Seeding from the report's start time gives every
                                                    // report its own colour, and the same colour each
                                                    // time it is loaded; the ticks are cut down to an
                                                    // int to serve as the seed.
                                                    Random rRandom = new Random((int)dsrReport.LevelStartDate.Ticks);
                                                    // Random red, green and blue with full alpha mark
                                                    // all points from one report.
                                                    Vector4 vRandomColor = new Vector4((float)rRandom.NextDouble(), (float)rRandom.NextDouble(), (float)rRandom.NextDouble(), 1);

                                                    // The FPS reference is only worked out for the FPS
                                                    // mode; other modes leave it at 0 and never use it.
                                                    float fTargetFps = 0;
                                                    if (overlayMode == OverlayMode.FPS)
                                                    {
                                                        foreach (DetailedStatisticsReport.DetailedStatisticsReportFrame iFrame in dsrReport.StatsFrames)
                                                        {
                                                            fTargetFps += iFrame.Fps;
                                                        }
                                                        // The sum over count times two makes the reference
                                                        // half the mean frame rate: frames averaging 60 fps
                                                        // give a reference of 30.
                                                        fTargetFps = fTargetFps / (dsrReport.StatsFrames.Count * 2);
                                                    }

                                                    // add all frames to level overlay
                                                    DetailedStatisticsReport.DetailedStatisticsReportFrame dpPreviousFrame = null;
                                                    foreach (DetailedStatisticsReport.DetailedStatisticsReportFrame dpFrame in dsrReport.StatsFrames)
                                                    {
                                                        Vector3 v3PlayerPos = dpFrame.PlayerPos;
                                                        // The facing direction is XNA's forward vector
                                                        // (0,0,-1) turned by the player's rotation
                                                        // quaternion.
                                                        Vector3 v3PlayerDirection = Vector3.TransformNormal(Vector3.Forward, Matrix.CreateFromQuaternion(dpFrame.PlayerRot));

                                                        switch (overlayMode)
                                                        {
                                                            case LevelStatsOverlay.OverlayMode.Position:
                                                                // Position mode adds every frame at size 1 in the
                                                                // report's colour, tracing the player's route.
                                                                overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 1));
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.FPS:
                                                                // Colour runs from red through blue to green against
                                                                // the reference: with a reference of 30, 15 fps
                                                                // gives red 0.5 and blue 0.5; 45 fps gives green 0.5
                                                                // and blue 0.5; 60 fps and above gives pure green.
                                                                Vector4 vFpsColor = new Vector4(
                                                                    dpFrame.Fps < fTargetFps ? 1 - (dpFrame.Fps / fTargetFps) : 0,
                                                                    dpFrame.Fps < fTargetFps ? 0 : dpFrame.Fps < (fTargetFps * 2) ? (dpFrame.Fps - fTargetFps) / fTargetFps : 1,
                                                                    dpFrame.Fps < fTargetFps ? (dpFrame.Fps / fTargetFps) : dpFrame.Fps < (fTargetFps * 2) ? 1 - (dpFrame.Fps - fTargetFps) / fTargetFps : 0,
                                                                    1);
                                                                // Slow frames are drawn larger: the scale falls from
                                                                // 1.2 at 0 fps to 0 at 1.8 times the reference. With
                                                                // a reference of 30 the cut-off is 54, so 27 fps
                                                                // gives 1.2 - 0.5 = 0.7 and a size of 1 + 3 × 0.7 =
                                                                // 3.1, while 54 fps and above stay at size 1.
                                                                float fFpsOverlayScale = dpFrame.Fps < (fTargetFps * 1.8f) ? 1.2f - (dpFrame.Fps / (fTargetFps * 1.8f)) : 0;

                                                                overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vFpsColor, 1 + (3 * fFpsOverlayScale)));
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.Deaths:
                                                                // The stats counters are running totals, so a rise
                                                                // since the previous frame marks a death in this
                                                                // frame; such events are drawn at size 9.
                                                                if (dpPreviousFrame != null && dpFrame.LevelStats.Deaths > dpPreviousFrame.LevelStats.Deaths)
                                                                {
                                                                    overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 3 * 3));
                                                                }
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.ShotsFired:
                                                                // A rise in the fired-shot total marks a shot fired
                                                                // in this frame.
                                                                if (dpPreviousFrame != null && dpFrame.LevelStats.GraviShotsFired > dpPreviousFrame.LevelStats.GraviShotsFired)
                                                                {
                                                                    overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 3 * 3));
                                                                }
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.ShotsAnchored:
                                                            // A rise in the anchored-shot total marks an
                                                            // anchoring in this frame.
                                                            if (dpPreviousFrame != null && dpFrame.LevelStats.GraviShotsAnchored > dpPreviousFrame.LevelStats.GraviShotsAnchored) {
                                                                    overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 3 * 3));
                                                                }
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.TimeReverse:
                                                            // Frames where the reverse-time total grows are
                                                            // marked at the smaller size 3.5, so continuous
                                                            // reversing shows as a trail.
                                                            if (dpPreviousFrame != null && dpFrame.LevelStats.TimeReverseTime > dpPreviousFrame.LevelStats.TimeReverseTime) {
                                                                    overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 3.5f * 1));
                                                                }
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.BuildblocksCollect:
                                                            // A larger collected build-block list than in the
                                                            // previous frame marks a collection here.
                                                            if (dpPreviousFrame != null && dpFrame.LevelStats.CollectedBuildBlocks.Count > dpPreviousFrame.LevelStats.CollectedBuildBlocks.Count) {
                                                                    overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 3 * 3));
                                                                }
                                                                break;
                                                            case LevelStatsOverlay.OverlayMode.LavaThrows:
                                                            // A larger triggered lava-thrower list than in the
                                                            // previous frame marks a new trigger here.
                                                            if (dpPreviousFrame != null && dpFrame.LevelStats.TriggeredLavaThrowers.Count > dpPreviousFrame.LevelStats.TriggeredLavaThrowers.Count) {
                                                                    overlayPoints.Add(new OverlayPoint(v3PlayerPos, v3PlayerDirection, vRandomColor, 3 * 3));
                                                                }
                                                                break;
                                                            default:
                                                                return;
                                                        }
                                                        // Stored after the switch so the next frame compares
                                                        // against this one.
                                                        dpPreviousFrame = dpFrame;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Counts every tester folder, with or without stats, against the total
                            // that is read again from disk on each pass.
                            iUniqueStatsAnalyzed++;
                            prog.UpdateProgress(iUniqueStatsAnalyzed, diBFeedback.GetDirectories().Length);
                        }
                        
                        // The overlay is registered for the current level index even when no
                        // points were collected.
                        GameManager.ActiveLeveStatsOverlays.Add(overlayMode, new LevelStatsOverlay(EditorManager.LevelIndex, overlayPoints));

                        prog.Close();
                    }
                    catch (Exception ex)
                    {
                        // Any failure while walking the folders or reading a report aborts the
                        // whole build and no overlay is added for this mode.
                        MessageboxHelper.ShowEditorErrorMessage("Failed to analyze statistics: " + ex.Message, MessageBoxButtons.OK);
                    }
                }

                // reset scene if loaded
                if (GameManager.Scene != null)
                {
                    // The scene is reset only when one is loaded, after an overlay is switched
                    // either on or off.
                    GameManager.Scene.ResetSceneNow();
                }
            }
        }



        // ******************************************************************
        #region Export_SpecialLevels

        private void exportTitleMenuCreditsToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                // The three special levels are read from the LevelsSpecial folder under the level
                // data path and written to the LevelsSpecial folder of each export directory.
                List<string> lFileNames = new List<string>();
                lFileNames.Add("Credits.bin");
                lFileNames.Add("Menu.bin");
                lFileNames.Add("Title.bin");
                string[] asExportDirectories = new string[EditorManager.ExportDirectories.Length];
                for (int i = 0; i < asExportDirectories.Length; i++) {
                    asExportDirectories[i] = EditorManager.ExportDirectories[i] + "\\LevelsSpecial";
                }
                // Indices count down from 65536 in list order: Credits gets 65536, Menu 65535,
                // Title 65534.
                uint lLevelIndex = 1024 * 64;
                foreach (string fileName in lFileNames) {
                    try {
                        string file = EditorManager.GetLevelDataPath() + "\\LevelsSpecial\\" + fileName;
                        // Each file is loaded into an EditorLevel with the next index from the
                        // countdown.
                        EditorLevel level = new EditorLevel(lLevelIndex, this, false, file, null, true);
                        // The level is validated first, then exported to every target, then
                        // reverted to the file it came from.
                        level.ValidateLevelShowErrors(true);
                        level.Export(asExportDirectories, false);
                        level.Revert(false, file);
                    } catch (Exception ex) {
                        EditorManager.GetLogger().LogError(this.ToString(), "ExportSpecialLevels", "Unable to export special level \"" + fileName + "\": " + ex.Message);
                    }
                    // The index moves down after every file, failed or not, so each name keeps its
                    // position in the countdown.
                    lLevelIndex--;
                }
                EditorManager.GetLogger().LogInformation("All special levels exported");
                // This message appears even when some levels failed; those failures are only in
                // the log.
                MessageboxHelper.ShowEditorInfoMessage("All special levels exported", MessageBoxButtons.OK);
            } catch (Exception ex) {
                // Only errors outside the per-file loop, such as building the target paths, reach
                // this handler.
                MessageboxHelper.ShowEditorErrorMessage("Error at ExportSpecialLevels: " + ex.Message, MessageBoxButtons.OK);
                EditorManager.GetLogger().LogException(this.ToString(), "ExportSpecialLevels", ex);
            }
        }

        #endregion
        // end of Export_SpecialLevels
        // ******************************************************************


        private void hotkeysToolStripMenuItem_Click(object sender, EventArgs e) {
            HotkeysForm hForm = new HotkeysForm();

            hForm.ShowDialog();
        }


        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
            AboutForm aForm = new AboutForm();
            aForm.ShowDialog();
        }


        // ******************************************************************
        #region Undo/Redo

        public void Set_UndoPossible() {
            // Enabled and disabled from the level's undo bookkeeping, these four setters only flip
            // the toolbar buttons.
            this.toolBar_Undo.Enabled = true;
        }

        public void Set_UndoImpossible() {
            this.toolBar_Undo.Enabled = false;
        }

        public void Set_RedoPossible() {
            this.toolBar_Redo.Enabled = true;
        }

        public void Set_RedoImpossible() {
            this.toolBar_Redo.Enabled = false;
        }

        private void toolBar_Undo_Click(object sender, EventArgs e) {
            // Both toolbar buttons act on the active level and assume one is loaded.
            Level.Undo();
        }

        private void toolBar_Redo_Click(object sender, EventArgs e) {
            Level.Redo();
        }

        private void revertToolStripMenuItem_Click(object sender, EventArgs e) {
            // Reverting discards all unsaved edits, so it runs only after a Yes answer.
            if (MessageboxHelper.ShowEditorWarnMessage("Do you really want to revert the level to the loaded state?", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                Level.Revert(true);
            }
        }



        // end of Undo/Redo
        #endregion
        
        
        // ******************************************************************
        #region copy/cut/delete/paste

        /// <summary>
        /// Set the selected tile as the current brush
        /// </summary>
        private void setCloneTile(object sender, EventArgs e) {
            // Cloning is blocked in zone display, where no tile brush applies.
            if (this.CurrentEditorMode != EditorMode.ZoneDisplay) {
                CopySelectedTile();
            }
        }

        public void CopySelectedTile()
        {
            // Nothing happens without a selected tile or outside the tile-type and tile-texture
            // modes.
            if (LastSelectedTile == null || (CurrentEditorMode != EditorMode.TileType && CurrentEditorMode != EditorMode.TileTexture)) {
                return;
            }
            if (CurrentEditorMode == EditorMode.TileType)
            {
                this.ResetBrushHeight();
                // In tile-type mode the whole selected tile is cloned and becomes the newest entry
                // in the recent-brush list.
                this.lastBrushTile = ProjectFluid.Tile.Clone(LastSelectedTile, false);
                this.listBox_RecentBrushes.Items.Insert(0, new EditorBrush(EditorMode.TileType, CurrentBrush.BrushType, this.lastBrushTile));
                // Cleared first, as a list box that keeps index 0 selected across the insert
                // would raise no change for the new brush.
                this.listBox_RecentBrushes.ClearSelected();
                this.listBox_RecentBrushes.SelectedIndex = 0;
            }
            else if (CurrentEditorMode == EditorMode.TileTexture)
            {
                // In texture mode only solid blocks that do not accept shots give a brush; their
                // texture name is looked up from the block's texture index. Any other tile returns
                // before the palette selections are touched.
                if (LastSelectedTile.Type == TileType.SolidBlock && !(LastSelectedTile as SolidBlockTile).AcceptShot)
                {
                    this.ResetBrushHeight();
                    // The recent brush carries only the texture name, not the tile itself.
                    string sBrushTexture = ProjectFluid.BlockTextureLibrary.GetBlockColorMap_Name((LastSelectedTile as SolidBlockTile).TextureIndex);
                    this.listBox_RecentBrushes.Items.Insert(0, new EditorBrush(EditorMode.TileTexture, CurrentBrush.BrushType, sBrushTexture));
                    this.listBox_RecentBrushes.ClearSelected();
                    this.listBox_RecentBrushes.SelectedIndex = 0;
                }
                else
                {
                    return;
                }
            }

            // reset selection
            this._settingBrush = true;
            this._tabCtrl_EditType_isSetting = true;
            this.listBox_TypePalette.SelectedItem = null;
            this.listBox_TexturePalette.SelectedItem = null;
            this._tabCtrl_EditType_isSetting = false;
            this._settingBrush = false;
        }

        public void CutSelectedTile() {
            // When the mode is neither tile type nor tile texture the copy returns early, but the
            // delete below still removes the tile.
            if (this.CurrentEditorMode != EditorMode.ZoneDisplay) {
                this.CopySelectedTile();
                this.DeleteSelectedTile();
                this.LastSelectedTile = null;
            }
        }


        /// <summary>
        /// Delete the selected tile.
        /// </summary>
        public void DeleteSelectedTile() {
            if (this.CurrentEditorMode != EditorMode.ZoneDisplay) {
                if (this.LastSelectedTile != null) {
                    // The tile is removed by the selected tile's coordinates; the returned tile is
                    // the one flagged for redraw below.
                    ProjectFluid.Tile deletedTile = Level.DeleteTile(LastSelectedTile.X, LastSelectedTile.Y, LastSelectedTile.Z);
                    LastSelectedTile = null;
                    // The selection is dropped before the display update is requested, so the
                    // removed tile is not left selected.
                    Level.RequestUpdateLevelDisplayAndSave();
                    deletedTile.EnforceRedraw = true;
                    EditorManager.RefreshLevelGrid(false);
                }
            }
        }
        /// <summary>
        /// Paste the tile that was set using the copy operation.
        /// </summary>
        public void PasteTile() {
            if (this.CurrentEditorMode != EditorMode.ZoneDisplay) {
                if (this.LastSelectedTile != null) {
                    // The current brush is applied at the selected tile and the result is written
                    // into the level.
                    Level.SetTile(EditorManager.ApplyBrush(LastSelectedTile));
                    // The redraw flag is set on the previously selected tile object before the
                    // selection is cleared.
                    LastSelectedTile.EnforceRedraw = true;
                    LastSelectedTile = null;
                    Level.RequestUpdateLevelDisplayAndSave();
                    EditorManager.RefreshLevelGrid(false);
                }
            }
        }


        // end of copy/cut/delete/paste
        #endregion

        private void OnTileAssistChange(EditorBrush changedBrush) {
            // Called from the tile assistant; the brush preview is repainted at once to show the
            // new brush.
            this.CurrentBrush = changedBrush;
            this.pBBrushPreview.Refresh();
        }

        private void CopySceneUp(object sender, EventArgs e) {
            // Copying up from the top layer grows the level by one layer in CopyThisLayerToLayer.
            CopyThisLayerToLayer(Layer, Layer + 1);
        }

        private void CopyThisLayerToLayer(uint source, uint dest) {
            EditorLevel level = this.Level;
            if (level == null || dest < 0) {
                // no level or no valid destination layer
                return;
            }
            // grow the level if the destination layer does not exist yet
            if (dest >= level.LayerCount) {
                // With 4 layers, copying up from layer 3 asks for 5.
                level.LayerCount = dest + 1;
                // the resize was answered No or is at its limit: nothing is copied
                if (dest >= level.LayerCount) return;
            }
            
            // Every cell of the level's width by depth is copied, so the destination layer is
            // overwritten entirely.
            for (uint x = 0; x < level.Width; x++) {
                for (uint z = 0; z < level.Depth; z++) {
                    // The clone flag is set when EditorManager.CheckIfTileIDsUnique reports false
                    // for the source tile.
                    level.SetTile(x, dest, z, ProjectFluid.Tile.Clone(level.GetTile(x, source, z), !EditorManager.CheckIfTileIDsUnique(level.GetTile(x, source, z))));
                }
            }

            Level.RequestUpdateLevelDisplayAndSave();
            // The grid is rebuilt after the whole layer is copied, not per tile.
            RepopulateLevelGrid_Reset();
        }

        private void CopySceneDown(object sender, EventArgs e) {
            // Layer is unsigned, so at layer 0 the subtraction would wrap to uint.MaxValue; the
            // guard stops copying down from the bottom layer.
            if (Layer > 0) {
                CopyThisLayerToLayer(Layer, Layer - 1);
            }
        }

        private void fillLayer(object sender, EventArgs e) {
            // Fills only the current layer; every cell is replaced with the current brush applied
            // at that position.
            EditorLevel level = this.editedLevel;
            if (level == null) {
                // no level to fill
                return;
            }

            for (uint x = 0; x < level.Width; x++) {
                for (uint z = 0; z < level.Depth; z++) {
                    // The null fourth argument to ApplyBrush gives it no existing tile to base the
                    // result on.
                    level.SetTile(x, Layer, z, EditorManager.ApplyBrush(x, Layer, z, null));
                }
            }

            Level.RequestUpdateLevelDisplayAndSave();
            // The display update and grid rebuild happen once, after all cells are set.
            RepopulateLevelGrid_Reset();
        }
        #endregion
    }
}
