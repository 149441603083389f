/*
 * Serves as the main window of the level editor. It holds the tile-type, texture and brush
 * palettes, the zoomable level panel, the property grid for the selected tile, the undo/redo
 * controls and a set of child windows. The constructor builds the palettes, binds the four
 * undo/redo delegates and applies the size-based layout once; InitializeFinally is meant to run
 * afterwards to copy logger and display-delay settings from EditorManager into the menus.
 * Assigning Level enables the toolbar and level menu, closes any open properties window, stores
 * the level and then calls LevelLoaded, while OnLevelChanged masks the panel to the level's
 * extent. Tile selection goes through SelectTile, which flags tiles for redraw and updates the
 * cursor label and property grid through the LastSelectedTile setter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProjectFluid;
using QUARAREN.GUI;
using System.Drawing;
using QUARAREN;
using System.Diagnostics;

namespace ProjectFluidEditor.GUI
{
    public partial class EditorForm : Form
    {
        /// <summary>
        /// A delegate method to make button state changes multithread-callable.
        /// </summary>
        public delegate void SetButtonStateDelegate();

        private const int UpdateFrameDisp_Interv = 500;
        /// <summary>
        /// All four are assigned once in the constructor to the matching Set_* methods; being
        /// readonly, they cannot be replaced afterwards, so callers holding them always reach those
        /// methods.
        /// </summary>
        public readonly SetButtonStateDelegate Set_UndoPossible_Delegate;
        public readonly SetButtonStateDelegate Set_UndoImpossible_Delegate;
        public readonly SetButtonStateDelegate Set_RedoPossible_Delegate;
        public readonly SetButtonStateDelegate Set_RedoImpossible_Delegate;


        /// <summary>
        /// Backing field for LastSelectedTile; null means no tile is selected, which is also the
        /// starting state.
        /// </summary>
        private Tile _lastSelectedTile = null;
        /// <summary>
        /// The last tile which has been clicked/otherwise selected.
        /// </summary>
        public Tile LastSelectedTile
        {
            get { return _lastSelectedTile; }
            // Only code in this class can assign the selection, and in the shown code only
            // SelectTile does, so label and property grid never drift from the stored tile.
            private set
            {
                _lastSelectedTile = value;
                if (_lastSelectedTile != null)
                {
                    // Reads back through the getter, which returns the field just set; a tile at
                    // X=3, Y=1, Z=7 shows as "3 | 1 | 7".
                    lb_CursorPos.Text = LastSelectedTile.X.ToString() + " | " + LastSelectedTile.Y.ToString() + " | " + LastSelectedTile.Z.ToString();
                }
                else
                {
                    // Clearing the selection empties the coordinate label instead of leaving the
                    // old position visible.
                    lb_CursorPos.Text = "";
                }
                // A PropertyGrid edits the object it is given directly, so changes made in the
                // grid act on the selected tile itself; a null value leaves the grid empty.
                propertyGrid_Blocks.SelectedObject = value;
            }
        }

        /// <summary>
        /// Whether the cursor is over the level-editor-panel.
        /// </summary>
        public bool IsCursorOnLevelPanel
        {
            // Read live from the panel on every access; nothing is cached here.
            get { return levelEditorPanel.IsCursorOnPanel; }
        }

        /// <summary>
        /// Whether a marker is being set.
        /// </summary>
        public bool IsMarkerSetting = false;

        /// <summary>
        /// Index into the texture palette; it starts at 0 to match the constructor selecting
        /// palette entry 0.
        /// </summary>
        public int CurrentTileTextureBrush = 0;
        /// <summary>
        /// Starts false; the constructor sets it to false again.
        /// </summary>
        public bool CurrentTileAcceptShotBrush = false;

        /// <summary>
        /// The editor starts in tile-type mode, matching the mode of the initial brush below.
        /// </summary>
        public EditorMode CurrentEditorMode = EditorMode.TileType;
        /// <summary>
        /// The initial brush is the single-tile Brush1 in tile-type mode, with an empty tile at the
        /// origin as its template.
        /// </summary>
        public EditorBrush CurrentBrush = new EditorBrush(EditorMode.TileType, EditorBrushType.Brush1, new EmptyTile(0, 0, 0));
        /// <summary>
        /// Both brush height offsets start at zero, so the brush begins acting on a single layer
        /// height.
        /// </summary>
        public int CurrentBrushHeightUp = 0;
        public int CurrentBrushHeightDown = 0;

        /// <summary>
        /// Starts as an empty tile at the origin rather than null.
        /// </summary>
        Tile lastBrushTile = new EmptyTile(0, 0, 0);
        /// <summary>
        /// Starts as SolidBlock, the same type the constructor selects in the type palette.
        /// </summary>
        TileType lastSelectedTileType = TileType.SolidBlock;

        /// <summary>
        /// Stays null until the Level setter assigns a level; the getter returns it as is.
        /// </summary>
        EditorLevel editedLevel = null; //the level to edit

        bool settingLevel = false;

        /// <summary>
        /// Captured in the constructor right after SetTitle, so it holds the title as set at
        /// startup.
        /// </summary>
        string oldCaption;

        /// <summary>
        /// At most one properties window is tracked; the Level setter closes and forgets it, and
        /// EditorForm_EnabledChanged mirrors this form's enabled state onto it.
        /// </summary>
        LevelPropertiesForm levelPropertiesForm = null;
        /// <summary>
        /// The list object itself never changes; EditorForm_EnabledChanged walks it and skips forms
        /// that are already disposed, so entries may outlive their windows.
        /// </summary>
        readonly List<LevelLayerForm> levelLayerForms = new List<LevelLayerForm>();

        /// <summary>
        /// These child windows stay null until something opens them.
        /// </summary>
        MaterialEditor materialForm = null;
        TileAssistantForm tileAssistForm = null;
        MagicPathView magicPathForm = null;
        GameStatisticsReport gameStatsReport = null;

        /// <summary>
        /// Filled in the constructor with the eight overlay menu items so OnLevelChanging can
        /// uncheck them as a group.
        /// </summary>
        readonly List<ToolStripMenuItem> levelStatsOverlayMenuItems = new List<ToolStripMenuItem>();

        readonly Stopwatch updateFrameSW = new Stopwatch();
        float fps_Sum = 0;
        float pps_Sum = 0;
        int fps_Ct = 0;
        int pps_Ct = 0;

        bool settingLevelZoneControls = false;
        bool _settingBrush = false;
        bool _tabCtrl_EditType_isSetting = false;

        /// <summary>
        /// Standard Windows Forms container for components created by the designer code.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The control fields below are created by InitializeComponent and stay null until it runs,
        /// which is why the constructor calls it before touching any control.
        /// </summary>
        private System.Windows.Forms.MenuStrip mainMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newLevelToolStripMenuItem;
        private System.Windows.Forms.NumericUpDown nudChangeCurrentLayer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolStripMenuItem openLevelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.TrackBar trackBar_Zoom;
        private QUARAREN.GUI.BitMapItemZoomPanel levelEditorPanel;
        private System.Windows.Forms.ListBox listBox_TypePalette;
        /// <summary>
        /// The one control exposed publicly; EditorForm_SizeChanged places it along the bottom edge
        /// next to the recent-brushes list.
        /// </summary>
        public System.Windows.Forms.ListBox loggingBox;
        private System.Windows.Forms.PropertyGrid propertyGrid_Blocks;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.Timer logBoxTimer;
        private System.Windows.Forms.ToolStripMenuItem levelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem levelPropertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolBarStrip;
        private System.Windows.Forms.Panel pl_RightTools;
        private System.Windows.Forms.ToolStripButton toolBar_LevelSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton toolBar_PasteTile;
        private System.Windows.Forms.TabControl tabCtrl_EditType;
        private System.Windows.Forms.TabPage tabPage_Type;
        private System.Windows.Forms.TabPage tabPage_Texture;
        private System.Windows.Forms.ListBox listBox_TexturePalette;
        private System.Windows.Forms.PictureBox pBox_TileTexturePrev;
        private System.Windows.Forms.ToolStripButton toolBar_Undo;
        private System.Windows.Forms.ToolStripButton toolBar_Redo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem revertToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hotkeysToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showSelectedLevelLayerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showLevelLayerAboveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showLevelLayerBelowToolStripMenuItem;
        private System.Windows.Forms.ListBox listBox_RecentBrushes;
        private System.Windows.Forms.ToolStripMenuItem setSizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileOperationsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem developerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateLevelFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recentlyOpenedToolStripMenuItem;
        private System.Windows.Forms.TabControl tabCtrl_Brushes;
        private System.Windows.Forms.TabPage tabPage_Brushes;
        private System.Windows.Forms.RadioButton rb_Brush_Rect_9;
        private System.Windows.Forms.RadioButton rb_Brush_Rect_5;
        private System.Windows.Forms.RadioButton rb_Brush_Rect_3;
        private System.Windows.Forms.RadioButton rb_BucketFill_2D;
        private System.Windows.Forms.RadioButton rb_Brush_Rect_1;
        private System.Windows.Forms.TabPage tabPage_Marker;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel pl_Brushes;
        private System.Windows.Forms.Button bt_Brush_HeightDown;
        private System.Windows.Forms.Button bt_Brush_HeightUp;
        private System.Windows.Forms.RadioButton rb_Brush_Rect_15;
        private System.Windows.Forms.Panel pl_BrushUpDown;
        private System.Windows.Forms.TabPage tabPage_Zones;
        private System.Windows.Forms.CheckBox cb_SetMarkers;
        private System.Windows.Forms.Button bt_ClearMarkers;
        private System.Windows.Forms.GroupBox gb_SelectedLevelZone;
        private System.Windows.Forms.NumericUpDown nud_LevelZone_MaxX;
        private System.Windows.Forms.NumericUpDown nud_LevelZone_MinX;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown nud_LevelZone_MaxZ;
        private System.Windows.Forms.NumericUpDown nud_LevelZone_MaxY;
        private System.Windows.Forms.NumericUpDown nud_LevelZone_MinZ;
        private System.Windows.Forms.NumericUpDown nud_LevelZone_MinY;
        private System.Windows.Forms.Button bt_DeleteLevelZone;
        private System.Windows.Forms.Button bt_AddNewLevelZone;
        private System.Windows.Forms.ListBox listBox_Zones;
        private System.Windows.Forms.Button bt_DelZoneLink;
        private System.Windows.Forms.Button bt_AddZoneLink;
        private System.Windows.Forms.ListBox listBox_ZoneLinks;
        private System.Windows.Forms.Label lb_CursorPos;
        private System.Windows.Forms.ToolStripMenuItem exportAllGameLevelsToolStripMenuItem;
        private System.Windows.Forms.TrackBar tbChangeCurrentLayer;
        private System.Windows.Forms.ToolStripMenuItem showTileAssistantToolStripMenuItem;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolStripMenuItem showMagicPathViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mapPackToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportTitleMenuCreditsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem achievementFinderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem packLevelsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem detailedStatsViewerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem analyzeStatsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showStatsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator19;
        private System.Windows.Forms.ToolStripMenuItem levelStatsOverlayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deathsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shotsFiredToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shotsAnchoredToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fPSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeReverseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buildBlocksCollectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lavaThrowerTriggerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem positionToolStripMenuItem;
        private System.Windows.Forms.PictureBox pBBrushPreview;
        private System.Windows.Forms.Panel pl_LevelProperties;
        private System.Windows.Forms.ToolStripMenuItem camPathToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quickstartPathTrackingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startConfigPathTrackingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopPathTrackingToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem playCamPathToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem performanceAgentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quickstartTrackingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startConfigureTrackingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopTrackingToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem showTrackingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cutTracksToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox_LoggingLevel;
        private System.Windows.Forms.ToolStripMenuItem logStackTraceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editMaterialsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newLevelpackToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem publishLevelpackToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxFpsHandbrake;
        private System.Windows.Forms.ToolStripMenuItem showHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem entropySteamForumToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manageLevelpackToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem copyTileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteTileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem fillLayerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyLayerUpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyLayerDownToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolBar_CopyTile;
        private System.Windows.Forms.ToolStripButton toolBar_CutTile;
        private System.Windows.Forms.ToolStripMenuItem cutTileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteTileToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButtonCopyMoveAreas;
        private System.Windows.Forms.ToolStripMenuItem importLevelToolStripMenuItem;

        /// <summary>
        /// Builds the window's fixed content; InitializeFinally still has to be called afterwards
        /// for the logger and display-delay settings.
        /// </summary>
        public EditorForm()
        {
            // Must come first: every later line here reads or writes controls that exist only
            // after this call.
            InitializeComponent();
            // The order of these eight additions does not matter to OnLevelChanging, which
            // unchecks every entry alike.
            levelStatsOverlayMenuItems.Add(positionToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(fPSToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(deathsToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(shotsAnchoredToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(shotsFiredToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(timeReverseToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(buildBlocksCollectToolStripMenuItem);
            levelStatsOverlayMenuItems.Add(lavaThrowerTriggerToolStripMenuItem);

            // Sets the brush buttons' images and tags, so each radio button carries its
            // EditorBrushType from the start.
            Init_BrushPalette();
            Init_TypePalette();

            lb_CursorPos.Text = "";

            // SetTitle runs before the next line so that oldCaption captures the title it
            // produced.
            SetTitle();
            oldCaption = Text;

            // Binding the delegates here is the only place the readonly fields can be set.
            Set_UndoPossible_Delegate = Set_UndoPossible;
            Set_UndoImpossible_Delegate = Set_UndoImpossible;
            Set_RedoPossible_Delegate = Set_RedoPossible;
            Set_RedoImpossible_Delegate = Set_RedoImpossible;

            // Repeats the field initializers so brush state is explicit before the texture palette
            // is filled.
            CurrentTileTextureBrush = 0;
            CurrentTileAcceptShotBrush = false;

            // Cleared first so the list holds only the entries added below.
            listBox_TexturePalette.Items.Clear();

            // Adds a fixed count of 28 names, one per palette index, so a list position equals its
            // palette index; entry 0 lines up with CurrentTileTextureBrush = 0.
            for (int i = 0; i < 28; i++)
            {
                listBox_TexturePalette.Items.Add(BlockTextureLibrary.GetBlockColorMap_Name_Palette(i));
            }

            // The flag is raised around the two programmatic selections below and lowered right
            // after, marking them as set by the constructor rather than by the user.
            _settingBrush = true;
            listBox_TypePalette.SelectedItem = TileType.SolidBlock;
            listBox_TexturePalette.SelectedIndex = 0;
            _settingBrush = false;

            // The developer menu is made visible unconditionally.
            developerToolStripMenuItem.Visible = true;

            // Runs the resize layout once with null arguments so the controls are placed before
            // the first real resize; the handler reads only the form's own size.
            EditorForm_SizeChanged(null, null);
        }

        /// <summary>
        /// Sets slider values to the correct value.
        /// Shall be called after the EditorForm is initialized.
        /// </summary>
        public void InitializeFinally()
        {
            // Detailedness is used directly as a combo-box index, so it must lie within the
            // combo's item range or the assignment throws ArgumentOutOfRangeException.
            toolStripComboBox_LoggingLevel.SelectedIndex = EditorManager.GetLogger().Detailedness;
            // The check mark mirrors the logger's current stack-logging setting.
            logStackTraceToolStripMenuItem.Checked = EditorManager.GetLogger().StackLogging;

            // Writes the current delay as text; this form does not parse it back here.
            toolStripTextBoxFpsHandbrake.TextBox.Text = EditorManager.SceneDisplayDelay.ToString();
        }

        /// <summary>
        /// Unchecks the whole group of stats-overlay menu items registered in the constructor, so
        /// no overlay choice carries over to the next level.
        /// </summary>
        public void OnLevelChanging()
        {
            foreach (ToolStripMenuItem item in levelStatsOverlayMenuItems)
            {
                item.Checked = false;
            }
        }

        /// <summary>
        /// Called if the level changed successfully
        /// </summary>
        public void OnLevelChanged()
        {
            // With no level loaded the panel mask is left as it was.
            if (EditorManager.Level != null)
            {
                // Turns on the mask and spans it from the panel origin to the level's size in
                // pixels.
                levelEditorPanel.PrivateValues.maskEnabled = true;
                levelEditorPanel.PrivateValues.maskRectangleMin = new Point(0, 0);
                // Width and depth are each multiplied by the tile size; with a tile size of s, a
                // level 20 wide and 12 deep gives a maximum of (20·s, 12·s). Depth, not height,
                // supplies the vertical extent because the panel shows one layer.
                levelEditorPanel.PrivateValues.maskRectangleMax = new Point((int)EditorManager.Level.Width * TileBitmapItem.TileSize, (int)EditorManager.Level.Depth * TileBitmapItem.TileSize);
                // Refreshes with true so the new mask is drawn immediately.
                levelEditorPanel.Refresh(true);
            }
        }

        /// <summary>
        /// Fills the type list in a fixed order of groups. Each group starts with a plain string
        /// header, so any item in the list is either a string or a TileTypePaletteItem and code
        /// reading the selection has to tell the two apart.
        /// </summary>
        void Init_TypePalette()
        {
            // Cleared first so a repeated call does not duplicate entries.
            listBox_TypePalette.Items.Clear();

            listBox_TypePalette.Items.Add("--- Basic Blocks ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.SolidBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.AcceptShot));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.TransparentBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.BouncyBlock));

            listBox_TypePalette.Items.Add("--- Spheres ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Acid));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Lava));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Stone));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Water));

            listBox_TypePalette.Items.Add("--- I-Beam ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.IBeam_LeftRight));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.IBeam_UpDown));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.IBeam_Forward));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.CustomIBeam));

            listBox_TypePalette.Items.Add("--- Current ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.ConductiveBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.InsulatedConductiveBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.CurrentSource));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.CurrentPipe_LeftRight));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.CurrentPipe_UpDown));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.CurrentPipe_Forward));

            listBox_TypePalette.Items.Add("--- Sensors/Triggers ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.AciditySensor));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.AcidityTrigger));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.TemperatureSensor));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.TemperatureTrigger));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.WeightSensor));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.WeightTrigger));

            listBox_TypePalette.Items.Add("--- Teleport Block ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.MovableBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Marker));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.MovableBlockTrigger));

            listBox_TypePalette.Items.Add("--- Decorative Blocks ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FreeBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.HalfBrokenBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.BrokenBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.BlockDispenser));

            listBox_TypePalette.Items.Add("--- Player + Interaction ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Player));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.InfoBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.LevelUp));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.EndOfLevel));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.InvisibleTrigger));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.GraviTilt));

            listBox_TypePalette.Items.Add("--- Pink/Construction Orbs ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.PlayerMagic));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Magic));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.MagicSpawn));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.MagicHangout));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.MagicBuildBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.MagicMarker));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.BuildblockKiller));

            listBox_TypePalette.Items.Add("--- Throw Orbs ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FluidThrowWater));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FluidThrowAcid));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FluidThrowStone));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FluidThrowLava));

            listBox_TypePalette.Items.Add("--- Lights ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.PointLight));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.SpotLight));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.LightAnchor));

            listBox_TypePalette.Items.Add("--- Decoration ---");
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.BorderSteelBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Grass));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.GrassBurnable));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Skybox));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Particle));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.IntroGiantBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.EndGiantBlock));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Graffiti));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FogVolume));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Gate));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FluidPool));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Projector));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.EnergyField));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.FixedGraviSpot));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.EntropySpot));
            listBox_TypePalette.Items.Add(new TileTypePaletteItem(TileType.Centering));
        }

        /// <summary>
        /// Gives each brush radio button its image and stores its EditorBrushType in Tag, so the
        /// brush type can be read back from whichever button is checked.
        /// </summary>
        void Init_BrushPalette()
        {
            rb_Brush_Rect_1.BackgroundImage = ProjectFluidEditor.Properties.Resources.brush_rect_1;
            rb_Brush_Rect_3.BackgroundImage = ProjectFluidEditor.Properties.Resources.brush_rect_3;
            rb_Brush_Rect_5.BackgroundImage = ProjectFluidEditor.Properties.Resources.brush_rect_5;
            rb_Brush_Rect_9.BackgroundImage = ProjectFluidEditor.Properties.Resources.brush_rect_9;
            rb_Brush_Rect_15.BackgroundImage = ProjectFluidEditor.Properties.Resources.brush_rect_15;
            rb_BucketFill_2D.BackgroundImage = ProjectFluidEditor.Properties.Resources.bucketFill_2D;
            // Tags map sizes 1, 3, 5, 9 and 15 and the 2D bucket fill one-to-one onto the
            // EditorBrushType values.
            rb_Brush_Rect_1.Tag = EditorBrushType.Brush1;
            rb_Brush_Rect_3.Tag = EditorBrushType.Brush3;
            rb_Brush_Rect_5.Tag = EditorBrushType.Brush5;
            rb_Brush_Rect_9.Tag = EditorBrushType.Brush9;
            rb_Brush_Rect_15.Tag = EditorBrushType.Brush15;
            rb_BucketFill_2D.Tag = EditorBrushType.Fill2D;
        }

        /// <summary>
        /// Asks for confirmation only when the close did not come from EditorManager itself.
        /// </summary>
        private void EditorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When EditorManager is already closing, the handler does nothing and the form closes
            // without a question.
            if (!EditorManager.IsClosing)
            {
                // Answering Yes leaves e.Cancel false, so this form closes after
                // EditorManager.CloseEditor runs.
                if (MessageboxHelper.ShowEditorQuestionMessage("Really close Editor?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    EditorManager.CloseEditor();
                }
                else
                {
                    // Answering No cancels the close and leaves everything open.
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Lays out every resizable control from the form's current Width and Height using fixed
        /// offsets, so moving a control in the designer also means changing the matching offset
        /// here.
        /// </summary>
        private void EditorForm_SizeChanged(object sender, EventArgs e)
        {
            trackBar_Zoom.Height = Height - 215;
            // For a 1280×800 form the panel becomes 826×622 pixels.
            levelEditorPanel.Size = new Size(Width - 454, Height - 178);
            // The zoom slider keeps a 45-pixel width and takes the panel's height, 622 for an
            // 800-pixel-high form.
            trackBar_Zoom.Size = new Size(45, levelEditorPanel.Height);
            // The width is fixed at 2000 pixels regardless of form size; only the height stays as
            // designed.
            pl_LevelProperties.Size = new Size(2000, pl_LevelProperties.Height);
            pl_Brushes.Size = new Size(200, Height - 98);
            // The recent-brushes list sits 124 pixels above the form's bottom edge, at y 676 for
            // an 800-pixel-high form, the same row as the logging box.
            listBox_RecentBrushes.Location = new Point(202, Size.Height - 124);

            // The tab control height drives the lists inside it; at an 800-pixel-high form the
            // tabs are 612 high, the type list 582, the texture list 431, and the preview box
            // starts at y 451, 20 pixels below the texture list.
            tabCtrl_EditType.Size = new Size(191, Height - 188);
            listBox_TypePalette.Size = new Size(180, tabCtrl_EditType.Height - 30);
            listBox_TexturePalette.Size = new Size(180, tabCtrl_EditType.Height - 181);
            pBox_TileTexturePrev.Location = new Point(0, tabCtrl_EditType.Height - 161);

            // At 1280 pixels wide the logging box starts at x 363 and is 665 pixels wide, keeping
            // a fixed height of 82.
            loggingBox.Location = new Point(363, Height - 124);
            loggingBox.Size = new Size(Width - 615, 82);

            // The right-hand tool panel is anchored 251 pixels from the right edge, at x 1029 for
            // a 1280-pixel-wide form.
            pl_RightTools.Location = new Point(Width - 251, 24);
            pl_RightTools.Size = new Size(235, Height - 22);
            propertyGrid_Blocks.Size = new Size(188, Height - 100);
        }

        /// <summary>
        /// Propagates this form's enabled state to the properties window and every layer window, so
        /// they are disabled and re-enabled together with it.
        /// </summary>
        private void EditorForm_EnabledChanged(object sender, EventArgs e)
        {
            if (levelPropertiesForm != null) levelPropertiesForm.Enabled = Enabled;

            // Each form is handled on its own: a disposed form is skipped, and an exception from
            // one form is logged instead of stopping the loop over the rest.
            foreach (LevelLayerForm form in levelLayerForms)
            {
                try
                {
                    if (!form.IsDisposed) form.Enabled = Enabled;
                }
                catch
                {
                    EditorManager.GetLogger().LogError(ToString(), "EditorForm_EnabledChanged(2)", "Error while trying to disable an external Layer-Window", 0);
                }
            }
            // On re-enabling, the level grid is rebuilt while keeping the current view position.
            if (Enabled) RepopulateLevelGrid_KeepPosition();
        }

        /// <summary>
        /// The currently used level.
        /// </summary>
        public EditorLevel Level
        {
            get { return editedLevel; }
            set
            {
                // The toolbar and level menu are usable only while a level is assigned; assigning
                // null disables both.
                toolBarStrip.Enabled = !(value == null);
                levelToolStripMenuItem.Enabled = !(value == null);
                // Any open properties window is closed and forgotten before the switch, so none
                // stays open across a level change.
                if (levelPropertiesForm != null)
                {
                    levelPropertiesForm.Close();
                    levelPropertiesForm = null;
                }
                editedLevel = value;
                // LevelLoaded runs after editedLevel is assigned, so it sees the new level.
                LevelLoaded();
            }
        }

        /// <summary>
        /// Changes the selection and refreshes the grid, but only when the new tile differs from
        /// the current one; selecting the same tile again does nothing, even with enforceRedraw
        /// set.
        /// </summary>
        public void SelectTile(Tile selectedTile, bool enforceRedraw = false)
        {
            if (LastSelectedTile != selectedTile)
            {
                // The previous tile is flagged so it is redrawn without its selection look.
                if (LastSelectedTile != null)
                {
                    LastSelectedTile.EnforceRedraw = true;
                }

                // Goes through the property setter, which also updates the coordinate label and
                // the property grid.
                LastSelectedTile = selectedTile;

                // A null selection has nothing to flag, but the grid is still refreshed below.
                if (selectedTile != null)
                {
                    selectedTile.EnforceRedraw = true;
                }

                // Both tiles are flagged before this refresh so it repaints them; enforceRedraw is
                // passed on unchanged.
                RefreshLevelGrid(enforceRedraw);
            }
        }

        public uint Layer
        {
            // The layer is held by the numeric control, whose decimal value is cast to uint on
            // every read.
            get { return (uint)nudChangeCurrentLayer.Value; }
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside its
            // Minimum–Maximum range, so the layer must fit the control's current limits.
            set { nudChangeCurrentLayer.Value = value; }
        }


    }
}
