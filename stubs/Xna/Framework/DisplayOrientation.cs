// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.DisplayOrientation); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework
{
    public enum DisplayOrientation
    {
        Default
    }
}
