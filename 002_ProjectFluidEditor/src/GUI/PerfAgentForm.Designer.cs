namespace ProjectFluidEditor.GUI
{
    partial class PerfAgentForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerfAgentForm));
            this.cB_Tracks = new System.Windows.Forms.ComboBox();
            this.bt_Close = new System.Windows.Forms.Button();
            this.gb_TrackElement = new System.Windows.Forms.GroupBox();
            this.diagramViewer4 = new QUARAREN.GUI.DiagramViewer();
            this.diagramViewer3 = new QUARAREN.GUI.DiagramViewer();
            this.diagramViewer2 = new QUARAREN.GUI.DiagramViewer();
            this.diagramViewer1 = new QUARAREN.GUI.DiagramViewer();
            this.lb_TrackItems = new System.Windows.Forms.ListBox();
            this.cB_perfChart4 = new System.Windows.Forms.ComboBox();
            this.gb_TrackItem = new System.Windows.Forms.GroupBox();
            this.lb_TrackValues = new System.Windows.Forms.ListBox();
            this.cB_perfChart3 = new System.Windows.Forms.ComboBox();
            this.cB_perfChart1 = new System.Windows.Forms.ComboBox();
            this.cB_perfChart2 = new System.Windows.Forms.ComboBox();
            this.gb_TrackElement.SuspendLayout();
            this.gb_TrackItem.SuspendLayout();
            this.SuspendLayout();
            // 
            // cB_Tracks
            // 
            this.cB_Tracks.FormattingEnabled = true;
            this.cB_Tracks.Location = new System.Drawing.Point(12, 12);
            this.cB_Tracks.Name = "cB_Tracks";
            this.cB_Tracks.Size = new System.Drawing.Size(303, 21);
            this.cB_Tracks.TabIndex = 0;
            this.cB_Tracks.SelectedIndexChanged += new System.EventHandler(this.cB_Tracks_SelectedIndexChanged);
            // 
            // bt_Close
            // 
            this.bt_Close.Location = new System.Drawing.Point(797, 727);
            this.bt_Close.Name = "bt_Close";
            this.bt_Close.Size = new System.Drawing.Size(75, 23);
            this.bt_Close.TabIndex = 1;
            this.bt_Close.Text = "Close";
            this.bt_Close.UseVisualStyleBackColor = true;
            this.bt_Close.Click += new System.EventHandler(this.bt_Close_Click);
            // 
            // gb_TrackElement
            // 
            this.gb_TrackElement.Controls.Add(this.diagramViewer4);
            this.gb_TrackElement.Controls.Add(this.diagramViewer3);
            this.gb_TrackElement.Controls.Add(this.diagramViewer2);
            this.gb_TrackElement.Controls.Add(this.diagramViewer1);
            this.gb_TrackElement.Controls.Add(this.lb_TrackItems);
            this.gb_TrackElement.Controls.Add(this.cB_perfChart4);
            this.gb_TrackElement.Controls.Add(this.gb_TrackItem);
            this.gb_TrackElement.Controls.Add(this.cB_perfChart3);
            this.gb_TrackElement.Controls.Add(this.cB_perfChart1);
            this.gb_TrackElement.Controls.Add(this.cB_perfChart2);
            this.gb_TrackElement.Enabled = false;
            this.gb_TrackElement.Location = new System.Drawing.Point(12, 39);
            this.gb_TrackElement.Name = "gb_TrackElement";
            this.gb_TrackElement.Size = new System.Drawing.Size(860, 682);
            this.gb_TrackElement.TabIndex = 8;
            this.gb_TrackElement.TabStop = false;
            // 
            // diagramViewer4
            // 
            this.diagramViewer4.Location = new System.Drawing.Point(218, 532);
            this.diagramViewer4.MinimumSize = new System.Drawing.Size(100, 75);
            this.diagramViewer4.Name = "diagramViewer4";
            this.diagramViewer4.Size = new System.Drawing.Size(636, 129);
            this.diagramViewer4.TabIndex = 11;
            this.diagramViewer4.X_Autoscroll = true;
            // 
            // diagramViewer3
            // 
            this.diagramViewer3.Location = new System.Drawing.Point(218, 370);
            this.diagramViewer3.MinimumSize = new System.Drawing.Size(100, 75);
            this.diagramViewer3.Name = "diagramViewer3";
            this.diagramViewer3.Size = new System.Drawing.Size(636, 129);
            this.diagramViewer3.TabIndex = 10;
            this.diagramViewer3.X_Autoscroll = true;
            // 
            // diagramViewer2
            // 
            this.diagramViewer2.Location = new System.Drawing.Point(218, 208);
            this.diagramViewer2.MinimumSize = new System.Drawing.Size(100, 75);
            this.diagramViewer2.Name = "diagramViewer2";
            this.diagramViewer2.Size = new System.Drawing.Size(636, 129);
            this.diagramViewer2.TabIndex = 9;
            this.diagramViewer2.X_Autoscroll = true;
            // 
            // diagramViewer1
            // 
            this.diagramViewer1.Location = new System.Drawing.Point(218, 46);
            this.diagramViewer1.MinimumSize = new System.Drawing.Size(100, 75);
            this.diagramViewer1.Name = "diagramViewer1";
            this.diagramViewer1.Size = new System.Drawing.Size(636, 129);
            this.diagramViewer1.TabIndex = 8;
            this.diagramViewer1.X_Autoscroll = true;
            // 
            // lb_TrackItems
            // 
            this.lb_TrackItems.FormattingEnabled = true;
            this.lb_TrackItems.Location = new System.Drawing.Point(6, 19);
            this.lb_TrackItems.Name = "lb_TrackItems";
            this.lb_TrackItems.Size = new System.Drawing.Size(206, 420);
            this.lb_TrackItems.TabIndex = 0;
            this.lb_TrackItems.SelectedIndexChanged += new System.EventHandler(this.lb_TrackItems_SelectedIndexChanged);
            // 
            // cB_perfChart4
            // 
            this.cB_perfChart4.FormattingEnabled = true;
            this.cB_perfChart4.Location = new System.Drawing.Point(218, 505);
            this.cB_perfChart4.Name = "cB_perfChart4";
            this.cB_perfChart4.Size = new System.Drawing.Size(205, 21);
            this.cB_perfChart4.TabIndex = 7;
            this.cB_perfChart4.SelectedIndexChanged += new System.EventHandler(this.cB_perfChart4_SelectedIndexChanged);
            // 
            // gb_TrackItem
            // 
            this.gb_TrackItem.Controls.Add(this.lb_TrackValues);
            this.gb_TrackItem.Enabled = false;
            this.gb_TrackItem.Location = new System.Drawing.Point(6, 443);
            this.gb_TrackItem.Name = "gb_TrackItem";
            this.gb_TrackItem.Size = new System.Drawing.Size(206, 233);
            this.gb_TrackItem.TabIndex = 1;
            this.gb_TrackItem.TabStop = false;
            // 
            // lb_TrackValues
            // 
            this.lb_TrackValues.FormattingEnabled = true;
            this.lb_TrackValues.Location = new System.Drawing.Point(6, 19);
            this.lb_TrackValues.Name = "lb_TrackValues";
            this.lb_TrackValues.ScrollAlwaysVisible = true;
            this.lb_TrackValues.Size = new System.Drawing.Size(194, 199);
            this.lb_TrackValues.TabIndex = 0;
            // 
            // cB_perfChart3
            // 
            this.cB_perfChart3.FormattingEnabled = true;
            this.cB_perfChart3.Location = new System.Drawing.Point(218, 343);
            this.cB_perfChart3.Name = "cB_perfChart3";
            this.cB_perfChart3.Size = new System.Drawing.Size(205, 21);
            this.cB_perfChart3.TabIndex = 5;
            this.cB_perfChart3.SelectedIndexChanged += new System.EventHandler(this.cB_perfChart3_SelectedIndexChanged);
            // 
            // cB_perfChart1
            // 
            this.cB_perfChart1.FormattingEnabled = true;
            this.cB_perfChart1.Location = new System.Drawing.Point(218, 19);
            this.cB_perfChart1.Name = "cB_perfChart1";
            this.cB_perfChart1.Size = new System.Drawing.Size(205, 21);
            this.cB_perfChart1.TabIndex = 1;
            this.cB_perfChart1.SelectedIndexChanged += new System.EventHandler(this.cB_perfChart1_SelectedIndexChanged);
            // 
            // cB_perfChart2
            // 
            this.cB_perfChart2.FormattingEnabled = true;
            this.cB_perfChart2.Location = new System.Drawing.Point(218, 181);
            this.cB_perfChart2.Name = "cB_perfChart2";
            this.cB_perfChart2.Size = new System.Drawing.Size(205, 21);
            this.cB_perfChart2.TabIndex = 3;
            this.cB_perfChart2.SelectedIndexChanged += new System.EventHandler(this.cB_perfChart2_SelectedIndexChanged);
            // 
            // PerfAgentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 756);
            this.Controls.Add(this.gb_TrackElement);
            this.Controls.Add(this.bt_Close);
            this.Controls.Add(this.cB_Tracks);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PerfAgentForm";
            this.Text = "Performance Agent";
            this.gb_TrackElement.ResumeLayout(false);
            this.gb_TrackItem.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cB_Tracks;
        private System.Windows.Forms.Button bt_Close;
        private System.Windows.Forms.GroupBox gb_TrackElement;
        private System.Windows.Forms.ListBox lb_TrackItems;
        private System.Windows.Forms.ComboBox cB_perfChart4;
        private System.Windows.Forms.GroupBox gb_TrackItem;
        private System.Windows.Forms.ListBox lb_TrackValues;
        private System.Windows.Forms.ComboBox cB_perfChart3;
        private System.Windows.Forms.ComboBox cB_perfChart1;
        private System.Windows.Forms.ComboBox cB_perfChart2;
        private QUARAREN.GUI.DiagramViewer diagramViewer1;
        private QUARAREN.GUI.DiagramViewer diagramViewer4;
        private QUARAREN.GUI.DiagramViewer diagramViewer3;
        private QUARAREN.GUI.DiagramViewer diagramViewer2;
    }
}
