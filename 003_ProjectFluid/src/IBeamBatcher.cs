namespace ProjectFluid
{
    /// <summary>
    /// Joins I-beams lying in a row along their axis: the first beam of a row (lowest coordinate)
    /// gets the row length as batch size, the others zero, so one entity spans the whole row.
    /// Pass 0 batches along y (UP/DOWN), pass 1 along x (LEFT/RIGHT), pass 2 along z
    /// (BACKWARD/FORWARD).
    /// </summary>
    public class IBeamBatcher
    {
        private readonly uint width;
        private readonly uint depth;
        private readonly uint layers;

        public IBeamBatcher(uint width, uint depth, uint layers)
        {
            this.width = width;
            this.depth = depth;
            this.layers = layers;
        }

        public void BatchBeams(BlockDescReference[,,] grid, int pass)
        {
            // a = axis of the row, u and v = the other two axes
            uint[] size = { width, layers, depth };
            int a = pass == 0 ? 1 : pass == 1 ? 0 : 2;
            int u = (a + 1) % 3, v = (a + 2) % 3;
            int[] c = new int[3];

            for (c[u] = 0; c[u] < size[u]; ++c[u])
                for (c[v] = 0; c[v] < size[v]; ++c[v])
                {
                    IBeamTile first = null;
                    uint rowLength = 0;
                    for (c[a] = 0; c[a] <= size[a]; ++c[a])
                    {
                        BlockDescReference cell = c[a] < size[a] ? grid[c[0], c[1], c[2]] : null;
                        if (cell != null)
                        {
                            IBeamTile beam = (IBeamTile)cell.Block;
                            if (first == null)
                            {
                                first = beam;
                                rowLength = 0;
                            }
                            else beam.SetBatchSize(0);
                            rowLength++;
                        }
                        else if (first != null)
                        {
                            first.SetBatchSize(rowLength);
                            first = null;
                        }
                    }
                }
        }
    }
}
