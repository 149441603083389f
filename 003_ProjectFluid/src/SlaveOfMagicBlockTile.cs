/*
 * A solid block tile typed SlaveOfMagic that is neither static-solid nor intransparent. It saves
 * and loads only through its base class. When placed in a scene, it spawns one
 * MagicBuildBlockEntity in the StaticSingle state.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace ProjectFluid
{
    public class SlaveOfMagicBlockTile : SolidBlockTile
    {
		public override bool IsStaticSolid { get { return false; } }
		public override bool IsIntransparent { get { return false; } }
		public override TileType Type { get { return TileType.SlaveOfMagic; } }

        public SlaveOfMagicBlockTile(uint x, uint y, uint z)
            : base(x, y, z, 0, false)
        {

        }

		public SlaveOfMagicBlockTile(QUARAREN.StreamOperator stream, int streamVersion)
			:base(stream, streamVersion)
		{
		}

		public override void Save(QUARAREN.StreamOperator stream)
		{
			base.Save(stream);
		}

		/// <summary>
		/// Returns a one-item list carrying this tile's position, ID and texture index.
		/// </summary>
		public override List<Entity> CreateEntity(FluidScene scene)
		{
			return new List<Entity>
			{
				new MagicBuildBlockEntity(this.Position, scene, this.ID, TextureIndex, 0, MagicBuildBlockEntity.MagicBuildBlockState.StaticSingle, -1, true)
			};
		}
    }
}
