/*
 * Defines an oriented tile that is neither solid nor opaque and carries a Direction. It reads and
 * writes that direction as an int after the base tile data, and CreateEntity turns it into a
 * GateEntity at the tile position.
 */
using System;
using System.Drawing;
using QUARAREN;
using System.Collections.Generic;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class GateTile : OrientedTile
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

        public override TileType Type => TileType.Gate;

        [System.ComponentModel.Description("Direction")]
        [System.ComponentModel.Category("GateTile")]
        public Direction Direction
        {
            get
            { return mDirection;
            }
            set
            {
                mDirection = value;
            }
        }

        public GateTile(uint x, uint y, uint z) : base(x, y, z)
        {
            // New gates face FORWARD until changed.
            Direction = Direction.FORWARD;
        }
        public GateTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            // The int is cast to Direction without a range check, so any stored value becomes an
            // enum value.
            Direction = (Direction)stream.ReadInt32();
        }

        /// <summary>
        /// Writes the direction after the base data, the order the stream constructor reads it.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write((int)Direction);
        }

        /// <summary>
        /// Returns one GateEntity with the tile position and direction.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] { new GateEntity(Position, scene, Direction) });
        }
    }
}
