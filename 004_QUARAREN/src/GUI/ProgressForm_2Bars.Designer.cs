using System;
using System.Windows.Forms;

namespace QUARAREN.GUI
{
    // Summary:
    //     Represents a window or dialog box that displays progress tasks using two progress bars
    //     and a cancel button.
    public class ProgressForm_2Bars : System.Windows.Forms.Form
    {
        public readonly bool UseInvoke;

        private string caption;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button bTCancel;
        private bool canceled = false;

        private System.Diagnostics.Stopwatch intervallSP = new System.Diagnostics.Stopwatch();

        private System.ComponentModel.IContainer components = null;

        // Summary:
        //     Initializes a new instance of the QUARAREN.GUI.ProgressForm_2Bars class with default properties.
        public ProgressForm_2Bars()
        {
            UseInvoke = false;
            InitializeComponent();
            Text = caption = "";
            label1.Text = "Bitte warten";
            label2.Text = "Bitte warten";
            UpdateProgress(0, 0, 0, 0);
        }
        //
        // Summary:
        //     Initializes a new instance of the QUARAREN.GUI.ProgressForm_2Bars class with default properties;
        //     set "useInvoke" to true if you update it from a diferent thread.
        public ProgressForm_2Bars(bool useInvoke)
        {
            UseInvoke = useInvoke;
            InitializeComponent();
            Text = caption = "";
            label1.Text = "Bitte warten";
            label2.Text = "Bitte warten";
            UpdateProgress(0, 0, 0, 0);
        }
        //
        // Summary:
        //     Initializes a new instance of the QUARAREN.GUI.ProgressForm_2Bars class with default properties
        //     and with the text "formCaption", "text1" and "text2".
        public ProgressForm_2Bars(string formCaption, string text1, string text2)
        {
            UseInvoke = false;
            InitializeComponent();
            Text = caption = formCaption;
            label1.Text = text1;
            label2.Text = text2;
            UpdateProgress(0, 0, 0, 0);
        }
        //
        // Summary:
        //     Initializes a new instance of the QUARAREN.GUI.ProgressForm_2Bars class with default properties
        //     and with the text "formCaption", "text1" and "text2";
        //     set "useInvoke" to true if you update it from a diferent thread.
        public ProgressForm_2Bars(string formCaption, string text1, string text2, bool useInvoke)
        {
            UseInvoke = useInvoke;
            InitializeComponent();
            Text = caption = formCaption;
            label1.Text = text1;
            label2.Text = text2;
            UpdateProgress(0, 0, 0, 0);
        }



        //
        // Summary:
        //     Updates the progress of the progress bars.
        //
        // Parameters:
        //   completedStepsCurr:
        //     The number of work steps already done in the current action.
        //
        //   stepsCurr:
        //     The total number of work steps that must be completed in the current action.
        //
        //   stepsOfLastActs:
        //     The number of work steps already done in previous actions.
        //
        //   totalSteps:
        //     The number of work steps that must be completed in total.
        public void UpdateProgress(int completedStepsCurr, int stepsCurr, long stepsOfLastActs, long totalSteps)
        {
            if (!this.InvokeRequired)
            {
                if (!intervallSP.IsRunning)
                    intervallSP.Start();
                else
                {
                    if (intervallSP.ElapsedMilliseconds < 100)
                        return; // Dont update the progressbar too frequently -> too fast to see.
                    else
                    {
                        intervallSP.Reset();
                        intervallSP.Start();
                    }
                }
            }

            if (this.InvokeRequired)
            {
                if(UseInvoke)
                {
                    UpdateProgressCallback d = new UpdateProgressCallback(UpdateProgress);
                    this.Invoke(d, new object[] { completedStepsCurr, stepsCurr, stepsOfLastActs, totalSteps });
                }
                else
                    throw new InvalidOperationException("Unzulässiger threadübergreifender Vorgang: UseInvoke == false");
            }
            else
            {
                if (totalSteps > 0)
                {
                    double percent = 0;
                    if (stepsCurr != 0)
                        percent = (((double)completedStepsCurr) / stepsCurr) * (((double)stepsCurr) / totalSteps);
                    percent +=  ((double)stepsOfLastActs) / totalSteps;
                    progressBar1.Style = ProgressBarStyle.Continuous;
                    int e = (int)(percent * progressBar1.Maximum);
                    Text = caption + " - " + ((int)(percent * 100)).ToString() + "%";

                    if (e < progressBar1.Maximum)
                        progressBar1.Value = e;
                    else
                        progressBar1.Value = progressBar1.Maximum;
                }
                else
                {
                    // Marquee
                    progressBar1.Style = ProgressBarStyle.Marquee;
                    Text = caption;
                }
                if (stepsCurr > 0)
                {
                    progressBar2.Style = ProgressBarStyle.Continuous;
                    int e = (int)((((float)completedStepsCurr) / stepsCurr) * 500);
                    if (e < 500)
                        progressBar2.Value = e;
                    else
                        progressBar2.Value = progressBar2.Maximum;
                }
                else
                {
                    // Marquee
                    progressBar2.Style = ProgressBarStyle.Marquee;
                    Text = caption;
                }

                Refresh();
            }
        }
        
        private delegate void UpdateProgressCallback(int completedStepsCurr, int stepsCurr, long stepsOfLastActs, long totalSteps);

        private void bTCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Really cancel?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                canceled = true;
                label1.Text = "Cancel requested";
                label2.Text = "";
                UpdateProgress(0, 0, 0, 0);
            }
        }
        public bool Canceled
        {
            get { return canceled; }
        }
        public bool ShowCancelKey
        {
            get { return bTCancel.Visible; }
            set
            {
                canceled = false;
                if (value)
                {
                    Size = new System.Drawing.Size(474, 232);
                    bTCancel.Visible = true;
                }
                else
                {
                    Size = new System.Drawing.Size(474, 195);
                    bTCancel.Visible = false;
                }
            }
        }
        public string CurrentAction
        {
            get { return label2.Text; }
            set { label2.Text = value; }
        }

        // Summary:
        //     Releases the unmanaged resources used by the QUARAREN.GUI.ProgressForm_2Bars and optionally
        //     releases the managed resources.
        //
        // Parameters:
        //   disposing:
        //     true to release both managed and unmanaged resources; false to release only
        //     unmanaged resources.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Vom Windows Form-Designer generierter Code
        
        // Summary:
        //     Required method for Designer support - do not modify the contents of this method
        //     with the code editor.
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.bTCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(18, 37);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar1.MarqueeAnimationSpeed = 1000;
            this.progressBar1.Maximum = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 28);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 9);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 25);
            this.label1.TabIndex = 5;
            this.label1.Text = "Bitte warten";
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(18, 97);
            this.progressBar2.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar2.MarqueeAnimationSpeed = 1000;
            this.progressBar2.Maximum = 500;
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(424, 28);
            this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar2.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(13, 69);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(125, 25);
            this.label2.TabIndex = 7;
            this.label2.Text = "Bitte warten";
            // 
            // bTCancel
            // 
            this.bTCancel.Location = new System.Drawing.Point(351, 146);
            this.bTCancel.Name = "bTCancel";
            this.bTCancel.Size = new System.Drawing.Size(91, 29);
            this.bTCancel.TabIndex = 9;
            this.bTCancel.Text = "Abbrechen";
            this.bTCancel.UseVisualStyleBackColor = true;
            this.bTCancel.Visible = false;
            this.bTCancel.Click += new System.EventHandler(this.bTCancel_Click);
            // 
            // ProgressForm_2Bars
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(456, 150);
            this.Controls.Add(this.bTCancel);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Name = "ProgressForm_2Bars";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
