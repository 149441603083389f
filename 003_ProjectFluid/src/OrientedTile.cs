using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// A Tile which can have multiple block ids and gets an extra ID saved
    /// </summary>
    public abstract class OrientedTile : Tile
    {
        /// <summary>
        /// Sets this blocks ID
        /// </summary>
        /// <param name="id">ID to be set</param>
        public void SetBlockID(short id) { blockID = id; }
        /// <summary>
        /// Always returns 1
        /// </summary>
        public virtual short GetBLockIDsToAllocate() { return 1; }
        /// <summary>
        /// Gets this block's ID
        /// </summary>
        /// <returns>this block's ID</returns>
        public short GetBlockID() { return blockID; }
		/// <summary>
		/// Files older than version 37 load as -1; newly built tiles start at 0 until SetBlockID is
		/// called.
		/// </summary>
		protected short blockID = 0;
        /// <summary>
        /// C'tor loading the block from a Tile
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        public OrientedTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
        }
        /// <summary>
        /// C'tor loading the OrientedTile from a file
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public OrientedTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The block ID is stored as an int but kept as a short, so values outside the short
            // range are truncated when read.
            if (streamVersion >= 37)
            {
                blockID = (short)stream.ReadInt32();
            }
            else
            {
                blockID = -1;
            }
        }
        /// <summary>
        /// Saves this Tile to a file
        /// </summary>
        /// <param name="stream">stream</param>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            // Widened to int so that the written layout matches the ReadInt32 in the loading
            // constructor.
            stream.Write((int)blockID);
        }
    }
}
