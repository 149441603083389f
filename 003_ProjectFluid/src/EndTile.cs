/*
 * A non-solid, non-opaque tile of type End that spawns nothing. CreateEntity returns an empty list
 * rather than null, so callers can iterate the result without checking it.
 */
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    public class EndTile : BlockTile
    {
        public override bool IsIntransparent
        {
            get { return false; }
        }
        public override bool IsStaticSolid
        {
            get { return false; }
        }
        public override TileType Type
        {
            get
            {
                return TileType.End;
            }
        }

        public EndTile(uint x, uint y, uint z) : base(x, y, z) { }
        public EndTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion) { }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>();
        }
    }
}
