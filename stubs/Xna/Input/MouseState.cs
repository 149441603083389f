// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.MouseState); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Cursor position (in the client area of Mouse.WindowHandle) and buttons when the state was taken.
    /// </summary>
    public struct MouseState
    {
        internal MouseState(int x, int y, ButtonState leftButton, ButtonState rightButton)
        {
            X = x;
            Y = y;
            LeftButton = leftButton;
            RightButton = rightButton;
        }

        public int X { get; private set; }

        public int Y { get; private set; }

        public ButtonState LeftButton { get; private set; }

        public ButtonState RightButton { get; private set; }
    }
}
