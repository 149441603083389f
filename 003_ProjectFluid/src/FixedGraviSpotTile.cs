/*
 * Holds the editable settings of a fixed gravity spot: size, position within its cubicle, force
 * multiplier and damping. It creates one FixedGraviSpotEntity from them. The editor edits
 * LocalPos, a wrapper whose OnUpdated event copies the value into _localPos, the field that is
 * saved and passed to the entity. Streams from version 46 on carry position, multiplier and
 * damping after the scale; older streams hold only the scale, and the rest get defaults. Save
 * always writes the newer layout.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using QUARAREN;
using ProjectFluid.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid
{
    public class FixedGraviSpotTile : OrientedTile
    {
        /// <summary>
        /// The spot is neither solid nor opaque, so it does not block or hide neighbouring tiles.
        /// </summary>
        public override bool IsStaticSolid
        {
            get
            {
                return false;
            }
        }

        public override bool IsIntransparent
        {
            get
            {
                return false;
            }
        }

        public override TileType Type
        {
            get
            {
                return TileType.FixedGraviSpot;
            }
        }

        [CategoryAttribute("FixedGraviSpotTile"),
        DescriptionAttribute("Size of the gravispot")]
        public float Scale { get; set; }

        [CategoryAttribute("FluidPoolTile"),
        DescriptionAttribute("Multiplier for the force that holds fluids in the pool")]
        public float ForceMultiplier { get; set; }

        [CategoryAttribute("FluidPoolTile"),
        DescriptionAttribute("Amount of damping to apply to close fluids (0 means no damping)")]
        public float DampingFactor { get; set; }

        /// <summary>
        /// A plain copy of LocalPos kept in sync by LocalPosUpdated; this is what Save and
        /// CreateEntity use.
        /// </summary>
        protected Vector3 _localPos;

        [DescriptionAttribute("Spot position relative to its cubicle"),
            CategoryAttribute("FixedGraviSpotTile")]
        public Vector3Wrapper LocalPos
        {
            get;
            private set;
        }
        void LocalPosUpdated()
        {
            // Runs whenever the wrapper reports an edit, keeping _localPos current.
            _localPos = LocalPos.ToVector3();
        }

        /// <summary>
        /// Creates new GravitySpotTile
        /// </summary>
        /// <param name="x">Width index</param>
        /// <param name="y">Height index</param>
        /// <param name="z">Deep index</param>
        /// <param name="_Scale">Radius of the GravitySpot</param>
        public FixedGraviSpotTile(uint x, uint y, uint z, float _Scale = 4) : base(x, y, z)
        {
            Scale = _Scale;
            LocalPos = new Vector3Wrapper(Vector3.Zero);
            // The field is seeded before subscribing, since the handler only fires on later edits.
            _localPos = LocalPos.ToVector3();
            LocalPos.OnUpdated += LocalPosUpdated;
            ForceMultiplier = 1;
            DampingFactor = 0;
        }

        /// <summary>
        /// Loads from stream
        /// </summary>
        public FixedGraviSpotTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            Scale = stream.ReadSingle();
            // Version 46 and later streams store the three extra values after the scale.
            if (streamVersion >= 46)
            {
                _localPos = ValueReader.ReadVector3(stream);
                ForceMultiplier = stream.ReadSingle();
                DampingFactor = stream.ReadSingle();
            }
            else
            {
                // These defaults match the ones the editor constructor uses.
                _localPos = Vector3.Zero;
                ForceMultiplier = 1;
                DampingFactor = 0;
            }
            // The wrapper is built from the loaded value and subscribed, so editor changes keep
            // flowing into _localPos.
            LocalPos = new Vector3Wrapper(_localPos);
            LocalPos.OnUpdated += LocalPosUpdated;
        }

        /// <summary>
        /// Saves this tile
        /// </summary>
        /// <param name="stream"></param>
        public override void Save(StreamOperator stream)
        {
            // The write order must mirror the stream constructor: base, scale, position,
            // multiplier, damping.
            base.Save(stream);
            stream.Write(Scale);
            ValueWriter.Write(stream, _localPos);
            stream.Write(ForceMultiplier);
            stream.Write(DampingFactor);
        }

        /// <summary>
        /// Creates entity correspondant to this tile.
        /// A Tile can can contain more than one entity, but usually  it contains only one.
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Exactly one entity is returned, built at the tile position with the current field
            // values.
            return new List<Entity>(new Entity[] { new FixedGraviSpotEntity(Position, scene, Scale, _localPos, ForceMultiplier, DampingFactor) });
        }
    }
}
