/*
 * Defines a trigger tile with no stored fields of its own: both constructors and Save defer
 * entirely to TriggerTile, and it differs only in its tile type and the entity it creates.
 */
using System;
using System.Collections.Generic;

namespace ProjectFluid
{
    /// <summary>
    /// Temperature based trigger
    /// </summary>
    public class TemperatureTriggerTile : TriggerTile
    {
        // @see TileFactory
        public override TileType Type { get { return TileType.TemperatureTrigger; } }

        public TemperatureTriggerTile(uint x, uint y, uint z, float _Scale = 1, int _Rotation = 0)
            : base(x, y, z, _Scale, _Rotation)
        {

        }

        public TemperatureTriggerTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {

        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Builds one TemperatureTriggerEntity from inherited values, including TargetPipeID
            // and TargetFluidCount.
            return new List<Entity>()
            {
                { new TemperatureTriggerEntity(Position, scene, ID, Scale, Rotation, TargetPipeID, TargetFluidCount) }
            };
        }
    }
}
