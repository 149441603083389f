using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace ProjectFluid
{
    /// <summary>
    /// Tile for the player entity
    /// </summary>
    public class PlayerTile : Tile
    {
        /// <summary>
        /// Backing field for StartDir; Save and the stream constructor store it as an int.
        /// </summary>
        private PlayerEntity.StartDir startDir;

        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.Player; } }

        /// <summary>
        /// The direction to start with the player
        /// </summary>
        [Description("Start-Direction of the player"), Category("PlayerTile")]
        public PlayerEntity.StartDir StartDir { get { return this.startDir; } set { this.startDir = value; } }

        /// <summary>
        /// Returns a new player tile
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public PlayerTile(uint x, uint y, uint z, PlayerEntity.StartDir startDir = PlayerEntity.StartDir.Forward)
            : base(x, y, z)
        {
            this.StartDir = startDir;
        }

        /// <summary>
        /// Reads StartDir as an int right after the base tile data, matching the order written by
        /// Save.
        /// </summary>
        public PlayerTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            this.StartDir = (PlayerEntity.StartDir)stream.ReadInt32();
        }

        /// <summary>
        /// Let's the tile write its data stream
        /// 
        /// Please keep in mind that this method must remain virtual!
        /// For later implementations of tiles with more variables it must be overriden!
        /// </summary>
        /// <param name="stream"></param>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            // Must stay after base.Save and in the same int form the stream constructor reads, or
            // saved maps load with shifted data.
            stream.Write((int)this.StartDir);
        }

        /// <summary>
        /// Returns this entity
        /// </summary>
        /// <returns></returns>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Each player tile creates exactly one PlayerEntity, at the tile position and facing
            // StartDir.
            return new List<Entity> { new PlayerEntity(this.Position, this.StartDir, scene) };
        }
    }
}
