using System;

namespace QUARAREN.GUI
{
    /// <summary>
    /// ProgressForm_2Bars for a single task: both bars show its progress and the second label
    /// its current text.
    /// </summary>
    public class ProgressForm : ProgressForm_2Bars
    {
        /// <summary>
        /// Set "useInvoke" to true if you update it from a different thread.
        /// </summary>
        public ProgressForm(string formCaption, string text, bool showCancelKey, bool useInvoke = false)
            : base(formCaption, text, "", useInvoke)
        {
            ShowCancelKey = showCancelKey;
        }

        /// <summary>
        /// A total of 0 shows a running bar without percentage.
        /// </summary>
        public void UpdateProgress(int completedSteps, int totalSteps)
        {
            UpdateProgress(completedSteps, totalSteps, 0, totalSteps);
        }

        /// <summary>
        /// May be called from any thread.
        /// </summary>
        public void UpdateText(string text)
        {
            if (InvokeRequired)
                Invoke(new Action<string>(UpdateText), text);
            else
                CurrentAction = text;
        }

        public bool CancelRequested
        {
            get { return Canceled; }
        }

        private volatile bool closeRequested = false;

        /// <summary>
        /// Closes the form from any thread, which ends a ShowDialog running on the UI thread. Asked
        /// before ShowDialog has made the window, the form closes as soon as it is loaded.
        /// </summary>
        public void CloseInvoke()
        {
            closeRequested = true;
            if (InvokeRequired)
                Invoke(new Action(Close));
            else if (IsHandleCreated)
                Close();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (closeRequested)
                BeginInvoke(new Action(Close));
        }
    }
}
