using System;
using Microsoft.Xna.Framework;
using System.IO;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Base class for TileLayer content
    /// </summary>
    public abstract class Tile : IEntityCreator
    {
        /// <summary>
        /// version of the save file
        /// </summary>
		public const int LevelSaveVersion = 125;
        /// <summary>
        /// x coordinate
        /// </summary>
        public uint X;
        /// <summary>
        /// y coordinate
        /// </summary>
        public uint Y;
        /// <summary>
        /// z coordinate
        /// </summary>
        public uint Z;
		/// <summary>
		/// Physics
		/// </summary>
		public int OcclusionBodyRef;
        /// <summary>
        /// ID
        /// </summary>
        private string id;
        /// <summary>
        /// Specifies whether the Tile is static and a solid block or destroyable/moveable (read-only)
        /// </summary>
        [Browsable(false)]
        [Category("Tile")]
        [Description("Specifies whether the Tile is static and a solid block or destroyable/moveable (read-only)")]
        public abstract bool IsStaticSolid { get; }
        /// <summary>
        /// Specifies whether the Tile intransparent (read-only)
        /// </summary>
        [Browsable(false)]
        [Category("Tile")]
        [Description("Specifies whether the Tile intransparent (read-only)")]
        public abstract bool IsIntransparent { get; }
        /// <summary>
        /// Type of the Tile (read-only)
        /// </summary>
        [Category("Tile")]
        [Description("Type of the Tile (read-only)")]
        public abstract TileType Type { get; }
        /// <summary>
        /// Creates the entity of the Tile
        /// </summary>
        /// <param name="scene">scene where the entity exists in</param>
        /// <returns>list of entities</returns>
        public abstract System.Collections.Generic.List<Entity> CreateEntity(FluidScene scene);
        /// <summary>
        /// Position of the Tile (read-only)
        /// </summary>
        [Category("Tile")]
        [Description("Position of the Tile (read-only)")]
        public Vector3 Position
        {
            // Built from the unsigned grid fields on every call, so changing X, Y or Z moves the
            // position at once.
            get { return new Vector3(X, Y, Z); }
        }

        [Browsable(false)]
		/// <summary>
		/// shape min
		/// </summary>
        public virtual Vector3 ShapeMin { get { return Position; } }
        /// <summary>
        /// The default shape spans one block from Position, so ShapeMax is Position plus BlockSize
        /// on each axis.
        /// </summary>
        [Browsable(false)]
		/// <summary>
		/// shape max
		/// </summary>
        public virtual Vector3 ShapeMax { get { return Position + new Vector3(GameConstants.BlockSize, GameConstants.BlockSize, GameConstants.BlockSize); } }

        /// <summary>
        /// Specifies whether the Tile is an empty block  (read-only)
        /// </summary>
        [Browsable(false)]
        [Category("Tile")]
        [Description("Specifies whether the Tile is an empty block  (read-only)")]
        public bool IsEmpty { get { return ((this as EmptyTile) != null); } }

        /// <summary>
        /// ID of the tile - if it has one - must not necessarily be unique
        /// </summary>
        [Category("Tile")]
        [Description("ID of the tile - if it has one - must not necessarily be unique")]
        public string ID {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// Specifies whether the tile shall be exported to an xnb file
        /// </summary>
        public virtual bool MustBeExported
        {
            get { return true; }
        }
        /// <summary>
        /// Creates a new Tile from a binary file
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="fileVersion">version of the save file</param>
        /// <param name="changeStatisticsId">Refresh statistics of tiles for levelfileloader</param>
        /// <returns>new Tile</returns>
        public static Tile CreateFromStream(StreamOperator stream, int fileVersion, bool changeStatisticsId)
        {
            // Which concrete tile is built is decided by TileLibrary, because only it knows the
            // type code that Save writes first.
            return TileLibrary.CreateFromStream(stream, fileVersion, changeStatisticsId);
        }

        /// <summary>
        /// Deep copy made by writing src into memory and reading it back, so every field that Save
        /// writes is copied and any field it skips comes back at its loading default.
        /// </summary>
        public static Tile Clone(Tile src, bool changeStatisticsId)
        {
            MemoryStream ms = new MemoryStream();

            StreamOperator op = new StreamOperator(ms, true, GameManager.Logger);
            src.Save(op);

            // Rewind to the start, otherwise the reader starts at the end of what was just written
            // and gets nothing.
            ms.Seek(0, SeekOrigin.Begin);

            // Reads back at the current LevelSaveVersion because Save always writes the current
            // layout.
            return CreateFromStream(new StreamOperator(ms, true, GameManager.Logger), Tile.LevelSaveVersion, changeStatisticsId);
        }

        /// <summary>
        /// True if the Level must recalculate the physics and enforce redraw of the skybox
        /// </summary>
        public bool EnforceRedraw = true;
        /// <summary>
        /// Constructor creating a Tile with ID
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        public Tile(uint x, uint y, uint z)
        {
            X = x;
            Y = y;
            Z = z;
            this.ID = "";
			// -2 is the value a tile gets when no physics body is stored for it, for both new
			// tiles and files older than version 3.
			this.OcclusionBodyRef = -2;
        }
        /// <summary>
        /// Constructor loading a Tile from stream
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public Tile(StreamOperator stream, int streamVersion)
        {
            // Files before version 2 hold two extra ints ahead of the coordinates; they are read
            // and dropped to keep the stream aligned.
            if (streamVersion < 2)
            {
                stream.ReadInt32();
                stream.ReadInt32();
            }
            X = stream.ReadUInt32();
            Y = stream.ReadUInt32();
            Z = stream.ReadUInt32();			
			if (streamVersion >= 3)
				OcclusionBodyRef = stream.ReadInt32();
			else
				OcclusionBodyRef = -2;

            // ID was added in version 17; older files give the empty ID that new tiles also start
            // with.
            if (streamVersion >= 17)
            {
                ID = stream.ReadString();
            }
            else
            {
                ID = "";
            }
        }
        /// <summary>
        /// Saves the Tile to a binary file
        /// </summary>
        /// <param name="stream">stream</param>
        public virtual void Save(StreamOperator stream)
        {
            // The type code goes first so CreateFromStream can pick the subclass; the base
            // constructor does not read it again. Field order must match the loading constructors
            // exactly.
            stream.Write((int)Type);
            stream.Write(X);
            stream.Write(Y);
            stream.Write(Z);
			stream.Write(OcclusionBodyRef);
            stream.Write(ID);
        }
    }
}
