namespace ProjectFluidEditor.GUI
{
    partial class TileAssistantForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileAssistantForm));
            this.pbTilePreview = new System.Windows.Forms.PictureBox();
            this.lbTileName = new System.Windows.Forms.Label();
            this.lbEditMode = new System.Windows.Forms.Label();
            this.plAssistControls = new System.Windows.Forms.Panel();
            this.tcBrushProps = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.pgTileProps = new System.Windows.Forms.PropertyGrid();
            this.tcAutoAssist = new System.Windows.Forms.TabPage();
            this.panel5 = new System.Windows.Forms.Panel();
            this.nudIncrString3 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrString2 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrString1 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrFloat3 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrFloat2 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrFloat1 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrInt3 = new System.Windows.Forms.NumericUpDown();
            this.nudIncrInt2 = new System.Windows.Forms.NumericUpDown();
            this.label14 = new System.Windows.Forms.Label();
            this.nudIncrInt1 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown20 = new System.Windows.Forms.NumericUpDown();
            this.panel2 = new System.Windows.Forms.Panel();
            this.nudBaseValFloat3 = new System.Windows.Forms.NumericUpDown();
            this.tbBaseValString3 = new System.Windows.Forms.TextBox();
            this.nudBaseValFloat2 = new System.Windows.Forms.NumericUpDown();
            this.tbBaseValString2 = new System.Windows.Forms.TextBox();
            this.nudBaseValFloat1 = new System.Windows.Forms.NumericUpDown();
            this.tbBaseValString1 = new System.Windows.Forms.TextBox();
            this.nudBaseValInt3 = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.nudBaseValInt2 = new System.Windows.Forms.NumericUpDown();
            this.nudBaseValInt1 = new System.Windows.Forms.NumericUpDown();
            this.panel4 = new System.Windows.Forms.Panel();
            this.nudCtrString3 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrString2 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrString1 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrFloat3 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrFloat2 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrFloat1 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrInt3 = new System.Windows.Forms.NumericUpDown();
            this.nudCtrInt2 = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.nudCtrInt1 = new System.Windows.Forms.NumericUpDown();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.panel3 = new System.Windows.Forms.Panel();
            this.cbAppendString3 = new System.Windows.Forms.CheckBox();
            this.cbAppendString2 = new System.Windows.Forms.CheckBox();
            this.cbAppendString1 = new System.Windows.Forms.CheckBox();
            this.cbAppendFloat3 = new System.Windows.Forms.CheckBox();
            this.cbAppendFloat2 = new System.Windows.Forms.CheckBox();
            this.cbAppendFloat1 = new System.Windows.Forms.CheckBox();
            this.cbAppendInt3 = new System.Windows.Forms.CheckBox();
            this.cbAppendInt2 = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbAppendInt1 = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbNameString3 = new System.Windows.Forms.Label();
            this.lbNameString2 = new System.Windows.Forms.Label();
            this.lbNameString1 = new System.Windows.Forms.Label();
            this.lbNameFloat3 = new System.Windows.Forms.Label();
            this.lbNameFloat2 = new System.Windows.Forms.Label();
            this.lbNameFloat1 = new System.Windows.Forms.Label();
            this.lbNameInt3 = new System.Windows.Forms.Label();
            this.lbNameInt2 = new System.Windows.Forms.Label();
            this.lbNameInt1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbTilePreview)).BeginInit();
            this.plAssistControls.SuspendLayout();
            this.tcBrushProps.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tcAutoAssist.SuspendLayout();
            this.panel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrString3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrString2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrString1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrFloat3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrFloat2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrFloat1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrInt3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrInt2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrInt1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown20)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValFloat3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValFloat2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValFloat1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValInt3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValInt2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValInt1)).BeginInit();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrString3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrString2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrString1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrFloat3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrFloat2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrFloat1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrInt3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrInt2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrInt1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbTilePreview
            // 
            this.pbTilePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbTilePreview.Location = new System.Drawing.Point(12, 12);
            this.pbTilePreview.Name = "pbTilePreview";
            this.pbTilePreview.Size = new System.Drawing.Size(64, 64);
            this.pbTilePreview.TabIndex = 0;
            this.pbTilePreview.TabStop = false;
            this.pbTilePreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pbTilePreview_Paint);
            // 
            // lbTileName
            // 
            this.lbTileName.AutoSize = true;
            this.lbTileName.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.lbTileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTileName.Location = new System.Drawing.Point(82, 12);
            this.lbTileName.Name = "lbTileName";
            this.lbTileName.Size = new System.Drawing.Size(165, 24);
            this.lbTileName.TabIndex = 1;
            this.lbTileName.Text = "TestItemTileText";
            // 
            // lbEditMode
            // 
            this.lbEditMode.AutoSize = true;
            this.lbEditMode.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.lbEditMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbEditMode.Location = new System.Drawing.Point(82, 45);
            this.lbEditMode.Name = "lbEditMode";
            this.lbEditMode.Size = new System.Drawing.Size(149, 24);
            this.lbEditMode.TabIndex = 2;
            this.lbEditMode.Text = "TestItemTileText";
            // 
            // plAssistControls
            // 
            this.plAssistControls.Controls.Add(this.tcBrushProps);
            this.plAssistControls.Location = new System.Drawing.Point(12, 82);
            this.plAssistControls.Name = "plAssistControls";
            this.plAssistControls.Size = new System.Drawing.Size(389, 344);
            this.plAssistControls.TabIndex = 3;
            // 
            // tcBrushProps
            // 
            this.tcBrushProps.Controls.Add(this.tabPage1);
            this.tcBrushProps.Controls.Add(this.tcAutoAssist);
            this.tcBrushProps.Location = new System.Drawing.Point(0, 0);
            this.tcBrushProps.Name = "tcBrushProps";
            this.tcBrushProps.SelectedIndex = 0;
            this.tcBrushProps.Size = new System.Drawing.Size(387, 344);
            this.tcBrushProps.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pgTileProps);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(379, 318);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Brush Properties";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // pgTileProps
            // 
            this.pgTileProps.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.pgTileProps.Location = new System.Drawing.Point(0, 0);
            this.pgTileProps.Name = "pgTileProps";
            this.pgTileProps.Size = new System.Drawing.Size(377, 315);
            this.pgTileProps.TabIndex = 0;
            this.pgTileProps.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgTileProps_PropertyValueChanged);
            // 
            // tcAutoAssist
            // 
            this.tcAutoAssist.Controls.Add(this.panel5);
            this.tcAutoAssist.Controls.Add(this.panel2);
            this.tcAutoAssist.Controls.Add(this.panel4);
            this.tcAutoAssist.Controls.Add(this.panel3);
            this.tcAutoAssist.Controls.Add(this.panel1);
            this.tcAutoAssist.Location = new System.Drawing.Point(4, 22);
            this.tcAutoAssist.Name = "tcAutoAssist";
            this.tcAutoAssist.Padding = new System.Windows.Forms.Padding(3);
            this.tcAutoAssist.Size = new System.Drawing.Size(379, 318);
            this.tcAutoAssist.TabIndex = 1;
            this.tcAutoAssist.Text = "Auto Assist";
            this.tcAutoAssist.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel5.Controls.Add(this.nudIncrString3);
            this.panel5.Controls.Add(this.nudIncrString2);
            this.panel5.Controls.Add(this.nudIncrString1);
            this.panel5.Controls.Add(this.nudIncrFloat3);
            this.panel5.Controls.Add(this.nudIncrFloat2);
            this.panel5.Controls.Add(this.nudIncrFloat1);
            this.panel5.Controls.Add(this.nudIncrInt3);
            this.panel5.Controls.Add(this.nudIncrInt2);
            this.panel5.Controls.Add(this.label14);
            this.panel5.Controls.Add(this.nudIncrInt1);
            this.panel5.Controls.Add(this.numericUpDown20);
            this.panel5.Location = new System.Drawing.Point(301, 3);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(73, 303);
            this.panel5.TabIndex = 16;
            // 
            // nudIncrString3
            // 
            this.nudIncrString3.DecimalPlaces = 2;
            this.nudIncrString3.Location = new System.Drawing.Point(5, 237);
            this.nudIncrString3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrString3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrString3.Name = "nudIncrString3";
            this.nudIncrString3.Size = new System.Drawing.Size(60, 20);
            this.nudIncrString3.TabIndex = 15;
            this.nudIncrString3.Visible = false;
            this.nudIncrString3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrString2
            // 
            this.nudIncrString2.DecimalPlaces = 2;
            this.nudIncrString2.Location = new System.Drawing.Point(5, 213);
            this.nudIncrString2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrString2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrString2.Name = "nudIncrString2";
            this.nudIncrString2.Size = new System.Drawing.Size(60, 20);
            this.nudIncrString2.TabIndex = 14;
            this.nudIncrString2.Visible = false;
            this.nudIncrString2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrString1
            // 
            this.nudIncrString1.DecimalPlaces = 2;
            this.nudIncrString1.Location = new System.Drawing.Point(5, 189);
            this.nudIncrString1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrString1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrString1.Name = "nudIncrString1";
            this.nudIncrString1.Size = new System.Drawing.Size(60, 20);
            this.nudIncrString1.TabIndex = 13;
            this.nudIncrString1.Visible = false;
            this.nudIncrString1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrFloat3
            // 
            this.nudIncrFloat3.DecimalPlaces = 2;
            this.nudIncrFloat3.Location = new System.Drawing.Point(5, 153);
            this.nudIncrFloat3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrFloat3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrFloat3.Name = "nudIncrFloat3";
            this.nudIncrFloat3.Size = new System.Drawing.Size(60, 20);
            this.nudIncrFloat3.TabIndex = 12;
            this.nudIncrFloat3.Visible = false;
            this.nudIncrFloat3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrFloat2
            // 
            this.nudIncrFloat2.DecimalPlaces = 2;
            this.nudIncrFloat2.Location = new System.Drawing.Point(5, 129);
            this.nudIncrFloat2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrFloat2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrFloat2.Name = "nudIncrFloat2";
            this.nudIncrFloat2.Size = new System.Drawing.Size(60, 20);
            this.nudIncrFloat2.TabIndex = 11;
            this.nudIncrFloat2.Visible = false;
            this.nudIncrFloat2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrFloat1
            // 
            this.nudIncrFloat1.DecimalPlaces = 2;
            this.nudIncrFloat1.Location = new System.Drawing.Point(5, 105);
            this.nudIncrFloat1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrFloat1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrFloat1.Name = "nudIncrFloat1";
            this.nudIncrFloat1.Size = new System.Drawing.Size(60, 20);
            this.nudIncrFloat1.TabIndex = 10;
            this.nudIncrFloat1.Visible = false;
            this.nudIncrFloat1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrInt3
            // 
            this.nudIncrInt3.Location = new System.Drawing.Point(5, 69);
            this.nudIncrInt3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrInt3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrInt3.Name = "nudIncrInt3";
            this.nudIncrInt3.Size = new System.Drawing.Size(60, 20);
            this.nudIncrInt3.TabIndex = 9;
            this.nudIncrInt3.Visible = false;
            this.nudIncrInt3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudIncrInt2
            // 
            this.nudIncrInt2.Location = new System.Drawing.Point(5, 45);
            this.nudIncrInt2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrInt2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrInt2.Name = "nudIncrInt2";
            this.nudIncrInt2.Size = new System.Drawing.Size(60, 20);
            this.nudIncrInt2.TabIndex = 8;
            this.nudIncrInt2.Visible = false;
            this.nudIncrInt2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(2, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(63, 13);
            this.label14.TabIndex = 7;
            this.label14.Text = "Increment";
            // 
            // nudIncrInt1
            // 
            this.nudIncrInt1.Location = new System.Drawing.Point(5, 21);
            this.nudIncrInt1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudIncrInt1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudIncrInt1.Name = "nudIncrInt1";
            this.nudIncrInt1.Size = new System.Drawing.Size(60, 20);
            this.nudIncrInt1.TabIndex = 3;
            this.nudIncrInt1.Visible = false;
            this.nudIncrInt1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // numericUpDown20
            // 
            this.numericUpDown20.Location = new System.Drawing.Point(5, 20);
            this.numericUpDown20.Name = "numericUpDown20";
            this.numericUpDown20.Size = new System.Drawing.Size(60, 20);
            this.numericUpDown20.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.nudBaseValFloat3);
            this.panel2.Controls.Add(this.tbBaseValString3);
            this.panel2.Controls.Add(this.nudBaseValFloat2);
            this.panel2.Controls.Add(this.tbBaseValString2);
            this.panel2.Controls.Add(this.nudBaseValFloat1);
            this.panel2.Controls.Add(this.tbBaseValString1);
            this.panel2.Controls.Add(this.nudBaseValInt3);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.nudBaseValInt2);
            this.panel2.Controls.Add(this.nudBaseValInt1);
            this.panel2.Location = new System.Drawing.Point(75, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(103, 303);
            this.panel2.TabIndex = 9;
            // 
            // nudBaseValFloat3
            // 
            this.nudBaseValFloat3.DecimalPlaces = 2;
            this.nudBaseValFloat3.Location = new System.Drawing.Point(16, 153);
            this.nudBaseValFloat3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudBaseValFloat3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudBaseValFloat3.Name = "nudBaseValFloat3";
            this.nudBaseValFloat3.Size = new System.Drawing.Size(60, 20);
            this.nudBaseValFloat3.TabIndex = 21;
            this.nudBaseValFloat3.Visible = false;
            this.nudBaseValFloat3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // tbBaseValString3
            // 
            this.tbBaseValString3.Location = new System.Drawing.Point(6, 236);
            this.tbBaseValString3.Name = "tbBaseValString3";
            this.tbBaseValString3.Size = new System.Drawing.Size(92, 20);
            this.tbBaseValString3.TabIndex = 13;
            this.tbBaseValString3.Visible = false;
            this.tbBaseValString3.TextChanged += new System.EventHandler(this.autoincrControlTb_ValueChanged);
            // 
            // nudBaseValFloat2
            // 
            this.nudBaseValFloat2.DecimalPlaces = 2;
            this.nudBaseValFloat2.Location = new System.Drawing.Point(16, 129);
            this.nudBaseValFloat2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudBaseValFloat2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudBaseValFloat2.Name = "nudBaseValFloat2";
            this.nudBaseValFloat2.Size = new System.Drawing.Size(60, 20);
            this.nudBaseValFloat2.TabIndex = 20;
            this.nudBaseValFloat2.Visible = false;
            this.nudBaseValFloat2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // tbBaseValString2
            // 
            this.tbBaseValString2.Location = new System.Drawing.Point(6, 212);
            this.tbBaseValString2.Name = "tbBaseValString2";
            this.tbBaseValString2.Size = new System.Drawing.Size(92, 20);
            this.tbBaseValString2.TabIndex = 12;
            this.tbBaseValString2.Visible = false;
            this.tbBaseValString2.TextChanged += new System.EventHandler(this.autoincrControlTb_ValueChanged);
            // 
            // nudBaseValFloat1
            // 
            this.nudBaseValFloat1.DecimalPlaces = 2;
            this.nudBaseValFloat1.Location = new System.Drawing.Point(16, 105);
            this.nudBaseValFloat1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudBaseValFloat1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudBaseValFloat1.Name = "nudBaseValFloat1";
            this.nudBaseValFloat1.Size = new System.Drawing.Size(60, 20);
            this.nudBaseValFloat1.TabIndex = 19;
            this.nudBaseValFloat1.Visible = false;
            this.nudBaseValFloat1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // tbBaseValString1
            // 
            this.tbBaseValString1.Location = new System.Drawing.Point(6, 188);
            this.tbBaseValString1.Name = "tbBaseValString1";
            this.tbBaseValString1.Size = new System.Drawing.Size(92, 20);
            this.tbBaseValString1.TabIndex = 11;
            this.tbBaseValString1.Visible = false;
            this.tbBaseValString1.TextChanged += new System.EventHandler(this.autoincrControlTb_ValueChanged);
            // 
            // nudBaseValInt3
            // 
            this.nudBaseValInt3.Location = new System.Drawing.Point(16, 69);
            this.nudBaseValInt3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudBaseValInt3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudBaseValInt3.Name = "nudBaseValInt3";
            this.nudBaseValInt3.Size = new System.Drawing.Size(60, 20);
            this.nudBaseValInt3.TabIndex = 18;
            this.nudBaseValInt3.Visible = false;
            this.nudBaseValInt3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(73, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Basis Value";
            // 
            // nudBaseValInt2
            // 
            this.nudBaseValInt2.Location = new System.Drawing.Point(16, 45);
            this.nudBaseValInt2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudBaseValInt2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudBaseValInt2.Name = "nudBaseValInt2";
            this.nudBaseValInt2.Size = new System.Drawing.Size(60, 20);
            this.nudBaseValInt2.TabIndex = 17;
            this.nudBaseValInt2.Visible = false;
            this.nudBaseValInt2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudBaseValInt1
            // 
            this.nudBaseValInt1.Location = new System.Drawing.Point(16, 21);
            this.nudBaseValInt1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudBaseValInt1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudBaseValInt1.Name = "nudBaseValInt1";
            this.nudBaseValInt1.Size = new System.Drawing.Size(60, 20);
            this.nudBaseValInt1.TabIndex = 16;
            this.nudBaseValInt1.Visible = false;
            this.nudBaseValInt1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this.nudCtrString3);
            this.panel4.Controls.Add(this.nudCtrString2);
            this.panel4.Controls.Add(this.nudCtrString1);
            this.panel4.Controls.Add(this.nudCtrFloat3);
            this.panel4.Controls.Add(this.nudCtrFloat2);
            this.panel4.Controls.Add(this.nudCtrFloat1);
            this.panel4.Controls.Add(this.nudCtrInt3);
            this.panel4.Controls.Add(this.nudCtrInt2);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.nudCtrInt1);
            this.panel4.Controls.Add(this.numericUpDown1);
            this.panel4.Location = new System.Drawing.Point(229, 3);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(73, 303);
            this.panel4.TabIndex = 11;
            // 
            // nudCtrString3
            // 
            this.nudCtrString3.DecimalPlaces = 2;
            this.nudCtrString3.Location = new System.Drawing.Point(5, 237);
            this.nudCtrString3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrString3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrString3.Name = "nudCtrString3";
            this.nudCtrString3.Size = new System.Drawing.Size(60, 20);
            this.nudCtrString3.TabIndex = 15;
            this.nudCtrString3.Visible = false;
            this.nudCtrString3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrString2
            // 
            this.nudCtrString2.DecimalPlaces = 2;
            this.nudCtrString2.Location = new System.Drawing.Point(5, 213);
            this.nudCtrString2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrString2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrString2.Name = "nudCtrString2";
            this.nudCtrString2.Size = new System.Drawing.Size(60, 20);
            this.nudCtrString2.TabIndex = 14;
            this.nudCtrString2.Visible = false;
            this.nudCtrString2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrString1
            // 
            this.nudCtrString1.DecimalPlaces = 2;
            this.nudCtrString1.Location = new System.Drawing.Point(5, 189);
            this.nudCtrString1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrString1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrString1.Name = "nudCtrString1";
            this.nudCtrString1.Size = new System.Drawing.Size(60, 20);
            this.nudCtrString1.TabIndex = 13;
            this.nudCtrString1.Visible = false;
            this.nudCtrString1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrFloat3
            // 
            this.nudCtrFloat3.DecimalPlaces = 2;
            this.nudCtrFloat3.Location = new System.Drawing.Point(5, 153);
            this.nudCtrFloat3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrFloat3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrFloat3.Name = "nudCtrFloat3";
            this.nudCtrFloat3.Size = new System.Drawing.Size(60, 20);
            this.nudCtrFloat3.TabIndex = 12;
            this.nudCtrFloat3.Visible = false;
            this.nudCtrFloat3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrFloat2
            // 
            this.nudCtrFloat2.DecimalPlaces = 2;
            this.nudCtrFloat2.Location = new System.Drawing.Point(5, 129);
            this.nudCtrFloat2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrFloat2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrFloat2.Name = "nudCtrFloat2";
            this.nudCtrFloat2.Size = new System.Drawing.Size(60, 20);
            this.nudCtrFloat2.TabIndex = 11;
            this.nudCtrFloat2.Visible = false;
            this.nudCtrFloat2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrFloat1
            // 
            this.nudCtrFloat1.DecimalPlaces = 2;
            this.nudCtrFloat1.Location = new System.Drawing.Point(5, 105);
            this.nudCtrFloat1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrFloat1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrFloat1.Name = "nudCtrFloat1";
            this.nudCtrFloat1.Size = new System.Drawing.Size(60, 20);
            this.nudCtrFloat1.TabIndex = 10;
            this.nudCtrFloat1.Visible = false;
            this.nudCtrFloat1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrInt3
            // 
            this.nudCtrInt3.Location = new System.Drawing.Point(5, 69);
            this.nudCtrInt3.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrInt3.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrInt3.Name = "nudCtrInt3";
            this.nudCtrInt3.Size = new System.Drawing.Size(60, 20);
            this.nudCtrInt3.TabIndex = 9;
            this.nudCtrInt3.Visible = false;
            this.nudCtrInt3.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // nudCtrInt2
            // 
            this.nudCtrInt2.Location = new System.Drawing.Point(5, 45);
            this.nudCtrInt2.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrInt2.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrInt2.Name = "nudCtrInt2";
            this.nudCtrInt2.Size = new System.Drawing.Size(60, 20);
            this.nudCtrInt2.TabIndex = 8;
            this.nudCtrInt2.Visible = false;
            this.nudCtrInt2.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(51, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Counter";
            // 
            // nudCtrInt1
            // 
            this.nudCtrInt1.Location = new System.Drawing.Point(5, 21);
            this.nudCtrInt1.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudCtrInt1.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.nudCtrInt1.Name = "nudCtrInt1";
            this.nudCtrInt1.Size = new System.Drawing.Size(60, 20);
            this.nudCtrInt1.TabIndex = 3;
            this.nudCtrInt1.Visible = false;
            this.nudCtrInt1.ValueChanged += new System.EventHandler(this.autoincrControlNud_ValueChanged);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(5, 20);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(60, 20);
            this.numericUpDown1.TabIndex = 3;
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.cbAppendString3);
            this.panel3.Controls.Add(this.cbAppendString2);
            this.panel3.Controls.Add(this.cbAppendString1);
            this.panel3.Controls.Add(this.cbAppendFloat3);
            this.panel3.Controls.Add(this.cbAppendFloat2);
            this.panel3.Controls.Add(this.cbAppendFloat1);
            this.panel3.Controls.Add(this.cbAppendInt3);
            this.panel3.Controls.Add(this.cbAppendInt2);
            this.panel3.Controls.Add(this.label4);
            this.panel3.Controls.Add(this.cbAppendInt1);
            this.panel3.Location = new System.Drawing.Point(172, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(58, 303);
            this.panel3.TabIndex = 10;
            // 
            // cbAppendString3
            // 
            this.cbAppendString3.AutoSize = true;
            this.cbAppendString3.Location = new System.Drawing.Point(22, 239);
            this.cbAppendString3.Name = "cbAppendString3";
            this.cbAppendString3.Size = new System.Drawing.Size(15, 14);
            this.cbAppendString3.TabIndex = 14;
            this.cbAppendString3.UseVisualStyleBackColor = true;
            this.cbAppendString3.Visible = false;
            this.cbAppendString3.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendString2
            // 
            this.cbAppendString2.AutoSize = true;
            this.cbAppendString2.Location = new System.Drawing.Point(22, 215);
            this.cbAppendString2.Name = "cbAppendString2";
            this.cbAppendString2.Size = new System.Drawing.Size(15, 14);
            this.cbAppendString2.TabIndex = 13;
            this.cbAppendString2.UseVisualStyleBackColor = true;
            this.cbAppendString2.Visible = false;
            this.cbAppendString2.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendString1
            // 
            this.cbAppendString1.AutoSize = true;
            this.cbAppendString1.Location = new System.Drawing.Point(22, 191);
            this.cbAppendString1.Name = "cbAppendString1";
            this.cbAppendString1.Size = new System.Drawing.Size(15, 14);
            this.cbAppendString1.TabIndex = 12;
            this.cbAppendString1.UseVisualStyleBackColor = true;
            this.cbAppendString1.Visible = false;
            this.cbAppendString1.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendFloat3
            // 
            this.cbAppendFloat3.AutoSize = true;
            this.cbAppendFloat3.Location = new System.Drawing.Point(22, 155);
            this.cbAppendFloat3.Name = "cbAppendFloat3";
            this.cbAppendFloat3.Size = new System.Drawing.Size(15, 14);
            this.cbAppendFloat3.TabIndex = 11;
            this.cbAppendFloat3.UseVisualStyleBackColor = true;
            this.cbAppendFloat3.Visible = false;
            this.cbAppendFloat3.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendFloat2
            // 
            this.cbAppendFloat2.AutoSize = true;
            this.cbAppendFloat2.Location = new System.Drawing.Point(22, 131);
            this.cbAppendFloat2.Name = "cbAppendFloat2";
            this.cbAppendFloat2.Size = new System.Drawing.Size(15, 14);
            this.cbAppendFloat2.TabIndex = 10;
            this.cbAppendFloat2.UseVisualStyleBackColor = true;
            this.cbAppendFloat2.Visible = false;
            this.cbAppendFloat2.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendFloat1
            // 
            this.cbAppendFloat1.AutoSize = true;
            this.cbAppendFloat1.Location = new System.Drawing.Point(22, 107);
            this.cbAppendFloat1.Name = "cbAppendFloat1";
            this.cbAppendFloat1.Size = new System.Drawing.Size(15, 14);
            this.cbAppendFloat1.TabIndex = 9;
            this.cbAppendFloat1.UseVisualStyleBackColor = true;
            this.cbAppendFloat1.Visible = false;
            this.cbAppendFloat1.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendInt3
            // 
            this.cbAppendInt3.AutoSize = true;
            this.cbAppendInt3.Location = new System.Drawing.Point(22, 71);
            this.cbAppendInt3.Name = "cbAppendInt3";
            this.cbAppendInt3.Size = new System.Drawing.Size(15, 14);
            this.cbAppendInt3.TabIndex = 8;
            this.cbAppendInt3.UseVisualStyleBackColor = true;
            this.cbAppendInt3.Visible = false;
            this.cbAppendInt3.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // cbAppendInt2
            // 
            this.cbAppendInt2.AutoSize = true;
            this.cbAppendInt2.Location = new System.Drawing.Point(22, 47);
            this.cbAppendInt2.Name = "cbAppendInt2";
            this.cbAppendInt2.Size = new System.Drawing.Size(15, 14);
            this.cbAppendInt2.TabIndex = 7;
            this.cbAppendInt2.UseVisualStyleBackColor = true;
            this.cbAppendInt2.Visible = false;
            this.cbAppendInt2.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(3, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Enabled";
            // 
            // cbAppendInt1
            // 
            this.cbAppendInt1.AutoSize = true;
            this.cbAppendInt1.Location = new System.Drawing.Point(22, 23);
            this.cbAppendInt1.Name = "cbAppendInt1";
            this.cbAppendInt1.Size = new System.Drawing.Size(15, 14);
            this.cbAppendInt1.TabIndex = 2;
            this.cbAppendInt1.UseVisualStyleBackColor = true;
            this.cbAppendInt1.Visible = false;
            this.cbAppendInt1.CheckedChanged += new System.EventHandler(this.autoincrControlCb_ValueChanged);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lbNameString3);
            this.panel1.Controls.Add(this.lbNameString2);
            this.panel1.Controls.Add(this.lbNameString1);
            this.panel1.Controls.Add(this.lbNameFloat3);
            this.panel1.Controls.Add(this.lbNameFloat2);
            this.panel1.Controls.Add(this.lbNameFloat1);
            this.panel1.Controls.Add(this.lbNameInt3);
            this.panel1.Controls.Add(this.lbNameInt2);
            this.panel1.Controls.Add(this.lbNameInt1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(74, 303);
            this.panel1.TabIndex = 8;
            // 
            // lbNameString3
            // 
            this.lbNameString3.AutoSize = true;
            this.lbNameString3.Location = new System.Drawing.Point(3, 239);
            this.lbNameString3.Name = "lbNameString3";
            this.lbNameString3.Size = new System.Drawing.Size(41, 13);
            this.lbNameString3.TabIndex = 12;
            this.lbNameString3.Text = "label11";
            this.lbNameString3.Visible = false;
            // 
            // lbNameString2
            // 
            this.lbNameString2.AutoSize = true;
            this.lbNameString2.Location = new System.Drawing.Point(3, 215);
            this.lbNameString2.Name = "lbNameString2";
            this.lbNameString2.Size = new System.Drawing.Size(41, 13);
            this.lbNameString2.TabIndex = 11;
            this.lbNameString2.Text = "label12";
            this.lbNameString2.Visible = false;
            // 
            // lbNameString1
            // 
            this.lbNameString1.AutoSize = true;
            this.lbNameString1.Location = new System.Drawing.Point(3, 191);
            this.lbNameString1.Name = "lbNameString1";
            this.lbNameString1.Size = new System.Drawing.Size(41, 13);
            this.lbNameString1.TabIndex = 10;
            this.lbNameString1.Text = "label13";
            this.lbNameString1.Visible = false;
            // 
            // lbNameFloat3
            // 
            this.lbNameFloat3.AutoSize = true;
            this.lbNameFloat3.Location = new System.Drawing.Point(3, 155);
            this.lbNameFloat3.Name = "lbNameFloat3";
            this.lbNameFloat3.Size = new System.Drawing.Size(35, 13);
            this.lbNameFloat3.TabIndex = 9;
            this.lbNameFloat3.Text = "label8";
            this.lbNameFloat3.Visible = false;
            // 
            // lbNameFloat2
            // 
            this.lbNameFloat2.AutoSize = true;
            this.lbNameFloat2.Location = new System.Drawing.Point(3, 131);
            this.lbNameFloat2.Name = "lbNameFloat2";
            this.lbNameFloat2.Size = new System.Drawing.Size(35, 13);
            this.lbNameFloat2.TabIndex = 8;
            this.lbNameFloat2.Text = "label9";
            this.lbNameFloat2.Visible = false;
            // 
            // lbNameFloat1
            // 
            this.lbNameFloat1.AutoSize = true;
            this.lbNameFloat1.Location = new System.Drawing.Point(3, 107);
            this.lbNameFloat1.Name = "lbNameFloat1";
            this.lbNameFloat1.Size = new System.Drawing.Size(41, 13);
            this.lbNameFloat1.TabIndex = 7;
            this.lbNameFloat1.Text = "label10";
            this.lbNameFloat1.Visible = false;
            // 
            // lbNameInt3
            // 
            this.lbNameInt3.AutoSize = true;
            this.lbNameInt3.Location = new System.Drawing.Point(3, 71);
            this.lbNameInt3.Name = "lbNameInt3";
            this.lbNameInt3.Size = new System.Drawing.Size(35, 13);
            this.lbNameInt3.TabIndex = 6;
            this.lbNameInt3.Text = "label7";
            this.lbNameInt3.Visible = false;
            // 
            // lbNameInt2
            // 
            this.lbNameInt2.AutoSize = true;
            this.lbNameInt2.Location = new System.Drawing.Point(3, 47);
            this.lbNameInt2.Name = "lbNameInt2";
            this.lbNameInt2.Size = new System.Drawing.Size(35, 13);
            this.lbNameInt2.TabIndex = 5;
            this.lbNameInt2.Text = "label6";
            this.lbNameInt2.Visible = false;
            // 
            // lbNameInt1
            // 
            this.lbNameInt1.AutoSize = true;
            this.lbNameInt1.Location = new System.Drawing.Point(3, 23);
            this.lbNameInt1.Name = "lbNameInt1";
            this.lbNameInt1.Size = new System.Drawing.Size(35, 13);
            this.lbNameInt1.TabIndex = 0;
            this.lbNameInt1.Text = "label1";
            this.lbNameInt1.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Name";
            // 
            // TileAssistantForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(405, 429);
            this.Controls.Add(this.plAssistControls);
            this.Controls.Add(this.lbEditMode);
            this.Controls.Add(this.lbTileName);
            this.Controls.Add(this.pbTilePreview);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TileAssistantForm";
            this.Text = "Tile Brush Assistant";
            ((System.ComponentModel.ISupportInitialize)(this.pbTilePreview)).EndInit();
            this.plAssistControls.ResumeLayout(false);
            this.tcBrushProps.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tcAutoAssist.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrString3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrString2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrString1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrFloat3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrFloat2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrFloat1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrInt3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrInt2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIncrInt1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown20)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValFloat3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValFloat2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValFloat1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValInt3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValInt2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudBaseValInt1)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrString3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrString2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrString1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrFloat3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrFloat2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrFloat1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrInt3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrInt2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudCtrInt1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pbTilePreview;
        private System.Windows.Forms.Label lbTileName;
        private System.Windows.Forms.Label lbEditMode;
        private System.Windows.Forms.Panel plAssistControls;
        private System.Windows.Forms.TabControl tcBrushProps;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.PropertyGrid pgTileProps;
        private System.Windows.Forms.TabPage tcAutoAssist;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.CheckBox cbAppendInt1;
        private System.Windows.Forms.Label lbNameInt1;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.NumericUpDown nudIncrString3;
        private System.Windows.Forms.NumericUpDown nudIncrString2;
        private System.Windows.Forms.NumericUpDown nudIncrString1;
        private System.Windows.Forms.NumericUpDown nudIncrFloat3;
        private System.Windows.Forms.NumericUpDown nudIncrFloat2;
        private System.Windows.Forms.NumericUpDown nudIncrFloat1;
        private System.Windows.Forms.NumericUpDown nudIncrInt3;
        private System.Windows.Forms.NumericUpDown nudIncrInt2;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.NumericUpDown nudIncrInt1;
        private System.Windows.Forms.NumericUpDown numericUpDown20;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox tbBaseValString3;
        private System.Windows.Forms.TextBox tbBaseValString2;
        private System.Windows.Forms.TextBox tbBaseValString1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.NumericUpDown nudCtrString3;
        private System.Windows.Forms.NumericUpDown nudCtrString2;
        private System.Windows.Forms.NumericUpDown nudCtrString1;
        private System.Windows.Forms.NumericUpDown nudCtrFloat3;
        private System.Windows.Forms.NumericUpDown nudCtrFloat2;
        private System.Windows.Forms.NumericUpDown nudCtrFloat1;
        private System.Windows.Forms.NumericUpDown nudCtrInt3;
        private System.Windows.Forms.NumericUpDown nudCtrInt2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown nudCtrInt1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.CheckBox cbAppendString3;
        private System.Windows.Forms.CheckBox cbAppendString2;
        private System.Windows.Forms.CheckBox cbAppendString1;
        private System.Windows.Forms.CheckBox cbAppendFloat3;
        private System.Windows.Forms.CheckBox cbAppendFloat2;
        private System.Windows.Forms.CheckBox cbAppendFloat1;
        private System.Windows.Forms.CheckBox cbAppendInt3;
        private System.Windows.Forms.CheckBox cbAppendInt2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lbNameString3;
        private System.Windows.Forms.Label lbNameString2;
        private System.Windows.Forms.Label lbNameString1;
        private System.Windows.Forms.Label lbNameFloat3;
        private System.Windows.Forms.Label lbNameFloat2;
        private System.Windows.Forms.Label lbNameFloat1;
        private System.Windows.Forms.Label lbNameInt3;
        private System.Windows.Forms.Label lbNameInt2;
        private System.Windows.Forms.NumericUpDown nudBaseValFloat3;
        private System.Windows.Forms.NumericUpDown nudBaseValFloat2;
        private System.Windows.Forms.NumericUpDown nudBaseValFloat1;
        private System.Windows.Forms.NumericUpDown nudBaseValInt3;
        private System.Windows.Forms.NumericUpDown nudBaseValInt2;
        private System.Windows.Forms.NumericUpDown nudBaseValInt1;



    }
}
