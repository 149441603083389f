// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.ButtonState); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }
}
