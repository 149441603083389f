/*
 * Block tile with a position, block id and settable direction, which stores and returns the
 * indices of its body-batch neighbours.
 */
using Jitter.LinearMath;
using Jitter.Collision;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ProjectFluid
{
    public interface IDirectionBlockTile
    {
		Vector3 Position { get; }

        short GetBlockID();

        Direction Direction { get; set; }

        void SetBodyBatchNeighbours(int[] neighbours);

        int[] GetBodyBatchNeighbours();
    }
}
