namespace ProjectFluid
{
    /// <summary>
    /// A tile as the block batchers see it: the cells it covers, from BlockShapeMin up to
    /// BlockShapeMax (exclusive), in level grid cells.
    /// </summary>
    public class BlockDescReference
    {
        public readonly Tile Block;
        public readonly Integer3 BlockShapeMin;
        public readonly Integer3 BlockShapeMax;

        public BlockDescReference(Tile block)
        {
            Block = block;
            BlockShapeMin = new Integer3((int)block.ShapeMin.X, (int)block.ShapeMin.Y, (int)block.ShapeMin.Z);
            BlockShapeMax = new Integer3((int)block.ShapeMax.X, (int)block.ShapeMax.Y, (int)block.ShapeMax.Z);
        }
    }
}
