/*
 * Defines an oriented tile for an I-beam with a direction and a batch size. A batch size of 0
 * means the tile makes no entity and is not exported; any other size yields one IBeamEntity
 * covering that many units. The batch size and neighbour list are set from outside through the
 * setter methods, and only the direction and batch size are written to the stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QUARAREN;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class IBeamTile : OrientedTile, IDirectionBlockTile
    {
        private Direction mDirection;

        public override bool IsStaticSolid
        {
            get
            {
                return false;
            }
        }

        public override bool IsIntransparent
        {
            get
            {
                return false;
            }
        }

        public override TileType Type => TileType.IBeam;
        /// <summary>
        /// Export depends on the batch size, so tiles set to 0 are left out.
        /// </summary>
        public override bool MustBeExported => batchSize != 0;

        [System.ComponentModel.Category("IBeamTile")]
        [System.ComponentModel.Description("Direction")]
        public Direction Direction
        {
            get
            {
                return mDirection;
            }
            set
            {
                mDirection = value;
            }
        }

        /// <summary>
        /// Defaults to 1, which also holds for streams older than version 58 that carry no batch
        /// size.
        /// </summary>
        private uint batchSize = 1;
        /// <summary>
        /// Kept only in memory; Save does not write it.
        /// </summary>
        private int[] neighbourBeams = new int[] {};


        public IBeamTile(uint x, uint y, uint z, Direction dir = Direction.FORWARD) : base(x, y, z)
        {
            Direction = dir;
        }

        /// <summary>
        /// Stores the given array reference as it is, so later changes to that array are seen here.
        /// </summary>
        public void SetBodyBatchNeighbours(int[] neighbours)
        {
            neighbourBeams = neighbours;
        }

        public int[] GetBodyBatchNeighbours()
        {
            return neighbourBeams;
        }

        public IBeamTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            Direction = (Direction)stream.ReadInt32();
            // Version 58 or later carries the batch size after the direction.
            if (streamVersion >= 58) batchSize = stream.ReadUInt32();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write((int)Direction);
            stream.Write(batchSize);
        }

        /// <summary>
        /// Setting 0 turns off both export and entity creation for this tile.
        /// </summary>
        public void SetBatchSize(uint size) => batchSize = size;

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // An empty list, rather than null, means this tile adds no entity to the scene.
            if (batchSize == 0) return new List<Entity>();
            return new List<Entity>(new Entity[] { new IBeamEntity(Position, scene, Direction, batchSize) });
        }
    }
}
