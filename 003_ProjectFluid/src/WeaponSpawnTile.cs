/*
 * A tile with no data beyond its base position, loaded from a stream through the base reader only.
 * It creates exactly one WeaponSpawnEntity at its position.
 */
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Spot where the player picks up the gravity gun.
    /// </summary>
    public class WeaponSpawnTile : Tile
    {
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.WeaponSpawn; } }

        public WeaponSpawnTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
        }

        public WeaponSpawnTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // One WeaponSpawnEntity at the tile's position.
            return new List<Entity>(new Entity[] { new WeaponSpawnEntity(Position, scene) });
        }
    }
}
