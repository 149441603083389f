/*
 * Editor tile that marks an end-of-level area. The tile is neither solid nor opaque, and its size
 * is stored with it and handed to the EndOfLevelEntity it spawns. The editable Size wrapper and
 * the _size vector are kept in step through the OnUpdated handler, and _size is the value that
 * gets saved and used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class EndOfLevelTile : OrientedTile
    {
        protected Vector3 _size;

        [Category("EndOfLevelTile"), Description("Size of end of level area")]
        public Vector3Wrapper Size { get; private set; }

        void SizeUpdated()
        {
            // Copies the wrapper back whenever it reports a change. Without this subscription,
            // edits would never reach Save or CreateEntity.
            _size = Size.ToVector3();
        }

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
            get
            {
                return TileType.EndOfLevel;
            }
        }

        public EndOfLevelTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            _size = Vector3.One;
            Size = new Vector3Wrapper(_size);
            Size.OnUpdated += SizeUpdated;
        }

        public EndOfLevelTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Read right after the base data, in the same order Save writes it.
            _size = ValueReader.ReadVector3(stream);
            Size = new Vector3Wrapper(_size);
            Size.OnUpdated += SizeUpdated;
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            ValueWriter.Write(stream, _size);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>() { new EndOfLevelEntity(Position, scene, _size) };
        }
    }
}
