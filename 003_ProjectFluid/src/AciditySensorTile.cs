/*
 * Describes an acidity sensor: a fluid pool tile that adds a target ID and a Y-origin flag, saves
 * both after the pool fields, and builds one AciditySensorEntity from its settings.
 */
#region using
using Microsoft.Xna.Framework;
using Jitter;
using System.ComponentModel;
using System.Collections.Generic;
#endregion

namespace ProjectFluid
{	
	public class AciditySensorTile : FluidPoolTile
    {
        public override TileType Type { get { return TileType.AciditySensor; } }

        [Category("AciditySensorTile")]
        [Description("TargetID")]
        public string TargetID { get; set; }

        // Sensors saved before stream version 33 keep their old Y origin.
        private bool old_yoffset = false;

        public AciditySensorTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            TargetID = string.Empty;
        }

        public AciditySensorTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The stream constructor reads fields in the same order Save writes them. Files older
            // than version 23 carry no target ID, so it falls back to empty.
            if (streamVersion >= 23) { TargetID = stream.ReadString(); } else { TargetID = string.Empty; }
            if (streamVersion < 33)
            {
                old_yoffset = true;
            }
            else
            {
                old_yoffset = stream.ReadBoolean();
            }           
        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            //------------------------------
            base.Save(stream);
            //------------------------------
            stream.Write(TargetID);
            // The flag is always written, so a re-saved pre-33 sensor still loads with true.
            stream.Write(old_yoffset);
        }

		public override List<Entity> CreateEntity(FluidScene scene)
		{
			// A set old_yoffset passes a Y offset of 0. Otherwise the offset matches the base
			// pool, e.g. Scale 4 gives -4 + 1 = -3.
			return new List<Entity>(
				new Entity[] {
					new AciditySensorEntity (Position, scene, TargetID, Scale, old_yoffset == true ? 0f : -Scale + 1f, null, ForceMultiplier, DampingFactor)
				}
			);
		}
	}
}
