// Stand-in for XNA 4.0 Microsoft.Xna.Framework.PlaneIntersectionType (own code, written from the game's callers).
namespace Microsoft.Xna.Framework
{
    /// <summary>Front is the side the plane's normal points to.</summary>
    public enum PlaneIntersectionType
    {
        Front,
        Back,
        Intersecting
    }
}
