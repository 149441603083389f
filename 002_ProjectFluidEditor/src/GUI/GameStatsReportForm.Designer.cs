namespace ProjectFluidEditor.GUI
{
    partial class GameStatsReportForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( GameStatsReportForm ) );
            this.lbLevelFeedbacks = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btClose = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label123 = new System.Windows.Forms.Label();
            this.lbInfos = new System.Windows.Forms.ListBox();
            this.dvHiddenPaintingsFound = new QUARAREN.GUI.DiagramViewer();
            this.dvCollectedBuildBlocks = new QUARAREN.GUI.DiagramViewer();
            this.dvGravshots = new QUARAREN.GUI.DiagramViewer();
            this.dvDeaths = new QUARAREN.GUI.DiagramViewer();
            this.dvReverseRatio = new QUARAREN.GUI.DiagramViewer();
            this.dvPlayTime = new QUARAREN.GUI.DiagramViewer();
            this.diagramViewFun = new QUARAREN.GUI.DiagramViewer();
            this.diagramViewDifficulty = new QUARAREN.GUI.DiagramViewer();
            this.SuspendLayout();
            // 
            // lbLevelFeedbacks
            // 
            this.lbLevelFeedbacks.FormattingEnabled = true;
            this.lbLevelFeedbacks.HorizontalScrollbar = true;
            this.lbLevelFeedbacks.Location = new System.Drawing.Point( 373, 27 );
            this.lbLevelFeedbacks.Name = "lbLevelFeedbacks";
            this.lbLevelFeedbacks.Size = new System.Drawing.Size( 739, 563 );
            this.lbLevelFeedbacks.TabIndex = 0;
            this.lbLevelFeedbacks.Click += new System.EventHandler( this.lbLevelFeedbacks_Click );
            this.lbLevelFeedbacks.DoubleClick += new System.EventHandler( this.lbLevelFeedbacks_DoubleClick );
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 12, 9 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 51, 13 );
            this.label1.TabIndex = 3;
            this.label1.Text = "Diffuculty";
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point( 1042, 826 );
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size( 75, 23 );
            this.btClose.TabIndex = 5;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler( this.btClose_Click );
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 12, 106 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 25, 13 );
            this.label2.TabIndex = 4;
            this.label2.Text = "Fun";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 12, 203 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 53, 13 );
            this.label3.TabIndex = 7;
            this.label3.Text = "Play Time";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point( 9, 300 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 72, 13 );
            this.label4.TabIndex = 9;
            this.label4.Text = "ReverseRatio";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point( 12, 397 );
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size( 41, 13 );
            this.label5.TabIndex = 11;
            this.label5.Text = "Deaths";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point( 12, 495 );
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size( 105, 13 );
            this.label6.TabIndex = 13;
            this.label6.Text = "GraviShotsAnchored";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point( 9, 592 );
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size( 106, 13 );
            this.label7.TabIndex = 15;
            this.label7.Text = "CollectedBuildBlocks";
            // 
            // label123
            // 
            this.label123.AutoSize = true;
            this.label123.Location = new System.Drawing.Point( 12, 689 );
            this.label123.Name = "label123";
            this.label123.Size = new System.Drawing.Size( 114, 13 );
            this.label123.TabIndex = 17;
            this.label123.Text = "HiddenPaintingsFound";
            // 
            // lbInfos
            // 
            this.lbInfos.FormattingEnabled = true;
            this.lbInfos.HorizontalScrollbar = true;
            this.lbInfos.Location = new System.Drawing.Point( 373, 608 );
            this.lbInfos.Name = "lbInfos";
            this.lbInfos.Size = new System.Drawing.Size( 367, 225 );
            this.lbInfos.TabIndex = 18;
            // 
            // dvHiddenPaintingsFound
            // 
            this.dvHiddenPaintingsFound.Location = new System.Drawing.Point( 12, 705 );
            this.dvHiddenPaintingsFound.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.dvHiddenPaintingsFound.Name = "dvHiddenPaintingsFound";
            this.dvHiddenPaintingsFound.ScaleX_Max = 40F;
            this.dvHiddenPaintingsFound.ScaleY_Max = 1F;
            this.dvHiddenPaintingsFound.ScaleY_Min_Auto = false;
            this.dvHiddenPaintingsFound.Show_XScale = false;
            this.dvHiddenPaintingsFound.Size = new System.Drawing.Size( 350, 80 );
            this.dvHiddenPaintingsFound.TabIndex = 16;
            this.dvHiddenPaintingsFound.X_Autoscroll = true;
            // 
            // dvCollectedBuildBlocks
            // 
            this.dvCollectedBuildBlocks.Location = new System.Drawing.Point( 9, 608 );
            this.dvCollectedBuildBlocks.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.dvCollectedBuildBlocks.Name = "dvCollectedBuildBlocks";
            this.dvCollectedBuildBlocks.ScaleX_Max = 40F;
            this.dvCollectedBuildBlocks.ScaleY_Max = 1F;
            this.dvCollectedBuildBlocks.ScaleY_Min_Auto = false;
            this.dvCollectedBuildBlocks.Show_XScale = false;
            this.dvCollectedBuildBlocks.Size = new System.Drawing.Size( 350, 80 );
            this.dvCollectedBuildBlocks.TabIndex = 14;
            this.dvCollectedBuildBlocks.X_Autoscroll = true;
            // 
            // dvGravshots
            // 
            this.dvGravshots.Location = new System.Drawing.Point( 12, 511 );
            this.dvGravshots.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.dvGravshots.Name = "dvGravshots";
            this.dvGravshots.ScaleX_Max = 40F;
            this.dvGravshots.ScaleY_Max = 1F;
            this.dvGravshots.ScaleY_Min_Auto = false;
            this.dvGravshots.Show_XScale = false;
            this.dvGravshots.Size = new System.Drawing.Size( 350, 80 );
            this.dvGravshots.TabIndex = 12;
            this.dvGravshots.X_Autoscroll = true;
            // 
            // dvDeaths
            // 
            this.dvDeaths.Location = new System.Drawing.Point( 12, 413 );
            this.dvDeaths.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.dvDeaths.Name = "dvDeaths";
            this.dvDeaths.ScaleX_Max = 40F;
            this.dvDeaths.ScaleY_Max = 1F;
            this.dvDeaths.ScaleY_Min_Auto = false;
            this.dvDeaths.Show_XScale = false;
            this.dvDeaths.Size = new System.Drawing.Size( 350, 80 );
            this.dvDeaths.TabIndex = 10;
            this.dvDeaths.X_Autoscroll = true;
            // 
            // dvReverseRatio
            // 
            this.dvReverseRatio.Location = new System.Drawing.Point( 9, 316 );
            this.dvReverseRatio.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.dvReverseRatio.Name = "dvReverseRatio";
            this.dvReverseRatio.ScaleX_Max = 40F;
            this.dvReverseRatio.ScaleY_Max = 1F;
            this.dvReverseRatio.ScaleY_Max_Auto = false;
            this.dvReverseRatio.ScaleY_Min_Auto = false;
            this.dvReverseRatio.Show_XScale = false;
            this.dvReverseRatio.Size = new System.Drawing.Size( 350, 80 );
            this.dvReverseRatio.TabIndex = 8;
            this.dvReverseRatio.X_Autoscroll = true;
            // 
            // dvPlayTime
            // 
            this.dvPlayTime.Location = new System.Drawing.Point( 12, 219 );
            this.dvPlayTime.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.dvPlayTime.Name = "dvPlayTime";
            this.dvPlayTime.ScaleX_Max = 40F;
            this.dvPlayTime.ScaleY_Max = 1F;
            this.dvPlayTime.ScaleY_Min_Auto = false;
            this.dvPlayTime.Show_XScale = false;
            this.dvPlayTime.Size = new System.Drawing.Size( 350, 80 );
            this.dvPlayTime.TabIndex = 6;
            this.dvPlayTime.X_Autoscroll = true;
            // 
            // diagramViewFun
            // 
            this.diagramViewFun.Location = new System.Drawing.Point( 12, 122 );
            this.diagramViewFun.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.diagramViewFun.Name = "diagramViewFun";
            this.diagramViewFun.ScaleX_Max = 40F;
            this.diagramViewFun.ScaleY_Max = 1F;
            this.diagramViewFun.ScaleY_Max_Auto = false;
            this.diagramViewFun.ScaleY_Min = -1F;
            this.diagramViewFun.ScaleY_Min_Auto = false;
            this.diagramViewFun.Show_XScale = false;
            this.diagramViewFun.Size = new System.Drawing.Size( 350, 80 );
            this.diagramViewFun.TabIndex = 2;
            this.diagramViewFun.X_Autoscroll = true;
            // 
            // diagramViewDifficulty
            // 
            this.diagramViewDifficulty.Location = new System.Drawing.Point( 12, 25 );
            this.diagramViewDifficulty.MinimumSize = new System.Drawing.Size( 100, 75 );
            this.diagramViewDifficulty.Name = "diagramViewDifficulty";
            this.diagramViewDifficulty.ScaleX_Max = 40F;
            this.diagramViewDifficulty.ScaleY_Max = 1F;
            this.diagramViewDifficulty.ScaleY_Max_Auto = false;
            this.diagramViewDifficulty.ScaleY_Min = -1F;
            this.diagramViewDifficulty.ScaleY_Min_Auto = false;
            this.diagramViewDifficulty.Show_XScale = false;
            this.diagramViewDifficulty.Size = new System.Drawing.Size( 350, 80 );
            this.diagramViewDifficulty.TabIndex = 1;
            this.diagramViewDifficulty.X_Autoscroll = true;
            // 
            // GameStatsReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size( 1129, 861 );
            this.Controls.Add( this.lbInfos );
            this.Controls.Add( this.label123 );
            this.Controls.Add( this.dvHiddenPaintingsFound );
            this.Controls.Add( this.label7 );
            this.Controls.Add( this.dvCollectedBuildBlocks );
            this.Controls.Add( this.label6 );
            this.Controls.Add( this.dvGravshots );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.dvDeaths );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.dvReverseRatio );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.dvPlayTime );
            this.Controls.Add( this.btClose );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.diagramViewFun );
            this.Controls.Add( this.diagramViewDifficulty );
            this.Controls.Add( this.lbLevelFeedbacks );
            this.Icon = ((System.Drawing.Icon)(resources.GetObject( "$this.Icon" )));
            this.Name = "GameStatsReportForm";
            this.Text = "GameStatsReportForm";
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox lbLevelFeedbacks;
        private QUARAREN.GUI.DiagramViewer diagramViewDifficulty;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btClose;
        private QUARAREN.GUI.DiagramViewer diagramViewFun;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private QUARAREN.GUI.DiagramViewer dvPlayTime;
        private System.Windows.Forms.Label label4;
        private QUARAREN.GUI.DiagramViewer dvReverseRatio;
        private System.Windows.Forms.Label label5;
        private QUARAREN.GUI.DiagramViewer dvDeaths;
        private System.Windows.Forms.Label label6;
        private QUARAREN.GUI.DiagramViewer dvGravshots;
        private System.Windows.Forms.Label label7;
        private QUARAREN.GUI.DiagramViewer dvCollectedBuildBlocks;
        private System.Windows.Forms.Label label123;
        private QUARAREN.GUI.DiagramViewer dvHiddenPaintingsFound;
        private System.Windows.Forms.ListBox lbInfos;
    }
}
