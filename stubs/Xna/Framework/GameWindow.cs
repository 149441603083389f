// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GameWindow); own code, written from the callers in this repository.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game's window, a WinForms Form: callers get the Form back with Control.FromHandle(Handle).
    /// </summary>
    public class GameWindow
    {
        internal readonly Form Form;

        internal GameWindow(Form form)
        {
            Form = form;
        }

        public IntPtr Handle
        {
            get { return Form.Handle; }
        }

        public string Title
        {
            get { return Form.Text; }
            set { Form.Text = value; }
        }
    }
}
