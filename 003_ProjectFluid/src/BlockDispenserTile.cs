/*
 * Defines a level tile that, once turned into a scene entity, spawns blocks over time. It holds a
 * spawn rate, a total count, a block size range, a texture index, a start flag and ranges for
 * random linear and angular start velocity. Values come either from the editor constructor or from
 * a stream, Save writes them back in the order the stream constructor reads them, and CreateEntity
 * passes them to a BlockDispenserEntity. The four velocity ranges live in plain Vector3 fields,
 * and editable wrapper properties push changes into those fields through update events.
 */
using System;
using System.Drawing;
using QUARAREN;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using System.Collections.Generic;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Neither solid nor opaque for static geometry; the spawning itself is done by the entity
    /// built in CreateEntity.
    /// </summary>
    public class BlockDispenserTile : OrientedTile
    {
        /// <summary>
        /// Backing values for the velocity ranges; Save and CreateEntity read these fields, not the
        /// wrapper properties.
        /// </summary>
        protected Vector3 _startLinVelMin;
        protected Vector3 _startLinVelMax;
        protected Vector3 _startAngVelMin;
        protected Vector3 _startAngVelMax;


        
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

        public override TileType Type => TileType.BlockDispenser;
        /// <summary>
        /// Always exported, so the dispenser entity is created for every instance.
        /// </summary>
        public override bool MustBeExported => true;

        [System.ComponentModel.Description("Specifies how many blocks per Second will be spawned per second")]
        [System.ComponentModel.Category("BlockDispenserTile")]
        public float BlocksPerSecond { get; set; }
        [System.ComponentModel.Description("Specifies how many blocks per Second will be spawned at all")]
        [System.ComponentModel.Category("BlockDispenserTile")]
        public uint MaxBlockCount { get; set; }
        [System.ComponentModel.Category("BlockDispenserTile")]
        [System.ComponentModel.Description("Minimal block size (random interpolation between min and max)")]
        public float MinBlockSize { get; set; }
        [System.ComponentModel.Category("BlockDispenserTile")]
        [System.ComponentModel.Description("Maximal block size (random interpolation between min and max)")]
        public float MaxBlockSize { get; set; }
        [System.ComponentModel.Description("Texture index of the dispensed blocks")]
        [System.ComponentModel.Category("BlockDispenserTile")]
        public int BlockTextureIndex { get; set; }
        [System.ComponentModel.Category("BlockDispenserTile")]
        [System.ComponentModel.Description("Maximal block size (random interpolation between min and max)")]
        public bool StartImmediate { get; set; }


        /// <summary>
        /// Editable view of _startLinVelMin; its setter is private, so editors change the
        /// components inside the wrapper and the OnUpdated handler copies them back to the field.
        /// </summary>
        [System.ComponentModel.Description("Minimal linear start-velocity (random interpolation between min and max)")]
        [System.ComponentModel.Category("BlockDispenserTile-Start Velocity")]
        public Vector3Wrapper StartLinVelMin { get; private set; }
        /// <summary>
        /// Without this handler, edits made through the wrapper would never reach Save or
        /// CreateEntity.
        /// </summary>
        private void StartLinVelMinUpdated()
        {
            _startLinVelMin = StartLinVelMin.ToVector3();
        }
        [System.ComponentModel.Category("BlockDispenserTile-Start Velocity")]
        [System.ComponentModel.Description("Maximal linear start-velocity (random interpolation between min and max)")]
        public Vector3Wrapper StartLinVelMax { get; private set; }
        private void StartLinVelMaxUpdated()
        {
            _startLinVelMax = StartLinVelMax.ToVector3();
        }
        [System.ComponentModel.Description("Minimal angular start-velocity (random interpolation between min and max)")]
        [System.ComponentModel.Category("BlockDispenserTile-Start Velocity")]
        public Vector3Wrapper StartAngVelMin { get; private set; }
        private void StartAngVelMinUpdated()
        {
            _startAngVelMin = StartAngVelMin.ToVector3();
        }
        [System.ComponentModel.Category("BlockDispenserTile-Start Velocity")]
        [System.ComponentModel.Description("Maximal angular start-velocity (random interpolation between min and max)")]
        public Vector3Wrapper StartAngVelMax { get; private set; }
        private void StartAngVelMaxUpdated()
        {
            _startAngVelMax = StartAngVelMax.ToVector3();
        }

        /// <summary>
        /// The texture index and shot flag parameters are not stored; BlockTextureIndex always
        /// starts at 0 here.
        /// </summary>
        public BlockDispenserTile(uint x, uint y, uint z, int _TextureIndex = 0, bool _AcceptShot = false, float _BlocksPerSecond = .5f, uint _MaxBlockCount = 20) : base(x, y, z)
        {
            BlocksPerSecond = _BlocksPerSecond;
            MaxBlockCount = _MaxBlockCount;
            MinBlockSize = 0.5f;
            MaxBlockSize = 0.5f;
            BlockTextureIndex = 0;
            StartImmediate = true;
            // Default linear velocity is random within X and Z from -2 to 2 and Y from 2 to 4;
            // angular velocity is random from -2 to 2 on each axis.
            _startLinVelMin = new Vector3(-2, 2, -2);
            _startLinVelMax = new Vector3(2, 4, 2);
            _startAngVelMin = new Vector3(-2, -2, -2);
            _startAngVelMax = new Vector3(2, 2, 2);
            InitVectorWrappers();
        }

        /// <summary>
        /// The base part of the stream is read first, matching the order in which Save writes it.
        /// </summary>
        public BlockDispenserTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            BlocksPerSecond = stream.ReadSingle();
            MaxBlockCount = stream.ReadUInt32();
            // Streams of version 73 or later carry every dispenser field; older streams hold only
            // the rate and count.
            if(streamVersion>=73)
            {
                StartImmediate = stream.ReadBoolean();
                BlockTextureIndex = stream.ReadInt32();
                MinBlockSize = stream.ReadSingle();
                MaxBlockSize = stream.ReadSingle();
                _startLinVelMin = ValueReader.ReadVector3(stream);
                _startLinVelMax = ValueReader.ReadVector3(stream);
                _startAngVelMin = ValueReader.ReadVector3(stream);
                _startAngVelMax = ValueReader.ReadVector3(stream);
            }
            else
            {
                // Older streams get the same defaults as the editor constructor except for linear
                // Y, which is -4 to -2 here instead of 2 to 4.
                MinBlockSize = 0.5f;
                MaxBlockSize = 0.5f;
                BlockTextureIndex = 0;
                StartImmediate = true;
                _startLinVelMin = new Vector3(-2, -4, -2);
                _startLinVelMax = new Vector3(2, -2, 2);
                _startAngVelMin = new Vector3(-2, -2, -2);
                _startAngVelMax = new Vector3(2, 2, 2);
            }
            // Runs after the fields are set because the wrappers are built from their current
            // values.
            InitVectorWrappers();
        }

        /// <summary>
        /// Creates one wrapper per velocity range and subscribes the matching handler, keeping each
        /// field and its wrapper linked.
        /// </summary>
        private void InitVectorWrappers()
        {
            StartLinVelMin = new Vector3Wrapper(_startLinVelMin);
            StartLinVelMax = new Vector3Wrapper(_startLinVelMax);
            StartAngVelMin = new Vector3Wrapper(_startAngVelMin);
            StartAngVelMax = new Vector3Wrapper(_startAngVelMax);

            StartLinVelMin.OnUpdated += StartLinVelMinUpdated;
            StartLinVelMax.OnUpdated += StartLinVelMaxUpdated;
            StartAngVelMin.OnUpdated += StartAngVelMinUpdated;
            StartAngVelMax.OnUpdated += StartAngVelMaxUpdated;
        }

        /// <summary>
        /// Always writes the full field set, so a saved tile is read back through the version 73 or
        /// later branch.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(BlocksPerSecond);
            stream.Write(MaxBlockCount);
            stream.Write(StartImmediate);
            stream.Write(BlockTextureIndex);
            stream.Write(MinBlockSize);
            stream.Write(MaxBlockSize);
            // The velocity order (linear min, linear max, angular min, angular max) must match the
            // stream constructor.
            ValueWriter.Write(stream, _startLinVelMin);
            ValueWriter.Write(stream, _startLinVelMax);
            ValueWriter.Write(stream, _startAngVelMin);
            ValueWriter.Write(stream, _startAngVelMax);

        }

        /// <summary>
        /// Returns a single entity built from the current field values; the uint count is cast to
        /// int for the entity.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>() {
                new BlockDispenserEntity(Position, scene, ID,
                BlocksPerSecond, (int)MaxBlockCount, StartImmediate, BlockTextureIndex,
                MinBlockSize, MaxBlockSize, _startLinVelMin,
                _startLinVelMax, _startAngVelMin, _startAngVelMax, blockID)
            };
        }
    }
}
