namespace ProjectFluidEditor.GUI
{
    partial class EditorForm
    {        
        /// <summary>Required method for Designer support - do not modify
        ///the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorForm));
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.editorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentlyOpenedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.packLevelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.newLevelpackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mapPackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageLevelpackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.publishLevelpackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.levelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.revertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.copyTileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteTileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cutTileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteTileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileOperationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.copyLayerUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyLayerDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fillLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.levelPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showSelectedLevelLayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLevelLayerAboveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showLevelLayerBelowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showTileAssistantToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMagicPathViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.entropySteamForumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hotkeysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.developerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripComboBox_LoggingLevel = new System.Windows.Forms.ToolStripComboBox();
            this.logStackTraceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editMaterialsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.camPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quickstartPathTrackingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startConfigPathTrackingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopPathTrackingToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.playCamPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.achievementFinderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.analyzeStatsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showStatsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.levelStatsOverlayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.positionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fPSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deathsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shotsFiredToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shotsAnchoredToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeReverseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buildBlocksCollectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lavaThrowerTriggerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.detailedStatsViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.performanceAgentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quickstartTrackingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startConfigureTrackingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopTrackingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.showTrackingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cutTracksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBoxFpsHandbrake = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.generateLevelFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportAllGameLevelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportTitleMenuCreditsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
            this.nudChangeCurrentLayer = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.trackBar_Zoom = new System.Windows.Forms.TrackBar();
            this.levelEditorPanel = new QUARAREN.GUI.BitMapItemZoomPanel();
            this.listBox_TypePalette = new System.Windows.Forms.ListBox();
            this.loggingBox = new System.Windows.Forms.ListBox();
            this.propertyGrid_Blocks = new System.Windows.Forms.PropertyGrid();
            this.logBoxTimer = new System.Windows.Forms.Timer(this.components);
            this.toolBarStrip = new System.Windows.Forms.ToolStrip();
            this.toolBar_Undo = new System.Windows.Forms.ToolStripButton();
            this.toolBar_Redo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBar_CutTile = new System.Windows.Forms.ToolStripButton();
            this.toolBar_CopyTile = new System.Windows.Forms.ToolStripButton();
            this.toolBar_PasteTile = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCopyMoveAreas = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBar_LevelSettings = new System.Windows.Forms.ToolStripButton();
            this.pl_RightTools = new System.Windows.Forms.Panel();
            this.tabCtrl_EditType = new System.Windows.Forms.TabControl();
            this.tabPage_Type = new System.Windows.Forms.TabPage();
            this.tabPage_Texture = new System.Windows.Forms.TabPage();
            this.pBox_TileTexturePrev = new System.Windows.Forms.PictureBox();
            this.listBox_TexturePalette = new System.Windows.Forms.ListBox();
            this.tabPage_Zones = new System.Windows.Forms.TabPage();
            this.gb_SelectedLevelZone = new System.Windows.Forms.GroupBox();
            this.listBox_ZoneLinks = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.bt_DelZoneLink = new System.Windows.Forms.Button();
            this.bt_AddZoneLink = new System.Windows.Forms.Button();
            this.nud_LevelZone_MaxY = new System.Windows.Forms.NumericUpDown();
            this.nud_LevelZone_MinY = new System.Windows.Forms.NumericUpDown();
            this.nud_LevelZone_MaxX = new System.Windows.Forms.NumericUpDown();
            this.nud_LevelZone_MinX = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.nud_LevelZone_MaxZ = new System.Windows.Forms.NumericUpDown();
            this.nud_LevelZone_MinZ = new System.Windows.Forms.NumericUpDown();
            this.bt_DeleteLevelZone = new System.Windows.Forms.Button();
            this.bt_AddNewLevelZone = new System.Windows.Forms.Button();
            this.listBox_Zones = new System.Windows.Forms.ListBox();
            this.listBox_RecentBrushes = new System.Windows.Forms.ListBox();
            this.tabCtrl_Brushes = new System.Windows.Forms.TabControl();
            this.tabPage_Brushes = new System.Windows.Forms.TabPage();
            this.rb_Brush_Rect_3 = new System.Windows.Forms.RadioButton();
            this.rb_Brush_Rect_15 = new System.Windows.Forms.RadioButton();
            this.pl_BrushUpDown = new System.Windows.Forms.Panel();
            this.bt_Brush_HeightUp = new System.Windows.Forms.Button();
            this.bt_Brush_HeightDown = new System.Windows.Forms.Button();
            this.rb_Brush_Rect_1 = new System.Windows.Forms.RadioButton();
            this.rb_Brush_Rect_9 = new System.Windows.Forms.RadioButton();
            this.rb_Brush_Rect_5 = new System.Windows.Forms.RadioButton();
            this.rb_BucketFill_2D = new System.Windows.Forms.RadioButton();
            this.tabPage_Marker = new System.Windows.Forms.TabPage();
            this.cb_SetMarkers = new System.Windows.Forms.CheckBox();
            this.bt_ClearMarkers = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lb_CursorPos = new System.Windows.Forms.Label();
            this.pl_Brushes = new System.Windows.Forms.Panel();
            this.pBBrushPreview = new System.Windows.Forms.PictureBox();
            this.tbChangeCurrentLayer = new System.Windows.Forms.TrackBar();
            this.pl_LevelProperties = new System.Windows.Forms.Panel();
            this.mainMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudChangeCurrentLayer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Zoom)).BeginInit();
            this.toolBarStrip.SuspendLayout();
            this.pl_RightTools.SuspendLayout();
            this.tabCtrl_EditType.SuspendLayout();
            this.tabPage_Type.SuspendLayout();
            this.tabPage_Texture.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBox_TileTexturePrev)).BeginInit();
            this.tabPage_Zones.SuspendLayout();
            this.gb_SelectedLevelZone.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MaxY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MinY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MaxX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MinX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MaxZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MinZ)).BeginInit();
            this.tabCtrl_Brushes.SuspendLayout();
            this.tabPage_Brushes.SuspendLayout();
            this.pl_BrushUpDown.SuspendLayout();
            this.tabPage_Marker.SuspendLayout();
            this.pl_Brushes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pBBrushPreview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbChangeCurrentLayer)).BeginInit();
            this.pl_LevelProperties.SuspendLayout();
            this.SuspendLayout();
            // mainMenuStrip
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editorToolStripMenuItem,
            this.levelToolStripMenuItem,
            this.windowsToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.developerToolStripMenuItem});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(1234, 24);
            this.mainMenuStrip.TabIndex = 0;
            this.mainMenuStrip.Text = "menuStrip1";
            // editorToolStripMenuItem
            this.editorToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newLevelToolStripMenuItem,
            this.importLevelToolStripMenuItem,
            this.recentlyOpenedToolStripMenuItem,
            this.openLevelToolStripMenuItem,
            this.packLevelsToolStripMenuItem,
            this.toolStripSeparator9,
            this.newLevelpackToolStripMenuItem,
            this.mapPackToolStripMenuItem,
            this.manageLevelpackToolStripMenuItem,
            this.publishLevelpackToolStripMenuItem,
            this.toolStripSeparator2,
            this.quitToolStripMenuItem});
            this.editorToolStripMenuItem.Name = "editorToolStripMenuItem";
            this.editorToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.editorToolStripMenuItem.Text = "File";
            // newLevelToolStripMenuItem
            this.newLevelToolStripMenuItem.Name = "newLevelToolStripMenuItem";
            this.newLevelToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.newLevelToolStripMenuItem.Text = "New Level";
            this.newLevelToolStripMenuItem.ToolTipText = "Create a new level";
            this.newLevelToolStripMenuItem.Click += new System.EventHandler(this.OnNewLevel);
            // importLevelToolStripMenuItem
            this.importLevelToolStripMenuItem.Name = "importLevelToolStripMenuItem";
            this.importLevelToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.importLevelToolStripMenuItem.Text = "Import Level";
            this.importLevelToolStripMenuItem.Click += new System.EventHandler(this.importLevelToolStripMenuItem_Click);
            // recentlyOpenedToolStripMenuItem
            this.recentlyOpenedToolStripMenuItem.Name = "recentlyOpenedToolStripMenuItem";
            this.recentlyOpenedToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.recentlyOpenedToolStripMenuItem.Text = "Recently Opened";
            this.recentlyOpenedToolStripMenuItem.ToolTipText = "Recently opened levels";
            this.recentlyOpenedToolStripMenuItem.DropDownOpening += new System.EventHandler(this.PopulateRecentlyOpenedLevelMenu);
            // openLevelToolStripMenuItem
            this.openLevelToolStripMenuItem.Name = "openLevelToolStripMenuItem";
            this.openLevelToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.openLevelToolStripMenuItem.Text = "Open Level";
            this.openLevelToolStripMenuItem.ToolTipText = "Open a level";
            this.openLevelToolStripMenuItem.DropDownOpening += new System.EventHandler(this.PopulateOpenLevelMenu);
            // packLevelsToolStripMenuItem
            this.packLevelsToolStripMenuItem.Name = "packLevelsToolStripMenuItem";
            this.packLevelsToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.packLevelsToolStripMenuItem.Text = "Open Game Level";
            this.packLevelsToolStripMenuItem.ToolTipText = "Open a game level of the selected levelpack";
            this.packLevelsToolStripMenuItem.DropDownOpening += new System.EventHandler(this.packLevelsToolStripMenuItem_DropDownOpening);
            // toolStripSeparator9
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(169, 6);
            // newLevelpackToolStripMenuItem
            this.newLevelpackToolStripMenuItem.Name = "newLevelpackToolStripMenuItem";
            this.newLevelpackToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.newLevelpackToolStripMenuItem.Text = "New  Levelpack";
            this.newLevelpackToolStripMenuItem.ToolTipText = "Create a new levelpack";
            this.newLevelpackToolStripMenuItem.Click += new System.EventHandler(this.newLevelpackToolStripMenuItem_Click);
            // mapPackToolStripMenuItem
            this.mapPackToolStripMenuItem.Name = "mapPackToolStripMenuItem";
            this.mapPackToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.mapPackToolStripMenuItem.Text = "Select Level Pack";
            this.mapPackToolStripMenuItem.ToolTipText = "Select a levelpack";
            this.mapPackToolStripMenuItem.DropDownOpening += new System.EventHandler(this.mapPackToolStripMenuItem_DropDownOpening);
            // manageLevelpackToolStripMenuItem
            this.manageLevelpackToolStripMenuItem.Name = "manageLevelpackToolStripMenuItem";
            this.manageLevelpackToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.manageLevelpackToolStripMenuItem.Text = "Manage Levelpack";
            this.manageLevelpackToolStripMenuItem.ToolTipText = "Manage the active levelpack";
            this.manageLevelpackToolStripMenuItem.Click += new System.EventHandler(this.manageLevelpackToolStripMenuItem_Click);
            // publishLevelpackToolStripMenuItem
            this.publishLevelpackToolStripMenuItem.Name = "publishLevelpackToolStripMenuItem";
            this.publishLevelpackToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.publishLevelpackToolStripMenuItem.Text = "Publish Levelpack";
            this.publishLevelpackToolStripMenuItem.ToolTipText = "Publish the active level pack";
            this.publishLevelpackToolStripMenuItem.Click += new System.EventHandler(this.publishLevelpackToolStripMenuItem_Click);
            // toolStripSeparator2
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(169, 6);
            // quitToolStripMenuItem
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.quitToolStripMenuItem.Text = "Quit";
            this.quitToolStripMenuItem.ToolTipText = "Exit Entropy Rising Editor";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
            // levelToolStripMenuItem
            this.levelToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.revertToolStripMenuItem,
            this.toolStripSeparator11,
            this.copyTileToolStripMenuItem,
            this.pasteTileToolStripMenuItem,
            this.cutTileToolStripMenuItem,
            this.deleteTileToolStripMenuItem,
            this.tileOperationsToolStripMenuItem,
            this.toolStripSeparator13,
            this.copyLayerUpToolStripMenuItem,
            this.copyLayerDownToolStripMenuItem,
            this.fillLayerToolStripMenuItem,
            this.toolStripSeparator15,
            this.levelPropertiesToolStripMenuItem,
            this.setSizeToolStripMenuItem});
            this.levelToolStripMenuItem.Name = "levelToolStripMenuItem";
            this.levelToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.levelToolStripMenuItem.Text = "Edit";
            // undoToolStripMenuItem
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.undoToolStripMenuItem.Text = "Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.toolBar_Undo_Click);
            // redoToolStripMenuItem
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.redoToolStripMenuItem.Text = "Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.toolBar_Redo_Click);
            // revertToolStripMenuItem
            this.revertToolStripMenuItem.Name = "revertToolStripMenuItem";
            this.revertToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.revertToolStripMenuItem.Text = "Reset to loaded State";
            this.revertToolStripMenuItem.ToolTipText = "Reverts the whole level to the loaded state";
            this.revertToolStripMenuItem.Click += new System.EventHandler(this.revertToolStripMenuItem_Click);
            // toolStripSeparator11
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(181, 6);
            // copyTileToolStripMenuItem
            this.copyTileToolStripMenuItem.Name = "copyTileToolStripMenuItem";
            this.copyTileToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.copyTileToolStripMenuItem.Text = "Copy Tile";
            this.copyTileToolStripMenuItem.Click += new System.EventHandler(this.setCloneTile);
            // pasteTileToolStripMenuItem
            this.pasteTileToolStripMenuItem.Name = "pasteTileToolStripMenuItem";
            this.pasteTileToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.pasteTileToolStripMenuItem.Text = "Paste Tile";
            this.pasteTileToolStripMenuItem.Click += (sender, e) => this.PasteTile();
            // cutTileToolStripMenuItem
            this.cutTileToolStripMenuItem.Name = "cutTileToolStripMenuItem";
            this.cutTileToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.cutTileToolStripMenuItem.Text = "Cut Tile";
            this.cutTileToolStripMenuItem.Click += (sender, e) => this.CutSelectedTile();
            // deleteTileToolStripMenuItem
            this.deleteTileToolStripMenuItem.Name = "deleteTileToolStripMenuItem";
            this.deleteTileToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.deleteTileToolStripMenuItem.Text = "Delete Tile";
            this.deleteTileToolStripMenuItem.Click += (sender, e) => this.DeleteSelectedTile();
            // tileOperationsToolStripMenuItem
            this.tileOperationsToolStripMenuItem.Name = "tileOperationsToolStripMenuItem";
            this.tileOperationsToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.tileOperationsToolStripMenuItem.Text = "Copy/Move Areas";
            this.tileOperationsToolStripMenuItem.Click += new System.EventHandler(this.tileOperationsToolStripMenuItem_Click);
            // toolStripSeparator13
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(181, 6);
            // copyLayerUpToolStripMenuItem
            this.copyLayerUpToolStripMenuItem.Name = "copyLayerUpToolStripMenuItem";
            this.copyLayerUpToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.copyLayerUpToolStripMenuItem.Text = "Copy Layer Up";
            this.copyLayerUpToolStripMenuItem.ToolTipText = "Copies selected Layer to layer above";
            this.copyLayerUpToolStripMenuItem.Click += new System.EventHandler(this.CopySceneUp);
            // copyLayerDownToolStripMenuItem
            this.copyLayerDownToolStripMenuItem.Name = "copyLayerDownToolStripMenuItem";
            this.copyLayerDownToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.copyLayerDownToolStripMenuItem.Text = "Copy Layer Down";
            this.copyLayerDownToolStripMenuItem.ToolTipText = "Copies selected layer to layer below";
            this.copyLayerDownToolStripMenuItem.Click += new System.EventHandler(this.CopySceneDown);
            // fillLayerToolStripMenuItem
            this.fillLayerToolStripMenuItem.Name = "fillLayerToolStripMenuItem";
            this.fillLayerToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.fillLayerToolStripMenuItem.Text = "Fill Layer";
            this.fillLayerToolStripMenuItem.ToolTipText = "Fills selected Layer with selected brush";
            this.fillLayerToolStripMenuItem.Click += new System.EventHandler(this.fillLayer);
            // toolStripSeparator15
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(181, 6);
            // levelPropertiesToolStripMenuItem
            this.levelPropertiesToolStripMenuItem.Name = "levelPropertiesToolStripMenuItem";
            this.levelPropertiesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.levelPropertiesToolStripMenuItem.Text = "Level Settings";
            this.levelPropertiesToolStripMenuItem.Click += new System.EventHandler(this.levelPropertiesToolStripMenuItem_Click);
            // setSizeToolStripMenuItem
            this.setSizeToolStripMenuItem.Name = "setSizeToolStripMenuItem";
            this.setSizeToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.setSizeToolStripMenuItem.Text = "Change Level Size";
            this.setSizeToolStripMenuItem.Click += new System.EventHandler(this.setSizeToolStripMenuItem_Click);
            // windowsToolStripMenuItem
            this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showSelectedLevelLayerToolStripMenuItem,
            this.showLevelLayerAboveToolStripMenuItem,
            this.showLevelLayerBelowToolStripMenuItem,
            this.showTileAssistantToolStripMenuItem,
            this.showMagicPathViewToolStripMenuItem});
            this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
            this.windowsToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
            this.windowsToolStripMenuItem.Text = "Tools";
            // showSelectedLevelLayerToolStripMenuItem
            this.showSelectedLevelLayerToolStripMenuItem.Name = "showSelectedLevelLayerToolStripMenuItem";
            this.showSelectedLevelLayerToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.showSelectedLevelLayerToolStripMenuItem.Text = "Show selectable Level-Layer";
            this.showSelectedLevelLayerToolStripMenuItem.ToolTipText = "Shows a selectable layer in a seperate window";
            this.showSelectedLevelLayerToolStripMenuItem.Visible = false;
            this.showSelectedLevelLayerToolStripMenuItem.Click += new System.EventHandler(this.showSelectedLevelLayerToolStripMenuItem_Click);
            // showLevelLayerAboveToolStripMenuItem
            this.showLevelLayerAboveToolStripMenuItem.Name = "showLevelLayerAboveToolStripMenuItem";
            this.showLevelLayerAboveToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.showLevelLayerAboveToolStripMenuItem.Text = "Show Level-Layer above";
            this.showLevelLayerAboveToolStripMenuItem.ToolTipText = "Shows a the layer above the current layer in a seperate window";
            this.showLevelLayerAboveToolStripMenuItem.Visible = false;
            this.showLevelLayerAboveToolStripMenuItem.Click += new System.EventHandler(this.showLevelLayerAboveToolStripMenuItem_Click);
            // showLevelLayerBelowToolStripMenuItem
            this.showLevelLayerBelowToolStripMenuItem.Name = "showLevelLayerBelowToolStripMenuItem";
            this.showLevelLayerBelowToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.showLevelLayerBelowToolStripMenuItem.Text = "Show Level-Layer below";
            this.showLevelLayerBelowToolStripMenuItem.ToolTipText = "Shows a the layer below the current layer in a seperate window\r\n";
            this.showLevelLayerBelowToolStripMenuItem.Visible = false;
            this.showLevelLayerBelowToolStripMenuItem.Click += new System.EventHandler(this.showLevelLayerBelowToolStripMenuItem_Click);
            // showTileAssistantToolStripMenuItem
            this.showTileAssistantToolStripMenuItem.Name = "showTileAssistantToolStripMenuItem";
            this.showTileAssistantToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.showTileAssistantToolStripMenuItem.Text = "Show Tile Assistant";
            this.showTileAssistantToolStripMenuItem.Click += new System.EventHandler(this.showTileAssistantToolStripMenuItem_Click);
            // showMagicPathViewToolStripMenuItem
            this.showMagicPathViewToolStripMenuItem.Name = "showMagicPathViewToolStripMenuItem";
            this.showMagicPathViewToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
            this.showMagicPathViewToolStripMenuItem.Text = "Show MagicPath View";
            this.showMagicPathViewToolStripMenuItem.Click += new System.EventHandler(this.showMagicPathViewToolStripMenuItem_Click);
            // helpToolStripMenuItem
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showHelpToolStripMenuItem,
            this.entropySteamForumToolStripMenuItem,
            this.hotkeysToolStripMenuItem,
            this.toolStripSeparator12,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // showHelpToolStripMenuItem
            this.showHelpToolStripMenuItem.Name = "showHelpToolStripMenuItem";
            this.showHelpToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.showHelpToolStripMenuItem.Text = "Show Editor Help";
            this.showHelpToolStripMenuItem.Click += new System.EventHandler(this.showHelpToolStripMenuItem_Click);
            // entropySteamForumToolStripMenuItem
            this.entropySteamForumToolStripMenuItem.Name = "entropySteamForumToolStripMenuItem";
            this.entropySteamForumToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.entropySteamForumToolStripMenuItem.Text = "Entropy Rising Steam Community";
            this.entropySteamForumToolStripMenuItem.Click += new System.EventHandler(this.entropySteamForumToolStripMenuItem_Click);
            // hotkeysToolStripMenuItem
            this.hotkeysToolStripMenuItem.Name = "hotkeysToolStripMenuItem";
            this.hotkeysToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.hotkeysToolStripMenuItem.Text = "Hotkeys";
            this.hotkeysToolStripMenuItem.Click += new System.EventHandler(this.hotkeysToolStripMenuItem_Click);
            // toolStripSeparator12
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(250, 6);
            // aboutToolStripMenuItem
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(253, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // developerToolStripMenuItem
            this.developerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripComboBox_LoggingLevel,
            this.logStackTraceToolStripMenuItem,
            this.editMaterialsToolStripMenuItem,
            this.camPathToolStripMenuItem,
            this.achievementFinderToolStripMenuItem,
            this.analyzeStatsToolStripMenuItem,
            this.showStatsToolStripMenuItem,
            this.levelStatsOverlayToolStripMenuItem,
            this.detailedStatsViewerToolStripMenuItem,
            this.performanceAgentToolStripMenuItem,
            this.toolStripTextBoxFpsHandbrake,
            this.toolStripSeparator7,
            this.toolStripMenuItem1,
            this.generateLevelFilesToolStripMenuItem,
            this.exportAllGameLevelsToolStripMenuItem,
            this.exportTitleMenuCreditsToolStripMenuItem,
            this.toolStripSeparator19});
            this.developerToolStripMenuItem.Name = "developerToolStripMenuItem";
            this.developerToolStripMenuItem.Size = new System.Drawing.Size(72, 20);
            this.developerToolStripMenuItem.Text = "Developer";
            // toolStripMenuItem2
            this.toolStripMenuItem2.Enabled = false;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(225, 22);
            this.toolStripMenuItem2.Text = "**#IF DEVELOPER**";
            // toolStripComboBox_LoggingLevel
            this.toolStripComboBox_LoggingLevel.Items.AddRange(new object[] {
            "Log Messages Level = 0",
            "Log Messages Level <= 1",
            "Log Messages Level <= 2",
            "Log Messages Level <= 3",
            "Log Messages Level <= 4",
            "Log Messages Level <= 5"});
            this.toolStripComboBox_LoggingLevel.Name = "toolStripComboBox_LoggingLevel";
            this.toolStripComboBox_LoggingLevel.Size = new System.Drawing.Size(121, 23);
            this.toolStripComboBox_LoggingLevel.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_LoggingLevel_SelectedIndexChanged);
            // logStackTraceToolStripMenuItem
            this.logStackTraceToolStripMenuItem.CheckOnClick = true;
            this.logStackTraceToolStripMenuItem.Name = "logStackTraceToolStripMenuItem";
            this.logStackTraceToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.logStackTraceToolStripMenuItem.Text = "Log StackTrace";
            this.logStackTraceToolStripMenuItem.CheckedChanged += new System.EventHandler(this.logStackTraceToolStripMenuItem_CheckedChanged);
            // editMaterialsToolStripMenuItem
            this.editMaterialsToolStripMenuItem.Name = "editMaterialsToolStripMenuItem";
            this.editMaterialsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.editMaterialsToolStripMenuItem.Text = "Edit Materials";
            this.editMaterialsToolStripMenuItem.Click += new System.EventHandler(this.editMaterialsToolStripMenuItem_Click);
            // camPathToolStripMenuItem
            this.camPathToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quickstartPathTrackingToolStripMenuItem,
            this.startConfigPathTrackingToolStripMenuItem,
            this.stopPathTrackingToolStripMenuItem1,
            this.toolStripSeparator5,
            this.playCamPathToolStripMenuItem});
            this.camPathToolStripMenuItem.Name = "camPathToolStripMenuItem";
            this.camPathToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.camPathToolStripMenuItem.Text = "Cam-Path Recording";
            // quickstartPathTrackingToolStripMenuItem
            this.quickstartPathTrackingToolStripMenuItem.Name = "quickstartPathTrackingToolStripMenuItem";
            this.quickstartPathTrackingToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.quickstartPathTrackingToolStripMenuItem.Text = "Quickstart Path-Record";
            // startConfigPathTrackingToolStripMenuItem
            this.startConfigPathTrackingToolStripMenuItem.Name = "startConfigPathTrackingToolStripMenuItem";
            this.startConfigPathTrackingToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.startConfigPathTrackingToolStripMenuItem.Text = "Start+Config Record";
            // stopPathTrackingToolStripMenuItem1
            this.stopPathTrackingToolStripMenuItem1.Name = "stopPathTrackingToolStripMenuItem1";
            this.stopPathTrackingToolStripMenuItem1.Size = new System.Drawing.Size(197, 22);
            this.stopPathTrackingToolStripMenuItem1.Text = "Stop Path-Record";
            // toolStripSeparator5
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(194, 6);
            // playCamPathToolStripMenuItem
            this.playCamPathToolStripMenuItem.Name = "playCamPathToolStripMenuItem";
            this.playCamPathToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.playCamPathToolStripMenuItem.Text = "Play Cam-Path";
            // achievementFinderToolStripMenuItem
            this.achievementFinderToolStripMenuItem.Name = "achievementFinderToolStripMenuItem";
            this.achievementFinderToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.achievementFinderToolStripMenuItem.Text = "Achievement Finder";
            this.achievementFinderToolStripMenuItem.Click += new System.EventHandler(this.achievementFinderToolStripMenuItem_Click);
            // analyzeStatsToolStripMenuItem
            this.analyzeStatsToolStripMenuItem.Name = "analyzeStatsToolStripMenuItem";
            this.analyzeStatsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.analyzeStatsToolStripMenuItem.Text = "Analyze Stats";
            this.analyzeStatsToolStripMenuItem.Click += new System.EventHandler(this.analyzeStatsToolStripMenuItem_Click);
            // showStatsToolStripMenuItem
            this.showStatsToolStripMenuItem.Name = "showStatsToolStripMenuItem";
            this.showStatsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.showStatsToolStripMenuItem.Text = "Show Stats";
            this.showStatsToolStripMenuItem.Click += new System.EventHandler(this.showStatsToolStripMenuItem_Click);
            // levelStatsOverlayToolStripMenuItem
            this.levelStatsOverlayToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.positionToolStripMenuItem,
            this.fPSToolStripMenuItem,
            this.deathsToolStripMenuItem,
            this.shotsFiredToolStripMenuItem,
            this.shotsAnchoredToolStripMenuItem,
            this.timeReverseToolStripMenuItem,
            this.buildBlocksCollectToolStripMenuItem,
            this.lavaThrowerTriggerToolStripMenuItem});
            this.levelStatsOverlayToolStripMenuItem.Name = "levelStatsOverlayToolStripMenuItem";
            this.levelStatsOverlayToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.levelStatsOverlayToolStripMenuItem.Text = "Level Stats Overlay";
            // positionToolStripMenuItem
            this.positionToolStripMenuItem.CheckOnClick = true;
            this.positionToolStripMenuItem.Name = "positionToolStripMenuItem";
            this.positionToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.positionToolStripMenuItem.Tag = "pos";
            this.positionToolStripMenuItem.Text = "Position";
            this.positionToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // fPSToolStripMenuItem
            this.fPSToolStripMenuItem.CheckOnClick = true;
            this.fPSToolStripMenuItem.Name = "fPSToolStripMenuItem";
            this.fPSToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.fPSToolStripMenuItem.Tag = "fps";
            this.fPSToolStripMenuItem.Text = "FPS";
            this.fPSToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // deathsToolStripMenuItem
            this.deathsToolStripMenuItem.CheckOnClick = true;
            this.deathsToolStripMenuItem.Name = "deathsToolStripMenuItem";
            this.deathsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.deathsToolStripMenuItem.Tag = "deaths";
            this.deathsToolStripMenuItem.Text = "Deaths";
            this.deathsToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // shotsFiredToolStripMenuItem
            this.shotsFiredToolStripMenuItem.CheckOnClick = true;
            this.shotsFiredToolStripMenuItem.Name = "shotsFiredToolStripMenuItem";
            this.shotsFiredToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.shotsFiredToolStripMenuItem.Tag = "fired";
            this.shotsFiredToolStripMenuItem.Text = "Shots Fired";
            this.shotsFiredToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // shotsAnchoredToolStripMenuItem
            this.shotsAnchoredToolStripMenuItem.CheckOnClick = true;
            this.shotsAnchoredToolStripMenuItem.Name = "shotsAnchoredToolStripMenuItem";
            this.shotsAnchoredToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.shotsAnchoredToolStripMenuItem.Tag = "anchored";
            this.shotsAnchoredToolStripMenuItem.Text = "Shots Anchored";
            this.shotsAnchoredToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // timeReverseToolStripMenuItem
            this.timeReverseToolStripMenuItem.CheckOnClick = true;
            this.timeReverseToolStripMenuItem.Name = "timeReverseToolStripMenuItem";
            this.timeReverseToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.timeReverseToolStripMenuItem.Tag = "reverse";
            this.timeReverseToolStripMenuItem.Text = "Time Reverse";
            this.timeReverseToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // buildBlocksCollectToolStripMenuItem
            this.buildBlocksCollectToolStripMenuItem.CheckOnClick = true;
            this.buildBlocksCollectToolStripMenuItem.Name = "buildBlocksCollectToolStripMenuItem";
            this.buildBlocksCollectToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.buildBlocksCollectToolStripMenuItem.Tag = "bblocks";
            this.buildBlocksCollectToolStripMenuItem.Text = "BuildBlocks Collect";
            this.buildBlocksCollectToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // lavaThrowerTriggerToolStripMenuItem
            this.lavaThrowerTriggerToolStripMenuItem.CheckOnClick = true;
            this.lavaThrowerTriggerToolStripMenuItem.Name = "lavaThrowerTriggerToolStripMenuItem";
            this.lavaThrowerTriggerToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.lavaThrowerTriggerToolStripMenuItem.Tag = "thrower";
            this.lavaThrowerTriggerToolStripMenuItem.Text = "LavaThrower Trigger";
            this.lavaThrowerTriggerToolStripMenuItem.CheckedChanged += new System.EventHandler(this.levelStatsOverlayToolStripMenuItem_CheckedChanged);
            // detailedStatsViewerToolStripMenuItem
            this.detailedStatsViewerToolStripMenuItem.Name = "detailedStatsViewerToolStripMenuItem";
            this.detailedStatsViewerToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.detailedStatsViewerToolStripMenuItem.Text = "Detailed Stats Viewer";
            this.detailedStatsViewerToolStripMenuItem.Click += new System.EventHandler(this.detailedStatsViewerToolStripMenuItem_Click);
            // performanceAgentToolStripMenuItem
            this.performanceAgentToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quickstartTrackingToolStripMenuItem,
            this.startConfigureTrackingToolStripMenuItem,
            this.stopTrackingToolStripMenuItem,
            this.toolStripSeparator3,
            this.showTrackingsToolStripMenuItem,
            this.cutTracksToolStripMenuItem});
            this.performanceAgentToolStripMenuItem.Name = "performanceAgentToolStripMenuItem";
            this.performanceAgentToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.performanceAgentToolStripMenuItem.Text = "Performance-Agent";
            // quickstartTrackingToolStripMenuItem
            this.quickstartTrackingToolStripMenuItem.Name = "quickstartTrackingToolStripMenuItem";
            this.quickstartTrackingToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.quickstartTrackingToolStripMenuItem.Text = "Quickstart Tracking";
            // startConfigureTrackingToolStripMenuItem
            this.startConfigureTrackingToolStripMenuItem.Name = "startConfigureTrackingToolStripMenuItem";
            this.startConfigureTrackingToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.startConfigureTrackingToolStripMenuItem.Text = "Start+Config Tracking";
            // stopTrackingToolStripMenuItem
            this.stopTrackingToolStripMenuItem.Name = "stopTrackingToolStripMenuItem";
            this.stopTrackingToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.stopTrackingToolStripMenuItem.Text = "StopTracking";
            // toolStripSeparator3
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(187, 6);
            // showTrackingsToolStripMenuItem
            this.showTrackingsToolStripMenuItem.Name = "showTrackingsToolStripMenuItem";
            this.showTrackingsToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.showTrackingsToolStripMenuItem.Text = "Show Tracks";
            // cutTracksToolStripMenuItem
            this.cutTracksToolStripMenuItem.Name = "cutTracksToolStripMenuItem";
            this.cutTracksToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.cutTracksToolStripMenuItem.Text = "Cut Tracks";
            // toolStripTextBoxFpsHandbrake
            this.toolStripTextBoxFpsHandbrake.Name = "toolStripTextBoxFpsHandbrake";
            this.toolStripTextBoxFpsHandbrake.Size = new System.Drawing.Size(100, 23);
            this.toolStripTextBoxFpsHandbrake.ToolTipText = "FPS Handbrake";
            this.toolStripTextBoxFpsHandbrake.TextChanged += new System.EventHandler(this.toolStripComboBox_SceneDisplaySleep_TextChanged);
            // toolStripSeparator7
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(222, 6);
            // toolStripMenuItem1
            this.toolStripMenuItem1.Enabled = false;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(225, 22);
            this.toolStripMenuItem1.Text = "**#IF RELEASE_DEVELOPER**";
            // generateLevelFilesToolStripMenuItem
            this.generateLevelFilesToolStripMenuItem.Name = "generateLevelFilesToolStripMenuItem";
            this.generateLevelFilesToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.generateLevelFilesToolStripMenuItem.Text = "Generate Level Files";
            this.generateLevelFilesToolStripMenuItem.Click += new System.EventHandler(this.generateLevelFilesToolStripMenuItem_Click);
            // exportAllGameLevelsToolStripMenuItem
            this.exportAllGameLevelsToolStripMenuItem.Name = "exportAllGameLevelsToolStripMenuItem";
            this.exportAllGameLevelsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.exportAllGameLevelsToolStripMenuItem.Text = "Export LevelPack";
            this.exportAllGameLevelsToolStripMenuItem.ToolTipText = "Export level pack data and all levels of this level pack (defined in LP_Levels.t" +
                "xt)";
            this.exportAllGameLevelsToolStripMenuItem.Click += new System.EventHandler(this.exportAllGameLevelsToolStripMenuItem_Click);
            // exportTitleMenuCreditsToolStripMenuItem
            this.exportTitleMenuCreditsToolStripMenuItem.Name = "exportTitleMenuCreditsToolStripMenuItem";
            this.exportTitleMenuCreditsToolStripMenuItem.Size = new System.Drawing.Size(225, 22);
            this.exportTitleMenuCreditsToolStripMenuItem.Text = "Export Title/Menu/Credits";
            this.exportTitleMenuCreditsToolStripMenuItem.ToolTipText = "Exports all special levels from folder LevelsGeneral";
            this.exportTitleMenuCreditsToolStripMenuItem.Click += new System.EventHandler(this.exportTitleMenuCreditsToolStripMenuItem_Click);
            // toolStripSeparator19
            this.toolStripSeparator19.Name = "toolStripSeparator19";
            this.toolStripSeparator19.Size = new System.Drawing.Size(222, 6);
            // nudChangeCurrentLayer
            this.nudChangeCurrentLayer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.nudChangeCurrentLayer.Location = new System.Drawing.Point(86, 3);
            this.nudChangeCurrentLayer.Name = "nudChangeCurrentLayer";
            this.nudChangeCurrentLayer.Size = new System.Drawing.Size(85, 20);
            this.nudChangeCurrentLayer.TabIndex = 20;
            this.nudChangeCurrentLayer.TabStop = false;
            this.nudChangeCurrentLayer.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.nudChangeCurrentLayer.ValueChanged += new System.EventHandler(this.OnChangeLayer);
            // label4
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(14, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Select Layer";
            // trackBar_Zoom
            this.trackBar_Zoom.Location = new System.Drawing.Point(3, 29);
            this.trackBar_Zoom.Maximum = 19;
            this.trackBar_Zoom.Minimum = 1;
            this.trackBar_Zoom.Name = "trackBar_Zoom";
            this.trackBar_Zoom.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBar_Zoom.Size = new System.Drawing.Size(45, 552);
            this.trackBar_Zoom.TabIndex = 11;
            this.trackBar_Zoom.Value = 10;
            this.trackBar_Zoom.Scroll += new System.EventHandler(this.trackBar_Zoom_Scroll);
            // listBox_TypePalette
            this.listBox_TypePalette.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBox_TypePalette.FormattingEnabled = true;
            this.listBox_TypePalette.Location = new System.Drawing.Point(0, 6);
            this.listBox_TypePalette.Name = "listBox_TypePalette";
            this.listBox_TypePalette.ScrollAlwaysVisible = true;
            this.listBox_TypePalette.Size = new System.Drawing.Size(180, 524);
            this.listBox_TypePalette.TabIndex = 13;
            this.listBox_TypePalette.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox_TypePalette_DrawItem);
            this.listBox_TypePalette.SelectedIndexChanged += new System.EventHandler(this.OnSelect_TileType_PaletteEntry);
            // loggingBox
            this.loggingBox.BackColor = System.Drawing.Color.White;
            this.loggingBox.Font = new System.Drawing.Font("Verdana", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.loggingBox.ForeColor = System.Drawing.Color.Black;
            this.loggingBox.FormattingEnabled = true;
            this.loggingBox.IntegralHeight = false;
            this.loggingBox.ItemHeight = 12;
            this.loggingBox.Location = new System.Drawing.Point(363, 623);
            this.loggingBox.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.loggingBox.Name = "loggingBox";
            this.loggingBox.Size = new System.Drawing.Size(635, 88);
            this.loggingBox.TabIndex = 21;
            // propertyGrid_Blocks
            this.propertyGrid_Blocks.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.propertyGrid_Blocks.Location = new System.Drawing.Point(34, 23);
            this.propertyGrid_Blocks.Name = "propertyGrid_Blocks";
            this.propertyGrid_Blocks.Size = new System.Drawing.Size(197, 483);
            this.propertyGrid_Blocks.TabIndex = 25;
            this.propertyGrid_Blocks.PropertyValueChanged +=
            new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_Blocks_PropertyValueChanged);
            // logBoxTimer
            this.logBoxTimer.Enabled = true;
            this.logBoxTimer.Interval = 200;
            this.logBoxTimer.Tick += new System.EventHandler(this.logBoxTimer_Tick);
            // toolBarStrip
            this.toolBarStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBarStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBar_Undo,
            this.toolBar_Redo,
            this.toolStripSeparator10,
            this.toolBar_CutTile,
            this.toolBar_CopyTile,
            this.toolBar_PasteTile,
            this.toolStripButtonCopyMoveAreas,
            this.toolStripSeparator8,
            this.toolBar_LevelSettings});
            this.toolBarStrip.Location = new System.Drawing.Point(0, 24);
            this.toolBarStrip.Name = "toolBarStrip";
            this.toolBarStrip.Size = new System.Drawing.Size(1234, 25);
            this.toolBarStrip.TabIndex = 32;
            this.toolBarStrip.Text = "toolStrip1";
            // toolBar_Undo
            this.toolBar_Undo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolBar_Undo.Enabled = false;
            this.toolBar_Undo.Image = ((System.Drawing.Image)(resources.GetObject("toolBar_Undo.Image")));
            this.toolBar_Undo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBar_Undo.Name = "toolBar_Undo";
            this.toolBar_Undo.Size = new System.Drawing.Size(40, 22);
            this.toolBar_Undo.Text = "Undo";
            this.toolBar_Undo.Click += new System.EventHandler(this.toolBar_Undo_Click);
            // toolBar_Redo
            this.toolBar_Redo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolBar_Redo.Enabled = false;
            this.toolBar_Redo.Image = ((System.Drawing.Image)(resources.GetObject("toolBar_Redo.Image")));
            this.toolBar_Redo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBar_Redo.Name = "toolBar_Redo";
            this.toolBar_Redo.Size = new System.Drawing.Size(38, 22);
            this.toolBar_Redo.Text = "Redo";
            this.toolBar_Redo.Click += new System.EventHandler(this.toolBar_Redo_Click);
            // toolStripSeparator10
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 25);
            // toolBar_CutTile
            this.toolBar_CutTile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolBar_CutTile.Image = ((System.Drawing.Image)(resources.GetObject("toolBar_CutTile.Image")));
            this.toolBar_CutTile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBar_CutTile.Name = "toolBar_CutTile";
            this.toolBar_CutTile.Size = new System.Drawing.Size(52, 22);
            this.toolBar_CutTile.Text = "Cut Tile";
            this.toolBar_CutTile.ToolTipText = "Cut selected tile (Ctrl+X)";
            this.toolBar_CutTile.Click += (sender, e) => this.CutSelectedTile();
            // toolBar_CopyTile
            this.toolBar_CopyTile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolBar_CopyTile.Image = ((System.Drawing.Image)(resources.GetObject("toolBar_CopyTile.Image")));
            this.toolBar_CopyTile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBar_CopyTile.Name = "toolBar_CopyTile";
            this.toolBar_CopyTile.Size = new System.Drawing.Size(61, 22);
            this.toolBar_CopyTile.Text = "Copy Tile";
            this.toolBar_CopyTile.ToolTipText = "Copies selected tile (Ctrl+C)";
            this.toolBar_CopyTile.Click += new System.EventHandler(this.setCloneTile);
            // toolBar_PasteTile
            this.toolBar_PasteTile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolBar_PasteTile.Image = ((System.Drawing.Image)(resources.GetObject("toolBar_PasteTile.Image")));
            this.toolBar_PasteTile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBar_PasteTile.Name = "toolBar_PasteTile";
            this.toolBar_PasteTile.Size = new System.Drawing.Size(61, 22);
            this.toolBar_PasteTile.Text = "Paste Tile";
            this.toolBar_PasteTile.ToolTipText = "Pastes tile in clipboard (Ctrl+V)";
            this.toolBar_PasteTile.Click += (sender, e) => this.PasteTile();
            // toolStripButtonCopyMoveAreas
            this.toolStripButtonCopyMoveAreas.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonCopyMoveAreas.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCopyMoveAreas.Image")));
            this.toolStripButtonCopyMoveAreas.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCopyMoveAreas.Name = "toolStripButtonCopyMoveAreas";
            this.toolStripButtonCopyMoveAreas.Size = new System.Drawing.Size(106, 22);
            this.toolStripButtonCopyMoveAreas.Text = "Copy/Move Areas";
            this.toolStripButtonCopyMoveAreas.ToolTipText = "Copies or move an area";
            this.toolStripButtonCopyMoveAreas.Click += new System.EventHandler(this.tileOperationsToolStripMenuItem_Click);
            // toolStripSeparator8
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // toolBar_LevelSettings
            this.toolBar_LevelSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolBar_LevelSettings.Image = ((System.Drawing.Image)(resources.GetObject("toolBar_LevelSettings.Image")));
            this.toolBar_LevelSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolBar_LevelSettings.Name = "toolBar_LevelSettings";
            this.toolBar_LevelSettings.Size = new System.Drawing.Size(83, 22);
            this.toolBar_LevelSettings.Text = "Level Settings";
            this.toolBar_LevelSettings.Click += new System.EventHandler(this.toolStripButton2_Click);
            // pl_RightTools
            this.pl_RightTools.Controls.Add(this.propertyGrid_Blocks);
            this.pl_RightTools.Controls.Add(this.trackBar_Zoom);
            this.pl_RightTools.Location = new System.Drawing.Point(999, 24);
            this.pl_RightTools.Name = "pl_RightTools";
            this.pl_RightTools.Size = new System.Drawing.Size(235, 687);
            this.pl_RightTools.TabIndex = 34;
            // tabCtrl_EditType
            this.tabCtrl_EditType.Controls.Add(this.tabPage_Type);
            this.tabCtrl_EditType.Controls.Add(this.tabPage_Texture);
            this.tabCtrl_EditType.Controls.Add(this.tabPage_Zones);
            this.tabCtrl_EditType.Location = new System.Drawing.Point(5, 96);
            this.tabCtrl_EditType.Name = "tabCtrl_EditType";
            this.tabCtrl_EditType.SelectedIndex = 0;
            this.tabCtrl_EditType.Size = new System.Drawing.Size(191, 531);
            this.tabCtrl_EditType.TabIndex = 38;
            this.tabCtrl_EditType.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabCtrl_EditType_Selecting);
            // tabPage_Type
            this.tabPage_Type.Controls.Add(this.listBox_TypePalette);
            this.tabPage_Type.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Type.Name = "tabPage_Type";
            this.tabPage_Type.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Type.Size = new System.Drawing.Size(183, 505);
            this.tabPage_Type.TabIndex = 0;
            this.tabPage_Type.Text = "Type";
            this.tabPage_Type.UseVisualStyleBackColor = true;
            // tabPage_Texture
            this.tabPage_Texture.Controls.Add(this.pBox_TileTexturePrev);
            this.tabPage_Texture.Controls.Add(this.listBox_TexturePalette);
            this.tabPage_Texture.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Texture.Name = "tabPage_Texture";
            this.tabPage_Texture.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Texture.Size = new System.Drawing.Size(183, 505);
            this.tabPage_Texture.TabIndex = 1;
            this.tabPage_Texture.Text = "Texture";
            this.tabPage_Texture.UseVisualStyleBackColor = true;
            // pBox_TileTexturePrev
            this.pBox_TileTexturePrev.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pBox_TileTexturePrev.Location = new System.Drawing.Point(0, 284);
            this.pBox_TileTexturePrev.Name = "pBox_TileTexturePrev";
            this.pBox_TileTexturePrev.Size = new System.Drawing.Size(128, 128);
            this.pBox_TileTexturePrev.TabIndex = 1;
            this.pBox_TileTexturePrev.TabStop = false;
            // listBox_TexturePalette
            this.listBox_TexturePalette.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.listBox_TexturePalette.FormattingEnabled = true;
            this.listBox_TexturePalette.Location = new System.Drawing.Point(0, 6);
            this.listBox_TexturePalette.Name = "listBox_TexturePalette";
            this.listBox_TexturePalette.Size = new System.Drawing.Size(180, 264);
            this.listBox_TexturePalette.TabIndex = 0;
            this.listBox_TexturePalette.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox_TexturePalette_DrawItem);
            this.listBox_TexturePalette.SelectedIndexChanged += new System.EventHandler(this.OnSelect_TileTexture_PaletteEntry);
            // tabPage_Zones
            this.tabPage_Zones.Controls.Add(this.gb_SelectedLevelZone);
            this.tabPage_Zones.Controls.Add(this.bt_AddNewLevelZone);
            this.tabPage_Zones.Controls.Add(this.listBox_Zones);
            this.tabPage_Zones.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Zones.Name = "tabPage_Zones";
            this.tabPage_Zones.Size = new System.Drawing.Size(183, 505);
            this.tabPage_Zones.TabIndex = 3;
            this.tabPage_Zones.Text = "Zones";
            this.tabPage_Zones.UseVisualStyleBackColor = true;
            // gb_SelectedLevelZone
            this.gb_SelectedLevelZone.Controls.Add(this.listBox_ZoneLinks);
            this.gb_SelectedLevelZone.Controls.Add(this.label2);
            this.gb_SelectedLevelZone.Controls.Add(this.bt_DelZoneLink);
            this.gb_SelectedLevelZone.Controls.Add(this.bt_AddZoneLink);
            this.gb_SelectedLevelZone.Controls.Add(this.nud_LevelZone_MaxY);
            this.gb_SelectedLevelZone.Controls.Add(this.nud_LevelZone_MinY);
            this.gb_SelectedLevelZone.Controls.Add(this.nud_LevelZone_MaxX);
            this.gb_SelectedLevelZone.Controls.Add(this.nud_LevelZone_MinX);
            this.gb_SelectedLevelZone.Controls.Add(this.label7);
            this.gb_SelectedLevelZone.Controls.Add(this.label5);
            this.gb_SelectedLevelZone.Controls.Add(this.nud_LevelZone_MaxZ);
            this.gb_SelectedLevelZone.Controls.Add(this.nud_LevelZone_MinZ);
            this.gb_SelectedLevelZone.Controls.Add(this.bt_DeleteLevelZone);
            this.gb_SelectedLevelZone.Enabled = false;
            this.gb_SelectedLevelZone.Location = new System.Drawing.Point(3, 240);
            this.gb_SelectedLevelZone.Name = "gb_SelectedLevelZone";
            this.gb_SelectedLevelZone.Size = new System.Drawing.Size(177, 176);
            this.gb_SelectedLevelZone.TabIndex = 2;
            this.gb_SelectedLevelZone.TabStop = false;
            // listBox_ZoneLinks
            this.listBox_ZoneLinks.FormattingEnabled = true;
            this.listBox_ZoneLinks.Location = new System.Drawing.Point(4, 111);
            this.listBox_ZoneLinks.Name = "listBox_ZoneLinks";
            this.listBox_ZoneLinks.Size = new System.Drawing.Size(138, 56);
            this.listBox_ZoneLinks.TabIndex = 3;
            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(1, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "Visible from this zone:";
            // bt_DelZoneLink
            this.bt_DelZoneLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.bt_DelZoneLink.Location = new System.Drawing.Point(145, 140);
            this.bt_DelZoneLink.Name = "bt_DelZoneLink";
            this.bt_DelZoneLink.Size = new System.Drawing.Size(29, 23);
            this.bt_DelZoneLink.TabIndex = 11;
            this.bt_DelZoneLink.Text = "Del";
            this.bt_DelZoneLink.UseVisualStyleBackColor = true;
            this.bt_DelZoneLink.Click += new System.EventHandler(this.bt_DelZoneLink_Click);
            // bt_AddZoneLink
            this.bt_AddZoneLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.bt_AddZoneLink.Location = new System.Drawing.Point(145, 111);
            this.bt_AddZoneLink.Name = "bt_AddZoneLink";
            this.bt_AddZoneLink.Size = new System.Drawing.Size(29, 23);
            this.bt_AddZoneLink.TabIndex = 3;
            this.bt_AddZoneLink.Text = "Add";
            this.bt_AddZoneLink.UseVisualStyleBackColor = true;
            this.bt_AddZoneLink.Click += new System.EventHandler(this.bt_AddZoneLink_Click);
            // nud_LevelZone_MaxY
            this.nud_LevelZone_MaxY.Location = new System.Drawing.Point(52, 74);
            this.nud_LevelZone_MaxY.Name = "nud_LevelZone_MaxY";
            this.nud_LevelZone_MaxY.Size = new System.Drawing.Size(42, 20);
            this.nud_LevelZone_MaxY.TabIndex = 7;
            this.nud_LevelZone_MaxY.ValueChanged += new System.EventHandler(this.nud_LevelZone_Max_ValueChanged);
            // nud_LevelZone_MinY
            this.nud_LevelZone_MinY.Location = new System.Drawing.Point(52, 39);
            this.nud_LevelZone_MinY.Name = "nud_LevelZone_MinY";
            this.nud_LevelZone_MinY.Size = new System.Drawing.Size(42, 20);
            this.nud_LevelZone_MinY.TabIndex = 4;
            this.nud_LevelZone_MinY.ValueChanged += new System.EventHandler(this.nud_LevelZone_Min_ValueChanged);
            // nud_LevelZone_MaxX
            this.nud_LevelZone_MaxX.Location = new System.Drawing.Point(4, 74);
            this.nud_LevelZone_MaxX.Name = "nud_LevelZone_MaxX";
            this.nud_LevelZone_MaxX.Size = new System.Drawing.Size(42, 20);
            this.nud_LevelZone_MaxX.TabIndex = 6;
            this.nud_LevelZone_MaxX.ValueChanged += new System.EventHandler(this.nud_LevelZone_Max_ValueChanged);
            // nud_LevelZone_MinX
            this.nud_LevelZone_MinX.Location = new System.Drawing.Point(4, 39);
            this.nud_LevelZone_MinX.Name = "nud_LevelZone_MinX";
            this.nud_LevelZone_MinX.Size = new System.Drawing.Size(42, 20);
            this.nud_LevelZone_MinX.TabIndex = 3;
            this.nud_LevelZone_MinX.ValueChanged += new System.EventHandler(this.nud_LevelZone_Min_ValueChanged);
            // label7
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(1, 61);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Max (X Y Z)";
            // label5
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(1, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Min (X Y Z)";
            // nud_LevelZone_MaxZ
            this.nud_LevelZone_MaxZ.Location = new System.Drawing.Point(100, 74);
            this.nud_LevelZone_MaxZ.Name = "nud_LevelZone_MaxZ";
            this.nud_LevelZone_MaxZ.Size = new System.Drawing.Size(42, 20);
            this.nud_LevelZone_MaxZ.TabIndex = 8;
            this.nud_LevelZone_MaxZ.ValueChanged += new System.EventHandler(this.nud_LevelZone_Max_ValueChanged);
            // nud_LevelZone_MinZ
            this.nud_LevelZone_MinZ.Location = new System.Drawing.Point(100, 39);
            this.nud_LevelZone_MinZ.Name = "nud_LevelZone_MinZ";
            this.nud_LevelZone_MinZ.Size = new System.Drawing.Size(42, 20);
            this.nud_LevelZone_MinZ.TabIndex = 5;
            this.nud_LevelZone_MinZ.ValueChanged += new System.EventHandler(this.nud_LevelZone_Min_ValueChanged);
            // bt_DeleteLevelZone
            this.bt_DeleteLevelZone.Location = new System.Drawing.Point(99, 12);
            this.bt_DeleteLevelZone.Name = "bt_DeleteLevelZone";
            this.bt_DeleteLevelZone.Size = new System.Drawing.Size(75, 23);
            this.bt_DeleteLevelZone.TabIndex = 3;
            this.bt_DeleteLevelZone.Text = "Delete";
            this.bt_DeleteLevelZone.UseVisualStyleBackColor = true;
            this.bt_DeleteLevelZone.Click += new System.EventHandler(this.bt_DeleteLevelZone_Click);
            // bt_AddNewLevelZone
            this.bt_AddNewLevelZone.Location = new System.Drawing.Point(105, 211);
            this.bt_AddNewLevelZone.Name = "bt_AddNewLevelZone";
            this.bt_AddNewLevelZone.Size = new System.Drawing.Size(75, 23);
            this.bt_AddNewLevelZone.TabIndex = 1;
            this.bt_AddNewLevelZone.Text = "Add new";
            this.bt_AddNewLevelZone.UseVisualStyleBackColor = true;
            this.bt_AddNewLevelZone.Click += new System.EventHandler(this.bt_AddNewLevelZone_Click);
            // listBox_Zones
            this.listBox_Zones.FormattingEnabled = true;
            this.listBox_Zones.Location = new System.Drawing.Point(0, 6);
            this.listBox_Zones.Name = "listBox_Zones";
            this.listBox_Zones.Size = new System.Drawing.Size(180, 199);
            this.listBox_Zones.TabIndex = 0;
            this.listBox_Zones.SelectedIndexChanged += new System.EventHandler(this.listBox_Zones_SelectedIndexChanged);
            // listBox_RecentBrushes
            this.listBox_RecentBrushes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox_RecentBrushes.FormattingEnabled = true;
            this.listBox_RecentBrushes.IntegralHeight = false;
            this.listBox_RecentBrushes.Location = new System.Drawing.Point(202, 628);
            this.listBox_RecentBrushes.Name = "listBox_RecentBrushes";
            this.listBox_RecentBrushes.ScrollAlwaysVisible = true;
            this.listBox_RecentBrushes.Size = new System.Drawing.Size(155, 82);
            this.listBox_RecentBrushes.TabIndex = 14;
            this.toolTip.SetToolTip(this.listBox_RecentBrushes, "Recent Brushes");
            this.listBox_RecentBrushes.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox_RecentBrushes_DrawItem);
            this.listBox_RecentBrushes.SelectedIndexChanged += new System.EventHandler(this.listBox_RecentBrushes_SelectedIndexChanged);
            // tabCtrl_Brushes
            this.tabCtrl_Brushes.Controls.Add(this.tabPage_Brushes);
            this.tabCtrl_Brushes.Controls.Add(this.tabPage_Marker);
            this.tabCtrl_Brushes.Location = new System.Drawing.Point(5, 0);
            this.tabCtrl_Brushes.Name = "tabCtrl_Brushes";
            this.tabCtrl_Brushes.SelectedIndex = 0;
            this.tabCtrl_Brushes.Size = new System.Drawing.Size(136, 94);
            this.tabCtrl_Brushes.TabIndex = 41;
            this.tabCtrl_Brushes.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabCtrl_Brushes_Selecting);
            // tabPage_Brushes
            this.tabPage_Brushes.Controls.Add(this.rb_Brush_Rect_3);
            this.tabPage_Brushes.Controls.Add(this.rb_Brush_Rect_15);
            this.tabPage_Brushes.Controls.Add(this.pl_BrushUpDown);
            this.tabPage_Brushes.Controls.Add(this.rb_Brush_Rect_1);
            this.tabPage_Brushes.Controls.Add(this.rb_Brush_Rect_9);
            this.tabPage_Brushes.Controls.Add(this.rb_Brush_Rect_5);
            this.tabPage_Brushes.Controls.Add(this.rb_BucketFill_2D);
            this.tabPage_Brushes.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Brushes.Name = "tabPage_Brushes";
            this.tabPage_Brushes.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Brushes.Size = new System.Drawing.Size(128, 68);
            this.tabPage_Brushes.TabIndex = 0;
            this.tabPage_Brushes.Text = "Brushes";
            this.tabPage_Brushes.UseVisualStyleBackColor = true;
            // rb_Brush_Rect_3
            this.rb_Brush_Rect_3.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Brush_Rect_3.Location = new System.Drawing.Point(30, 3);
            this.rb_Brush_Rect_3.Name = "rb_Brush_Rect_3";
            this.rb_Brush_Rect_3.Size = new System.Drawing.Size(31, 31);
            this.rb_Brush_Rect_3.TabIndex = 44;
            this.toolTip.SetToolTip(this.rb_Brush_Rect_3, "3x3 Brush");
            this.rb_Brush_Rect_3.UseVisualStyleBackColor = true;
            this.rb_Brush_Rect_3.CheckedChanged += new System.EventHandler(this.OnBrushType_Changed);
            // rb_Brush_Rect_15
            this.rb_Brush_Rect_15.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Brush_Rect_15.Location = new System.Drawing.Point(30, 32);
            this.rb_Brush_Rect_15.Name = "rb_Brush_Rect_15";
            this.rb_Brush_Rect_15.Size = new System.Drawing.Size(31, 31);
            this.rb_Brush_Rect_15.TabIndex = 49;
            this.toolTip.SetToolTip(this.rb_Brush_Rect_15, "15x15 Brush");
            this.rb_Brush_Rect_15.UseVisualStyleBackColor = true;
            this.rb_Brush_Rect_15.CheckedChanged += new System.EventHandler(this.OnBrushType_Changed);
            // pl_BrushUpDown
            this.pl_BrushUpDown.Controls.Add(this.bt_Brush_HeightUp);
            this.pl_BrushUpDown.Controls.Add(this.bt_Brush_HeightDown);
            this.pl_BrushUpDown.Location = new System.Drawing.Point(91, 3);
            this.pl_BrushUpDown.Name = "pl_BrushUpDown";
            this.pl_BrushUpDown.Size = new System.Drawing.Size(35, 40);
            this.pl_BrushUpDown.TabIndex = 53;
            // bt_Brush_HeightUp
            this.bt_Brush_HeightUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.bt_Brush_HeightUp.Location = new System.Drawing.Point(2, 0);
            this.bt_Brush_HeightUp.Name = "bt_Brush_HeightUp";
            this.bt_Brush_HeightUp.Size = new System.Drawing.Size(33, 20);
            this.bt_Brush_HeightUp.TabIndex = 51;
            this.bt_Brush_HeightUp.Text = "+0";
            this.toolTip.SetToolTip(this.bt_Brush_HeightUp, "Brush-Range upwards");
            this.bt_Brush_HeightUp.UseVisualStyleBackColor = true;
            this.bt_Brush_HeightUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bt_Brush_HeightUp_MouseDown);
            // bt_Brush_HeightDown
            this.bt_Brush_HeightDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.bt_Brush_HeightDown.Location = new System.Drawing.Point(2, 19);
            this.bt_Brush_HeightDown.Name = "bt_Brush_HeightDown";
            this.bt_Brush_HeightDown.Size = new System.Drawing.Size(33, 20);
            this.bt_Brush_HeightDown.TabIndex = 52;
            this.bt_Brush_HeightDown.Text = "-0";
            this.toolTip.SetToolTip(this.bt_Brush_HeightDown, "Brush-Range downwards");
            this.bt_Brush_HeightDown.UseVisualStyleBackColor = true;
            this.bt_Brush_HeightDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.bt_Brush_HeightDown_MouseDown);
            // rb_Brush_Rect_1
            this.rb_Brush_Rect_1.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Brush_Rect_1.Checked = true;
            this.rb_Brush_Rect_1.Location = new System.Drawing.Point(0, 3);
            this.rb_Brush_Rect_1.Name = "rb_Brush_Rect_1";
            this.rb_Brush_Rect_1.Size = new System.Drawing.Size(31, 31);
            this.rb_Brush_Rect_1.TabIndex = 42;
            this.rb_Brush_Rect_1.TabStop = true;
            this.toolTip.SetToolTip(this.rb_Brush_Rect_1, "1x1 Brush");
            this.rb_Brush_Rect_1.UseVisualStyleBackColor = true;
            this.rb_Brush_Rect_1.CheckedChanged += new System.EventHandler(this.OnBrushType_Changed);
            // rb_Brush_Rect_9
            this.rb_Brush_Rect_9.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Brush_Rect_9.Location = new System.Drawing.Point(0, 32);
            this.rb_Brush_Rect_9.Name = "rb_Brush_Rect_9";
            this.rb_Brush_Rect_9.Size = new System.Drawing.Size(31, 31);
            this.rb_Brush_Rect_9.TabIndex = 48;
            this.toolTip.SetToolTip(this.rb_Brush_Rect_9, "9x9 Brush");
            this.rb_Brush_Rect_9.UseVisualStyleBackColor = true;
            this.rb_Brush_Rect_9.CheckedChanged += new System.EventHandler(this.OnBrushType_Changed);
            // rb_Brush_Rect_5
            this.rb_Brush_Rect_5.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_Brush_Rect_5.Location = new System.Drawing.Point(60, 3);
            this.rb_Brush_Rect_5.Name = "rb_Brush_Rect_5";
            this.rb_Brush_Rect_5.Size = new System.Drawing.Size(31, 31);
            this.rb_Brush_Rect_5.TabIndex = 46;
            this.toolTip.SetToolTip(this.rb_Brush_Rect_5, "5x5 Brush");
            this.rb_Brush_Rect_5.UseVisualStyleBackColor = true;
            this.rb_Brush_Rect_5.CheckedChanged += new System.EventHandler(this.OnBrushType_Changed);
            // rb_BucketFill_2D
            this.rb_BucketFill_2D.Appearance = System.Windows.Forms.Appearance.Button;
            this.rb_BucketFill_2D.Location = new System.Drawing.Point(60, 32);
            this.rb_BucketFill_2D.Name = "rb_BucketFill_2D";
            this.rb_BucketFill_2D.Size = new System.Drawing.Size(31, 31);
            this.rb_BucketFill_2D.TabIndex = 43;
            this.toolTip.SetToolTip(this.rb_BucketFill_2D, "two-dimensional bucket fill");
            this.rb_BucketFill_2D.UseVisualStyleBackColor = true;
            this.rb_BucketFill_2D.CheckedChanged += new System.EventHandler(this.OnBrushType_Changed);
            // tabPage_Marker
            this.tabPage_Marker.Controls.Add(this.cb_SetMarkers);
            this.tabPage_Marker.Controls.Add(this.bt_ClearMarkers);
            this.tabPage_Marker.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Marker.Name = "tabPage_Marker";
            this.tabPage_Marker.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Marker.Size = new System.Drawing.Size(128, 68);
            this.tabPage_Marker.TabIndex = 1;
            this.tabPage_Marker.Text = "Marker";
            this.tabPage_Marker.UseVisualStyleBackColor = true;
            // cb_SetMarkers
            this.cb_SetMarkers.Appearance = System.Windows.Forms.Appearance.Button;
            this.cb_SetMarkers.Checked = true;
            this.cb_SetMarkers.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_SetMarkers.Location = new System.Drawing.Point(23, 9);
            this.cb_SetMarkers.Name = "cb_SetMarkers";
            this.cb_SetMarkers.Size = new System.Drawing.Size(100, 24);
            this.cb_SetMarkers.TabIndex = 1;
            this.cb_SetMarkers.Text = "Set Markers";
            this.cb_SetMarkers.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.cb_SetMarkers.UseVisualStyleBackColor = true;
            this.cb_SetMarkers.CheckedChanged += new System.EventHandler(this.cb_SetMarkers_CheckedChanged);
            // bt_ClearMarkers
            this.bt_ClearMarkers.Location = new System.Drawing.Point(23, 39);
            this.bt_ClearMarkers.Name = "bt_ClearMarkers";
            this.bt_ClearMarkers.Size = new System.Drawing.Size(100, 23);
            this.bt_ClearMarkers.TabIndex = 0;
            this.bt_ClearMarkers.Text = "Clear Markers";
            this.bt_ClearMarkers.UseVisualStyleBackColor = true;
            this.bt_ClearMarkers.Click += new System.EventHandler(this.bt_ClearMarkers_Click);
            // lb_CursorPos
            this.lb_CursorPos.AutoSize = true;
            this.lb_CursorPos.Font = new System.Drawing.Font("Verdana", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
            ((byte)(0)));
            this.lb_CursorPos.Location = new System.Drawing.Point(445, 8);
            this.lb_CursorPos.Name = "lb_CursorPos";
            this.lb_CursorPos.Size = new System.Drawing.Size(82, 12);
            this.lb_CursorPos.TabIndex = 53;
            this.lb_CursorPos.Text = "999/999/999";
            this.toolTip.SetToolTip(this.lb_CursorPos, "Current coordinate");
            // pl_Brushes
            this.pl_Brushes.Controls.Add(this.pBBrushPreview);
            this.pl_Brushes.Controls.Add(this.tabCtrl_Brushes);
            this.pl_Brushes.Controls.Add(this.tabCtrl_EditType);
            this.pl_Brushes.Enabled = false;
            this.pl_Brushes.Location = new System.Drawing.Point(0, 53);
            this.pl_Brushes.Name = "pl_Brushes";
            this.pl_Brushes.Size = new System.Drawing.Size(200, 655);
            this.pl_Brushes.TabIndex = 49;
            // pBBrushPreview
            this.pBBrushPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pBBrushPreview.Location = new System.Drawing.Point(138, 22);
            this.pBBrushPreview.Name = "pBBrushPreview";
            this.pBBrushPreview.Size = new System.Drawing.Size(58, 58);
            this.pBBrushPreview.TabIndex = 42;
            this.pBBrushPreview.TabStop = false;
            this.pBBrushPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pBBrushPreview_Paint);
            // tbChangeCurrentLayer
            this.tbChangeCurrentLayer.AutoSize = false;
            this.tbChangeCurrentLayer.LargeChange = 10;
            this.tbChangeCurrentLayer.Location = new System.Drawing.Point(177, 4);
            this.tbChangeCurrentLayer.Maximum = 100;
            this.tbChangeCurrentLayer.Name = "tbChangeCurrentLayer";
            this.tbChangeCurrentLayer.Size = new System.Drawing.Size(262, 21);
            this.tbChangeCurrentLayer.TabIndex = 54;
            this.tbChangeCurrentLayer.TickFrequency = 5;
            this.tbChangeCurrentLayer.ValueChanged += new System.EventHandler(this.tbChangeCurrentLayer_ValueChanged);
            // pl_LevelProperties
            this.pl_LevelProperties.Controls.Add(this.label4);
            this.pl_LevelProperties.Controls.Add(this.lb_CursorPos);
            this.pl_LevelProperties.Controls.Add(this.nudChangeCurrentLayer);
            this.pl_LevelProperties.Controls.Add(this.tbChangeCurrentLayer);
            this.pl_LevelProperties.Location = new System.Drawing.Point(464, 24);
            this.pl_LevelProperties.Name = "pl_LevelProperties";
            this.pl_LevelProperties.Size = new System.Drawing.Size(534, 25);
            this.pl_LevelProperties.TabIndex = 55;
            // levelEditorPanel
            this.levelEditorPanel.BackColor = System.Drawing.SystemColors.Control;
            this.levelEditorPanel.ClearColor = System.Drawing.SystemColors.Control;
            this.levelEditorPanel.CursorLocation = new System.Drawing.Point(0, 0);
            this.levelEditorPanel.Description = "";
            this.levelEditorPanel.ForegroundGridEnabled = true;
            this.levelEditorPanel.GridColor = System.Drawing.Color.DarkGray;
            this.levelEditorPanel.Location = new System.Drawing.Point(202, 53);
            this.levelEditorPanel.MouseDragEnabled = true;
            this.levelEditorPanel.Name = "levelEditorPanel";
            this.levelEditorPanel.PopUpWhenDoubleClicked = false;
            this.levelEditorPanel.Size = new System.Drawing.Size(791, 569);
            this.levelEditorPanel.TabIndex = 1;
            this.levelEditorPanel.ZoomFactor = 1F;
            this.levelEditorPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.levelEditorPanel_MouseMove);
            // EditorForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1234, 712);
            this.Controls.Add(this.pl_LevelProperties);
            this.Controls.Add(this.listBox_RecentBrushes);
            this.Controls.Add(this.pl_Brushes);
            this.Controls.Add(this.loggingBox);
            this.Controls.Add(this.pl_RightTools);
            this.Controls.Add(this.toolBarStrip);
            this.Controls.Add(this.levelEditorPanel);
            this.Controls.Add(this.mainMenuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenuStrip;
            this.MinimumSize = new System.Drawing.Size(1250, 750);
            this.Name = "EditorForm";
            this.Text = "ProjectFluidEdit";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditorForm_FormClosing);
            this.EnabledChanged += new System.EventHandler(this.EditorForm_EnabledChanged);
            this.SizeChanged += new System.EventHandler(this.EditorForm_SizeChanged);
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudChangeCurrentLayer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Zoom)).EndInit();
            this.toolBarStrip.ResumeLayout(false);
            this.toolBarStrip.PerformLayout();
            this.pl_RightTools.ResumeLayout(false);
            this.pl_RightTools.PerformLayout();
            this.tabCtrl_EditType.ResumeLayout(false);
            this.tabPage_Type.ResumeLayout(false);
            this.tabPage_Texture.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pBox_TileTexturePrev)).EndInit();
            this.tabPage_Zones.ResumeLayout(false);
            this.gb_SelectedLevelZone.ResumeLayout(false);
            this.gb_SelectedLevelZone.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MaxY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MinY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MaxX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MinX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MaxZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_LevelZone_MinZ)).EndInit();
            this.tabCtrl_Brushes.ResumeLayout(false);
            this.tabPage_Brushes.ResumeLayout(false);
            this.pl_BrushUpDown.ResumeLayout(false);
            this.tabPage_Marker.ResumeLayout(false);
            this.pl_Brushes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pBBrushPreview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbChangeCurrentLayer)).EndInit();
            this.pl_LevelProperties.ResumeLayout(false);
            this.pl_LevelProperties.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
