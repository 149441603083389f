namespace ProjectFluid
{
    /// <summary>
    /// Attributes of a tile's quadrants given to TileLibrary.Create; None creates the plain tile.
    /// </summary>
    public enum QuadrantAttributes
    {
        None = 0
    }
}
