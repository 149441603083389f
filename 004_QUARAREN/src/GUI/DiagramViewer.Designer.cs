namespace QUARAREN.GUI
{
	partial class DiagramViewer
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pb_Diagram = new System.Windows.Forms.PictureBox();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.autoMaxYMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scaleYMaxTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.autoMinYMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scaleYMinTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.autoMaxXMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scaleXMaxTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.autoMinXMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.scaleXMinTextBox = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.infoPointMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.grid1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.grid2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showXScaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.styleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.barToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.filledToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lb_Max = new System.Windows.Forms.Label();
			this.lb_Min = new System.Windows.Forms.Label();
			this.lb_MousePos = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pb_Diagram)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// pb_Diagram
			// 
			this.pb_Diagram.ContextMenuStrip = this.contextMenuStrip1;
			this.pb_Diagram.Location = new System.Drawing.Point(0, 0);
			this.pb_Diagram.Name = "pb_Diagram";
			this.pb_Diagram.Size = new System.Drawing.Size(70, 75);
			this.pb_Diagram.TabIndex = 0;
			this.pb_Diagram.TabStop = false;
			this.pb_Diagram.Paint += new System.Windows.Forms.PaintEventHandler(this.pb_Diagram_Paint);
			this.pb_Diagram.MouseEnter += new System.EventHandler(this.pb_Diagram_MouseEnter);
			this.pb_Diagram.MouseLeave += new System.EventHandler(this.pb_Diagram_MouseLeave);
			this.pb_Diagram.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pb_Diagram_MouseMove);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.autoMaxYMenuItem,
			this.scaleYMaxTextBox,
			this.toolStripSeparator1,
			this.autoMinYMenuItem,
			this.scaleYMinTextBox,
			this.toolStripSeparator2,
			this.autoMaxXMenuItem,
			this.scaleXMaxTextBox,
			this.toolStripSeparator3,
			this.autoMinXMenuItem,
			this.scaleXMinTextBox,
			this.toolStripSeparator4,
			this.toolStripSeparator5,
			this.infoPointMenuItem,
			this.grid1ToolStripMenuItem,
			this.grid2ToolStripMenuItem,
			this.showXScaleToolStripMenuItem,
			this.toolStripSeparator6,
			this.styleToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(161, 360);
			// 
			// autoMaxYMenuItem
			// 
			this.autoMaxYMenuItem.CheckOnClick = true;
			this.autoMaxYMenuItem.Name = "autoMaxYMenuItem";
			this.autoMaxYMenuItem.Size = new System.Drawing.Size(160, 22);
			this.autoMaxYMenuItem.Text = "Auto Max. Y";
			this.autoMaxYMenuItem.CheckedChanged += new System.EventHandler(this.toolStripMenuItem1_CheckedChanged);
			// 
			// scaleYMaxTextBox
			// 
			this.scaleYMaxTextBox.Name = "scaleYMaxTextBox";
			this.scaleYMaxTextBox.Size = new System.Drawing.Size(100, 23);
			this.scaleYMaxTextBox.ToolTipText = "Max. Y";
			this.scaleYMaxTextBox.TextChanged += new System.EventHandler(this.toolStripTextBox1_TextChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(157, 6);
			// 
			// autoMinYMenuItem
			// 
			this.autoMinYMenuItem.CheckOnClick = true;
			this.autoMinYMenuItem.Name = "autoMinYMenuItem";
			this.autoMinYMenuItem.Size = new System.Drawing.Size(160, 22);
			this.autoMinYMenuItem.Text = "Auto Min. Y";
			this.autoMinYMenuItem.CheckedChanged += new System.EventHandler(this.autoMinYMenuItem_CheckedChanged);
			// 
			// scaleYMinTextBox
			// 
			this.scaleYMinTextBox.Name = "scaleYMinTextBox";
			this.scaleYMinTextBox.Size = new System.Drawing.Size(100, 23);
			this.scaleYMinTextBox.ToolTipText = "Min. Y";
			this.scaleYMinTextBox.TextChanged += new System.EventHandler(this.toolStripTextBox2_TextChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(157, 6);
			// 
			// autoMaxXMenuItem
			// 
			this.autoMaxXMenuItem.CheckOnClick = true;
			this.autoMaxXMenuItem.Name = "autoMaxXMenuItem";
			this.autoMaxXMenuItem.Size = new System.Drawing.Size(160, 22);
			this.autoMaxXMenuItem.Text = "Auto Max. X";
			this.autoMaxXMenuItem.CheckedChanged += new System.EventHandler(this.autoMaxXMenuItem_CheckedChanged);
			// 
			// scaleXMaxTextBox
			// 
			this.scaleXMaxTextBox.Name = "scaleXMaxTextBox";
			this.scaleXMaxTextBox.Size = new System.Drawing.Size(100, 23);
			this.scaleXMaxTextBox.TextChanged += new System.EventHandler(this.scaleXMaxTextBox_TextChanged);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(157, 6);
			// 
			// autoMinXMenuItem
			// 
			this.autoMinXMenuItem.CheckOnClick = true;
			this.autoMinXMenuItem.Name = "autoMinXMenuItem";
			this.autoMinXMenuItem.Size = new System.Drawing.Size(160, 22);
			this.autoMinXMenuItem.Text = "Auto Min. X";
			this.autoMinXMenuItem.CheckedChanged += new System.EventHandler(this.autoMinXMenuItem_CheckedChanged);
			// 
			// scaleXMinTextBox
			// 
			this.scaleXMinTextBox.Name = "scaleXMinTextBox";
			this.scaleXMinTextBox.Size = new System.Drawing.Size(100, 23);
			this.scaleXMinTextBox.TextChanged += new System.EventHandler(this.scaleXMinTextBox_TextChanged);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(157, 6);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(157, 6);
			// 
			// infoPointMenuItem
			// 
			this.infoPointMenuItem.CheckOnClick = true;
			this.infoPointMenuItem.Name = "infoPointMenuItem";
			this.infoPointMenuItem.Size = new System.Drawing.Size(160, 22);
			this.infoPointMenuItem.Text = "InfoPoint";
			this.infoPointMenuItem.CheckedChanged += new System.EventHandler(this.infoPointMenuItem_CheckedChanged);
			// 
			// grid1ToolStripMenuItem
			// 
			this.grid1ToolStripMenuItem.CheckOnClick = true;
			this.grid1ToolStripMenuItem.Name = "grid1ToolStripMenuItem";
			this.grid1ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.grid1ToolStripMenuItem.Text = "Grid 1";
			this.grid1ToolStripMenuItem.CheckedChanged += new System.EventHandler(this.grid1ToolStripMenuItem_CheckedChanged);
			// 
			// grid2ToolStripMenuItem
			// 
			this.grid2ToolStripMenuItem.CheckOnClick = true;
			this.grid2ToolStripMenuItem.Name = "grid2ToolStripMenuItem";
			this.grid2ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.grid2ToolStripMenuItem.Text = "Grid 2";
			this.grid2ToolStripMenuItem.CheckedChanged += new System.EventHandler(this.grid2ToolStripMenuItem_CheckedChanged);
			// 
			// showXScaleToolStripMenuItem
			// 
			this.showXScaleToolStripMenuItem.CheckOnClick = true;
			this.showXScaleToolStripMenuItem.Name = "showXScaleToolStripMenuItem";
			this.showXScaleToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.showXScaleToolStripMenuItem.Text = "Show X-Scale";
			this.showXScaleToolStripMenuItem.Click += new System.EventHandler(this.showXScaleToolStripMenuItem_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(157, 6);
			// 
			// styleToolStripMenuItem
			// 
			this.styleToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.lineToolStripMenuItem,
			this.pointToolStripMenuItem,
			this.barToolStripMenuItem,
			this.filledToolStripMenuItem});
			this.styleToolStripMenuItem.Name = "styleToolStripMenuItem";
			this.styleToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
			this.styleToolStripMenuItem.Text = "Style";
			// 
			// lineToolStripMenuItem
			// 
			this.lineToolStripMenuItem.CheckOnClick = true;
			this.lineToolStripMenuItem.Name = "lineToolStripMenuItem";
			this.lineToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.lineToolStripMenuItem.Text = "Line";
			this.lineToolStripMenuItem.CheckedChanged += new System.EventHandler(this.diagStyle_ToolStripMenuItem_CheckedChanged);
			// 
			// pointToolStripMenuItem
			// 
			this.pointToolStripMenuItem.CheckOnClick = true;
			this.pointToolStripMenuItem.Name = "pointToolStripMenuItem";
			this.pointToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.pointToolStripMenuItem.Text = "Point";
			this.pointToolStripMenuItem.CheckedChanged += new System.EventHandler(this.diagStyle_ToolStripMenuItem_CheckedChanged);
			// 
			// barToolStripMenuItem
			// 
			this.barToolStripMenuItem.CheckOnClick = true;
			this.barToolStripMenuItem.Name = "barToolStripMenuItem";
			this.barToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.barToolStripMenuItem.Text = "Bars";
			this.barToolStripMenuItem.CheckedChanged += new System.EventHandler(this.diagStyle_ToolStripMenuItem_CheckedChanged);
			// 
			// filledToolStripMenuItem
			// 
			this.filledToolStripMenuItem.CheckOnClick = true;
			this.filledToolStripMenuItem.Name = "filledToolStripMenuItem";
			this.filledToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.filledToolStripMenuItem.Text = "Filled";
			this.filledToolStripMenuItem.CheckedChanged += new System.EventHandler(this.diagStyle_ToolStripMenuItem_CheckedChanged);
			// 
			// lb_Max
			// 
			this.lb_Max.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lb_Max.Location = new System.Drawing.Point(70, 0);
			this.lb_Max.Name = "lb_Max";
			this.lb_Max.Size = new System.Drawing.Size(30, 13);
			this.lb_Max.TabIndex = 1;
			this.lb_Max.Text = "99999";
			// 
			// lb_Min
			// 
			this.lb_Min.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lb_Min.Location = new System.Drawing.Point(70, 61);
			this.lb_Min.Name = "lb_Min";
			this.lb_Min.Size = new System.Drawing.Size(30, 13);
			this.lb_Min.TabIndex = 2;
			this.lb_Min.Text = "99999";
			// 
			// lb_MousePos
			// 
			this.lb_MousePos.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lb_MousePos.Location = new System.Drawing.Point(70, 25);
			this.lb_MousePos.Name = "lb_MousePos";
			this.lb_MousePos.Size = new System.Drawing.Size(30, 24);
			this.lb_MousePos.TabIndex = 3;
			this.lb_MousePos.Text = "99999\r\n99999";
			this.lb_MousePos.Visible = false;
			// 
			// DiagramViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lb_MousePos);
			this.Controls.Add(this.lb_Min);
			this.Controls.Add(this.lb_Max);
			this.Controls.Add(this.pb_Diagram);
			this.MinimumSize = new System.Drawing.Size(100, 75);
			this.Name = "DiagramViewer";
			this.Size = new System.Drawing.Size(100, 75);
			this.SizeChanged += new System.EventHandler(this.DiagramViewer_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.pb_Diagram)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.contextMenuStrip1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.PictureBox pb_Diagram;
		private System.Windows.Forms.Label lb_Max;
		private System.Windows.Forms.Label lb_Min;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripTextBox scaleYMaxTextBox;
		private System.Windows.Forms.ToolStripTextBox scaleYMinTextBox;
		private System.Windows.Forms.ToolStripMenuItem autoMaxYMenuItem;
		private System.Windows.Forms.ToolStripMenuItem autoMinYMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.Label lb_MousePos;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem autoMaxXMenuItem;
		private System.Windows.Forms.ToolStripTextBox scaleXMaxTextBox;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem autoMinXMenuItem;
		private System.Windows.Forms.ToolStripTextBox scaleXMinTextBox;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem infoPointMenuItem;
		private System.Windows.Forms.ToolStripMenuItem grid1ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem grid2ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showXScaleToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem styleToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem lineToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pointToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem barToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem filledToolStripMenuItem;
	}
}
