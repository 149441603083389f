using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Decorative block in four parts: the lower layer of the eight BrokenBlockTile fragments,
    /// stored with the same fields.
    /// </summary>
    public class HalfBrokenBlockTile : BrokenBlockTile
    {
        public override TileType Type
        {
            get { return TileType.HalfBrokenBlock; }
        }

        public HalfBrokenBlockTile(uint x, uint y, uint z,
            int _TextureIndex = 0, bool _AcceptShot = false)
            : base(x, y, z, _TextureIndex, _AcceptShot)
        {
        }

        public HalfBrokenBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
        }

        /// <summary>
        /// The four half-size cubes of the lower half of the cell; like BrokenBlockTile, every
        /// fragment holds the full list as its wake-up partners.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            List<FreeBlockEntity> entities = new List<FreeBlockEntity>();
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.25f, 0.25f, 0.25f), scene, FragScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(-1.0f, -1.0f, -1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.75f, 0.25f, 0.25f), scene, FragScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(1.0f, -1.0f, -1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.25f, 0.25f, 0.75f), scene, FragScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(-1.0f, -1.0f, 1.0f), null, entities, false));
            entities.Add(new FreeBlockEntity(Position + new Vector3(0.75f, 0.25f, 0.75f), scene, FragScale,
                FragStartFrozen, FragTexIndex, true, true, false, FragWakeUpVelocity, new Vector3(1.0f, -1.0f, 1.0f), null, entities, false));

            List<Entity> bodies = new List<Entity>();
            foreach (var entity in entities) bodies.Add(entity);

            return bodies;
        }
    }
}
