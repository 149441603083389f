namespace ProjectFluidEditor.GUI {
    partial class TileOperationForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TileOperationForm));
            this.nud_FromX = new System.Windows.Forms.NumericUpDown();
            this.nud_ToX = new System.Windows.Forms.NumericUpDown();
            this.nud_ToY = new System.Windows.Forms.NumericUpDown();
            this.nud_FromY = new System.Windows.Forms.NumericUpDown();
            this.nud_ToZ = new System.Windows.Forms.NumericUpDown();
            this.nud_FromZ = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btRotate90Clockwise = new System.Windows.Forms.Button();
            this.lbClipboard = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rbFromClipbord = new System.Windows.Forms.RadioButton();
            this.rbToClipbord = new System.Windows.Forms.RadioButton();
            this.pl_MoveCopy = new System.Windows.Forms.Panel();
            this.nud_MoveCopyZ = new System.Windows.Forms.NumericUpDown();
            this.nud_MoveCopyX = new System.Windows.Forms.NumericUpDown();
            this.nud_MoveCopyY = new System.Windows.Forms.NumericUpDown();
            this.rb_MoveCopy = new System.Windows.Forms.RadioButton();
            this.cb_SetTo = new System.Windows.Forms.ComboBox();
            this.rb_SetTo = new System.Windows.Forms.RadioButton();
            this.pl_Move = new System.Windows.Forms.Panel();
            this.nud_MoveZ = new System.Windows.Forms.NumericUpDown();
            this.nud_MoveX = new System.Windows.Forms.NumericUpDown();
            this.nud_MoveY = new System.Windows.Forms.NumericUpDown();
            this.rb_Move = new System.Windows.Forms.RadioButton();
            this.bt_Go = new System.Windows.Forms.Button();
            this.bt_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_FromX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ToX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ToY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_FromY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ToZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_FromZ)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pl_MoveCopy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveCopyZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveCopyX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveCopyY)).BeginInit();
            this.pl_Move.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveY)).BeginInit();
            this.SuspendLayout();
            // 
            // nud_FromX
            // 
            this.nud_FromX.Location = new System.Drawing.Point(6, 37);
            this.nud_FromX.Name = "nud_FromX";
            this.nud_FromX.Size = new System.Drawing.Size(56, 20);
            this.nud_FromX.TabIndex = 0;
            // 
            // nud_ToX
            // 
            this.nud_ToX.Location = new System.Drawing.Point(6, 76);
            this.nud_ToX.Name = "nud_ToX";
            this.nud_ToX.Size = new System.Drawing.Size(56, 20);
            this.nud_ToX.TabIndex = 2;
            // 
            // nud_ToY
            // 
            this.nud_ToY.Location = new System.Drawing.Point(68, 76);
            this.nud_ToY.Name = "nud_ToY";
            this.nud_ToY.Size = new System.Drawing.Size(56, 20);
            this.nud_ToY.TabIndex = 5;
            // 
            // nud_FromY
            // 
            this.nud_FromY.Location = new System.Drawing.Point(68, 37);
            this.nud_FromY.Name = "nud_FromY";
            this.nud_FromY.Size = new System.Drawing.Size(56, 20);
            this.nud_FromY.TabIndex = 4;
            // 
            // nud_ToZ
            // 
            this.nud_ToZ.Location = new System.Drawing.Point(130, 76);
            this.nud_ToZ.Name = "nud_ToZ";
            this.nud_ToZ.Size = new System.Drawing.Size(56, 20);
            this.nud_ToZ.TabIndex = 7;
            // 
            // nud_FromZ
            // 
            this.nud_FromZ.Location = new System.Drawing.Point(130, 37);
            this.nud_FromZ.Name = "nud_FromZ";
            this.nud_FromZ.Size = new System.Drawing.Size(56, 20);
            this.nud_FromZ.TabIndex = 6;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.nud_FromX);
            this.groupBox1.Controls.Add(this.nud_ToZ);
            this.groupBox1.Controls.Add(this.nud_ToX);
            this.groupBox1.Controls.Add(this.nud_FromZ);
            this.groupBox1.Controls.Add(this.nud_ToY);
            this.groupBox1.Controls.Add(this.nud_FromY);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 109);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Area";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "From X,Y,Z (inclusive)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "To X,Y,Z (inclusive)";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btRotate90Clockwise);
            this.groupBox2.Controls.Add(this.lbClipboard);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.rbFromClipbord);
            this.groupBox2.Controls.Add(this.rbToClipbord);
            this.groupBox2.Controls.Add(this.pl_MoveCopy);
            this.groupBox2.Controls.Add(this.rb_MoveCopy);
            this.groupBox2.Controls.Add(this.cb_SetTo);
            this.groupBox2.Controls.Add(this.rb_SetTo);
            this.groupBox2.Controls.Add(this.pl_Move);
            this.groupBox2.Controls.Add(this.rb_Move);
            this.groupBox2.Location = new System.Drawing.Point(12, 127);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(260, 289);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Action";
            // 
            // btRotate90Clockwise
            // 
            this.btRotate90Clockwise.Location = new System.Drawing.Point(154, 253);
            this.btRotate90Clockwise.Name = "btRotate90Clockwise";
            this.btRotate90Clockwise.Size = new System.Drawing.Size(82, 23);
            this.btRotate90Clockwise.TabIndex = 11;
            this.btRotate90Clockwise.Text = "rot 90° cl.wise";
            this.btRotate90Clockwise.UseVisualStyleBackColor = true;
            this.btRotate90Clockwise.Click += new System.EventHandler(this.btRotate90Clockwise_Click);
            // 
            // lbClipboard
            // 
            this.lbClipboard.AutoSize = true;
            this.lbClipboard.Location = new System.Drawing.Point(151, 237);
            this.lbClipboard.Name = "lbClipboard";
            this.lbClipboard.Size = new System.Drawing.Size(35, 13);
            this.lbClipboard.TabIndex = 17;
            this.lbClipboard.Text = "0x0x0";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(151, 224);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Clipboard:";
            // 
            // rbFromClipbord
            // 
            this.rbFromClipbord.AutoSize = true;
            this.rbFromClipbord.Location = new System.Drawing.Point(9, 245);
            this.rbFromClipbord.Name = "rbFromClipbord";
            this.rbFromClipbord.Size = new System.Drawing.Size(122, 17);
            this.rbFromClipbord.TabIndex = 15;
            this.rbFromClipbord.Text = "Paste from Clipboard";
            this.rbFromClipbord.UseVisualStyleBackColor = true;
            // 
            // rbToClipbord
            // 
            this.rbToClipbord.AutoSize = true;
            this.rbToClipbord.Location = new System.Drawing.Point(9, 222);
            this.rbToClipbord.Name = "rbToClipbord";
            this.rbToClipbord.Size = new System.Drawing.Size(108, 17);
            this.rbToClipbord.TabIndex = 14;
            this.rbToClipbord.Text = "Copy to Clipboard";
            this.rbToClipbord.UseVisualStyleBackColor = true;
            // 
            // pl_MoveCopy
            // 
            this.pl_MoveCopy.Controls.Add(this.nud_MoveCopyZ);
            this.pl_MoveCopy.Controls.Add(this.nud_MoveCopyX);
            this.pl_MoveCopy.Controls.Add(this.nud_MoveCopyY);
            this.pl_MoveCopy.Enabled = false;
            this.pl_MoveCopy.Location = new System.Drawing.Point(6, 111);
            this.pl_MoveCopy.Name = "pl_MoveCopy";
            this.pl_MoveCopy.Size = new System.Drawing.Size(201, 25);
            this.pl_MoveCopy.TabIndex = 12;
            // 
            // nud_MoveCopyZ
            // 
            this.nud_MoveCopyZ.Location = new System.Drawing.Point(131, 2);
            this.nud_MoveCopyZ.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_MoveCopyZ.Name = "nud_MoveCopyZ";
            this.nud_MoveCopyZ.Size = new System.Drawing.Size(56, 20);
            this.nud_MoveCopyZ.TabIndex = 10;
            // 
            // nud_MoveCopyX
            // 
            this.nud_MoveCopyX.Location = new System.Drawing.Point(7, 2);
            this.nud_MoveCopyX.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_MoveCopyX.Name = "nud_MoveCopyX";
            this.nud_MoveCopyX.Size = new System.Drawing.Size(56, 20);
            this.nud_MoveCopyX.TabIndex = 8;
            // 
            // nud_MoveCopyY
            // 
            this.nud_MoveCopyY.Location = new System.Drawing.Point(69, 2);
            this.nud_MoveCopyY.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_MoveCopyY.Name = "nud_MoveCopyY";
            this.nud_MoveCopyY.Size = new System.Drawing.Size(56, 20);
            this.nud_MoveCopyY.TabIndex = 9;
            // 
            // rb_MoveCopy
            // 
            this.rb_MoveCopy.AutoSize = true;
            this.rb_MoveCopy.Location = new System.Drawing.Point(6, 88);
            this.rb_MoveCopy.Name = "rb_MoveCopy";
            this.rb_MoveCopy.Size = new System.Drawing.Size(82, 17);
            this.rb_MoveCopy.TabIndex = 13;
            this.rb_MoveCopy.Text = "Copy+Move";
            this.rb_MoveCopy.UseVisualStyleBackColor = true;
            this.rb_MoveCopy.CheckedChanged += new System.EventHandler(this.rb_MoveCopy_CheckedChanged);
            // 
            // cb_SetTo
            // 
            this.cb_SetTo.Enabled = false;
            this.cb_SetTo.FormattingEnabled = true;
            this.cb_SetTo.Location = new System.Drawing.Point(13, 170);
            this.cb_SetTo.Name = "cb_SetTo";
            this.cb_SetTo.Size = new System.Drawing.Size(180, 21);
            this.cb_SetTo.TabIndex = 11;
            // 
            // rb_SetTo
            // 
            this.rb_SetTo.AutoSize = true;
            this.rb_SetTo.Location = new System.Drawing.Point(6, 147);
            this.rb_SetTo.Name = "rb_SetTo";
            this.rb_SetTo.Size = new System.Drawing.Size(53, 17);
            this.rb_SetTo.TabIndex = 10;
            this.rb_SetTo.Text = "Set to";
            this.rb_SetTo.UseVisualStyleBackColor = true;
            this.rb_SetTo.CheckedChanged += new System.EventHandler(this.rb_SetTo_CheckedChanged);
            // 
            // pl_Move
            // 
            this.pl_Move.Controls.Add(this.nud_MoveZ);
            this.pl_Move.Controls.Add(this.nud_MoveX);
            this.pl_Move.Controls.Add(this.nud_MoveY);
            this.pl_Move.Location = new System.Drawing.Point(9, 52);
            this.pl_Move.Name = "pl_Move";
            this.pl_Move.Size = new System.Drawing.Size(201, 25);
            this.pl_Move.TabIndex = 8;
            // 
            // nud_MoveZ
            // 
            this.nud_MoveZ.Location = new System.Drawing.Point(131, 2);
            this.nud_MoveZ.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_MoveZ.Name = "nud_MoveZ";
            this.nud_MoveZ.Size = new System.Drawing.Size(56, 20);
            this.nud_MoveZ.TabIndex = 10;
            // 
            // nud_MoveX
            // 
            this.nud_MoveX.Location = new System.Drawing.Point(7, 2);
            this.nud_MoveX.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_MoveX.Name = "nud_MoveX";
            this.nud_MoveX.Size = new System.Drawing.Size(56, 20);
            this.nud_MoveX.TabIndex = 8;
            // 
            // nud_MoveY
            // 
            this.nud_MoveY.Location = new System.Drawing.Point(69, 2);
            this.nud_MoveY.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.nud_MoveY.Name = "nud_MoveY";
            this.nud_MoveY.Size = new System.Drawing.Size(56, 20);
            this.nud_MoveY.TabIndex = 9;
            // 
            // rb_Move
            // 
            this.rb_Move.AutoSize = true;
            this.rb_Move.Checked = true;
            this.rb_Move.Location = new System.Drawing.Point(9, 29);
            this.rb_Move.Name = "rb_Move";
            this.rb_Move.Size = new System.Drawing.Size(52, 17);
            this.rb_Move.TabIndex = 9;
            this.rb_Move.TabStop = true;
            this.rb_Move.Text = "Move";
            this.rb_Move.UseVisualStyleBackColor = true;
            this.rb_Move.CheckedChanged += new System.EventHandler(this.rb_Move_CheckedChanged);
            // 
            // bt_Go
            // 
            this.bt_Go.Location = new System.Drawing.Point(18, 422);
            this.bt_Go.Name = "bt_Go";
            this.bt_Go.Size = new System.Drawing.Size(260, 30);
            this.bt_Go.TabIndex = 9;
            this.bt_Go.Text = "Go!";
            this.bt_Go.UseVisualStyleBackColor = true;
            this.bt_Go.Click += new System.EventHandler(this.bt_Go_Click);
            // 
            // bt_Cancel
            // 
            this.bt_Cancel.Location = new System.Drawing.Point(18, 458);
            this.bt_Cancel.Name = "bt_Cancel";
            this.bt_Cancel.Size = new System.Drawing.Size(260, 23);
            this.bt_Cancel.TabIndex = 10;
            this.bt_Cancel.Text = "Close";
            this.bt_Cancel.UseVisualStyleBackColor = true;
            this.bt_Cancel.Click += new System.EventHandler(this.bt_Cancel_Click);
            // 
            // TileOperationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 493);
            this.Controls.Add(this.bt_Cancel);
            this.Controls.Add(this.bt_Go);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TileOperationForm";
            this.Text = "Tile Operations";
            ((System.ComponentModel.ISupportInitialize)(this.nud_FromX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ToX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ToY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_FromY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ToZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_FromZ)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pl_MoveCopy.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveCopyZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveCopyX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveCopyY)).EndInit();
            this.pl_Move.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MoveY)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.NumericUpDown nud_FromX;
        private System.Windows.Forms.NumericUpDown nud_ToX;
        private System.Windows.Forms.NumericUpDown nud_ToY;
        private System.Windows.Forms.NumericUpDown nud_FromY;
        private System.Windows.Forms.NumericUpDown nud_ToZ;
        private System.Windows.Forms.NumericUpDown nud_FromZ;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Panel pl_MoveCopy;
        private System.Windows.Forms.NumericUpDown nud_MoveCopyZ;
        private System.Windows.Forms.NumericUpDown nud_MoveCopyX;
        private System.Windows.Forms.NumericUpDown nud_MoveCopyY;
        private System.Windows.Forms.RadioButton rb_MoveCopy;
        private System.Windows.Forms.ComboBox cb_SetTo;
        private System.Windows.Forms.RadioButton rb_SetTo;
        private System.Windows.Forms.Panel pl_Move;
        private System.Windows.Forms.NumericUpDown nud_MoveZ;
        private System.Windows.Forms.NumericUpDown nud_MoveX;
        private System.Windows.Forms.NumericUpDown nud_MoveY;
        private System.Windows.Forms.RadioButton rb_Move;
        private System.Windows.Forms.Button bt_Go;
        private System.Windows.Forms.Button bt_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbClipboard;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rbFromClipbord;
        private System.Windows.Forms.RadioButton rbToClipbord;
        private System.Windows.Forms.Button btRotate90Clockwise;
    }
}
