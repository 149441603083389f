// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.GamePadState and its parts); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// State of a game pad; the stand-in's pads are never connected, so every value is the released default.
    /// </summary>
    public struct GamePadState
    {
        public bool IsConnected { get { return false; } }

        public GamePadButtons Buttons { get { return new GamePadButtons(); } }

        public GamePadDPad DPad { get { return new GamePadDPad(); } }

        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }

        public GamePadTriggers Triggers { get { return new GamePadTriggers(); } }

        public bool IsButtonDown(Buttons button)
        {
            return false;
        }
    }

    public struct GamePadButtons
    {
        public ButtonState A { get { return ButtonState.Released; } }

        public ButtonState B { get { return ButtonState.Released; } }

        public ButtonState X { get { return ButtonState.Released; } }

        public ButtonState Back { get { return ButtonState.Released; } }

        public ButtonState Start { get { return ButtonState.Released; } }
    }

    public struct GamePadDPad
    {
        public ButtonState Up { get { return ButtonState.Released; } }

        public ButtonState Down { get { return ButtonState.Released; } }

        public ButtonState Left { get { return ButtonState.Released; } }

        public ButtonState Right { get { return ButtonState.Released; } }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get { return Vector2.Zero; } }

        public Vector2 Right { get { return Vector2.Zero; } }
    }

    public struct GamePadTriggers
    {
        public float Left { get { return 0f; } }

        public float Right { get { return 0f; } }
    }

    /// <summary>
    /// Only some of XNA's buttons are declared, each with XNA's flag value, so values combine and
    /// compare as they do in the library.
    /// </summary>
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768
    }
}
