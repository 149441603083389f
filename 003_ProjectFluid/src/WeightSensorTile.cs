/*
 * Defines an oriented tile that is not solid but is opaque. It holds a scale, a target ID and a
 * fluid damping factor, and turns into one WeightSensorEntity. The stream constructor understands
 * several older stream versions, while Save always writes the current layout. As a result, older
 * data comes back in the newer form once it is loaded and saved again.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUARAREN;
using System.Collections.Concurrent;
using System.ComponentModel;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class WeightSensorTile : OrientedTile
    {
        #region Fields

        private float dampingFactor = 0;
        private float scale;
        private string targetID;

        #endregion

        #region Properties

        public override bool IsStaticSolid
        {
            get { return false; }
        }

        public override bool IsIntransparent
        {
            get { return true; }
        }

        public override TileType Type
        {
            get { return TileType.WeightSensor; }
        }

        [Description("Amount of damping to apply to close fluids (0 means no damping)")]
        [Category("WeightSensorTile")]
        public float DampingFactor { get { return dampingFactor; } set { dampingFactor = value; } }

        [Category("WeightSensorTile")]
        [Description("Scaling")]
        public float Scale { get { return scale; } set { scale = value; } }

        [Category("WeightSensorTile")]
        [Description("TargetID")]
        public string TargetID { get { return targetID; } set { targetID = value; } }

        #endregion

        #region ctor

        /// <summary>
        /// Scale keeps its field default of 0 here. Only TargetID and DampingFactor are set
        /// explicitly.
        /// </summary>
        public WeightSensorTile(UInt32 x, UInt32 y, UInt32 z)
            : base(x, y, z)
        {
            TargetID = "";
            DampingFactor = 0;
        }

        public WeightSensorTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            Scale = stream.ReadSingle();
            // Streams before version 50 hold two extra floats after Scale. They are read and
            // discarded so that the following TargetID is read from the right place.
            if (streamVersion < 50)
            {
                stream.ReadSingle();
                stream.ReadSingle();
            }

            TargetID = stream.ReadString();

            // Streams before version 101 carry no damping value, so it falls back to 0, which the
            // property description calls no damping.
            if (streamVersion >= 101)
                DampingFactor = stream.ReadSingle();
            else
                DampingFactor = 0;
        }

        #endregion

        #region overrdies

        /// <summary>
        /// Writes Scale, TargetID and DampingFactor with no legacy floats. This matches what the
        /// stream constructor reads for version 101 or later.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(Scale);
            stream.Write(TargetID);
            stream.Write(DampingFactor);
        }

        #endregion

        #region entity creator

        /// <summary>
        /// Returns one entity built from the position, scale, target ID and damping factor, with
        /// null passed as the final argument.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] { new WeightSensorEntity(Position, scene, Scale,  TargetID, DampingFactor, null) });
        }

        #endregion

    }
}
