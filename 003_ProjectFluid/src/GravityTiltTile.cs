/*
 * Describes a solid, opaque oriented tile that stores a MajorAxis direction. It saves that axis as
 * an int after the base tile data. It spawns one GraviTiltEntity at its position with that axis.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Drawing.Design;
using ProjectFluid.Statistics;

using ProjectFluid.Util;

#pragma warning disable 1591

namespace ProjectFluid
{
    public class GravityTiltTile : OrientedTile
    {
        /// <summary>
        /// The setter stores any Direction unchanged. The tile constructor taking x, y, z leaves
        /// this field at default(Direction).
        /// </summary>
        private Direction majorAxis;
        [Category("GravityTiltTile"), Description("Y-axis direction for the gravitilt transformation, no UP or DOWN !")]
        public Direction MajorAxis
        {
            get { return majorAxis; }
            set { majorAxis = value; }
        }



        #region Tile Type Properties

        public override bool IsStaticSolid
        {
            get { return true; }
        }
        public override bool IsIntransparent
        {
            get { return true; }
        }
        public override TileType Type
        {
            get
            {
                return TileType.GraviTilt;
            }
        }

        #endregion

        #region Constructor/Save/Write

        public GravityTiltTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            
        }

        public GravityTiltTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Streams before version 62 do not contain the axis, so FORWARD is used for them.
            // Newer streams store it as an int, matching the cast in Save.
            if (streamVersion >= 62)
                this.MajorAxis = (Direction)stream.ReadInt32();
            else
                this.MajorAxis = Direction.FORWARD;
        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            // Written as an int so the ReadInt32 and cast in the stream constructor can read it
            // back.
            stream.Write((int)this.MajorAxis);
        }

        #endregion

        #region Model needed stuff

        public override System.Collections.Generic.List<Entity> CreateEntity(FluidScene scene)
        {
            List<Entity> entities = new List<Entity>();
            entities.Add(new GraviTiltEntity(this.Position, scene, this.MajorAxis, 2f, null));

            return entities;
        }

        #endregion
    }
}
