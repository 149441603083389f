using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Batches solid blocks into render boxes whose sides stay within a fixed block count.
    /// </summary>
    public class SolidGeometryBatcher : BlockBatcher
    {
        private readonly int maxSize;

        public SolidGeometryBatcher(uint width, uint depth, uint layers, int maxSize)
            : base(width, depth, layers)
        {
            this.maxSize = maxSize;
        }

        public List<Vector3> GetBatchedBlocks(List<BlockDescReference> blocks, BlockDescReference[,,] grid)
        {
            return GetBatchedBlocks(blocks, grid, maxSize);
        }
    }
}
