using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// A tile for <code>SolidBlockEntities</code> and blocks
    /// </summary>
    public class SolidBlockTile : BlockTile
    {
        /// <summary>
        /// Specifies whether the Tile is static and a solid block or destroyable/moveable (read-only)
        /// </summary>
        public override bool IsStaticSolid { get { return true; } }
        /// <summary>
        /// Specifies whether the Tile intransparent (read-only)
        /// </summary>
        public override bool IsIntransparent { get { return true; } }
        /// <summary>
        /// Type of the Tile (read-only)
        /// </summary>
        public override TileType Type { get { return TileType.SolidBlock; } }
        /// <summary>
        /// Always false if it is an unscaled Solid block and no batch corner
        /// </summary>
        public override bool MustBeExported
        {
            // Only plain SolidBlockTiles that are not batch corners are skipped, and a burning
            // surface forces export anyway. Subclasses such as MagicBuildBlockTile are always
            // exported.
            get { return !(typeof(SolidBlockTile) == this.GetType() && !this.IsBatchCorner) || BurningSurface; }
        }
        /// <summary>
        /// True if this is the corner of a batch
        /// </summary>
		public bool IsBatchCorner;

        /// <summary>
        /// scale
        /// </summary>
		public Vector3 BatchScale;
        /// <summary>
        /// index of a texture in the TextureLibrary
        /// </summary>
        [Category("SolidBlockTile")]
        [Description("Specifies which texture the block will be drawn with")]
        public int TextureIndex { 
            get
            {
                // While AcceptShot is set, the AcceptShot texture overrides the stored index, and
                // the stored index is left unchanged.
                if (AcceptShot)
                {
                    return BlockTextureLibrary.GetBlockColorMap_AcceptShot_Index();
                }
                else
                {
                    return _textureIndex;
                }
            }
            set 
            {
                if (!AcceptShot)
                {
                    // Only indices 0 to 27 are allowed here, and index 8 is stored as 0. A
                    // negative value passes this check and is kept as it is.
                    if (value >= 28) throw new InvalidOperationException("Setting texture not available in editor not possible. Maximum Index: " + 27);
                    _textureIndex = value;
                    if (_textureIndex == 8) _textureIndex = 0;
                }
                else
                {
                    throw new InvalidOperationException("Setting texture not possible when block accepts shots");
                }
            }
        }
        private int _textureIndex = -1;
        /// <summary>
        /// specifies whether the physicshape is reflective
        /// </summary>
        [Category("SolidBlockTile")]
        [Description("Whether GraviGun shots work on this block")]
        public bool AcceptShot
        {
            get { return acceptShot; }
            set { acceptShot = value; }
        }
        private bool acceptShot;

        /// <summary>
        /// Scaling on X axis
        /// </summary>
        [Category("SolidBlockTile")]
        [Description("Scaling on X axis")]
        public uint ScaleX
        {
            get { return scaleX; }
            set { scaleX = value; }
        }
        private uint scaleX;
        /// <summary>
        /// Scaling on Y axis
        /// </summary>
        [Category("SolidBlockTile")]
        [Description("Scaling on Y axis")]
        public uint ScaleY
        {
            get { return scaleY; }
            set { scaleY = value; }
        }
        private uint scaleY;
        /// <summary>
        /// Scaling on Z axis
        /// </summary>
        [Category("SolidBlockTile")]
        [Description("Scaling on Z axis")]
        public uint ScaleZ
        {
            get { return scaleZ; }
            set { scaleZ = value; }
        }
        private uint scaleZ;
        /// <summary>
        /// Whether the upper surface of the block burns
        /// </summary>
        [Category("SolidBlockTile")]
        [Description("Enable this to make the blocks upper surface burn")]
        public bool BurningSurface
        {
            get { return burningSurface; }
            set { burningSurface = value; }
        }
        private bool burningSurface;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <param name="_TextureIndex">texture index</param>
		public SolidBlockTile(uint x, uint y, uint z, int _TextureIndex = 0, bool _AcceptShot = false)
			: base(x, y, z)
		{
            // TextureIndex is set before AcceptShot, because the setter throws if AcceptShot is
            // already true.
            this.TextureIndex = _TextureIndex;
            ScaleY = ScaleZ = ScaleX = 1;
            this.AcceptShot = _AcceptShot;
            this.BatchScale = Vector3.One;
            IsBatchCorner = true;
		}
        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
		public SolidBlockTile(StreamOperator stream, int streamVersion)
			: base(stream, streamVersion)
		{
            // MovableBlock tiles from files up to version 28 have none of these fields, so
            // defaults are used and nothing more is read.
            if (Type != TileType.MovableBlock || streamVersion > 28)
            {
                if (streamVersion >= 5)
                {
                    // The field is written directly, not through the property, so that the
                    // editor's range check and the 8 to 0 mapping do not reject or alter stored
                    // indices.
                    this._textureIndex = stream.ReadInt32();
                }
                else
                {
                    this._textureIndex = 0;
                }
                if (streamVersion >= 10)
                {
                    this.AcceptShot = stream.ReadBoolean();
                    this.ScaleX = stream.ReadUInt32();
                    this.ScaleY = stream.ReadUInt32();
                    this.ScaleZ = stream.ReadUInt32();
                }
                else
                {
                    ScaleY = ScaleZ = ScaleX = 1;
                    // Before version 10, texture 2 meant a block that accepts shots. When the flag
                    // is set here, TextureIndex then reports the AcceptShot texture.
                    if (this.TextureIndex == 2)
                        this.AcceptShot = true;
                }
                // Files older than version 16 keep the field initialisers: IsBatchCorner false and
                // BatchScale zero.
                if (streamVersion >= 16)
                {
                    this.IsBatchCorner = stream.ReadBoolean();
                    this.BatchScale = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
                }
                if (streamVersion >= 68)
                {
                    BurningSurface = stream.ReadBoolean();
                }
                else
                {
                    BurningSurface = false;
                }
            }
            else
            {
                // The property setter is used with AcceptShot still false, so the assignment does
                // not throw.
                this.TextureIndex = 0;
                ScaleY = ScaleZ = ScaleX = 1;
                this.AcceptShot = false;
                this.BatchScale = Vector3.One;
            }
		}
		/// <summary>
		/// Saves the Tile to a binary file
		/// </summary>
		/// <param name="stream">stream</param>
		public override void Save (StreamOperator stream)
		{
			base.Save (stream);
            // Saves the effective index, so a block that accepts shots stores the AcceptShot
            // texture index.
            stream.Write(TextureIndex);
            stream.Write(AcceptShot);
			stream.Write(ScaleX);
			stream.Write(ScaleY);
			stream.Write(ScaleZ);
            stream.Write(IsBatchCorner);
            stream.Write(BatchScale.X);
            stream.Write(BatchScale.Y);
            stream.Write(BatchScale.Z);
            stream.Write(BurningSurface);
		}
		
		/// <summary>
		/// Creates the entity of the Solidblock
		/// </summary>
		/// <param name="scene">scene where the entity exists in</param>
		/// <returns>list of entities</returns>
		public override System.Collections.Generic.List<Entity> CreateEntity (FluidScene scene)
        {
            // These checks are repeated here because the loading constructor bypasses the setter's
            // range check.
            if (AcceptShot)
            {
                if (TextureIndex != BlockTextureLibrary.GetBlockColorMap_AcceptShot_Index())
                {
                    throw new InvalidOperationException("Forbidden to create AcceptShot-SolidBlockEntity with TextureIndex different from AcceptShot_Index on Tile ("+X+","+Y+","+Z+")");
                }
            }
            else
            {
                if (TextureIndex >= 28)
                {
                    throw new InvalidOperationException("Forbidden to create SolidBlockEntity with unavailable TextureIndex: "+TextureIndex + " on Tile ("+X+","+Y+","+Z+")");
                }
            }

			System.Collections.Generic.List<Entity> result = new System.Collections.Generic.List<Entity>();
			if (IsBatchCorner)
			{
                // The tolerance keeps float error from truncating a scale down, for example 2.9999
                // + 0.001 becomes 3 instead of 2.
                float tol = 0.001f;
                Integer3 batchScale = new Integer3((int)(BatchScale.X+tol), (int)(BatchScale.Y+tol), (int)(BatchScale.Z+tol));
                int acceptShotIndex = BlockTextureLibrary.GetBlockColorMap_AcceptShot_Index();
                // A block that does not accept shots but holds the AcceptShot index is drawn with
                // texture 0 instead.
                int textureIndex = AcceptShot ? acceptShotIndex : (TextureIndex == acceptShotIndex ? 0 : TextureIndex);
                result.Add(new SolidBlockEntity(Position, scene, blockID, null, OcclusionBodyRef, textureIndex, AcceptShot, batchScale.ToVector3()));
            }
			// The fire is added one unit above the block, on its upper surface, and is created
			// even when the tile is not a batch corner.
			if(BurningSurface){
				result.Add(new FireEntity(Position + new Vector3(0,1,0), scene));
			}
			return result;
		}
	}
}
