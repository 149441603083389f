/*
 * Transparent block tile with an initial health value. The value is saved after the base tile's
 * data and passed to the TransparentDestructibleBlockEntity the tile spawns. New tiles default to
 * full health 1.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    public class TransparentDestructibleBlockTile : TransparentBlockTile
    {
        /// <summary>
        /// Saved with the tile and passed to the created entity.
        /// </summary>
        [Description("Specifies the initial health of the block. 0.0 means destructed."), Category("TransparentDestructibleBlockTile")]
        public float InitialHealth { get; set; }

        public override TileType Type
        {
            get { return TileType.TransparentDestructibleBlock; }
        }

        public TransparentDestructibleBlockTile(uint x, uint y, uint z, float _InitialHealth = 1F)
            : base(x, y, z)
        {
            InitialHealth = _InitialHealth;
        }
        public TransparentDestructibleBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Streams below version 6 lack the field, so these tiles load with full health 1.
            if (streamVersion >= 6)
            {
                InitialHealth = stream.ReadSingle();
            }
            else
            {
                InitialHealth = 1F;
            }
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            // Written last, matching the order in which the stream constructor reads it.
            stream.Write(InitialHealth);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // The created entity receives position, scene, block ID and the initial health.
            return new List<Entity>() { new TransparentDestructibleBlockEntity(Position, scene, blockID, InitialHealth) };
        }
    }
}
