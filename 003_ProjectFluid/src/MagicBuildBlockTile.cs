using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using QUARAREN;

namespace ProjectFluid
{
	/// <summary>
	/// Represents <code>MagicBuildBlockEntity</code>
	/// </summary>
    public class MagicBuildBlockTile : SolidBlockTile
    {
		/// <summary>
		/// Specifies whether the MagicBuildBlockTile is static and a solid block or destroyable/moveable (read-only)
		/// </summary>
        public override bool IsStaticSolid { get { return false; } }
		/// <summary>
		/// Specifies whether the MagicBuildBlockTile intransparent (read-only)
		/// </summary>
        public override bool IsIntransparent { get { return false; } }
        /// <summary>
        /// Type of the MagicBuildBlockTile (read-only)
        /// </summary>
        public override TileType Type { get { return TileType.MagicBuildBlock; } }

		/// <summary>
		/// Index of the BuildBlockOfMagicBlock
		/// </summary>
		[Category("MagicBuildBlockTile")]
        [Description("Index of the BuildBlockOfMagicBlock, determining the order the blocks are processed")]
        public int BuildBlockIndex
        {
            get { return buildBlockIndex;}
            set { buildBlockIndex = value;}
        }
        private int buildBlockIndex;
		
        /// <summary>
        /// ID Index of the BuildBlockOfMagicBlock for the level statistics
        /// </summary>
		[Category("MagicBuildBlockTile")]
        [Description("ID Index of the BuildBlockOfMagicBlock for the level statistics")]
        public int LevelStatisticsID
        {
            get { return levelStatisticsId; }
            set
            {
                levelStatisticsId = value;
                MaxLevelStatisticsID = Math.Max(MaxLevelStatisticsID, levelStatisticsId);
            }
        }
        private int levelStatisticsId;
        /// <summary>
        /// Shared across all tiles as the highest statistics ID seen, so that new blocks get IDs
        /// above any that were loaded.
        /// </summary>
        public static int MaxLevelStatisticsID;
		
        /// <summary>
        /// Specifies if this block is ignored for the level statistics
        /// </summary>
		[Category("MagicBuildBlockTile")]
        [Description("Specifies if this block is ignored for the level statistics")]
        public bool LevelStatisticsIgnore
        {
            get { return this.levelStatisticsIgnore; }
            set { this.levelStatisticsIgnore = value; }
        }
		
		private bool levelStatisticsIgnore;
		
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        public MagicBuildBlockTile(uint x, uint y, uint z)
            : base(x, y, z, 0)
        {
            // The increment is atomic; the setter then raises the maximum to this same value,
            // which does not change it.
            this.LevelStatisticsID = Interlocked.Increment(ref MaxLevelStatisticsID);
            this.LevelStatisticsIgnore = false;
        }
        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public MagicBuildBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            if (streamVersion >= 83)
            {
                this.BuildBlockIndex = stream.ReadInt32();
            }
            else
            {
                this.BuildBlockIndex = 0;
            }
            if (streamVersion >= 108)
            {
                this.LevelStatisticsID = stream.ReadInt32();
                // This repeats what the setter already did, so it has no further effect.
                MaxLevelStatisticsID = Math.Max(MaxLevelStatisticsID, LevelStatisticsID);
                this.LevelStatisticsIgnore = stream.ReadBoolean();
            }
            else
            {
                // Files older than version 108 get fresh IDs in the order they load, so blocks
                // loaded earlier get lower IDs.
                this.LevelStatisticsID = Interlocked.Increment(ref MaxLevelStatisticsID);
                this.LevelStatisticsIgnore = false;
            }
        }
        /// <summary>
        /// Saves the Tile to a binary file
        /// </summary>
        /// <param name="stream">stream</param>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(BuildBlockIndex);
            stream.Write(LevelStatisticsID);
            stream.Write(LevelStatisticsIgnore);
        }
		
		/// <summary>
		/// Creates the entity of the MagicBuildBlock
		/// </summary>
		/// <param name="scene">scene where the entity exists in</param>
		/// <returns>list of entities</returns>
		public override System.Collections.Generic.List<Entity> CreateEntity (FluidScene scene)
		{
			// Always created as StaticSingle. TextureIndex passes through the AcceptShot override
			// in the getter.
			return new System.Collections.Generic.List<Entity>(new Entity[] {
                new MagicBuildBlockEntity(this.Position, scene, ID, TextureIndex, buildBlockIndex, MagicBuildBlockEntity.MagicBuildBlockState.StaticSingle, LevelStatisticsID, LevelStatisticsIgnore)
			});
		}
	}
}
