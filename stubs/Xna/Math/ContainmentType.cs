// Stand-in for XNA 4.0 Microsoft.Xna.Framework.ContainmentType (own code, written from the game's callers).
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }
}
