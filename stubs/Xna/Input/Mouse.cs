// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.Mouse); own code, written from the callers in this repository.
using System;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Reads and moves the real cursor, relative to the client area of the window in WindowHandle
    /// (the game window unless set otherwise).
    /// </summary>
    public static class Mouse
    {
        public static IntPtr WindowHandle { get; set; }

        public static MouseState GetState()
        {
            System.Drawing.Point position = Cursor.Position;
            Control window = Control.FromHandle(WindowHandle);
            if (window != null)
            {
                position = window.PointToClient(position);
            }
            MouseButtons buttons = Control.MouseButtons;
            return new MouseState(position.X, position.Y,
                (buttons & MouseButtons.Left) != 0 ? ButtonState.Pressed : ButtonState.Released,
                (buttons & MouseButtons.Right) != 0 ? ButtonState.Pressed : ButtonState.Released);
        }

        public static void SetPosition(int x, int y)
        {
            System.Drawing.Point position = new System.Drawing.Point(x, y);
            Control window = Control.FromHandle(WindowHandle);
            Cursor.Position = window != null ? window.PointToScreen(position) : position;
        }
    }
}
