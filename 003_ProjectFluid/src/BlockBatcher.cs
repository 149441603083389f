using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Joins neighbouring blocks of a level grid into boxes. Each box grows from a block along x,
    /// then z, then y, as long as every new cell holds a block not yet in a box and the side stays
    /// within the maximum size. The result holds min/max corner pairs, max exclusive, in cells.
    /// </summary>
    public class BlockBatcher
    {
        private readonly uint width;
        private readonly uint depth;
        private readonly uint layers;

        public BlockBatcher(uint width, uint depth, uint layers)
        {
            this.width = width;
            this.depth = depth;
            this.layers = layers;
        }

        public List<Vector3> GetBatchedBlocks(List<BlockDescReference> blocks, BlockDescReference[,,] grid, float maxSize)
        {
            int max = (int)maxSize;
            bool[,,] batched = new bool[width, layers, depth];
            List<Vector3> corners = new List<Vector3>();

            foreach (BlockDescReference block in blocks)
            {
                for (int x = block.BlockShapeMin.X; x < block.BlockShapeMax.X; ++x)
                    for (int y = block.BlockShapeMin.Y; y < block.BlockShapeMax.Y; ++y)
                        for (int z = block.BlockShapeMin.Z; z < block.BlockShapeMax.Z; ++z)
                        {
                            if (batched[x, y, z]) continue;

                            int sx = 1, sy = 1, sz = 1;
                            while (sx < max && IsFree(grid, batched, x + sx, x + sx + 1, y, y + sy, z, z + sz)) sx++;
                            while (sz < max && IsFree(grid, batched, x, x + sx, y, y + sy, z + sz, z + sz + 1)) sz++;
                            while (sy < max && IsFree(grid, batched, x, x + sx, y + sy, y + sy + 1, z, z + sz)) sy++;

                            for (int bx = x; bx < x + sx; ++bx)
                                for (int by = y; by < y + sy; ++by)
                                    for (int bz = z; bz < z + sz; ++bz)
                                        batched[bx, by, bz] = true;

                            corners.Add(new Vector3(x, y, z));
                            corners.Add(new Vector3(x + sx, y + sy, z + sz));
                        }
            }
            return corners;
        }

        private bool IsFree(BlockDescReference[,,] grid, bool[,,] batched, int x0, int x1, int y0, int y1, int z0, int z1)
        {
            if (x1 > width || y1 > layers || z1 > depth)
                return false;
            for (int x = x0; x < x1; ++x)
                for (int y = y0; y < y1; ++y)
                    for (int z = z0; z < z1; ++z)
                        if (grid[x, y, z] == null || batched[x, y, z])
                            return false;
            return true;
        }
    }
}
