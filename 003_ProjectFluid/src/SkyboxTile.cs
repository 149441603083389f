/*
 * Holds the level's skybox index and scale as editable properties. It writes them after the base
 * tile data and reads them back in the same order. It places no entity in the scene.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Skybox setting of the level; it creates no entity.
    /// </summary>
    public class SkyboxTile : Tile
    {
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.Skybox; } }

        [Category("SkyboxTile")]
        [Description("Index of the skybox")]
        public int SkyboxIndex { get; set; }

        [Category("SkyboxTile")]
        [Description("Scaling of the skybox")]
        public float Scale { get; set; }

        public SkyboxTile(uint x, uint y, uint z, int skyboxIndex, float scale)
            : base(x, y, z)
        {
            SkyboxIndex = skyboxIndex;
            Scale = scale;
        }

        public SkyboxTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The read order must match Save: the Int32 index first, then the Single scale.
            SkyboxIndex = stream.ReadInt32();
            Scale = stream.ReadSingle();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(SkyboxIndex);
            stream.Write(Scale);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // An empty list, so building the scene adds nothing for this tile.
            return new List<Entity>();
        }
    }
}
