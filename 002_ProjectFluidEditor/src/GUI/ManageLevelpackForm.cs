/*
 * A Windows Forms dialog edits the levelpack currently loaded in EditorManager.LevelpackMgr: its
 * name, its short description, two preview images kept as PNG files in the pack folder, and which
 * levels belong to the game's menu order and which do not. The constructor fills the controls from
 * the manager, or arranges for the form to close itself when no pack is loaded. Level moves change
 * the list boxes first and then write the whole game level list back through SetGameLevelList, so
 * the game list box and the manager's list must keep the same order position for position. The
 * preview paths are built from the pack path and rebuilt after a rename.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    public class ManageLevelpackForm : Form
    {
        /// <summary>
        /// Pairs a level's index with the text the list boxes show; ListBox displays an item
        /// through ToString, so DisplayName is what the user sees while Index is what goes back to
        /// the manager.
        /// </summary>
        private class LevelItem
        {
            public readonly uint Index;
            public readonly string DisplayName;
            public LevelItem( uint index, string dispName)
            {
                Index = index;
                DisplayName = dispName;
            }
            public override string ToString()
            {
                return DisplayName;
            }
        }
        private Button btCancel;
        private Button btNewLevel;
        private Button btImportLevel;
        private ToolTip toolTip1;
        private ListBox lbGameLevels;
        private ListBox lbNonGameLevels;
        private Button btLevelAdd;
        private Button btLevelRemove;
        private Button btLevelUp;
        private Button btLevelDown;
        private GroupBox groupBox1;
        private Button btDeleteGamePreview;
        private Button btSetGamePreview;
        private Label label2;
        private PictureBox pbGamePreview;
        private Button btDeleteWorkshopPreview;
        private Button btSetWorkshopPreview;
        private Label label1;
        private PictureBox pbWorkshopPreview;
        private TextBox tbDescription;
        private Label label3;
        private TextBox tbName;
        private Label label4;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Button btSetName;
        private Label label5;
        private Label label6;
        private Button btInfoTexts;

        /// <summary>
        /// Full paths of the in-game and workshop preview PNGs inside the pack folder; they stay
        /// null when the constructor returns early.
        /// </summary>
        private string lpPreviewPath;
        private string wsPreviewPath;

        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Besides the buttons, the designer wires double-clicks: a preview picture opens its Set
        /// dialog, and a level in either list moves to the other list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ManageLevelpackForm ) );
            this.btCancel = new System.Windows.Forms.Button();
            this.btNewLevel = new System.Windows.Forms.Button();
            this.btImportLevel = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
            this.pbGamePreview = new System.Windows.Forms.PictureBox();
            this.pbWorkshopPreview = new System.Windows.Forms.PictureBox();
            this.lbGameLevels = new System.Windows.Forms.ListBox();
            this.lbNonGameLevels = new System.Windows.Forms.ListBox();
            this.btLevelAdd = new System.Windows.Forms.Button();
            this.btLevelRemove = new System.Windows.Forms.Button();
            this.btLevelUp = new System.Windows.Forms.Button();
            this.btLevelDown = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btDeleteGamePreview = new System.Windows.Forms.Button();
            this.btSetGamePreview = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.btDeleteWorkshopPreview = new System.Windows.Forms.Button();
            this.btSetWorkshopPreview = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btSetName = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.btInfoTexts = new System.Windows.Forms.Button();
            ( (System.ComponentModel.ISupportInitialize)( this.pbGamePreview ) ).BeginInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbWorkshopPreview ) ).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point( 402, 561 );
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size( 75, 23 );
            this.btCancel.TabIndex = 0;
            this.btCancel.Text = "Close";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler( this.btCancel_Click );
            // 
            // btNewLevel
            // 
            this.btNewLevel.Location = new System.Drawing.Point( 387, 30 );
            this.btNewLevel.Name = "btNewLevel";
            this.btNewLevel.Size = new System.Drawing.Size( 75, 23 );
            this.btNewLevel.TabIndex = 1;
            this.btNewLevel.Text = "New Level";
            this.btNewLevel.UseVisualStyleBackColor = true;
            this.btNewLevel.Click += new System.EventHandler( this.btNewLevel_Click );
            // 
            // btImportLevel
            // 
            this.btImportLevel.Location = new System.Drawing.Point( 387, 59 );
            this.btImportLevel.Name = "btImportLevel";
            this.btImportLevel.Size = new System.Drawing.Size( 75, 23 );
            this.btImportLevel.TabIndex = 2;
            this.btImportLevel.Text = "Import Level";
            this.btImportLevel.UseVisualStyleBackColor = true;
            this.btImportLevel.Click += new System.EventHandler( this.btImportLevel_Click );
            // 
            // pbGamePreview
            // 
            this.pbGamePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbGamePreview.Location = new System.Drawing.Point( 63, 13 );
            this.pbGamePreview.Name = "pbGamePreview";
            this.pbGamePreview.Size = new System.Drawing.Size( 104, 63 );
            this.pbGamePreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbGamePreview.TabIndex = 10;
            this.pbGamePreview.TabStop = false;
            this.toolTip1.SetToolTip( this.pbGamePreview, "Preview shown in launcher levelpack selector" );
            this.pbGamePreview.DoubleClick += new System.EventHandler( this.btSetGamePreview_Click );
            // 
            // pbWorkshopPreview
            // 
            this.pbWorkshopPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbWorkshopPreview.Location = new System.Drawing.Point( 63, 86 );
            this.pbWorkshopPreview.Name = "pbWorkshopPreview";
            this.pbWorkshopPreview.Size = new System.Drawing.Size( 64, 64 );
            this.pbWorkshopPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbWorkshopPreview.TabIndex = 14;
            this.pbWorkshopPreview.TabStop = false;
            this.toolTip1.SetToolTip( this.pbWorkshopPreview, "Preview shown in Steam workshop" );
            this.pbWorkshopPreview.DoubleClick += new System.EventHandler( this.btSetWorkshopPreview_Click );
            // 
            // lbGameLevels
            // 
            this.lbGameLevels.FormattingEnabled = true;
            this.lbGameLevels.Location = new System.Drawing.Point( 55, 30 );
            this.lbGameLevels.Name = "lbGameLevels";
            this.lbGameLevels.Size = new System.Drawing.Size( 151, 303 );
            this.lbGameLevels.TabIndex = 3;
            this.lbGameLevels.DoubleClick += new System.EventHandler( this.btLevelRemove_Click );
            // 
            // lbNonGameLevels
            // 
            this.lbNonGameLevels.FormattingEnabled = true;
            this.lbNonGameLevels.Location = new System.Drawing.Point( 240, 30 );
            this.lbNonGameLevels.Name = "lbNonGameLevels";
            this.lbNonGameLevels.Size = new System.Drawing.Size( 142, 303 );
            this.lbNonGameLevels.TabIndex = 4;
            this.lbNonGameLevels.DoubleClick += new System.EventHandler( this.btLevelAdd_Click );
            // 
            // btLevelAdd
            // 
            this.btLevelAdd.Location = new System.Drawing.Point( 209, 30 );
            this.btLevelAdd.Name = "btLevelAdd";
            this.btLevelAdd.Size = new System.Drawing.Size( 27, 23 );
            this.btLevelAdd.TabIndex = 5;
            this.btLevelAdd.Text = "<<";
            this.btLevelAdd.UseVisualStyleBackColor = true;
            this.btLevelAdd.Click += new System.EventHandler( this.btLevelAdd_Click );
            // 
            // btLevelRemove
            // 
            this.btLevelRemove.Location = new System.Drawing.Point( 209, 59 );
            this.btLevelRemove.Name = "btLevelRemove";
            this.btLevelRemove.Size = new System.Drawing.Size( 27, 23 );
            this.btLevelRemove.TabIndex = 6;
            this.btLevelRemove.Text = ">>";
            this.btLevelRemove.UseVisualStyleBackColor = true;
            this.btLevelRemove.Click += new System.EventHandler( this.btLevelRemove_Click );
            // 
            // btLevelUp
            // 
            this.btLevelUp.Location = new System.Drawing.Point( 8, 30 );
            this.btLevelUp.Name = "btLevelUp";
            this.btLevelUp.Size = new System.Drawing.Size( 43, 23 );
            this.btLevelUp.TabIndex = 7;
            this.btLevelUp.Text = "Up";
            this.btLevelUp.UseVisualStyleBackColor = true;
            this.btLevelUp.Click += new System.EventHandler( this.btLevelUp_Click );
            // 
            // btLevelDown
            // 
            this.btLevelDown.Location = new System.Drawing.Point( 8, 59 );
            this.btLevelDown.Name = "btLevelDown";
            this.btLevelDown.Size = new System.Drawing.Size( 43, 23 );
            this.btLevelDown.TabIndex = 8;
            this.btLevelDown.Text = "Down";
            this.btLevelDown.UseVisualStyleBackColor = true;
            this.btLevelDown.Click += new System.EventHandler( this.btLevelDown_Click );
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add( this.btLevelUp );
            this.groupBox1.Controls.Add( this.btLevelDown );
            this.groupBox1.Controls.Add( this.btNewLevel );
            this.groupBox1.Controls.Add( this.btImportLevel );
            this.groupBox1.Controls.Add( this.btLevelRemove );
            this.groupBox1.Controls.Add( this.lbGameLevels );
            this.groupBox1.Controls.Add( this.btLevelAdd );
            this.groupBox1.Controls.Add( this.lbNonGameLevels );
            this.groupBox1.Controls.Add( this.label6 );
            this.groupBox1.Controls.Add( this.label5 );
            this.groupBox1.Location = new System.Drawing.Point( 9, 206 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 468, 346 );
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Levels";
            // 
            // btDeleteGamePreview
            // 
            this.btDeleteGamePreview.Location = new System.Drawing.Point( 173, 38 );
            this.btDeleteGamePreview.Name = "btDeleteGamePreview";
            this.btDeleteGamePreview.Size = new System.Drawing.Size( 50, 22 );
            this.btDeleteGamePreview.TabIndex = 13;
            this.btDeleteGamePreview.Text = "Delete";
            this.btDeleteGamePreview.UseVisualStyleBackColor = true;
            this.btDeleteGamePreview.Click += new System.EventHandler( this.btDeleteGamePreview_Click );
            // 
            // btSetGamePreview
            // 
            this.btSetGamePreview.Location = new System.Drawing.Point( 173, 13 );
            this.btSetGamePreview.Name = "btSetGamePreview";
            this.btSetGamePreview.Size = new System.Drawing.Size( 50, 22 );
            this.btSetGamePreview.TabIndex = 12;
            this.btSetGamePreview.Text = "Set";
            this.btSetGamePreview.UseVisualStyleBackColor = true;
            this.btSetGamePreview.Click += new System.EventHandler( this.btSetGamePreview_Click );
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 6, 13 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 51, 26 );
            this.label2.TabIndex = 11;
            this.label2.Text = "Ingame\r\nPreview: ";
            // 
            // btDeleteWorkshopPreview
            // 
            this.btDeleteWorkshopPreview.Location = new System.Drawing.Point( 173, 111 );
            this.btDeleteWorkshopPreview.Name = "btDeleteWorkshopPreview";
            this.btDeleteWorkshopPreview.Size = new System.Drawing.Size( 50, 22 );
            this.btDeleteWorkshopPreview.TabIndex = 17;
            this.btDeleteWorkshopPreview.Text = "Delete";
            this.btDeleteWorkshopPreview.UseVisualStyleBackColor = true;
            this.btDeleteWorkshopPreview.Click += new System.EventHandler( this.btDeleteWorkshopPreview_Click );
            // 
            // btSetWorkshopPreview
            // 
            this.btSetWorkshopPreview.Location = new System.Drawing.Point( 173, 86 );
            this.btSetWorkshopPreview.Name = "btSetWorkshopPreview";
            this.btSetWorkshopPreview.Size = new System.Drawing.Size( 50, 22 );
            this.btSetWorkshopPreview.TabIndex = 16;
            this.btSetWorkshopPreview.Text = "Set";
            this.btSetWorkshopPreview.UseVisualStyleBackColor = true;
            this.btSetWorkshopPreview.Click += new System.EventHandler( this.btSetWorkshopPreview_Click );
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 6, 86 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 56, 26 );
            this.label1.TabIndex = 15;
            this.label1.Text = "Workshop\r\nPreview: ";
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point( 66, 57 );
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.Size = new System.Drawing.Size( 163, 56 );
            this.tbDescription.TabIndex = 21;
            this.tbDescription.TextChanged += new System.EventHandler( this.tbDescription_TextChanged );
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 5, 60 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 63, 26 );
            this.label3.TabIndex = 20;
            this.label3.Text = "Short \r\nDescription:";
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point( 66, 13 );
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            this.tbName.Size = new System.Drawing.Size( 114, 20 );
            this.tbName.TabIndex = 19;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point( 5, 16 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 38, 13 );
            this.label4.TabIndex = 18;
            this.label4.Text = "Name:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add( this.btSetName );
            this.groupBox2.Controls.Add( this.tbDescription );
            this.groupBox2.Controls.Add( this.tbName );
            this.groupBox2.Controls.Add( this.label4 );
            this.groupBox2.Controls.Add( this.label3 );
            this.groupBox2.Location = new System.Drawing.Point( 6, 12 );
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size( 236, 158 );
            this.groupBox2.TabIndex = 22;
            this.groupBox2.TabStop = false;
            // 
            // btSetName
            // 
            this.btSetName.Location = new System.Drawing.Point( 186, 11 );
            this.btSetName.Name = "btSetName";
            this.btSetName.Size = new System.Drawing.Size( 50, 22 );
            this.btSetName.TabIndex = 18;
            this.btSetName.Text = "Set";
            this.btSetName.UseVisualStyleBackColor = true;
            this.btSetName.Click += new System.EventHandler( this.btSetName_Click );
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add( this.pbWorkshopPreview );
            this.groupBox3.Controls.Add( this.label2 );
            this.groupBox3.Controls.Add( this.label1 );
            this.groupBox3.Controls.Add( this.btDeleteWorkshopPreview );
            this.groupBox3.Controls.Add( this.pbGamePreview );
            this.groupBox3.Controls.Add( this.btSetWorkshopPreview );
            this.groupBox3.Controls.Add( this.btSetGamePreview );
            this.groupBox3.Controls.Add( this.btDeleteGamePreview );
            this.groupBox3.Location = new System.Drawing.Point( 248, 12 );
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size( 229, 158 );
            this.groupBox3.TabIndex = 23;
            this.groupBox3.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point( 52, 14 );
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size( 134, 13 );
            this.label5.TabIndex = 9;
            this.label5.Text = "Game Levels (menu order):";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point( 237, 14 );
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size( 95, 13 );
            this.label6.TabIndex = 10;
            this.label6.Text = "Non-Game Levels:";
            // 
            // btInfoTexts
            // 
            this.btInfoTexts.Location = new System.Drawing.Point( 9, 177 );
            this.btInfoTexts.Name = "btInfoTexts";
            this.btInfoTexts.Size = new System.Drawing.Size( 75, 23 );
            this.btInfoTexts.TabIndex = 24;
            this.btInfoTexts.Text = "InfoTexts";
            this.toolTip1.SetToolTip( this.btInfoTexts, "Opens the textfile for the info block texts" );
            this.btInfoTexts.UseVisualStyleBackColor = true;
            this.btInfoTexts.Click += new System.EventHandler( this.btInfoTexts_Click );
            // 
            // ManageLevelpackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 484, 596 );
            this.Controls.Add( this.btInfoTexts );
            this.Controls.Add( this.groupBox3 );
            this.Controls.Add( this.groupBox2 );
            this.Controls.Add( this.groupBox1 );
            this.Controls.Add( this.btCancel );
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.Name = "ManageLevelpackForm";
            this.Text = "Manage Levelpack";
            ( (System.ComponentModel.ISupportInitialize)( this.pbGamePreview ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.pbWorkshopPreview ) ).EndInit();
            this.groupBox1.ResumeLayout( false );
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout( false );
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout( false );
            this.groupBox3.PerformLayout();
            this.ResumeLayout( false );
        }

        public ManageLevelpackForm()
        {
            InitializeComponent();

            // This check runs inside the constructor, where Close() has no effect, so the form
            // closes itself once it loads and the code below is skipped.
            if(!EditorManager.LevelpackMgr.LevelpackLoaded || EditorManager.LevelpackMgr.LevelpackName == null )
            {
                MessageboxHelper.ShowEditorErrorMessage( "No levelpack active loaded", MessageBoxButtons.OK );
                Load += ( sender, e ) => Close();
                return;
            }
            // tbName is read-only, so the name changes only through btSetName_Click.
            Text = "Manage Levelpack \"" + EditorManager.LevelpackMgr.LevelpackName + "\"";
            tbName.Text = EditorManager.LevelpackMgr.LevelpackName;
            // Setting the text raises TextChanged, which passes the same description straight back
            // to SetPackDescription.
            tbDescription.Text = EditorManager.LevelpackMgr.GetPackDescription();
            lpPreviewPath = EditorManager.LevelpackMgr.LevelpackPath + "\\LP_Preview.png";
            wsPreviewPath = EditorManager.LevelpackMgr.LevelpackPath + "\\WS_Preview.png";
            RepopulateLevelLists();
            RefreshLevelpackPreview();
        }

        /// <summary>
        /// Rebuilds both lists from the manager. Game levels get a 1-based position prefix, so the
        /// first level named "Unnamed" shows as "1 Unnamed"; non-game levels show only the name.
        /// </summary>
        private void RepopulateLevelLists()
        {
            lbGameLevels.Items.Clear();
            lbNonGameLevels.Items.Clear();
            int levelCounter = 1;
            foreach( uint level in EditorManager.LevelpackMgr.GetGameLevelList() )
            {
                lbGameLevels.Items.Add( new LevelItem( level, levelCounter + " " + EditorManager.GetLevelDisplayName( level, "Unnamed" ) ) );
                levelCounter++;
            }
            foreach( uint level in EditorManager.LevelpackMgr.GetNonGameLevelList() )
            {
                lbNonGameLevels.Items.Add( new LevelItem( level, EditorManager.GetLevelDisplayName( level, "Unnamed" ) ) );
            }
        }
        private void btNewLevel_Click( object sender, EventArgs e )
        {
            // The lists are rebuilt afterwards so that the new level appears in whichever list the
            // manager placed it.
            EditorManager.CreateNewLevel();
            RepopulateLevelLists();
        }

        private void btImportLevel_Click( object sender, EventArgs e )
        {
            EditorManager.ImportLevel();
            RepopulateLevelLists();
        }

        private void btSetName_Click( object sender, EventArgs e )
        {
            // Cancelling the dialog changes nothing.
            QUARAREN.GUI.EnterTextForm nameForm = new QUARAREN.GUI.EnterTextForm( EditorManager.ApplicationName, "Enter new name: " );
            if( nameForm.ShowDialog() == DialogResult.OK )
            {
                if(!EditorManager.LevelpackMgr.RenameLevelpack( nameForm.EnteredText ))
                {
                    MessageboxHelper.ShowEditorErrorMessage( "Failed to rename levelpack", MessageBoxButtons.OK );
                }
                // These run even when the rename fails, so the form shows whatever name and path
                // the manager holds now; the preview images are not reloaded, only their paths
                // follow the pack folder.
                tbName.Text = EditorManager.LevelpackMgr.LevelpackName;
                lpPreviewPath = EditorManager.LevelpackMgr.LevelpackPath + "\\LP_Preview.png";
                wsPreviewPath = EditorManager.LevelpackMgr.LevelpackPath + "\\WS_Preview.png";
            }
        }

        private void tbDescription_TextChanged( object sender, EventArgs e )
        {
            // Runs on every edit, so the manager always holds the text as currently typed.
            EditorManager.LevelpackMgr.SetPackDescription( tbDescription.Text );
        }

        private void btCancel_Click(object sender, EventArgs e )
        {
            Close();
        }

        private void RefreshLevelpackPreview()
        {
            // A missing file leaves the picture box as it is, and a file that fails to load shows
            // an error and clears the box.
            if( File.Exists( lpPreviewPath ) )
            {
                try
                {
                    // The file is read through a managed stream (libgdiplus would take the
                    // backslash path as one file name), and an image keeps its stream while it
                    // lives, so the picture is copied into a new Bitmap and the original disposed.
                    Image tmp = Image.FromStream( new MemoryStream( File.ReadAllBytes( lpPreviewPath ) ) );
                    pbGamePreview.Image = new Bitmap( tmp );
                    tmp.Dispose();
                }
                catch( Exception e )
                {
                    MessageboxHelper.ShowEditorErrorMessage( "Failed to load preview game picture: " + e.Message, MessageBoxButtons.OK );
                    pbGamePreview.Image = null;
                }
            }
            if( File.Exists( wsPreviewPath ) )
            {
                try
                {
                    Image tmp = Image.FromStream( new MemoryStream( File.ReadAllBytes( wsPreviewPath ) ) );
                    pbWorkshopPreview.Image = new Bitmap( tmp );
                    tmp.Dispose();
                }
                catch( Exception e )
                {
                    MessageboxHelper.ShowEditorErrorMessage( "Failed to load preview game picture: " + e.Message, MessageBoxButtons.OK );
                    pbWorkshopPreview.Image = null;
                }
            }
        }

        private void btSetGamePreview_Click( object sender, EventArgs e )
        {
            // LoadImageForm is asked for the in-game size of 556 by 334; this handler also runs
            // when the picture is double-clicked.
            LoadImageForm previewForm = new LoadImageForm( new Size( 556, 334 ), "Set levelpack preview (556x334)" );
            if( previewForm.ShowDialog() == DialogResult.OK )
            {
                try
                {
                    // File.Create overwrites any existing preview. If saving throws, the catch
                    // shows the error and the picture box keeps its old image.
                    using( FileStream file = File.Create( lpPreviewPath ) )
                        previewForm.LoadedImage.Save( file, ImageFormat.Png );
                    // The picture box gets its own copy, because the loaded image is disposed on
                    // the next line.
                    pbGamePreview.Image = new Bitmap( previewForm.LoadedImage );
                    previewForm.LoadedImage.Dispose();
                }
                catch( Exception ex )
                {
                    MessageboxHelper.ShowEditorErrorMessage( "Failed to set levelpack image: " + ex.Message, MessageBoxButtons.OK );
                }
            }
        }

        private void btDeleteGamePreview_Click( object sender, EventArgs e )
        {
            // With no file on disk the picture box is left untouched.
            if( File.Exists( lpPreviewPath ) )
            {
                File.Delete( lpPreviewPath );
                pbGamePreview.Image = null;
            }
        }

        private void btSetWorkshopPreview_Click( object sender, EventArgs e )
        {
            // Same flow as the in-game preview, with the workshop size of 512 by 512 and the
            // WS_Preview.png path.
            LoadImageForm previewForm = new LoadImageForm( new Size( 512, 512 ), "Set workshop preview (512x512)" );
            if( previewForm.ShowDialog() == DialogResult.OK )
            {
                try
                {
                    using( FileStream file = File.Create( wsPreviewPath ) )
                        previewForm.LoadedImage.Save( file, ImageFormat.Png );
                    pbWorkshopPreview.Image = new Bitmap( previewForm.LoadedImage );
                    previewForm.LoadedImage.Dispose();
                }
                catch( Exception ex )
                {
                    MessageboxHelper.ShowEditorErrorMessage( "Failed to set workshop image: " + ex.Message, MessageBoxButtons.OK );
                }
            }
        }

        private void btDeleteWorkshopPreview_Click( object sender, EventArgs e )
        {
            // Deletes the workshop preview file and clears its picture box, but only when the file
            // exists.
            if( File.Exists( wsPreviewPath ) )
            {
                File.Delete( wsPreviewPath );
                pbWorkshopPreview.Image = null;
            }
        }

        /// <summary>
        /// Also runs on a double-click in the non-game list. With no selection nothing happens;
        /// otherwise the level goes to the end of both the game list box and the manager's game
        /// list.
        /// </summary>
        private void btLevelAdd_Click( object sender, EventArgs e )
        {
            if( lbNonGameLevels.SelectedItem is LevelItem )
            {
                LevelItem selectedLevel = ( lbNonGameLevels.SelectedItem as LevelItem );
                lbNonGameLevels.Items.Remove( selectedLevel);
                lbGameLevels.Items.Add( selectedLevel );
                List<UInt32> gameList = EditorManager.LevelpackMgr.GetGameLevelList();
                gameList.Add( selectedLevel.Index );
                EditorManager.LevelpackMgr.SetGameLevelList( gameList);
            }
        }

        /// <summary>
        /// Also runs on a double-click in the game list. List.Remove takes out the first entry
        /// equal to the level's index, and the item is appended to the non-game list box.
        /// </summary>
        private void btLevelRemove_Click( object sender, EventArgs e )
        {
            if( lbGameLevels.SelectedItem is LevelItem)
            {
                LevelItem selectedLevel = ( lbGameLevels.SelectedItem as LevelItem );
                lbGameLevels.Items.Remove( selectedLevel );
                lbNonGameLevels.Items.Add( selectedLevel );
                List<UInt32> gameList = EditorManager.LevelpackMgr.GetGameLevelList();
                gameList.Remove( selectedLevel.Index );
                EditorManager.LevelpackMgr.SetGameLevelList( gameList );
            }
        }

        /// <summary>
        /// Moves the selected game level one place earlier. For [A,B,C] with C selected at 2,
        /// removing and inserting at 1 gives [A,C,B]; the selection moves to 1 so that repeated
        /// clicks keep moving the same level. The first item (index 0) stays where it is.
        /// </summary>
        private void btLevelUp_Click( object sender, EventArgs e )
        {
            if( lbGameLevels.SelectedItem is LevelItem )
            {
                LevelItem selectedLevel = ( lbGameLevels.SelectedItem as LevelItem );
                int levelIndex = lbGameLevels.SelectedIndex;
                if( levelIndex <= 0 )
                {
                    return;
                }
                lbGameLevels.Items.Remove( selectedLevel );
                lbGameLevels.Items.Insert( levelIndex - 1, selectedLevel );
                lbGameLevels.SelectedIndex = levelIndex - 1;
                // The manager's list gets the same remove and insert, which relies on its order
                // matching the list box.
                List<UInt32> gameList = EditorManager.LevelpackMgr.GetGameLevelList();
                gameList.Remove( selectedLevel.Index );
                gameList.Insert( levelIndex - 1, selectedLevel.Index );
                EditorManager.LevelpackMgr.SetGameLevelList( gameList );
            }
        }

        /// <summary>
        /// Moves the selected game level one place later; the last item stays where it is. For
        /// [A,B,C] with A selected at 0, removing it leaves [B,C], and inserting at 1 gives
        /// [B,A,C].
        /// </summary>
        private void btLevelDown_Click( object sender, EventArgs e )
        {
            if( lbGameLevels.SelectedItem is LevelItem )
            {
                LevelItem selectedLevel = ( lbGameLevels.SelectedItem as LevelItem );
                int levelIndex = lbGameLevels.SelectedIndex;
                if( levelIndex >= lbGameLevels.Items.Count - 1 )
                {
                    return;
                }
                lbGameLevels.Items.Remove( selectedLevel );
                lbGameLevels.Items.Insert( levelIndex + 1, selectedLevel );
                lbGameLevels.SelectedIndex = levelIndex + 1;
                List<UInt32> gameList = EditorManager.LevelpackMgr.GetGameLevelList();
                gameList.Remove( selectedLevel.Index );
                gameList.Insert( levelIndex + 1, selectedLevel.Index );
                EditorManager.LevelpackMgr.SetGameLevelList( gameList );
            }
        }

        private void btInfoTexts_Click( object sender, EventArgs e )
        {
            // Process.Start on a file path opens the info block text file with the program the
            // shell associates with .txt files.
            System.Diagnostics.Process.Start( EditorManager.LevelpackMgr.LevelpackPath + "\\LP_InfoBlockTexts.txt" );
        }
    }
}
