/*
 * A grid tile for a see-through block that still counts as static solid and builds a transparent
 * block entity from its inherited block ID; both constructors only defer to the base block tile.
 */
namespace ProjectFluid
{
    using QUARAREN;
    using System;
    using System.Collections.Generic;

    public class TransparentBlockTile : BlockTile
    {
        public TransparentBlockTile(uint x, uint y, uint z) : base(x, y, z)
        {
        }

        public TransparentBlockTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
        }

        /// <summary>
        /// The two trailing arguments are passed as null.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene) => 
            new List<Entity> { new TransparentBlockEntity(base.Position, scene, this.blockID, null, null) };

        public override bool IsStaticSolid =>
            true;

        public override bool IsIntransparent =>
            false;

        public override TileType Type =>
            TileType.TransparentBlock;
    }
}
