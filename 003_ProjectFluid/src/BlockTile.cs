using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// A Tile which can contain a block
    /// </summary>
    public abstract class BlockTile : OrientedTile
    {
        /// <summary>
        /// c'tor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        public BlockTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
        }
        /// <summary>
        /// C'tor loading from a stream
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public BlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
        }
    }
}
