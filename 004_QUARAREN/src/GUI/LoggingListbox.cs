using System;
using System.Windows.Forms;

namespace QUARAREN.GUI
{
    /// <summary>
    /// List box that shows the lines of a GUILogger, the newest at the bottom.
    /// </summary>
    public class LoggingListbox : ListBox
    {
        /// <summary>
        /// May be called from any thread; the line is added on the thread of the control.
        /// </summary>
        public void AddLine(string line)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(AddLine), line);
            }
            else
            {
                Items.Add(line);
                TopIndex = Items.Count - 1;
            }
        }
    }
}
