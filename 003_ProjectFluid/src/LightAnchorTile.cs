/*
 * Defines a block tile that is neither solid nor opaque. It carries a light ID and three
 * disturbance values, which are editable through property-grid attributes. The values come either
 * from the coordinate constructor's defaults or from a stream. Save writes them after the base
 * data in the same order the stream constructor reads them. CreateEntity turns the tile into one
 * LightAnchorEntity at its position with those settings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUARAREN;
using System.ComponentModel;
namespace ProjectFluid
{
    public class LightAnchorTile : BlockTile
    {
        #region fields

        private string lightID;
        private float disturbanceSpeed;
        private float disturbanceAmount;
        private float disturbanceGeometricChange;

        #endregion

        #region properties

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
            get { return TileType.LightAnchor; }
        }

        [Description("TargetLight")]
        [Category("LightAnchorTile")]
        public string LightID { get { return lightID; } set {lightID = value; } }

        [Category("LightAnchorTile")]
        [Description("DisturbanceSpeed")]
        public float DisturbanceSpeed { get { return disturbanceSpeed; } set { disturbanceSpeed = value; } }

        [Category("LightAnchorTile")]
        [Description("DisturbanceAmount")]
        public float DisturbanceAmount { get { return disturbanceAmount; } set { disturbanceAmount = value; } }

        [Category("LightAnchorTile")]
        [Description("DisturbanceGeometricChange")]
        public float DisturbanceGeometricChange { get { return disturbanceGeometricChange; } set { disturbanceGeometricChange = value; } }
     
        #endregion
           
        #region ctor

        /// <summary>
        /// When no arguments are given, speed is 0.1, amount is 0.2 and geometric change is 1. The
        /// light ID starts as an empty string rather than null.
        /// </summary>
        public LightAnchorTile(UInt32 x, UInt32 y, UInt32 z, float _DisturbanceSpeed = 0.1f, 
            float _DisturbanceAmount = 0.2f, float _DisturbanceGeometricChange = 1f )
            : base(x, y, z)
        {
            DisturbanceSpeed = _DisturbanceSpeed;

            DisturbanceAmount = _DisturbanceAmount;

            DisturbanceGeometricChange = _DisturbanceGeometricChange;

            LightID = "";
        }

        /// <summary>
        /// Reads speed, amount, geometric change and then the light ID, right after the base tile's
        /// data. This order must match Save, or this field and every later value in the stream
        /// would be read from the wrong place.
        /// </summary>
        public LightAnchorTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            DisturbanceSpeed = stream.ReadSingle();

            DisturbanceAmount = stream.ReadSingle();

            DisturbanceGeometricChange = stream.ReadSingle();

            LightID = stream.ReadString();
        }

        #endregion

        #region overrides

        /// <summary>
        /// Base data goes first, then the three floats and finally the string. This is exactly the
        /// layout the stream constructor expects.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(DisturbanceSpeed);

            stream.Write(DisturbanceAmount);

            stream.Write(DisturbanceGeometricChange);

            stream.Write(LightID);
        }

        #endregion

        #region entity Creator

        /// <summary>
        /// Always yields a list with exactly one entity, which receives this tile's position and
        /// all four stored settings.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] { new LightAnchorEntity(Position, scene, LightID, 
                DisturbanceSpeed, DisturbanceAmount, DisturbanceGeometricChange)});
        }

        #endregion

    }
}
