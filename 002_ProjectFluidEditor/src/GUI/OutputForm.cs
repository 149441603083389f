/*
 * Hosts the game's render surface, a picture box whose window handle is handed out for drawing,
 * under a toolbar of scene-preview controls. Toolbar changes are written into the static
 * GameManager and EditorManager settings, and the scene-reload and update buttons forward to the
 * owning EditorForm's handlers. A 100 ms timer reads god mode, physics and camera state back so
 * the toggle buttons follow changes made elsewhere. InitializeControls copies current settings
 * into the controls, ShowSceneError shows or hides an overlay label from any thread, and closing
 * the form asks before calling EditorManager.CloseEditor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    public class OutputForm : Form
    {
        /// <summary>
        /// Lets ShowSceneError queue itself onto the UI thread through BeginInvoke when called from
        /// another thread.
        /// </summary>
        private delegate void ShowErrorDelegate(string message);

        /// <summary>
        /// Drawing target whose handle GetXNADrawSurface returns; OutputForm_SizeChanged keeps its
        /// width and height at multiples of 16.
        /// </summary>
        private PictureBox xnaBox;

        private ToolStrip toolBarStrip;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripButton toolStripButton_ReloadScene;
        private ToolStripButton toolStripButton_ResetScene;
        private ToolStripSeparator toolStripSeparatorUpdateMode;
        private ToolStripButton toolStripButton_UpdateNow;
        private ToolStripButton toolStripButton_UpdateStep;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripTextBox toolStripTextBox_SceneUpdSleep;
        private ToolStripLabel toolStripLabel1;
        private ToolStripLabel toolStripLabel2;
        private ToolStripButton toolStripButtonControls;
        private ToolStripButton toolStripButtonPhysics;
        private ToolStripButton toolStripButtonGodMode;
        private System.Windows.Forms.ToolTip toolTip1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripComboBox toolStripComboBoxSceneQuality;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonMute;
        private ToolStripComboBox toolStripComboBox_ShowSceneMode;
        private System.ComponentModel.IContainer components = null;
        private ToolStripComboBox toolStripComboBoxShadowMap;
        private ToolStripTextBox toolStripTextBox_SceneUpdFact;
        /// <summary>
        /// Receives the forwarded toolbar events; it must be set before any of those handlers can
        /// run.
        /// </summary>
        private EditorForm editorForm;
        private System.Windows.Forms.Label lbSceneError;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputForm));
            this.xnaBox = new System.Windows.Forms.PictureBox();
            this.toolBarStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonControls = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPhysics = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonGodMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_ReloadScene = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_ResetScene = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparatorUpdateMode = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBox_ShowSceneMode = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton_UpdateNow = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_UpdateStep = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBox_SceneUpdFact = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripTextBox_SceneUpdSleep = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripComboBoxSceneQuality = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBoxShadowMap = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonMute = new System.Windows.Forms.ToolStripButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.lbSceneError = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.xnaBox)).BeginInit();
            this.toolBarStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // xnaBox
            // 
            this.xnaBox.BackColor = System.Drawing.Color.Blue;
            this.xnaBox.Location = new System.Drawing.Point(0, 28);
            this.xnaBox.Name = "xnaBox";
            this.xnaBox.Size = new System.Drawing.Size(1280, 692);
            this.xnaBox.TabIndex = 0;
            this.xnaBox.TabStop = false;
            this.xnaBox.MouseEnter += new System.EventHandler(this.xnaBox_MouseEnter);
            this.xnaBox.MouseLeave += new System.EventHandler(this.xnaBox_MouseLeave);
            // 
            // toolBarStrip
            // 
            this.toolBarStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonControls,
            this.toolStripButtonPhysics,
            this.toolStripButtonGodMode,
            this.toolStripSeparator15,
            this.toolStripButton_ReloadScene,
            this.toolStripButton_ResetScene,
            this.toolStripSeparatorUpdateMode,
            this.toolStripComboBox_ShowSceneMode,
            this.toolStripButton_UpdateNow,
            this.toolStripButton_UpdateStep,
            this.toolStripSeparator7,
            this.toolStripLabel1,
            this.toolStripTextBox_SceneUpdFact,
            this.toolStripTextBox_SceneUpdSleep,
            this.toolStripLabel2,
            this.toolStripSeparator1,
            this.toolStripComboBoxSceneQuality,
            this.toolStripComboBoxShadowMap,
            this.toolStripSeparator2,
            this.toolStripButtonMute});
            this.toolBarStrip.Location = new System.Drawing.Point(0, 0);
            this.toolBarStrip.Name = "toolBarStrip";
            this.toolBarStrip.Size = new System.Drawing.Size(1281, 25);
            this.toolBarStrip.TabIndex = 33;
            this.toolBarStrip.Text = "toolStrip1";
            // 
            // toolStripButtonControls
            // 
            this.toolStripButtonControls.CheckOnClick = true;
            this.toolStripButtonControls.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonControls.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonControls.Image")));
            this.toolStripButtonControls.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonControls.Name = "toolStripButtonControls";
            this.toolStripButtonControls.Size = new System.Drawing.Size(120, 22);
            this.toolStripButtonControls.Text = "Capture Controls (C)";
            this.toolStripButtonControls.ToolTipText = "Captures mouse control and starts Gameplay Mode";
            this.toolStripButtonControls.Click += new System.EventHandler(this.OnChangeC);
            // 
            // toolStripButtonPhysics
            // 
            this.toolStripButtonPhysics.CheckOnClick = true;
            this.toolStripButtonPhysics.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonPhysics.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPhysics.Image")));
            this.toolStripButtonPhysics.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonPhysics.Name = "toolStripButtonPhysics";
            this.toolStripButtonPhysics.Size = new System.Drawing.Size(68, 22);
            this.toolStripButtonPhysics.Text = "Physics (P)";
            this.toolStripButtonPhysics.ToolTipText = "Enables or disables game physics";
            this.toolStripButtonPhysics.Click += new System.EventHandler(this.OnChangeP);
            // 
            // toolStripButtonGodMode
            // 
            this.toolStripButtonGodMode.CheckOnClick = true;
            this.toolStripButtonGodMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonGodMode.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonGodMode.Image")));
            this.toolStripButtonGodMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonGodMode.Name = "toolStripButtonGodMode";
            this.toolStripButtonGodMode.Size = new System.Drawing.Size(82, 22);
            this.toolStripButtonGodMode.Text = "GodMode (X)";
            this.toolStripButtonGodMode.ToolTipText = "Enables or disables god mode";
            this.toolStripButtonGodMode.Click += new System.EventHandler(this.OnChangeX);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton_ReloadScene
            // 
            this.toolStripButton_ReloadScene.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_ReloadScene.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_ReloadScene.Image")));
            this.toolStripButton_ReloadScene.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_ReloadScene.Name = "toolStripButton_ReloadScene";
            this.toolStripButton_ReloadScene.Size = new System.Drawing.Size(73, 22);
            this.toolStripButton_ReloadScene.Text = "Reset Scene";
            this.toolStripButton_ReloadScene.ToolTipText = "Resets whole scne without resetting player";
            this.toolStripButton_ReloadScene.Click += new System.EventHandler(this.toolStripButton_ReloadScene_Click);
            // 
            // toolStripButton_ResetScene
            // 
            this.toolStripButton_ResetScene.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_ResetScene.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_ResetScene.Image")));
            this.toolStripButton_ResetScene.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_ResetScene.Name = "toolStripButton_ResetScene";
            this.toolStripButton_ResetScene.Size = new System.Drawing.Size(113, 22);
            this.toolStripButton_ResetScene.Text = "Reset Scene+Player";
            this.toolStripButton_ResetScene.ToolTipText = "Resets whole scene and player";
            this.toolStripButton_ResetScene.Click += new System.EventHandler(this.toolStripButton_ResetScene_Click);
            // 
            // toolStripSeparatorUpdateMode
            // 
            this.toolStripSeparatorUpdateMode.Name = "toolStripSeparatorUpdateMode";
            this.toolStripSeparatorUpdateMode.Size = new System.Drawing.Size(6, 27);
            this.toolStripSeparatorUpdateMode.Visible = false;
            // 
            // toolStripComboBox_ShowSceneMode
            // 
            this.toolStripComboBox_ShowSceneMode.Items.AddRange(new object[] {
            "Show No Scene",
            "Show, No Auto-Update",
            "Show, Auto-Update"});
            this.toolStripComboBox_ShowSceneMode.Name = "toolStripComboBox_ShowSceneMode";
            this.toolStripComboBox_ShowSceneMode.Size = new System.Drawing.Size(121, 27);
            this.toolStripComboBox_ShowSceneMode.ToolTipText = "Scene Update- and Display-Mode";
            this.toolStripComboBox_ShowSceneMode.Visible = false;
            this.toolStripComboBox_ShowSceneMode.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBox_ShowSceneMode_SelectedIndexChanged);
            // 
            // toolStripButton_UpdateNow
            // 
            this.toolStripButton_UpdateNow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_UpdateNow.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_UpdateNow.Image")));
            this.toolStripButton_UpdateNow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_UpdateNow.Name = "toolStripButton_UpdateNow";
            this.toolStripButton_UpdateNow.Size = new System.Drawing.Size(80, 22);
            this.toolStripButton_UpdateNow.Text = "Update Now!";
            this.toolStripButton_UpdateNow.Visible = false;
            this.toolStripButton_UpdateNow.Click += new System.EventHandler(this.toolStripButton_UpdateNow_Click);
            // 
            // toolStripButton_UpdateStep
            // 
            this.toolStripButton_UpdateStep.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton_UpdateStep.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_UpdateStep.Image")));
            this.toolStripButton_UpdateStep.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_UpdateStep.Name = "toolStripButton_UpdateStep";
            this.toolStripButton_UpdateStep.Size = new System.Drawing.Size(105, 22);
            this.toolStripButton_UpdateStep.Text = "Update Time Step";
            this.toolStripButton_UpdateStep.Visible = false;
            this.toolStripButton_UpdateStep.Click += new System.EventHandler(this.toolStripButton_UpdateStep_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(73, 22);
            this.toolStripLabel1.Text = "Game Speed";
            this.toolStripLabel1.ToolTipText = "Game time factor - only for Editor purposes";
            // 
            // toolStripTextBox_SceneUpdFact
            // 
            this.toolStripTextBox_SceneUpdFact.Name = "toolStripTextBox_SceneUpdFact";
            this.toolStripTextBox_SceneUpdFact.Size = new System.Drawing.Size(100, 25);
            this.toolStripTextBox_SceneUpdFact.ToolTipText = "Game Time Speed Factor";
            this.toolStripTextBox_SceneUpdFact.TextChanged += new System.EventHandler(this.toolStripTextBox_SceneUpdFact_TextChanged);
            // 
            // toolStripTextBox_SceneUpdSleep
            // 
            this.toolStripTextBox_SceneUpdSleep.Name = "toolStripTextBox_SceneUpdSleep";
            this.toolStripTextBox_SceneUpdSleep.Size = new System.Drawing.Size(100, 25);
            this.toolStripTextBox_SceneUpdSleep.ToolTipText = "Game Time Speed Factor";
            this.toolStripTextBox_SceneUpdSleep.TextChanged += new System.EventHandler(this.toolStripTextBox_SceneUpdSleep_TextChanged);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(54, 22);
            this.toolStripLabel2.Text = "Shadows";
            this.toolStripLabel2.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripComboBoxSceneQuality
            // 
            this.toolStripComboBoxSceneQuality.Items.AddRange(new object[] {
            "Scene Quality 0",
            "Scene Quality 1",
            "Scene Quality 2",
            "Scene Quality 3",
            "Scene Quality 4"});
            this.toolStripComboBoxSceneQuality.Name = "toolStripComboBoxSceneQuality";
            this.toolStripComboBoxSceneQuality.Size = new System.Drawing.Size(121, 25);
            this.toolStripComboBoxSceneQuality.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxSceneQuality_SelectedIndexChanged);
            // 
            // toolStripComboBoxShadowMap
            // 
            this.toolStripComboBoxShadowMap.Items.AddRange(new object[] {
            "Generate Shadowmap",
            "No Shadowmap"});
            this.toolStripComboBoxShadowMap.Name = "toolStripComboBoxShadowMap";
            this.toolStripComboBoxShadowMap.Size = new System.Drawing.Size(121, 25);
            this.toolStripComboBoxShadowMap.Visible = false;
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonMute
            // 
            this.toolStripButtonMute.CheckOnClick = true;
            this.toolStripButtonMute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonMute.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonMute.Image")));
            this.toolStripButtonMute.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonMute.Name = "toolStripButtonMute";
            this.toolStripButtonMute.Size = new System.Drawing.Size(39, 22);
            this.toolStripButtonMute.Text = "Mute";
            this.toolStripButtonMute.ToolTipText = "Mutes Game";
            this.toolStripButtonMute.CheckedChanged += new System.EventHandler(this.toolStripButtonMute_CheckedChanged);
            // 
            // lbSceneError
            // 
            this.lbSceneError.AutoSize = true;
            this.lbSceneError.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lbSceneError.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbSceneError.Location = new System.Drawing.Point(12, 51);
            this.lbSceneError.Name = "lbSceneError";
            this.lbSceneError.Size = new System.Drawing.Size(328, 50);
            this.lbSceneError.TabIndex = 34;
            this.lbSceneError.Text = "No Scene Preview available - \r\n[Message]";
            this.lbSceneError.Visible = false;
            // 
            // OutputForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1281, 721);
            this.Controls.Add(this.lbSceneError);
            this.Controls.Add(this.toolBarStrip);
            this.Controls.Add(this.xnaBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(200, 200);
            this.Name = "OutputForm";
            this.Text = "OutputForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OutputForm_FormClosing);
            this.SizeChanged += new System.EventHandler(this.OutputForm_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.xnaBox)).EndInit();
            this.toolBarStrip.ResumeLayout(false);
            this.toolBarStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public OutputForm(EditorForm editorForm_)
        {
            InitializeComponent();
            // Must come before the SelectedIndex assignment below, because that raises
            // SelectedIndexChanged, which calls into editorForm.
            editorForm = editorForm_;

            //Initialize all TextBoxes
            toolStripComboBox_ShowSceneMode.SelectedIndex = 2;   // Default: Show & Auto-Update

            // Assigning the hosted box's Text raises TextChanged, so this already sets
            // SceneDisplayDelay; 1.0f formats as "1", which Convert.ToInt32 accepts. (Mono's
            // ToolStripTextBox.Text raises it first with the old, empty text.)
            toolStripTextBox_SceneUpdSleep.TextBox.Text = 1.0f.ToString();

            // This is the Windows Forms timer, so UpdateTick runs on the UI thread and may touch
            // controls directly; it is held only in this local and is never stopped here.
            Timer updTimer = new Timer();
            updTimer.Interval = 100;
            updTimer.Tick += new EventHandler(UpdateTick);
            updTimer.Start();

            toolStripComboBoxShadowMap.SelectedIndex = 0;


            toolStripTextBox_SceneUpdSleep.Visible = true;

            // The overlay starts visible and stays until a caller passes null.
            ShowSceneError("No Level opened");
        }

        /// <summary>
        /// A null message hides the overlay; any other message is shown after a fixed prefix. Off
        /// the UI thread the call is queued with BeginInvoke and returns before the label changes.
        /// </summary>
        public void ShowSceneError(string message)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ShowErrorDelegate(ShowSceneError), message);
                return;
            }

            if (message == null)
            {
                lbSceneError.Visible = false;
                return;
            }

            lbSceneError.Visible = true;
            lbSceneError.Text = "No Scene Preview available - \r\n" + message;


        }

  

        /// <summary>
        /// Setting Checked, SelectedIndex or Text raises the matching changed handlers, which write
        /// the values straight back into EditorManager; Click handlers do not fire.
        /// SceneQualityLevel must be 0 to 4, or the SelectedIndex assignment throws.
        /// </summary>
        public void InitializeControls()
        {
            toolStripButtonControls.Checked = ProjectFluid.GameManager.CamType == ProjectFluid.CameraManager.CameraStrategyType.PlayerView;
            toolStripButtonPhysics.Checked = ProjectFluid.GameManager.PhysicsEnabled;
            toolStripButtonGodMode.Checked = ProjectFluid.GameManager.SystemSettings.GodMode;
            toolStripButtonMute.Checked = EditorManager.SceneSoundVolume == 0;
            toolStripComboBoxSceneQuality.SelectedIndex = EditorManager.SceneQualityLevel;
            // The TextChanged handler parses this back with Convert.ToInt32, so SceneDisplayDelay
            // is re-stored unchanged.
            toolStripTextBox_SceneUpdSleep.Text = EditorManager.SceneDisplayDelay.ToString();
            // ToString and the handler's Convert.ToSingle both use the current culture, so a
            // factor such as 0.5 round-trips.
            toolStripTextBox_SceneUpdFact.TextBox.Text = EditorManager.TimeFactor.ToString();

        }

        //Returns Handle to drawing surface for XNA
        public IntPtr GetXNADrawSurface()
        {
            // Reading Handle creates the window handle if it does not exist yet.
            return xnaBox.Handle;
        }

        /// <summary>
        /// When EditorManager.IsClosing is already set the form closes without asking; otherwise
        /// answering No cancels the close.
        /// </summary>
        private void OutputForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(!EditorManager.IsClosing)
            {
                if (MessageboxHelper.ShowEditorQuestionMessage("Really close Editor?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    EditorManager.CloseEditor();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        //Called when scaling game window
        public void OutputForm_SizeChanged(object sender, EventArgs e)
        {
            // Only resize the game surface while the form is at least its minimum size
            if (Size.Width >= MinimumSize.Width && Size.Height >= MinimumSize.Height)
            {
                // The box size is the form size minus fixed margins, rounded down to a multiple of
                // 16: a 1300 by 750 form gives 1284 by 712, stored as 1280 by 704.
                xnaBox.Size = new Size((this.Width - 16) & ~15, (this.Height - 38) & ~15);
                // Keeps the renderer size equal to the rounded box size. Before the editor has
                // started there is no renderer yet; StartEditor sizes it afterwards.
                if (ProjectFluid.GameManager.Renderer != null)
                    ProjectFluid.GameManager.Resize(xnaBox.Size.Width, xnaBox.Size.Height);
            }
        }

        //Disables basic editor GUI when mouse over game window
        private void xnaBox_MouseEnter(object sender, EventArgs e)
        {
            // While the mouse is over the game surface the editor GUI is disabled; MouseLeave
            // re-enables it.
            EditorManager.DisableEditorGUI();
        }

        private void xnaBox_MouseLeave(object sender, EventArgs e)
        {
            EditorManager.EnableEditorGUI();
        }

        #region  Forwarded Events From Basic Editor

        /// <summary>
        /// Each forwarded handler passes this form's item as sender, so EditorForm's handlers see
        /// OutputForm controls as the source.
        /// </summary>
        private void toolStripButton_ReloadScene_Click(object sender, EventArgs e)
        {
            editorForm.toolStripButton_ReloadScene_Click(sender, e);
        }

        private void toolStripButton_ResetScene_Click(object sender, EventArgs e)
        {
            editorForm.toolStripButton_ResetScene_Click(sender, e);
        }

        private void toolStripComboBox_ShowSceneMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            editorForm.toolStripComboBox_ShowSceneMode_SelectedIndexChanged(sender, e);
        }

        private void toolStripButton_UpdateNow_Click(object sender, EventArgs e)
        {
            editorForm.toolStripButton_UpdateNow_Click(sender, e);
        }

        private void toolStripButton_UpdateStep_Click(object sender, EventArgs e)
        {
            editorForm.toolStripButton_UpdateStep_Click(sender, e);
        }

        #endregion


        /// <summary>
        /// CheckOnClick has already flipped Checked before Click fires, so Checked is the new
        /// state. Entering player view disables the whole toolbar, so leaving it depends on the
        /// camera changing elsewhere, which UpdateTick then picks up.
        /// </summary>
        private void OnChangeC(object sender, EventArgs e)
        {


            if (toolStripButtonControls.Checked)
            {
                ProjectFluid.GameManager.CamType = ProjectFluid.CameraManager.CameraStrategyType.PlayerView;
                toolBarStrip.Enabled = false;
               
            }
            else
            {
                ProjectFluid.GameManager.CamType = ProjectFluid.CameraManager.CameraStrategyType.FloatingView;
                toolBarStrip.Enabled = true;
            }
        }

        private void OnChangeP(object sender, EventArgs e)
        {
            if (toolStripButtonPhysics.Checked)
            {
                ProjectFluid.GameManager.PhysicsEnabled = true;
            }
            else
            {
                ProjectFluid.GameManager.PhysicsEnabled = false;
            }
        }

        /// <summary>
        /// Turns god mode on or off through SetGodMode, while UpdateTick reads it back from
        /// SystemSettings.GodMode.
        /// </summary>
        private void OnChangeX(object sender, EventArgs e)
        {
            if (toolStripButtonGodMode.Checked)
            {
                ProjectFluid.GameManager.SetGodMode(true);
            }
            else
            {
                ProjectFluid.GameManager.SetGodMode(false);
            }
        }
        /// <summary>
        /// Does nothing until SystemSettings exists. Each button is updated only when it differs
        /// from game state; setting Checked does not raise Click, so nothing is written back to
        /// GameManager.
        /// </summary>
        private void UpdateTick(object sender, EventArgs e)
        {
            if (ProjectFluid.GameManager.SystemSettings == null)
                return;

            if (toolStripButtonGodMode.Checked != ProjectFluid.GameManager.SystemSettings.GodMode)
            {
                toolStripButtonGodMode.Checked = ProjectFluid.GameManager.SystemSettings.GodMode;
            }
            if (toolStripButtonPhysics.Checked != ProjectFluid.GameManager.PhysicsEnabled)
            {
                toolStripButtonPhysics.Checked = ProjectFluid.GameManager.PhysicsEnabled;
            }
            if (toolStripButtonControls.Checked != (ProjectFluid.GameManager.CamType == ProjectFluid.CameraManager.CameraStrategyType.PlayerView))
            {
                toolStripButtonControls.Checked = (ProjectFluid.GameManager.CamType == ProjectFluid.CameraManager.CameraStrategyType.PlayerView);
                // Re-enables the toolbar once the camera leaves player view.
                toolBarStrip.Enabled = ProjectFluid.GameManager.CamType != ProjectFluid.CameraManager.CameraStrategyType.PlayerView;
                
            }  

        }

   

        private void toolStripButtonMute_CheckedChanged(object sender, EventArgs e)
        {
            // Unmuting always sets the volume to 1, not to any earlier value.
            EditorManager.SceneSoundVolume = toolStripButtonMute.Checked ? 0 : 1;
        }


        private void toolStripComboBoxSceneQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The item index is used directly as the quality level, 0 to 4.
            EditorManager.SceneQualityLevel = toolStripComboBoxSceneQuality.SelectedIndex;
        }

        /// <summary>
        /// Runs on every edit, so clearing the field throws a FormatException and shows the message
        /// box; TimeFactor keeps its last valid value.
        /// </summary>
        private void toolStripTextBox_SceneUpdFact_TextChanged(object sender, EventArgs e)
        {
            try
            {
                Single updFactor = System.Convert.ToSingle(((ToolStripTextBox)sender).Text);
                EditorManager.TimeFactor = updFactor;
            }
            catch
            {
                MessageboxHelper.ShowEditorInfoMessage("No valid number entered", MessageBoxButtons.OK);
            }
            
        }

        private void toolStripTextBox_SceneUpdSleep_TextChanged(object sender, EventArgs e)
        {

            try
            {
                // Rejects decimals such as 1.5 and values outside the Int32 range; both exceptions
                // are caught below. Negative numbers are accepted.
                Int32 updSleep = System.Convert.ToInt32(((ToolStripTextBox)sender).Text);
                EditorManager.SceneDisplayDelay = updSleep;
            }
            catch
            {
                MessageboxHelper.ShowEditorInfoMessage("No valid number entered", MessageBoxButtons.OK);
            }

        }

    }
}
