/*
 * Level tile for a teleport block. It stores the ID of its target marker and a marker color index
 * after the base solid-block data. CreateEntity turns it into a single MovableBlockEntity, which
 * gets the tile's position, IDs, occlusion body reference, color and texture.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Teleport block: a solid block that a MovableBlockTriggerTile moves onto the marker named by
    /// TargetID and back.
    /// </summary>
    public class MovableBlockTile : SolidBlockTile
    {
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.MovableBlock; } }

        [Category("MovableBlockTile")]
        [Description("ID of the marker the block is moved to")]
        public string TargetID { get; set; }

        [Category("MovableBlockTile")]
        [Description("Index of the marker color (red, green, blue, yellow, cyan)")]
        public int ColorIndex { get; set; }

        /// <summary>
        /// A newly placed tile starts with no target marker and the first color.
        /// </summary>
        public MovableBlockTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            TargetID = "";
            ColorIndex = 0;
        }

        /// <summary>
        /// The read order must match Save: base data first, then TargetID, then ColorIndex.
        /// </summary>
        public MovableBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            TargetID = stream.ReadString();
            ColorIndex = stream.ReadInt32();
        }

        /// <summary>
        /// The written fields follow the base data in the order the stream constructor reads them
        /// back.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(TargetID);
            stream.Write(ColorIndex);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // One entity per tile, built from the tile's values as they are at load time.
            return new List<Entity>(new Entity[] {
                new MovableBlockEntity(Position, scene, blockID, ID, TargetID, null, OcclusionBodyRef, ColorIndex, TextureIndex)
            });
        }
    }
}
