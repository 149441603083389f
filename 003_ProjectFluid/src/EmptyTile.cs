/*
 * Represents a tile with nothing in it. It is neither solid nor opaque, reports the Empty tile
 * type and creates no scene entities. Both constructors only hand the coordinates, or the stream
 * and version, to the base Tile, so this type reads no extra data of its own.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUARAREN;

namespace ProjectFluid
{
    public class EmptyTile : Tile
    {
        #region Properties

        public override bool IsStaticSolid
        {
            get { return false; }
        }

        public override bool IsIntransparent
        {
            get { return false; }
        }

        public override TileType Type
        {
            get { return TileType.Empty; }
        }
      
        #endregion

        #region Constructor

        public EmptyTile(UInt32 x, UInt32 y, UInt32 z)
            : base(x, y, z)
        {
        }

        public EmptyTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            
        }
        #endregion

        #region entity creator

        /// <summary>
        /// Returns a new empty list rather than null, so callers can loop over the result without
        /// checking it.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>();
        }

        #endregion

    }
}
