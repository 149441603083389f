/*
 * A three-valued enum whose member order fixes their underlying values, 0 to 2.
 */
namespace ProjectFluidEditor
{
    public enum EditorMode
    {
        TileType,
        TileTexture,
        ZoneDisplay,
    }
}
