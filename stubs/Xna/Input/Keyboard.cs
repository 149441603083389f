// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.Keyboard); own code, written from the callers in this repository.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Keyboard state read from the key messages of the game's windows: a message filter on the
    /// game thread notes each key going down and up.
    /// </summary>
    public static class Keyboard
    {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;

        private static readonly HashSet<Keys> pressed = new HashSet<Keys>();
        private static KeyFilter filter;

        public static KeyboardState GetState()
        {
            lock (pressed)
            {
                return new KeyboardState(pressed.ToArray());
            }
        }

        /// <summary>
        /// Starts listening on the calling (game) thread; called once when the game window is made.
        /// </summary>
        internal static void Listen()
        {
            if (filter == null)
            {
                filter = new KeyFilter();
                Application.AddMessageFilter(filter);
            }
        }

        /// <summary>
        /// Forgets all held keys, for when the window loses focus and their key-up messages go elsewhere.
        /// </summary>
        internal static void Clear()
        {
            lock (pressed)
            {
                pressed.Clear();
            }
        }

        /// <summary>
        /// Windows reports Shift, Control and Alt without side; the scan code tells the right-hand
        /// Shift. Control and Alt count as the left-hand key: Mono sets the extended-key bit on the
        /// key-downs made while such a key is held, not on its key-up, so the bit tells no side.
        /// </summary>
        private static Keys ToKey(Message m)
        {
            int code = (int)m.WParam.ToInt64();
            long lParam = m.LParam.ToInt64();
            switch (code)
            {
                case 16: return ((lParam >> 16) & 0xFF) == 0x36 ? Keys.RightShift : Keys.LeftShift;
                case 17: return Keys.LeftControl;
                case 18: return Keys.LeftAlt;
                default: return (Keys)code;
            }
        }

        private class KeyFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN)
                {
                    lock (pressed)
                    {
                        pressed.Add(ToKey(m));
                    }
                }
                else if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
                {
                    lock (pressed)
                    {
                        pressed.Remove(ToKey(m));
                    }
                }
                return false;
            }
        }
    }
}
