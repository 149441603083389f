/*
 * Defines a solid, opaque pool tile with an editable uniform scale, holding-force multiplier and
 * damping, saves them after the oriented-tile data, and passes them to a single FluidPoolEntity.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Jitter;
using ProjectFluid;

namespace ProjectFluid
{	
	public class FluidPoolTile : OrientedTile
	{
        public override bool IsStaticSolid { get { return true; } }
        public override bool IsIntransparent { get { return true; } }
        public override TileType Type { get { return TileType.FluidPool; } }

		[Category("FluidPoolTile")]
		[Description("Scaling (uniform across all axes)")]
		public float Scale { get; set; }

		[Category("FluidPoolTile")]
		[Description("Multiplier for the force that holds fluids in the pool")]
		public float ForceMultiplier { get; set; }

        [Category("FluidPoolTile")]
        [Description("Amount of damping to apply to close fluids (0 means no damping)")]
        public float DampingFactor { get; set; }

		public FluidPoolTile(uint x, uint y, uint z, float _Scale = 4f)
			: base(x, y, z)
		{
			Scale = _Scale;
            ForceMultiplier = 1.0f;
            this.DampingFactor = 0f;
		}

        public FluidPoolTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
			Scale = stream.ReadSingle();
            // Files before version 44 lack the force multiplier and those before 45 lack damping.
            // The fallbacks 1 and 0 equal the position constructor's defaults, so old pools load
            // as if newly placed.
            if (streamVersion >= 44) { ForceMultiplier = stream.ReadSingle(); } else { ForceMultiplier = 1.0f; }
            if (streamVersion >= 45) { this.DampingFactor = stream.ReadSingle(); } else { this.DampingFactor = 0f; }
        }
		
		/// <summary>
		/// Writes Scale, ForceMultiplier and DampingFactor in exactly the order the stream
		/// constructor reads them; changing one side alone shifts every later field.
		/// </summary>
		public override void Save(QUARAREN.StreamOperator stream)
		{
			//------------------------------
			base.Save(stream);
			//------------------------------
			stream.Write(Scale);
            stream.Write(ForceMultiplier);
            stream.Write(DampingFactor);
		}


		public override List<Entity> CreateEntity(FluidScene scene)
		{
			// The fourth argument is -Scale + 1, e.g. -3 for the default scale of 4.
			return new List<Entity>(
				new Entity[] {
					new FluidPoolEntity (Position, scene, Scale, -Scale + 1f, null, ForceMultiplier, DampingFactor)
				}
			);
		}
	}
}
