// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.GamePad); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// No game pad is supported: every pad reports disconnected, with nothing pressed.
    /// </summary>
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState();
        }

        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            return false;
        }
    }
}
