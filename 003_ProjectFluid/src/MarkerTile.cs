/*
 * Defines a non-solid, transparent tile that carries a marker index, a magic-usable flag and a
 * texture index, stores them after the oriented-tile data, and turns into one MarkerEntity that
 * also receives the tile's ID.
 */
#region using
using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Collections.Generic;
#endregion

namespace ProjectFluid
{	
	public class MarkerTile : OrientedTile
	{
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.Marker; } }

        [Category("MarkerTile")]
        [Description("Index of the MarkerTile, determining the order the blocks are processed")]
        public int MarkerIndex { get; set; }

        [Category("MarkerTile")]
        [Description("Specifies if this Marker can be used by magics")]
        public bool IsMagicMarker { get; set; }

        [Category("MarkerTile")]
        [Description("Specifies which texture the block will be drawn with, when the block was activated by a magic")]
        public int TextureIndex { get; set; }
		
		public MarkerTile(uint x, uint y, uint z, bool isMagicMarker)
			: base(x, y, z)
		{
            // MarkerIndex and TextureIndex are not set here, so a newly placed marker starts with
            // 0 for both.
            IsMagicMarker = isMagicMarker;
		}

        public MarkerTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            if (streamVersion >= 84) { MarkerIndex = stream.ReadInt32(); } else { MarkerIndex = 0; }
            // Markers saved before version 95 load as magic markers, whereas new ones take the
            // flag from the constructor argument. Before versions 84 and 96 the index and texture
            // fall back to 0.
            if (streamVersion >= 95) { IsMagicMarker = stream.ReadBoolean(); } else { IsMagicMarker = true; }
            if (streamVersion >= 96) { TextureIndex = stream.ReadInt32(); } else { TextureIndex = 0; }
        }
		
		/// <summary>
		/// Save writes all three fields unconditionally, in the order the stream constructor
		/// expects them.
		/// </summary>
		public override void Save(QUARAREN.StreamOperator stream)
		{
			//------------------------------
			base.Save(stream);
			//------------------------------
            stream.Write(MarkerIndex);
            stream.Write(IsMagicMarker);
            stream.Write(TextureIndex);
		}


		public override List<Entity> CreateEntity(FluidScene scene)
		{
			return new List<Entity>(
				new Entity[] {
					new MarkerEntity (Position, scene, ID, MarkerIndex, IsMagicMarker, TextureIndex)
				}
			);
		}
	}
}
