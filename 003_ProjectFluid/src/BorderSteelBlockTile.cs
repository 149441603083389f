/*
 * Places a border-frame block in the level with a scale factor. The scale is saved after the base
 * block fields and passed, with the block ID, to the single entity the tile creates.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Tile of a rusty steel border frame around a block cell.
    /// </summary>
    public class BorderSteelBlockTile : BlockTile
    {
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.BorderSteelBlock; } }

        [Category("BorderSteelBlockTile")]
        [Description("Scaling of the border")]
        public float Scale { get; set; }

        public BorderSteelBlockTile(uint x, uint y, uint z, float scale)
            : base(x, y, z)
        {
            Scale = scale;
        }

        public BorderSteelBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Read after the base fields, matching the order Save writes them.
            Scale = stream.ReadSingle();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(Scale);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // blockID comes from the base BlockTile, and each call builds one new entity.
            return new List<Entity>(new Entity[] { new BorderSteelBlockEntity(Position, scene, blockID, Scale) });
        }
    }
}
