using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Tile for <code>WeightTriggerEntity</code>
    /// </summary>
    public class WeightTriggerTile : TriggerTile
    {
        /// <summary>
        /// Trigger type
        /// </summary>
        public override TileType Type
        {
            get { return TileType.WeightTrigger; }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <param name="_Scale">Scaling</param>
        /// <param name="_Rotation">Rotation</param>
        public WeightTriggerTile(uint x, uint y, uint z, float _Scale = 1, int _Rotation = 0)
			: base(x, y, z, _Scale, _Rotation)
		{
            
        }
        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public WeightTriggerTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {

		}
        /// <summary>
        /// Saves the Tile to a binary file
        /// </summary>
        /// <param name="stream">stream</param>
        public override void Save (StreamOperator stream)
		{
			// Adds no fields of its own, so its saved layout is the same as TriggerTile's.
			base.Save (stream);

		}
        /// <summary>
        /// Creates the entity of the Tile
        /// </summary>
        /// <param name="scene">scene where the entity exists in</param>
        /// <returns>list of entities</returns>
        public override System.Collections.Generic.List<Entity> CreateEntity(FluidScene scene)
		{
			// Makes one entity that carries every trigger setting, including the ID that pipes or
			// other objects may use to look it up.
			return new System.Collections.Generic.List<Entity>(new Entity[]
			{
                new WeightTriggerEntity(this.Position, scene, ID, Scale, Rotation, TargetPipeID, TargetFluidCount),
            });
		}
	}
}
