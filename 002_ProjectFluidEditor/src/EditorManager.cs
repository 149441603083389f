/*
 * Acts as the static hub of the level editor. StartEditor reads saved settings from EditorData.bin
 * in the application-data folder, makes sure the level folders exist, selects a levelpack and
 * loads its recent-level list, converts the constants file, and then prepares the game engine and
 * shows the forms. After startup, the host loop calls UpdateScene, DisplayScene and
 * HandleKeyboardInput, and most getters and forwarders read straight from the EditorForm stored by
 * StartEditor, so they need that call first. Settings changes, pack switches and level changes
 * write back through SaveEditorData. ExportLevelpack and PublishLevelpack pack the current pack
 * into folders and can upload it as a Steam workshop item.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using MXInput = Microsoft.Xna.Framework.Input;
using System.IO;
using System.Diagnostics;
using Steamworks;
using QUARAREN;
using QUARAREN.Security;
using QUARAREN.IO;
using ProjectFluid;
using ProjectFluidEditor.GUI;
using ProjectFluidEditor.Steam;

namespace ProjectFluidEditor
{
    public static class EditorManager
    {
        #region VersionLoader

        /// <summary>
        /// This value is written first into EditorData.bin and into every LevelPackData file.
        /// StartEditor reads the rest of EditorData.bin only when the stored number is at least
        /// this value, so raising it makes older settings files be refused with a message.
        /// LoadLevelPackData reads the number but does not compare it.
        /// </summary>
        private const int EditorDataFileVersion = 5;
        /// <summary>
        /// Written as the first int of GameConstants.bin by CreateConfigFiles, before the converted
        /// constants.
        /// </summary>
        private const int ConfigFileVersion = 1;

        /// <summary>
        /// Starts as an empty three-dimensional array rather than null.
        /// </summary>
        public static Tile[, ,] TileClipboard = new Tile[0, 0, 0];
        /// <summary>
        /// Holds marked level-zone positions with Y always set to 0. AddMarker checks Contains
        /// before adding, so each position is added at most once, and every lookup is a linear
        /// search of the list.
        /// </summary>
        private static readonly List<Integer3> markers = new List<Integer3>();
        /// <summary>
        /// Stays empty until StartEditor stores the root passed to it. GetBetaFeedbackPath builds
        /// on this value.
        /// </summary>
        private static string editorRootPath = "";

        /// <summary>
        /// Saves all editor configuration data to disk
        /// </summary>
        private static void SaveEditorData()
        {
            // Nothing is written before a level data path is known. StartEditor calls this right
            // after it assigns the default path, so on a first run the file is created at that
            // point.
            if(LevelDataPath == null)
                return;

            try {
                // The write order (version, level path, pack name, display delay, quality, volume)
                // must match the reads in StartEditor exactly. A new field needs a matching read
                // there and an increase of EditorDataFileVersion.
                StreamOperator eDataStream = FileStreamOperator.GetSaveStream(EditorAppData + "\\EditorData.bin",
                    logger, true, null);
                eDataStream.Write(EditorDataFileVersion);
                eDataStream.Write(LevelDataPath);
                // An empty string stands for "no pack". StartEditor turns it back into null when
                // it reads the file.
                if(LevelpackMgr.LevelpackLoaded && LevelpackMgr.LevelpackName != null)
                    eDataStream.Write(LevelpackMgr.LevelpackName);
                else eDataStream.Write("");
                eDataStream.Write(SceneDisplayDelay);
                eDataStream.Write(SceneQualityLevel);
                eDataStream.Write(SceneSoundVolume);
                eDataStream.Close();

                // The file name includes the pack name, so each pack keeps its own recent-level
                // list. The list is written as a count followed by each index, which is the layout
                // LoadLevelPackData reads back.
                if(LevelpackMgr.LevelpackLoaded && LevelpackMgr.LevelpackName != null &&
                        LevelpackMgr.LevelpackName != string.Empty) {
                    StreamOperator lpackDataStream =
                        FileStreamOperator.GetSaveStream(EditorAppData + "\\LevelPackData_" + LevelpackMgr.LevelpackName + ".bin",
                        logger, true, null);
                    lpackDataStream.Write(EditorDataFileVersion);
                    lpackDataStream.Write(RecentlyOpenedLevels.Count);
                    for(int i = 0; i < RecentlyOpenedLevels.Count; i++) {
                        lpackDataStream.Write(RecentlyOpenedLevels[i]);
                    }
                    lpackDataStream.Close();
                }
            }
            catch(Exception e) {
                // A failure is only shown to the user and is not rethrown, so callers such as the
                // property setters carry on as if the save had worked.
                MessageboxHelper.ShowEditorErrorMessage("Unable to save editor-data: " + e.Message,
                    MessageBoxButtons.OK);
            }
        }
        #endregion VersionLoader

        #region ApplicationInfo

        public static readonly string ApplicationName = "Entropy Rising Editor";

        /// <summary>
        /// Taken from the executing assembly's version metadata as its four-part dotted string.
        /// </summary>
        public static readonly string VersionName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        #endregion ApplicationInfo

        #region ExportDirectories

        /// <summary>
        /// Assigned once in StartEditor. CreateConfigFiles copies GameConstants.bin and
        /// Materials.bin into every entry.
        /// </summary>
        private static string [] exportDirectories;
        public static string[] ExportDirectories
        {
            get { return exportDirectories; }
            private set { exportDirectories = value; }
        }

        #endregion ExportDirectories

        #region LevelRepresentationData
        
        private static string levelDataPath;
        /// <summary>
        /// Null until StartEditor loads it from EditorData.bin or sets the default. It is the root
        /// for GameConstants.txt, Materials.bin and the LevelPacks folder.
        /// </summary>
        public static string LevelDataPath
        {
            get { return levelDataPath; }
            private set { levelDataPath = value; }
        }

        #endregion LevelRepresentationData
               
        #region EventTrigger

        public delegate void OnTileSet(Tile placedTile);
        /// <summary>
        /// Raised only by TriggerTileSetEvent, and only for non-null tiles.
        /// </summary>
        public static event OnTileSet OnTileSetEvent = null;

        #endregion EventTrigger
        
        #region DependencyFunctions

        /// <summary>
        /// Calls refresh on the form level panel control
        /// </summary>
        public static void RepopulateLevelGrid()
        {
            // This and the forwarders below use editForm, which is set by StartEditor. Called
            // before that, they throw a NullReferenceException.
            editForm.RepopulateLevelGrid_Reset();
        }

        /// <summary>
        /// Calls refresh on the form level panel control
        /// </summary>
        public static void RefreshLevelGrid(bool redrawAll)
        {
            editForm.RefreshLevelGrid(redrawAll);
        }
        #endregion DependencyFunctions

        #region Forms

        /// <summary>
        /// The scene output form, stored by StartEditor, shown after the engine is initialized, and
        /// closed in CloseEditor.
        /// </summary>
        public static OutputForm ScenePrevieForm { get; private set; }

        #endregion Forms

        #region DependencyGetters

        /// <summary>
        /// Gets the currently choosen image for plottind tiles
        /// </summary>
        public static int CurrentTileTextureBrush
        {
            // None of these getters caches anything: each one reads the form's current value every
            // time it is called.
            get { return editForm.CurrentTileTextureBrush; }
        }

        /// <summary>
        /// The current editor mode
        /// </summary>
        public static EditorMode CurrentEditorMode
        {
            get { return editForm.CurrentEditorMode; }
        }

        /// <summary>
        /// The current brush
        /// </summary>
        public static EditorBrush CurrentBrush
        {
            get { return editForm.CurrentBrush; }
        }

        /// <summary>
        /// The height up value of the brush
        /// </summary>
        public static uint CurrentBrushHeightUp
        {
            // Converts the form's brush height value to uint before returning it.
            get { return (uint)editForm.CurrentBrushHeightUp; }
        }

        /// <summary>
        /// The height down value of the brush
        /// </summary>
        public static uint CurrentBrushHeightDown
        {
            get { return (uint)editForm.CurrentBrushHeightDown; }
        }

        /// <summary>
        /// Gets the currently selected level zone
        /// </summary>
        public static EditorLevelZone SelectedLevelZone
        {
            get { return editForm.SelectedLevelZone; }
        }

        /// <summary>
        /// Is currently setting markers
        /// </summary>
        public static bool IsMarkerSetting
        {
            get { return editForm.IsMarkerSetting; }
        }

        /// <summary>
        /// The last selected tile
        /// </summary>
        public static Tile LastSelectedTile
        {
            get { return editForm.LastSelectedTile; }
        }

        #endregion DependencyGettes

        #region DependencySetters

        /// <summary>
        /// Causes the editor form to set the currently choosen tile as active tile
        /// </summary>
        public static void SelectTile(Tile tile, bool enforceRedraw = false)
        {
            // Passes the call through to the form. enforceRedraw defaults to false.
            editForm.SelectTile(tile, enforceRedraw);
        }
        #endregion DependencySetters

        #region GeneralProperties

        /// <summary>
        /// The four references below are shared by all members and are assigned in StartEditor. The
        /// logger is first used by the stream helpers and is ended in CloseEditor.
        /// </summary>
        private static EditorForm editForm;
        private static HostingGame hostingGame;
        private static EditorLogger logger;
        private static EditorInputManager inputMgr;
        /// <summary>
        /// Set to false in StartEditor, and set to true in CloseEditor after the settings are saved
        /// but before the engine and forms are stopped.
        /// </summary>
        public static bool IsClosing { get; private set; }
        /// <summary>
        /// Worked out again on every access from the user's application-data path. The Temp folder
        /// beneath it holds the packing folders made by PackSteamLevelpack, and StartEditor clears
        /// their subfolders.
        /// </summary>
        public static string EditorAppData { get { return Helper.GetPath_ApplicationData() + "\\EntropyRisingEditor"; } }
        public static string EditorAppDataTemp { get { return EditorAppData + "\\Temp"; } }
        
        /// <summary>
        /// Current state of the keyboard
        /// </summary>
        public static MXInput.KeyboardState KeyboardState
        {
            get
            {
                // Before StartEditor creates inputMgr, the keyboard is polled directly through
                // XNA. After that, the input manager's state is returned, which UpdateScene
                // refreshes on each tick.
                if(inputMgr == null)
                    return MXInput.Keyboard.GetState();
                else return inputMgr.KeyboardState;
            }
        }

        /// <summary>
        /// True, if editors main control is enabled
        /// </summary>
        public static bool IsEditorEnabled { get; private set; }

        /// <summary>
        /// Manages all levelpacks and the used levelpack
        /// </summary>
        public static LevelpackManager LevelpackMgr { get; private set; }

        /// <summary>
        /// Object for interactions with steam api
        /// </summary>
        public static SteamApiAccess SteamAccess { get; private set; }
        
        /// <summary>
        /// List of the recently opened levels
        /// </summary>
        public static readonly List<uint> RecentlyOpenedLevels = new List<uint>();

        /// <summary>
        /// Creates the levelpack manager before StartEditor runs, so StartEditor can load the saved
        /// pack straight away.
        /// </summary>
        static EditorManager()
        {
            LevelpackMgr = new LevelpackManager();
        }

        #endregion GeneralProperties

        #region GeneralFunctions

        /// <summary>
        /// Prepares and starts the editor main manager
        /// </summary>
        /// <param name="editorRoot">Path of the editor executable</param>
        /// <param name="editForm">Handle to the editors GUI form</param>
        /// <param name="logger_">Logger for the editor</param>
        public static bool StartEditor(string editorRoot, EditorForm editForm, OutputForm outForm, HostingGame hostGame, SteamApiAccess steamAccess, EditorLogger logger_)
        {
            // Returns false, and the caller should not run the editor, when the settings file
            // cannot be read, a data folder cannot be created, or the user leaves the
            // must-create-pack dialog without OK. The step order matters: paths, the pack and
            // ExportDirectories must be in place before CreateConfigFiles, and the pack name must
            // be in place before engine initialization.
            editorRootPath = editorRoot;
            // These are paths to the launcher's Debug and Release build folders, relative to the
            // editor's build folder that it is started from.
            // CreateConfigFiles copies GameConstants.bin and Materials.bin into each of them.
            ExportDirectories = new string[] {
                "../../../../001_ProjectFluidPCClient\\bin\\Debug\\net48",
                "../../../../001_ProjectFluidPCClient\\bin\\Release\\net48"
            };
            // The logger is stored before any file stream is opened, because the load and save
            // streams are given it.
            logger = logger_;
            SteamAccess = steamAccess;
            
            string loadLevelPackName = null;
            EditorManager.editForm = editForm;
            ScenePrevieForm = outForm;
            hostingGame = hostGame;
            IsClosing = false;

            try {
                // The application-data folder is created first so that this and later
                // EditorData.bin writes have a target.
                if(!Directory.Exists(EditorAppData)) {
                    Directory.CreateDirectory(EditorAppData);
                }
                if(File.Exists(EditorAppData + "\\EditorData.bin")) {
                    StreamOperator eDataStream = FileStreamOperator.GetLoadStream(EditorAppData + "\\EditorData.bin",
                        logger, true, null);
                    // A version lower than the current one skips all remaining fields.
                    // LevelDataPath then stays null and gets the default below.
                    int fileVersion = eDataStream.ReadInt32();
                    if(fileVersion >= EditorDataFileVersion) {
                        LevelDataPath = eDataStream.ReadString();
                        loadLevelPackName = eDataStream.ReadString();
                        if(loadLevelPackName == string.Empty)
                            loadLevelPackName = null;
                        // The backing fields are set directly instead of the properties. This
                        // avoids their setters' calls to SaveEditorData and ChangePcQuality before
                        // the engine is prepared.
                        sceneDisplayDelay = eDataStream.ReadInt32();
                        sceneQualityLevel = eDataStream.ReadInt32();
                        sceneSoundVolume = eDataStream.ReadSingle();
                    }
                    else {
                        MessageboxHelper.ShowEditorErrorMessage("Incompatible EditorData file version -" +
                            " cannot load editor configs", MessageBoxButtons.OK);
                    }
                    eDataStream.Close();
                }
            }
            catch(Exception fex) {
                // Any failure while reading aborts startup, after a hint that another running
                // editor may be holding the file.
                MessageboxHelper.ShowEditorErrorMessage("Error while opening editor-data file: " + fex.Message,
                    MessageBoxButtons.OK);
                MessageboxHelper.ShowEditorInfoMessage("Possible reason for this problem: ProjectFluid Editor already running." +
                    "\r\nExiting now", MessageBoxButtons.OK);

                return false;
            }

            // On a first run, or when the file is unreadable, the default folder is placed under
            // the user's documents folder. It is saved at once so the next start finds it.
            if(LevelDataPath == null) {
                LevelDataPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My Games\\Entropy Rising Editor";
                SaveEditorData();
            }
            
            if(!Directory.Exists(LevelDataPath)) {
                try {
                    Directory.CreateDirectory(LevelDataPath);
                }
                catch(Exception ex) {
                    MessageboxHelper.ShowEditorErrorMessage("Unable to create editor data folder: " + ex.Message,
                        MessageBoxButtons.OK);
                    return false;
                }
            }
            
            // Level packs live in a LevelPacks subfolder of LevelDataPath. It must exist before
            // packs can be loaded or created.
            if(!Directory.Exists(GetEditorLevelPacksPath())) {
                try {
                    Directory.CreateDirectory(GetEditorLevelPacksPath());
                }
                catch(Exception ex) {
                    MessageboxHelper.ShowEditorErrorMessage("Unable to create editor data folder: " + ex.Message,
                        MessageBoxButtons.OK);
                    return false;
                }
            }

            // load loadLevelPackName
            if(loadLevelPackName != null) {
                // A failed load is only reported. Startup continues, and the check below then
                // handles the case where no pack is loaded.
                if(!LevelpackMgr.TryLoadLevelpack(loadLevelPackName)) {
                    MessageboxHelper.ShowEditorErrorMessage("Failed to load levelpack \"" + loadLevelPackName + "\"",
                        MessageBoxButtons.OK);
                }
            }
            
            // With no loaded pack, a modal dialog is shown, and any result except OK ends startup
            // with false.
            if(!LevelpackMgr.LevelpackLoaded) {
                MustCreateLevelpackForm form = new MustCreateLevelpackForm();
                if(form.ShowDialog() != DialogResult.OK)
                    return false;
            }

            // Checked again after the dialog. Per-pack data is loaded only when a pack is actually
            // loaded at this point.
            if(LevelpackMgr.LevelpackLoaded) {
                //LevelPackData_#.bin
                LoadLevelPackData();
            }
            
            // Only subfolders of Temp, such as leftover packing folders, are deleted, and files
            // lying directly in Temp are kept. A failure is reported and does not stop startup.
            try {
                if(Directory.Exists(EditorAppDataTemp)) {
                    string[] dirs = Directory.GetDirectories(EditorAppDataTemp);
                    for(int i = 0; i < dirs.Length; i++) {
                        string tempFolder = dirs[i];
                        Directory.Delete(tempFolder, true);
                    }
                }
            }
            catch(Exception cleanUpEx) {
                MessageboxHelper.ShowEditorErrorMessage("Failed to clean up temporary folder: " + cleanUpEx.Message,
                        MessageBoxButtons.OK);
            }

            // The input manager must exist before PrepareGameManager, because it is passed in.
            // From then on KeyboardState reads from it.
            inputMgr = new EditorInputManager();
            // Converts and copies the constants and materials files before the engine is prepared
            // and initialized.
            CreateConfigFiles();
            ProjectFluid.GameManager.PrepareGameManager(hostingGame, hostingGame.GrDeviceMgr, logger, inputMgr,
                new FileStreamProvider(editorRoot), true);
            // Initializes the engine with the loaded pack's name.
            ProjectFluid.GameManager.InitializeGameManager(1, 0, true, LevelpackMgr.LevelpackName, "1234",
                "Account", "Profile", new ProjectFluid.GameSettingsTable(), null, null);
            ProjectFluid.GameManager.PhysicsEnabled = true;
            // Applies the quality level loaded from EditorData.bin, or 0 if none was loaded.
            ProjectFluid.GameManager.ChangePcQuality(sceneQualityLevel, true, true);
            ProjectFluid.GameManager.IsEditor = true;
            // The size-changed handler is called by hand with null arguments so the output form
            // adjusts to its size once before being shown.
            outForm.OutputForm_SizeChanged(null, null);
            IsEditorEnabled = true;
            ProjectFluid.GameManager.DebugKeysKeyboardDebugActive = false;
            EditorManager.editForm.Show();
            ScenePrevieForm.Show();
            ProjectFluid.GameManager.CamType = ProjectFluid.CameraManager.CameraStrategyType.PassivePlayerView;
            // Music and sound volume both follow the single editor volume. The SceneSoundVolume
            // setter keeps them in step in the same way.
            ProjectFluid.GameManager.GameSettingsTbl.MusicVolume = sceneSoundVolume;
            ProjectFluid.GameManager.GameSettingsTbl.SoundVolume = sceneSoundVolume;
    
            // Final form setup runs last, after the engine is configured and both forms are shown.
            editForm.InitializeFinally();

            return true;
        }

        private static void LoadLevelPackData()
        {
            // Rebuilds the recent-level list for the loaded pack. The file holds a version int
            // (read but not compared), a count, and then that many level indices.
            if(File.Exists(EditorAppData + "\\LevelPackData_" + LevelpackMgr.LevelpackName + ".bin")) {
                RecentlyOpenedLevels.Clear();
                StreamOperator eDataStream =
                    FileStreamOperator.GetLoadStream(EditorAppData + "\\LevelPackData_" + LevelpackMgr.LevelpackName + ".bin",
                    logger, true, null);
                int fileVersion = eDataStream.ReadInt32();
                int numRecentlyOpened = eDataStream.ReadInt32();
                for(; numRecentlyOpened > 0; numRecentlyOpened--) {
                    uint recentlyOpened = eDataStream.ReadUInt32();
                    // Each index is kept only if its level file can be opened and read by
                    // FetchLevelRealName. For example, if the file lists 3, 7 and 12 and level 7
                    // is gone, the list becomes [3, 12] after a warning, and the next
                    // SaveEditorData writes it back without 7.
                    try {
                        FetchLevelRealName(recentlyOpened);
                    }
                    catch {
                        MessageboxHelper.ShowEditorWarnMessage("Could not find level: " + recentlyOpened +
                            "\r\nRemoved it from Recently-Opened-List",
                            MessageBoxButtons.OK);
                        continue;
                    }
                    RecentlyOpenedLevels.Add(recentlyOpened);
                }
                eDataStream.Close();
            }
            else {
                // With no file for this pack, the previous pack's entries are cleared so they do
                // not carry over.
                RecentlyOpenedLevels.Clear();
            }
        }

        /// <summary>
        /// Signals the form main thread to shut down the program
        /// </summary>
        public static void CloseEditor()
        {
            // Settings are saved first while all state is still intact. IsClosing is then set, and
            // the engine is stopped before the forms and host are closed.
            SaveEditorData();
            IsClosing = true;
            ProjectFluid.GameManager.Stop();
            if(editForm != null)
                editForm.Close();
            if(ScenePrevieForm != null)
                ScenePrevieForm.Close();
            if(hostingGame != null)
                hostingGame.Exit();
            // Disconnects from Steam only when a connection exists. The logger is ended last so
            // the earlier steps can still log.
            if(SteamAccess != null && SteamAccess.ConnectedToApi) {
                SteamAccess.Disconnect();
            }
            logger.EndLogging();
        }

        /// <summary>
        /// Tries to select a levelpack
        /// </summary>
        /// <param name="packName">The pack name to select</param>
        /// <param name="noReload">Does not reload any data into game manager</param>
        /// <returns></returns>
        public static bool TrySelectLevelPack(string packName, bool noReload = false)
        {
            // On success, the recent-level list is reloaded for the new pack and the settings are
            // saved, so the next start opens this pack. On failure, this method changes neither
            // the list nor the saved settings.
            if(LevelpackMgr.TryLoadLevelpack(packName)) {
                LoadLevelPackData();
                SaveEditorData();
                // Unless noReload is set, LevelIndex = 0 closes the open level through its setter,
                // and the engine then switches to the new pack.
                if(noReload == false) {
                    LevelIndex = 0;
                    ProjectFluid.GameManager.SwitchLevelpack(packName);
                }
                return true;
            }
            return false;
        }

        public static void PublishLevelpack()
        {
            // Requires a selected pack and a Steam connection, and offers to connect when none
            // exists. Declining, or a failed connection, ends the method without packing anything.
            if(LevelpackMgr.LevelpackName == null) {
                MessageboxHelper.ShowEditorErrorMessage("Failed to publish to workshop" +
                    ": No level pack selected",
                    MessageBoxButtons.OK);
                return;
            }

            if(!SteamAccess.ConnectedToApi) {
                if(MessageboxHelper.ShowEditorQuestionMessage("Not connected to steam - connect now?",
                                MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    SteamAccess.TryConnect();
                    if(!SteamAccess.ConnectedToApi) {
                        MessageboxHelper.ShowEditorErrorMessage("Failed to connect to steam",
                            MessageBoxButtons.OK);
                        return;
                    }
                }
                else return;
            }

            // Defaults for a first upload: the title is the pack name, the id and description are
            // empty, there are no tags, and visibility is 0. The info file below can replace them.
            bool isPublishExisting = false;
            string existingWorkshopId = "";
            string existingWorkshopTitle = LevelpackMgr.LevelpackName;
            string existingWorkshopDescription = "";
            List<string> existingWorkshopTags = new List<string>();
            uint existingWorkshopVisibility = 0;

            // The info file holds one key=value pair per line. Repeated itemDescr lines are joined
            // with CRLF, and "tags=N" is followed by N lines that each hold one tag. For example,
            // "tags=2", "Puzzle", "Hard" gives two tags.
            if(File.Exists(LevelpackMgr.LevelpackPath + "\\SteamWorkshopItem.txt")) {
                using(TextReader steamInfoFileReader = new StreamReader(LevelpackMgr.LevelpackPath + "\\SteamWorkshopItem.txt")) {
                    try {
                        string current;
                        while((current = steamInfoFileReader.ReadLine()) != null) {
                            // The id is parsed as an unsigned 64-bit number. Text that is not a
                            // number throws and ends reading in the catch below.
                            if(current.StartsWith("existingId="))
                                existingWorkshopId = Convert.ToUInt64(
                                        current.Substring("existingId=".Length)).ToString();
                            if(current.StartsWith("itemTitle="))
                                existingWorkshopTitle = current.Substring("itemTitle=".Length);
                            if(current.StartsWith("itemDescr=")) {
                                if(existingWorkshopDescription == "")
                                    existingWorkshopDescription = current.Substring("itemDescr=".Length);
                                else existingWorkshopDescription += "\r\n" + current.Substring("itemDescr=".Length);
                            }
                            if(current.StartsWith("visibility="))
                                existingWorkshopVisibility = Convert.ToUInt32(
                                        current.Substring("visibility=".Length));
                            if(current.StartsWith("existingId="))
                                existingWorkshopId = current.Substring("existingId=".Length);
                            if(current.StartsWith("tags=")) {
                                int numTags = Convert.ToInt32(current.Substring("tags=".Length));
                                for(int i = 0; i < numTags; i++) {
                                    existingWorkshopTags.Add(steamInfoFileReader.ReadLine());
                                }
                            }
                        }
                        // Set only after the whole file has been read. A parse error leaves it
                        // false, while any values read before the error are still passed to the
                        // form.
                        isPublishExisting = true;
                    }
                    catch(Exception exx) {
                        MessageboxHelper.ShowEditorWarnMessage("Failed to load existing upload information of levelpack: " + exx.Message,
                            MessageBoxButtons.OK);
                    }
                }
            }

            SteamUploadForm uploadingForm = new SteamUploadForm(isPublishExisting, existingWorkshopId, existingWorkshopTitle, existingWorkshopDescription,
                existingWorkshopTags, existingWorkshopVisibility);

            // Cancel ends the method before any packing. Any other dialog result continues with
            // the values entered in the form.
            if(uploadingForm.ShowDialog() == DialogResult.Cancel)
                return;
                        
            // PackSteamLevelpack reports its own specific errors and returns null on failure, so
            // only a general message follows here.
            string tempPath = PackSteamLevelpack();
            if(tempPath == null) {
                MessageboxHelper.ShowEditorErrorMessage("Packing workshop item failed", MessageBoxButtons.OK);
                return;
            }

            string previewImagePath;
            // The workshop preview is taken from the packed folder, where it is present only if
            // ExportLevelpack copied it from the pack.
            if(File.Exists(tempPath + "\\WS_Preview.png"))
                previewImagePath = tempPath + "\\WS_Preview.png";
            else previewImagePath = null;

            PublishedFileId_t wsItemId;
            // Reuses the item id typed into the form, parsed as an unsigned 64-bit number.
            // Otherwise a new item is created.
            if(uploadingForm.EnteredPublishExisting)
                wsItemId = new PublishedFileId_t(Convert.ToUInt64(uploadingForm.EnteredExistingId));
            else {
                PublishedFileId_t? createdWsItemId = SteamAccess.CreateWorkshopLevelpack(5000);
                if(createdWsItemId.HasValue) {
                    wsItemId = createdWsItemId.Value;
                    // The new id is kept so that the info file written after a successful upload
                    // records it, and later publishes can update the same item.
                    existingWorkshopId = wsItemId.m_PublishedFileId.ToString();
                }
                else {
                    MessageboxHelper.ShowEditorErrorMessage("Creating workshop item for levelpack failed", MessageBoxButtons.OK);
                    return;
                }
            }

            // If the upload fails, the temporary folder is left in place and the info file is not
            // rewritten.
            if(!SteamAccess.UpdateWorkshopLevelpack(wsItemId, tempPath, uploadingForm.EnteredItemTitle,
                    uploadingForm.EnteredItemDescription, uploadingForm.EnteredTags,
                    uploadingForm.EnteredChangeNotes, previewImagePath))
                MessageboxHelper.ShowEditorErrorMessage("Publishing levelpack to workshop", MessageBoxButtons.OK);
            else {
                // The packed temporary folder is removed only after a successful upload.
                if(Directory.Exists(tempPath))
                    Directory.Delete(tempPath, true);

                // The file is rewritten in the format the reader above expects, with the values
                // entered in the form.
                using(TextWriter steamInfoFileWriter = new StreamWriter(LevelpackMgr.LevelpackPath + "\\SteamWorkshopItem.txt")) {
                    try {
                        if(existingWorkshopId != "")
                            steamInfoFileWriter.WriteLine("existingId=" + existingWorkshopId);
                        steamInfoFileWriter.WriteLine("itemTitle=" + uploadingForm.EnteredItemTitle);
                        // The description is split on line feeds, with carriage returns removed,
                        // so each line becomes its own itemDescr entry. For example, "A\r\nB" is
                        // written as "itemDescr=A" and "itemDescr=B", which the reader joins back
                        // with CRLF.
                        foreach(string line in uploadingForm.EnteredItemDescription.Split('\n')) {
                            steamInfoFileWriter.WriteLine("itemDescr=" + line.Replace("\r", ""));
                        }
                        steamInfoFileWriter.WriteLine("visibility=" + uploadingForm.EnteredVisibility);
                        steamInfoFileWriter.WriteLine("tags=" + uploadingForm.EnteredTags.Count);
                        foreach(string existingTag in uploadingForm.EnteredTags) {
                            steamInfoFileWriter.WriteLine(existingTag);
                        }
                    }
                    catch(Exception exx) {
                        MessageboxHelper.ShowEditorWarnMessage("Failed to save upload information of levelpack: " + exx.Message,
                            MessageBoxButtons.OK);
                    }
                }
            }
        }

        public static string PackSteamLevelpack()
        {
            // The folder is named after the current tick count, so it is fresh on each call. An
            // existing folder with that name is treated as a collision and refused.
            string tempPath = EditorAppData + "\\Temp\\" + DateTime.Now.Ticks;
            try {
                if(Directory.Exists(tempPath)) {
                    MessageboxHelper.ShowEditorErrorMessage("Failed to pack levelpack: Temporary folder collision " +
                        tempPath, MessageBoxButtons.OK);
                    return null;
                }

                Directory.CreateDirectory(tempPath);
                // Returns the filled folder, which the caller is expected to delete. On every
                // failure the partly filled folder is removed and null is returned.
                if(!ExportLevelpack(new string[] { tempPath })) {
                    Directory.Delete(tempPath, true);
                    MessageboxHelper.ShowEditorErrorMessage("Failed to pack levelpack: Exporting failed or canceled", MessageBoxButtons.OK);
                    return null;
                }

                return tempPath;
            }
            catch(Exception ex) {
                if(Directory.Exists(tempPath)) {
                    Directory.Delete(tempPath, true);
                }
                MessageboxHelper.ShowEditorErrorMessage("Failed to pack levelpack: Exception during packing levelpack at"
                    + LevelpackMgr.LevelpackName + ": " + ex.Message, MessageBoxButtons.OK);
                return null;
            }
        }

        public static bool ExportLevelpack(string[] packExportTagetFolders)
        {
            // Both the loaded pack and its folder must exist before the worker thread and progress
            // dialog are set up. Either check failing returns false at once.
            if(!LevelpackMgr.LevelpackLoaded) {
                MessageboxHelper.ShowEditorErrorMessage("Failed to pack levelpack: No levelpack loaded",
                    MessageBoxButtons.OK);
                return false;
            }
            if(!Directory.Exists(LevelpackMgr.LevelpackPath)) {
                MessageboxHelper.ShowEditorErrorMessage("Failed to pack levelpack: Directory not found: " +
                    LevelpackMgr.LevelpackPath, MessageBoxButtons.OK);
                return false;
            }
            
            QUARAREN.GUI.ProgressForm pForm = new QUARAREN.GUI.ProgressForm(EditorManager.ApplicationName,
                "Exporting Game Levels", true, true);
            // Captured by the worker delegate. It becomes true only when the whole export
            // finishes. Any early return (a declined warning, missing info texts, an empty level
            // list, or Cancel) or any exception leaves it false.
            bool exportSuccess = false;
            ThreadStart ts = delegate()
            {
                try {
                    // Regenerates GameConstants.bin and copies Materials.bin into the export
                    // directories before the pack is written.
                    CreateConfigFiles();

                    // All target folders are created first, so every later copy and stream in this
                    // delegate can assume they exist.
                    foreach(string p in packExportTagetFolders) {
                        string tragetFolder = p;
                        if(!Directory.Exists(tragetFolder)) {
                            Directory.CreateDirectory(tragetFolder);
                        }
                    }


                    // copy LP_Preview.png
                    if(File.Exists(LevelpackMgr.LevelpackPath + "\\LP_Preview.png")) {
                        foreach(string p in packExportTagetFolders) {
                            string tragetFolder = p;
                            File.Copy(LevelpackMgr.LevelpackPath + "\\LP_Preview.png", tragetFolder + "\\LP_Preview.png", true);
                        }
                    }
                    else {
                        // A missing pack preview, a missing workshop preview, or an empty
                        // description each only asks the user. Answering No aborts the export with
                        // the result false.
                        if(MessageboxHelper.ShowEditorErrorMessage("Warning: No level preview found. Pack and Publish Anyway? ",
                                MessageBoxButtons.YesNo) == DialogResult.No) {
                            return;
                        }
                    }

                    // copy WS_Preview.png
                    if(File.Exists(LevelpackMgr.LevelpackPath + "\\WS_Preview.png")) {
                        foreach(string p in packExportTagetFolders) {
                            string tragetFolder = p;
                            File.Copy(LevelpackMgr.LevelpackPath + "\\WS_Preview.png", tragetFolder + "\\WS_Preview.png", true);
                        }
                    }
                    else {
                        if(MessageboxHelper.ShowEditorErrorMessage("Warning: No workshop preview found. Pack and Publish Anyway? ",
                                MessageBoxButtons.YesNo) == DialogResult.No) {
                            return;
                        }
                    }

                    // check the ingame levelpack description
                    if(LevelpackMgr.GetPackDescription().Length == 0) {
                        if(MessageboxHelper.ShowEditorErrorMessage("Warning: No ingame levelpack description. Pack and Publish Anyway? ",
                                MessageBoxButtons.YesNo) == DialogResult.No) {
                            return;
                        }
                    }

                    // copy LP_InfoBlockTexts.txt
                    if(File.Exists(LevelpackMgr.LevelpackPath + "\\LP_InfoBlockTexts.txt")) {
                        foreach(string p in packExportTagetFolders) {
                            string tragetFolder = p;
                            File.Copy(LevelpackMgr.LevelpackPath + "\\LP_InfoBlockTexts.txt", tragetFolder + "\\LP_InfoBlockTexts.txt", true);
                        }
                    }
                    else {
                        // LP_InfoBlockTexts.txt is required. Without it the export aborts without
                        // asking.
                        MessageboxHelper.ShowEditorErrorMessage("Failed to pack levelpack: No LP_InfoBlockTexts.txt found", MessageBoxButtons.OK);
                        return;
                    }

                    // The pack's level list decides which level files are exported and what is
                    // written into LP_Levels.bin. An empty list aborts the export.
                    List<uint> levelIndexFile = LevelpackMgr.GetGameLevelList();

                    // create and export LP_Levels.bin
                    if(levelIndexFile.Count > 0) {
                        foreach(string p in packExportTagetFolders) {
                            string tragetFolder = p;
                            StreamOperator exportStream = FileStreamOperator.GetSaveStream(tragetFolder
                                + "\\LP_Levels.bin", ProjectFluid.GameManager.Logger, true, null);

                            // LP_Levels.bin holds a leading 0, the count, and then each index. For
                            // example, levels [4, 9] are written as 0, 2, 4, 9.
                            exportStream.Write(0);
                            exportStream.Write(levelIndexFile.Count);
                            foreach(uint lInd in levelIndexFile) {
                                exportStream.Write(lInd);
                            }
                            exportStream.Close();
                        }
                    }
                    else {
                        MessageboxHelper.ShowEditorErrorMessage("Unable to load level index file. Unable to export",
                            MessageBoxButtons.OK);
                        return;
                    }

                    // create and export LP_Info.bin
                    foreach(string p in packExportTagetFolders) {
                        string tragetFolder = p;
                        StreamOperator exportStream = FileStreamOperator.GetSaveStream(tragetFolder
                            + "\\\\LP_Info.bin", ProjectFluid.GameManager.Logger, true, null);
                        // LP_Info.bin holds a leading 1, the pack name, and the pack description,
                        // in that order.
                        exportStream.Write(1);
                        exportStream.Write(LevelpackMgr.LevelpackName);
                        exportStream.Write(LevelpackMgr.GetPackDescription());
                        exportStream.Close();
                    }

                    // These counters and ID sets cover all levels in the run, so duplicate IDs are
                    // found across levels and not only within one level.
                    int hiddenPaintingCount = 0;
                    int lavaThrowerCount = 0;
                    int buildBlockCount = 0;

                    int lavaThrowerIdMax = 0;
                    int buildBlockIdMax = 0;
                    HashSet<string> alreadyExportedHiddenPaintingTriggerIDs = new HashSet<string>();
                    HashSet<int> lavaThrowerStatisticsIDs = new HashSet<int>();
                    HashSet<int> magicBuildBlockStatisticsIDs = new HashSet<int>();

                    // export levels
                    FileInfo[] fileInfos = GetAllLevelFiles().ToArray();
                    
                    // The dialog shows progress as files processed out of all level files,
                    // including files that are skipped.
                    pForm.UpdateProgress(0, fileInfos.Length);
                    for(int j = 0; j < fileInfos.Length; j++) {
                        FileInfo fileInfo = fileInfos[j];
                        if(fileInfo.Extension == ".bin") {
                            try {
                                // The file name without its four-character ".bin" ending must be a
                                // number. For example, "17.bin" gives 17. Other names throw, and
                                // the catch below logs and skips the file.
                                uint levelIndex = Convert.ToUInt32(fileInfo.Name.Substring(0, fileInfo.Name.Length - 4));
                                if(levelIndexFile.Contains(levelIndex)) {
                                    EditorLevel current = new EditorLevel(levelIndex, editForm, false);

                                    bool exportWithoutRestoring = false;

                                    // check hidden painting ids
                                    foreach(string s in current.GetHiddenPaintingTriggerIDs()) {
                                        hiddenPaintingCount++;
                                        if(alreadyExportedHiddenPaintingTriggerIDs.Contains(s)) {
                                            MessageboxHelper.ShowEditorErrorMessage("Duplicate hidden painting ID: " + s +
                                                " in level " + current.Name +
                                                ". Cant fix this!", MessageBoxButtons.OK);
                                        }
                                        else {
                                            alreadyExportedHiddenPaintingTriggerIDs.Add(s);
                                        }
                                    }

                                    // check build block ids
                                    foreach(MagicBuildBlockTile t in current.GetStatisticMagicBuildBlocks()) {
                                        buildBlockCount++;
                                        // A duplicate build-block ID is replaced by the highest ID
                                        // seen so far plus one, and the level is saved at once.
                                        // For example, if the first level has 1, 2 and 5 and the
                                        // next has a 2, that block becomes 6. Which copy keeps its
                                        // ID depends on the order in which the files are read.
                                        if(magicBuildBlockStatisticsIDs.Contains(t.LevelStatisticsID)) {
                                            int newID = buildBlockIdMax + 1;
                                            buildBlockIdMax++;
                                            MessageboxHelper.ShowEditorWarnMessage("Duplicate construction block ID: " +
                                                t.LevelStatisticsID + " in level " + current.Name +
                                                " . Fix it by changing to " + buildBlockIdMax, MessageBoxButtons.OK);

                                            t.LevelStatisticsID = newID;
                                            current.Save(false);
                                            magicBuildBlockStatisticsIDs.Add(newID);

                                            // Marks that this level was saved with renumbered IDs,
                                            // so the Revert call after export is skipped for it.
                                            exportWithoutRestoring = true;
                                        }
                                        else {
                                            magicBuildBlockStatisticsIDs.Add(t.LevelStatisticsID);
                                            buildBlockIdMax = System.Math.Max(buildBlockIdMax, t.LevelStatisticsID);
                                        }
                                    }

                                    // check lava thrower ids
                                    foreach(FluidThrowTile t in current.GetStatisticFireThrowers()) {
                                        lavaThrowerCount++;
                                        // Lava throwers use the same rule with their own ID set
                                        // and maximum. The first copy keeps its ID, and each later
                                        // duplicate gets one more than the highest seen so far.
                                        if(lavaThrowerStatisticsIDs.Contains(t.LevelStatisticsID)) {
                                            int newID = lavaThrowerIdMax + 1;
                                            lavaThrowerIdMax++;
                                            MessageboxHelper.ShowEditorWarnMessage("Duplicate lava thrower ID: "
                                                    + t.LevelStatisticsID + " in level " + current.Name +
                                                " . Fix it by changing to " + lavaThrowerIdMax, MessageBoxButtons.OK);
                                            t.LevelStatisticsID = newID;
                                            current.Save(false);
                                            lavaThrowerStatisticsIDs.Add(newID);

                                            exportWithoutRestoring = true;
                                        }
                                        else {
                                            lavaThrowerStatisticsIDs.Add(t.LevelStatisticsID);
                                            lavaThrowerIdMax = System.Math.Max(lavaThrowerIdMax, t.LevelStatisticsID);
                                        }
                                    }

                                    // Validation runs with its errors shown before the export. Its
                                    // result does not stop the export.
                                    current.ValidateLevelShowErrors(true);

                                    // export
                                    current.Export(packExportTagetFolders, true);

                                    // Levels that were not renumbered and saved here have
                                    // Revert(false) called after export.
                                    if(!exportWithoutRestoring)
                                        current.Revert(false);
                                }
                            }
                            catch(Exception ex) {
                                // An error in one level is only logged and that level is skipped.
                                // The export continues and can still finish with a success result.
                                GetLogger().LogError("EditorManager", "ExportGameLevels",
                                    "Unable to export level \"" + fileInfo.Name + "\": " + ex.Message, 0);
                            }
                        }
                        // Cancel is checked after each file. Returning here leaves exportSuccess
                        // false.
                        if(pForm.CancelRequested) {
                            MessageboxHelper.ShowEditorInfoMessage("Canceled ExportGameLevels", MessageBoxButtons.OK);
                            return;
                        }
                        pForm.UpdateProgress(j, fileInfos.Length);
                    }
                    GetLogger().LogInformation("All game levels exported", 0);
                    GetLogger().LogInformation("Pack hidden paintings: " + hiddenPaintingCount, 0);
                    GetLogger().LogInformation("Pack lava throwers: " + lavaThrowerCount, 0);
                    GetLogger().LogInformation("Pack build blocks: " + buildBlockCount, 0);
                    exportSuccess = true;
                }
                catch(Exception ex) {
                    MessageboxHelper.ShowEditorErrorMessage("Error at ExportGameLevels: " + ex.Message, MessageBoxButtons.OK);
                    GetLogger().LogException("EditorManager", "ExportGameLevels", ex, 0);
                }
                finally {
                    // The progress dialog is closed on every path, including early returns and
                    // exceptions. This is what lets the ShowDialog call below return.
                    pForm.CloseInvoke();
                }
            };
            // The worker is started before the modal dialog blocks this thread. When ShowDialog
            // returns, the worker has finished with exportSuccess, so its value can be returned.
            new Thread(ts) { Name = "LevelExportThread" }.Start();
            pForm.ShowDialog();
            return exportSuccess;
        }

        /// <summary>
        /// Generates constant settings and editor textures and stores them on hdd
        /// </summary>
        public static void CreateConfigFiles()
        {
            // Converts GameConstants.txt into GameConstants.bin in a fixed order: the version, 7
            // uint entries, 1 string entry, then 38 float entries. The bin file and Materials.bin
            // are then copied into every export directory. Any error is only logged and not shown
            // to the user.
            TextReader streamIn = null;
            FileStreamOperator streamOut = null;
            try {
                // Convert game constants
                string constantsPath = GetLevelDataPath() + "\\GameConstants.bin";
                streamIn = new StreamReader(new FileStream(GetLevelDataPath() + "\\GameConstants.txt", FileMode.Open, FileAccess.Read));
                streamOut = FileStreamOperator.GetSaveStream(constantsPath, logger, true);
                streamOut.Write(ConfigFileVersion);
                // The entry counts and their order must match the layout of GameConstants.txt. An
                // extra or missing entry shifts every later value, or makes the conversion throw.
                for(int i = 0; i < 7; i++) {
                    Constants_ExportUInt32(streamIn, streamOut);
                }
                Constants_ExportString(streamIn, streamOut);
                for(int i = 0; i < 38; i++) {
                    Constants_ExportFloat(streamIn, streamOut);
                }
                streamOut.Close();
                // Set to null after Close so the finally block does not close the stream a second
                // time.
                streamOut = null;
                for(int i = 0; i < exportDirectories.Length; i++) {
                    File.Copy(constantsPath, exportDirectories[i] + "\\GameConstants.bin", true);

                    // copy materials file
                    File.Copy(GetLevelDataPath() + "\\Materials.bin", exportDirectories[i] + "\\Materials.bin", true);
                }

                // Reloads the info texts only when the engine's text manager already exists.
                if(ProjectFluid.GameManager.InfoTextManager != null)
                    ProjectFluid.GameManager.InfoTextManager.LoadInfoTexts();

            }
            catch(Exception ex) {
                logger.LogException("EditorManager", "CreateConfigFiles()", ex);
            }
            finally {
                if(streamIn != null) {
                    streamIn.Close();
                }
                if(streamOut != null) {
                    streamOut.Close();
                }
            }
        }

        /// <summary>
        /// Each entry takes four text lines, and only the third holds the value. The first, second
        /// and fourth lines are read and thrown away.
        /// </summary>
        private static void Constants_ExportUInt32(TextReader streamIn, StreamOperator streamOut)
        {
            streamIn.ReadLine();
            streamIn.ReadLine();
            streamOut.Write(Convert.ToUInt32(streamIn.ReadLine()));
            streamIn.ReadLine();
        }

        private static void Constants_ExportFloat(TextReader streamIn, StreamOperator streamOut)
        {
            streamIn.ReadLine();
            streamIn.ReadLine();
            // Parsed with the en-US culture so a value such as "0.5" reads the same under any
            // system locale, including locales that use a comma as the decimal separator.
            streamOut.Write(Convert.ToSingle(streamIn.ReadLine(), new System.Globalization.CultureInfo("en-US")));
            streamIn.ReadLine();
        }

        private static void Constants_ExportString(TextReader streamIn, StreamOperator streamOut)
        {
            streamIn.ReadLine();
            streamIn.ReadLine();
            streamOut.Write(streamIn.ReadLine());
            streamIn.ReadLine();
        }

        /// <summary>
        /// Applies the current brush on the provided tile
        /// </summary>
        /// <param name="tile">The tile to apply the brush on</param>
        /// <returns>The tile, after applying</returns>
        public static Tile ApplyBrush(Tile tile)
        {
            // Uses the tile's own coordinates as the target position.
            return ApplyBrush(tile.X, tile.Y, tile.Z, tile);
        }

        /// <summary>
        /// Applies the current brush on the provided tile
        /// </summary>
        /// <param name="x">X Coordiante at Level</param>
        /// <param name="y">Y Coordiante at Level</param>
        /// <param name="z">Z Coordiante at Level</param>
        /// <param name="tile">The tile to apply the brush on</param>
        /// <returns>The tile, after applying</returns>
        public static Tile ApplyBrush(uint x, uint y, uint z, Tile tile)
        {
            // The result depends on the mode. TileType returns a new tile, TileTexture changes the
            // given tile and returns it, and any other mode returns the tile unchanged. Callers
            // must therefore use the returned tile, not the argument.
            switch(CurrentEditorMode) {
                case EditorMode.TileType:
                    // Holding Ctrl places a plain geometry tile at the target position instead of
                    // the brush; the Ctrl of the Ctrl+V paste shortcut does not.
                    if((KeyboardState.IsKeyDown(MXInput.Keys.LeftControl) || KeyboardState.IsKeyDown(MXInput.Keys.RightControl)) && !KeyboardState.IsKeyDown(MXInput.Keys.V)) {
                        return ProjectFluid.TileLibrary.Create(TileType.SolidBlock, x, y, z, 0);
                    }
                    if(CurrentBrush.Brush is Tile) {
                        // The clone flag is true when CheckIfTileIDsUnique reports that the
                        // brush's link or statistic IDs already exist in the loaded level. The
                        // clone then gets the target coordinates.
                        Tile result = Tile.Clone(CurrentBrush.Brush as Tile, !CheckIfTileIDsUnique(CurrentBrush.Brush as Tile));
                        result.X = x;
                        result.Y = y;
                        result.Z = z;
                        return result;
                    }
                    // A brush that is not a Tile trips the assert in debug builds. Otherwise the
                    // input tile is returned unchanged.
                    Debug.Assert(false);
                    return tile;

                case EditorMode.TileTexture:
                    // The cast with "as" gives null for a tile that is not a SolidBlockTile.
                    SolidBlockTile t = tile as SolidBlockTile;
                    t.TextureIndex = CurrentTileTextureBrush;
                    return tile;

                default:
                    return tile;
            }
        }

        /// <summary>
        /// Checks if the Link- and Statistic-IDs of the tile are unique
        /// </summary>
        /// <param name="tileToCheck">The tile to check for unique IDs</param>
        /// <returns>True, if unique</returns>
        public static bool CheckIfTileIDsUnique(Tile tileToCheck)
        {
            // The check is handed to the loaded level. With no level loaded, an exception is
            // thrown instead of returning a result.
            if(Level != null) {
                return Level.CheckIfTileIDsUnique(tileToCheck);

            }

            throw new Exception("No level loaded");
        }

        #endregion GeneralFunctions

        #region Level

        // === Properties
        public static EditorLevel Level
        {
            // Read from the form on every access; there is no separate copy here.
            get { return editForm.Level; }
        }

        /// <summary>
        /// Delegate for editor scene music volume
        /// </summary>
        private static float sceneSoundVolume = 0;
        public static float SceneSoundVolume
        {
            get { return sceneSoundVolume; }
            set
            {
                // Setting the same value does nothing, which avoids a redundant save and engine
                // update. A new value updates both engine volumes and saves the settings.
                if(sceneSoundVolume != value) {
                    sceneSoundVolume = value;
                    ProjectFluid.GameManager.GameSettingsTbl.MusicVolume = sceneSoundVolume;
                    ProjectFluid.GameManager.GameSettingsTbl.SoundVolume = sceneSoundVolume;
                    SaveEditorData();
                }
            }
        }

        /// <summary>
        /// The index of the active level
        /// </summary>
        public static uint LevelIndex
        {
            // An index of 0 means no level is open.
            get { return (uint)(editForm.Level != null ? editForm.Level.Index : 0); }
            set
            {
                // Setting the open level's index does nothing. 0 clears the open level without
                // going through ChangeLevel, so the recent list is left unchanged. Any other value
                // loads that level and passes it through ChangeLevel.
                if(editForm.Level != null && value == editForm.Level.Index) {
                    return;
                }
                else if(value == 0)
                    editForm.Level = null;
                else {
                    ChangeLevel(new EditorLevel(value, editForm, true));
                }
            }
        }

        // Caches the editor level name
        private static Dictionary<uint, string> levelNames = new Dictionary<uint, string>();

        /// <summary>
        /// Gets the level name to show in selection combo box
        /// </summary>
        /// <param name="index">The level index to get the name of</param>
        /// <param name="def">The default name to use when not found any name in level file</param>
        /// <returns>The level name to show</returns>
        public static string GetLevelDisplayName(uint index, string def = "Unnamed")
        {
            // A cached name is returned exactly as stored. Only CacheLevelName fills the cache,
            // and results built below are not stored.
            if(levelNames.ContainsKey(index))
                return levelNames[index];

            try {
                string realLevelName = FetchLevelRealName(index);
                // Builds "real name (index) (dev name)", using def when the real name is empty.
                // For example, level 12 gives "Unnamed (12) (devname)". Any read failure returns
                // just def, without the index.
                string result = realLevelName == "" ? def : realLevelName;
                result += " (" + index + ")";
                result += " (" + FetchLevelDevName(index) + ")";
                return result;
            }
            catch(Exception ex) {
                GetLogger().LogInformation("failed to fetch level name: " + ex);
                // Couldn't fetch level name, use default
                return def;
            }
        }

        /// <summary>
        /// Fetches the developer level name from level file
        /// </summary>
        /// <param name="index">The level to fetch the name from</param>
        /// <returns>The developer level name</returns>
        private static string FetchLevelDevName(uint index)
        {
            // The developer name is the first string after the version int.
            StreamOperator inputStream = FileStreamOperator.GetLoadStream(EditorLevel.GetLevelFilePath(index), GetLogger(), true);
            int levelVersion = inputStream.ReadInt32();
            string devName = inputStream.ReadString();
            inputStream.Close();
            return devName;
        }

        /// <summary>
        /// Fetches the real level name from level file
        /// </summary>
        /// <param name="index">The level to fetch the name from</param>
        /// <returns>The real level name</returns>
        private static string FetchLevelRealName(uint index)
        {
            StreamOperator inputStream = FileStreamOperator.GetLoadStream(EditorLevel.GetLevelFilePath(index), GetLogger(), true);
            int levelVersion = inputStream.ReadInt32();
            string realname;
            // Files with version 111 or later hold the developer name and then the real name, so
            // the first string is skipped. Older files give "Unnamed". LoadLevelPackData also uses
            // this method to test that a level file exists, since a missing file throws.
            if(levelVersion >= 111) {
                inputStream.ReadString();
                realname = inputStream.ReadString();
            }
            else
                realname = "Unnamed";
            inputStream.Close();
            return realname;
        }

        /// <summary>
        /// Makes the editor cache the name of a level
        /// </summary>
        /// <param name="index">The index of the level the name of</param>
        /// <param name="name">The name to cache</param>
        public static void CacheLevelName(uint index, string name)
        {
            // Overwrites any cached name for this index.
            levelNames[index] = name;
        }

        /// <summary>
        /// The highest index of an existing level
        /// </summary>
        public static uint HighestLevelIndex
        {
            get
            {
                // Every access scans all level files again. With no level files it returns 0, so
                // CreateNewLevel then picks 1. For example, 1.bin, 3.bin and sub\7.bin give 7. A
                // file name that is not a number throws to the caller.
                uint currentHigh = 0;
                foreach(FileInfo file in GetAllLevelFiles()) {
                    if(file.Extension == ".bin") {
                        uint nameAsBinary = Convert.ToUInt32(file.Name.Substring(0, file.Name.Length - 4));
                        if(nameAsBinary >= currentHigh)
                            currentHigh = nameAsBinary;
                    }
                }
                return currentHigh;
            }
        }

        // === Methods

        /// <summary>
        /// Gets the path to all the editor level data files (EntropyRisingEditor)
        /// </summary>
        /// <returns>The path</returns>
        public static string GetLevelDataPath()
        {
            return LevelDataPath;
        }

        /// <summary>
        /// Gets path to export beta feedback folders
        /// </summary>
        public static string GetBetaFeedbackPath()
        {
            // The relative part is joined directly onto editorRootPath, with no separator added
            // between them.
            return editorRootPath + "../../\\Feedback\\Beta2";
        }

        /// <summary>
        /// Gets path to level pack folders
        /// </summary>
        public static string GetEditorLevelPacksPath()
        {
            // The LevelPacks folder inside LevelDataPath, which StartEditor creates when it is
            // missing.
            return LevelDataPath + "\\LevelPacks";
        }

        /// <summary>
        /// Gets all the dirs in the editor level path
        /// </summary>
        public static DirectoryInfo[] GetAllLevelDirs()
        {
            // Only the direct subfolders of the pack folder; there is no deeper search.
            DirectoryInfo dirInfo = new DirectoryInfo(LevelpackMgr.LevelpackPath);
            return dirInfo.GetDirectories();
        }

        /// <summary>
        /// Gets directory info for the editor root path
        /// </summary>
        /// <returns>The directory info</returns>
        public static DirectoryInfo GetRootLevelDir()
        {
            return new DirectoryInfo(LevelpackMgr.LevelpackPath);
        }

        /// <summary>
        /// Gets info array of all level-files (bin) in the editor root path
        /// </summary>
        /// <returns>The file info for all levels</returns>
        public static List<FileInfo> GetAllLevelFiles()
        {
            // Collects root files first and then each subfolder's files. The extension test is an
            // exact, case-sensitive comparison with ".bin".
            List<FileInfo> result = new List<FileInfo>();
            foreach(FileInfo fileInfo in GetRootLevelDir().GetFiles()) {
                if(fileInfo.Extension == ".bin") {
                    result.Add(fileInfo);
                }
            }
            foreach(DirectoryInfo dirInfo in GetAllLevelDirs()) {
                foreach(FileInfo fileInfo in dirInfo.GetFiles()) {
                    if(fileInfo.Extension == ".bin") {
                        result.Add(fileInfo);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the logger
        /// </summary>
        public static EditorLogger GetLogger()
        {
            return logger;
        }


        // === Game-Cycle relevant: Functions

        /// <summary>
        /// Allows and forbids paining on the level
        /// </summary>
        public static bool UpdateScene_Enabled = true;

        /// <summary>
        /// Allows and forbids paining on the level
        /// </summary>
        public static bool DisplayScene_Enabled = true;


        private static int updateCounter = 0;
        private static int updateTimeCounter = 0;
        private static string currentUpdateTime;

        /// <summary>
        /// Updates the editor scene
        /// </summary>
        /// <param name="elapsedSecondsRaw">Time elapsed since last update</param>
        public static void UpdateScene(float elapsedSecondsRaw)
        {
            try {
                // Does nothing while disabled or with no level open. Elapsed time is scaled by
                // both time factors, so 0.016 s with a TimeFactor of 0.5 and an engine factor of 1
                // becomes 0.008 s.
                if(!UpdateScene_Enabled || editForm.Level == null)
                    return;
                float elapsedSeconds = elapsedSecondsRaw * TimeFactor * ProjectFluid.GameManager.AdditionalTimeFactor;

                // TimeFactor is also passed to the physics configuration on every tick.
                ProjectFluid.GameManager.PhysicsTimeFactorConfig = TimeFactor;

                // Update scene
                ProjectFluid.GameManager.UpdateScene(elapsedSeconds);
                // The scene is updated first, then the editor input manager that KeyboardState
                // reads, then the engine's own input.
                inputMgr.UpdateInput(elapsedSeconds);
                ProjectFluid.GameManager.UpdateInput(elapsedSeconds);

                // Adds each tick's scaled elapsed time in whole milliseconds (cut off, not
                // rounded) and counts the ticks for the update-rate readout.
                updateTimeCounter += (int)(elapsedSeconds * 1000);
                updateCounter++;
                if(frameTimeCounter > 250) {
                    currentUpdateTime = ((float)updateCounter / (float)updateTimeCounter * 1000).ToString("0.00");
                    updateCounter = 0;
                    updateTimeCounter = 0;
                }
            }
            catch(Exception ex) {
                // Exceptions are logged and not rethrown, so a single failing tick does not stop
                // the host loop.
                logger.LogException("EditorManager", "UpdateScene", ex);
            }
        }

        /// <summary>
        /// Delegate for special scene time factor config
        /// </summary>
        public static float TimeFactor = 1;

        /// <summary>
        /// Delegate for editor scene time delay
        /// </summary>
        private static int sceneDisplayDelay = 0;
        public static int SceneDisplayDelay
        {
            get
            {
                return sceneDisplayDelay;
            }
            set
            {
                // Every assignment saves the settings, even when the value has not changed.
                sceneDisplayDelay = value;
                SaveEditorData();
            }
        }

        /// <summary>
        /// Delegate for editor scene quality level
        /// </summary>
        private static int sceneQualityLevel = 0;
        public static int SceneQualityLevel
        {
            get { return sceneQualityLevel; }
            set
            {
                // Every assignment applies the quality level to the engine at once and saves the
                // settings, even when the value has not changed.
                sceneQualityLevel = value;
                ProjectFluid.GameManager.ChangePcQuality(sceneQualityLevel, true, true);
                SaveEditorData();
            }
        }
        /// <summary>
        /// Delegate for editor scene shadow map config
        /// </summary>
        public static bool ShadowMapsEnabled = true;

        private static int frameCounter = 0;
        private static int frameTimeCounter = 0;

        /// <summary>
        /// Draws the editor scene
        /// </summary>
        /// <param name="elapsedSecondsRaw">Time elapsed since last draw</param>
        public static void DisplayScene(float elapsedSecondsRaw)
        {
            try {
                if(DisplayScene_Enabled == false || editForm.Level == null)
                    return;


                // Blocks the calling thread for the delay in milliseconds before each draw.
                if(SceneDisplayDelay != 0) {
                    // Delay the frame to aproximately readout the max graphic performance
                    Thread.Sleep(SceneDisplayDelay);
                }

                // Uses the same scaling as UpdateScene. Because the frame window below counts
                // scaled milliseconds, a TimeFactor of 0.5 doubles the displayed FPS.
                float elapsedSeconds = elapsedSecondsRaw * TimeFactor * ProjectFluid.GameManager.AdditionalTimeFactor;

                // Draw scene
                ProjectFluid.GameManager.DisplayScene(elapsedSeconds);

                frameTimeCounter += (int)(elapsedSeconds * 1000);
                frameCounter++;
                // About every 250 ms of scaled time, the statistics are built into the window
                // title and sent to the form. The counters are then reset even when no scene
                // exists.
                if(frameTimeCounter > 250) {
                    string xyzPosString = "";
                    string xyzVelString = "";
                    // Position and velocity are added only when the scene, current player and
                    // player body all exist. Otherwise both parts stay empty.
                    if(ProjectFluid.GameManager.Scene != null && ProjectFluid.GameManager.Scene.CurrentPlayer != null &&
                            ProjectFluid.GameManager.Scene.CurrentPlayer.Body != null) {
                        xyzPosString = "X:" + ProjectFluid.GameManager.Scene.CurrentPlayer.Position.X.ToString("0.000")
                            + " Y:" + ProjectFluid.GameManager.Scene.CurrentPlayer.Position.Y.ToString("0.000")
                            + " Z:" + ProjectFluid.GameManager.Scene.CurrentPlayer.Position.Z.ToString("0.000");
                        xyzVelString =
                            "X:" + ProjectFluid.GameManager.Scene.CurrentPlayer.Velocity.X.ToString("0.000")
                            + " Y:" + ProjectFluid.GameManager.Scene.CurrentPlayer.Velocity.Y.ToString("0.000")
                            + " Z:" + ProjectFluid.GameManager.Scene.CurrentPlayer.Velocity.Z.ToString("0.000");
                    }
                    if(ProjectFluid.GameManager.Scene != null) {
                        // The window length is always over 250 here, so the division is never by
                        // zero. For example, 16 frames over 260 ms gives 61.54.
                        float currentFps = (float)frameCounter * 1000 / frameTimeCounter;
                        hostingGame.WindowTitle = "FPS:" + currentFps.ToString("0.00")
                            + " - PPS:" + ProjectFluid.GameManager.Scene.PhysUPS.ToString("0.00")
                            + " - DrawJobs:" + ProjectFluid.GameManager.Renderer.LastDrawJobCount
                            + " - DrawCalls:" + ProjectFluid.GameManager.Renderer.DrawStatsDescriptionString
                            + " - " + ProjectFluid.GameManager.Renderer.PostProcessingDescriptionString
                            + " - Quality: " + ProjectFluid.GameManager.QualityManager.CurrentStage
                            + "/" + ProjectFluid.GameManager.QualityManager.StageCount
                            + " - PVS: " + (ProjectFluid.GameManager.CurrentPVSCullRate * 100).ToString("0.00")
                            + "% - " + xyzPosString + "," + xyzVelString
                            + (ProjectFluid.GameManager.Scene != null ? "Time: " + ProjectFluid.GameManager.Scene.SceneTime.ToString("0.00") : "");
                        editForm.ShowFrameCount(currentFps, ProjectFluid.GameManager.Scene.PhysUPS);
                    }
                    frameCounter = 0;
                    frameTimeCounter = 0;
                }
            }
            catch(Exception ex) {
                // Draw errors are logged and not rethrown, in the same way as in UpdateScene.
                logger.LogException("EditorManager", "DisplayScene", ex);
            }
        }

        public static void EnableEditorGUI()
        {
            // The engine's debug keys are active exactly while the editor GUI is disabled. Neither
            // method does anything before the form is set.
            if(editForm != null) {
                editForm.Enabled = true;
                IsEditorEnabled = true;
                ProjectFluid.GameManager.DebugKeysKeyboardDebugActive = false;
            }
        }

        public static void DisableEditorGUI()
        {
            // The reverse of EnableEditorGUI: the form is disabled and the engine's keyboard debug
            // keys are turned on.
            if(editForm != null) {
                editForm.Enabled = false;
                IsEditorEnabled = false;
                ProjectFluid.GameManager.DebugKeysKeyboardDebugActive = true;
            }
        }

        // === Game-Cycle relevant: Events

        /// <summary>
        /// Informs the subscribers of a new created tile
        /// </summary>
        public static void TriggerTileSetEvent(Tile setTile)
        {
            // A null tile is ignored. Otherwise the tile is marked for redraw before any
            // subscriber runs.
            if(setTile == null)
                return;
            setTile.EnforceRedraw = true;
            if(OnTileSetEvent != null)
                OnTileSetEvent.Invoke(setTile);
        }
        #endregion Level

        #region Editor

        /// <summary>
        /// Marks a level-zone (x/z) position to be a marked
        /// </summary>
        /// <param name="x">The X coordinate to mark</param>
        /// <param name="z">The Z coordinate to mark</param>
        public static void AddMarker(int x, int z)
        {
            // Positions are stored with Y = 0. The Contains check keeps each position in the list
            // only once.
            Integer3 val = new Integer3(x, 0, z);
            if(!markers.Contains(val))
                markers.Add(val);
        }

        /// <summary>
        /// Removes the marking of a level-zone
        /// </summary>
        /// <param name="x">The X coordinate to unmark</param>
        /// <param name="z">The Z coordinate to unmark</param>
        public static void RemoveMarker(int x, int z)
        {
            Integer3 val = new Integer3(x, 0, z);
            // Removes only an entry that is present.
            if(markers.Contains(val))
                markers.Remove(val);
        }

        /// <summary>
        /// Checks if a level-zone if marked
        /// </summary>
        /// <param name="x">The X coordinate to check</param>
        /// <param name="z">The Z coordinate to check</param>
        /// <returns>Indicating if the level-zone is marked or not</returns>
        public static bool IsMarked(int x, int z)
        {
            Integer3 val = new Integer3(x, 0, z);
            // Uses the same Y = 0 form as AddMarker for the lookup.
            return markers.Contains(val);
        }

        /// <summary>
        /// Removes all level-zone markings
        /// </summary>
        public static void ClearMarkers()
        {
            // Empties the whole marker list at once.
            markers.Clear();
        }

        // === Events

        /// <summary>
        /// Is called for every keyboard state to check if shortcuts are used
        /// </summary>
        /// <param name="kState"></param>
        public static void HandleKeyboardInput(Microsoft.Xna.Framework.Input.KeyboardState kState)
        {
            // Shortcuts work only while the cursor is over the level panel. Each uses a WasKeyDown
            // flag so it fires once on the first state with its keys down and fires again only
            // after a release, not on every state while the keys are held.
            if(editForm != null && editForm.IsCursorOnLevelPanel) {
                // ADD / SUBTRACT: level selection
                if(kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.Add))) {
                    // Moves up one layer, at most to LayerCount - 1.
                    if(!_HandleKeyboardInput_WasKeyDown_Add && Level != null && editForm.Layer < Level.LayerCount - 1) {
                        _HandleKeyboardInput_WasKeyDown_Add = true;
                        editForm.Layer = editForm.Layer + 1;
                    }
                }
                else {
                    _HandleKeyboardInput_WasKeyDown_Add = false;
                }
                if(kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.Subtract))) {
                    // Moves down one layer, but never below layer 0.
                    if(!_HandleKeyboardInput_WasKeyDown_Subtract && Level != null && editForm.Layer != 0) {
                        _HandleKeyboardInput_WasKeyDown_Subtract = true;
                        editForm.Layer = editForm.Layer - 1;
                    }
                }
                else {
                    _HandleKeyboardInput_WasKeyDown_Subtract = false;
                }

                // STRG + C: Copy
                if((kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.LeftControl)) ||
                        kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.RightControl))) &&
                    kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.C))) {
                    if(!_HandleKeyboardInput_WasKeyDown_Copy && Level != null) {
                        editForm.CopySelectedTile();
                        _HandleKeyboardInput_WasKeyDown_Copy = true;
                    }
                }
                else {
                    _HandleKeyboardInput_WasKeyDown_Copy = false;
                }

                // STRG + X: Cut
                if((kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.LeftControl)) ||
                        kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.RightControl))) &&
                    kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.X))) {
                    if(!_HandleKeyboardInput_WasKeyDown_Cut && Level != null) {
                        editForm.CutSelectedTile();
                        _HandleKeyboardInput_WasKeyDown_Cut = true;
                    }
                }
                else {
                    _HandleKeyboardInput_WasKeyDown_Cut = false;
                }

                // STRG + V: Paste
                if((kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.LeftControl)) ||
                        kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.RightControl))) &&
                    kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.V))) {
                    if(!_HandleKeyboardInput_WasKeyDown_Paste && Level != null) {
                        editForm.PasteTile();
                        _HandleKeyboardInput_WasKeyDown_Paste = true;
                    }
                }
                else {
                    _HandleKeyboardInput_WasKeyDown_Paste = false;
                }

                // DEL: Delete
                if(kState.IsKeyDown((Microsoft.Xna.Framework.Input.Keys.Delete))) {
                    if(!_HandleKeyboardInput_WasKeyDown_Delete && Level != null) {
                        editForm.DeleteSelectedTile();
                        _HandleKeyboardInput_WasKeyDown_Delete = true;
                    }
                }
                else {
                    _HandleKeyboardInput_WasKeyDown_Delete = false;
                }
            }
        }

        /// <summary>
        /// These flags remember whether each shortcut's keys were down on the previous state. They
        /// are set when the action runs and cleared on release.
        /// </summary>
        private static bool _HandleKeyboardInput_WasKeyDown_Add = false;
        private static bool _HandleKeyboardInput_WasKeyDown_Subtract = false;
        private static bool _HandleKeyboardInput_WasKeyDown_Copy = false;
        private static bool _HandleKeyboardInput_WasKeyDown_Cut = false;
        private static bool _HandleKeyboardInput_WasKeyDown_Paste = false;
        private static bool _HandleKeyboardInput_WasKeyDown_Delete = false;

        public static bool CreateNewLevelpack(bool noReload = false)
        {
            CreateNewLevelpackForm form = new CreateNewLevelpackForm();
            // Returns false on Cancel, when the pack cannot be created, or when the new pack
            // cannot then be selected. noReload is passed through to TrySelectLevelPack.
            if(form.ShowDialog() == DialogResult.OK) {
                if(LevelpackMgr.CreateNewLevelpack(form.NewLevelpackName, form.NewLevelpackDescr)) {
                    if(!TrySelectLevelPack(form.NewLevelpackName, noReload)) {
                        MessageboxHelper.ShowEditorErrorMessage("Failed to open newly created level",
                            MessageBoxButtons.OK);
                        return false;
                    }

                    return true;
                }

                MessageboxHelper.ShowEditorErrorMessage("Failed to create levelpack",
                    MessageBoxButtons.OK);
                return false;
            }
            return false;
        }

        public static bool CreateNewLevel()
        {
            // The new level gets the next free index. For example, a highest index of 7 gives 8,
            // which is shown in the form and used for the new level.
            uint highest = HighestLevelIndex + 1;
            CreateNewLevelForm form = new CreateNewLevelForm(highest);
            if(form.ShowDialog() == DialogResult.OK) {
                // The level is built from the name, size, layers and music entered in the form,
                // then opened through ChangeLevel.
                EditorLevel newLevel = new EditorLevel(highest, editForm, true, null, null, true, form.NewLevelName,
                    form.NewLevelWidth,
                    form.NewLevelLayers,
                    form.NewLevelDepth,
                    form.NewLevelMusic);
                ChangeLevel(newLevel);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes the current level to a new one including redundant tasks
        /// </summary>
        /// <param name="level">The new level to use</param>
        private static void ChangeLevel(EditorLevel level)
        {
            // The form is told before and after the level is replaced.
            editForm.OnLevelChanging();
            editForm.Level = level;
            editForm.OnLevelChanged();

            // Update and save the recently opened levels
            if(RecentlyOpenedLevels.Contains(editForm.Level.Index))
                RecentlyOpenedLevels.Remove(editForm.Level.Index);
            // The recent list is most-recent-first with at most 10 entries. An existing entry is
            // removed first, the last entry is dropped if the list is full, and the new index goes
            // to the front. For example, [5, 3, 8] after opening 3 becomes [3, 5, 8]. The list is
            // then saved.
            if(RecentlyOpenedLevels.Count == 10)
                RecentlyOpenedLevels.RemoveAt(9);
            RecentlyOpenedLevels.Insert(0, editForm.Level.Index);
            SaveEditorData();
        }

        /// <summary>
        /// Imports a level from hdd
        /// </summary>
        public static bool ImportLevel()
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Title = "Select Image";
            openfile.Filter = "Level files (.bin)|*.bin|All Files (*.*)|*.*";
            // The imported level gets the next free index and is opened through ChangeLevel. Any
            // failure is shown to the user and returns false.
            if(openfile.ShowDialog() == DialogResult.OK) {
                try {
                    uint index = HighestLevelIndex + 1;
                    EditorLevel imported = new EditorLevel(openfile.FileName, index, editForm);
                    ChangeLevel(imported);
                    return true;
                }
                catch(Exception ex) {
                    MessageboxHelper.ShowEditorErrorMessage("Failed to import level: " + ex.Message, MessageBoxButtons.OK);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the site where the editor can be downloaded
        /// </summary>
        public static void ShowEditorHelp()
        {
            // Opens the help page in the system's default browser through the shell.
            Process.Start("http://steamcommunity.com/sharedfiles/filedetails/?id=558087516");
        }

        /// <summary>
        /// Opens the site where the steam entropy community can be found
        /// </summary>
        public static void ShowEntropyCommunity()
        {
            // Opens the community page in the default browser in the same way.
            Process.Start("http://steamcommunity.com/app/334830");
        }

        #endregion Editor
    }
}
