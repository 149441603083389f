using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Decorative block in one part: the one-fragment variant of BrokenBlockTile, stored with the
    /// same fields.
    /// </summary>
    public class FreeBlockTile : BrokenBlockTile
    {
        public override TileType Type
        {
            get { return TileType.FreeBlock; }
        }

        /// <summary>
        /// The single fragment fills the whole cell.
        /// </summary>
        public FreeBlockTile(uint x, uint y, uint z,
            int _TextureIndex = 0, bool _AcceptShot = false)
            : base(x, y, z, _TextureIndex, _AcceptShot)
        {
            FragScale = 1.0f;
        }

        public FreeBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] {
                new FreeBlockEntity(Position + new Vector3(0.5f, 0.5f, 0.5f), scene, FragScale,
                    FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity)
            });
        }
    }
}
