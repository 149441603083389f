using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Tile for conductive pipes
    /// </summary>
    public class CurrentPipeBlockTile : BlockTile, IDirectionBlockTile
    {
		/// <summary>
		/// Specifies whether the CurrentPipeBlockTile is static and a solid block or destroyable/moveable (read-only)
		/// </summary>
		[Browsable(false)]
		[Category("Tile")]
		[Description("Specifies whether the Tile is static and a solid block or destroyable/moveable (read-only)")]
        public override bool IsStaticSolid { get { return SteelCage; } }
        /// <summary>
        /// Specifies whether the CurrentPipeBlockTile intransparent (read-only)
        /// </summary>
        public override bool IsIntransparent { get { return false; } }
        /// <summary>
        /// Type of the CurrentPipeBlockTile (read-only)
        /// </summary>
        public override TileType Type { get { return TileType.CurrentPipe; } }

        /// <summary>
        /// Direction
        /// </summary>
        [Category("CurrentPipeTile")]
        [Description("Direction")]
        public Direction Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        private Direction direction;

        /// <summary>
        /// Specifies whether the pipe will be surrounded by a steel cage
        /// </summary>
        [Category("CurrentPipeTile")]
        [Description("Specifies whether the pipe will be surrounded by a steel cage")]
        public bool SteelCage
        {
            get { return steelCage; }
            set { steelCage = value; }
        }
        private bool steelCage;

        /// <summary>
        /// Specifies whether the pipe will be invisible
        /// </summary>
        [Category("CurrentPipeTile")]
        [Description("Specifies whether the pipe will be invisible")]
        public bool NoDraw
        {
            get { return noDraw; }
            set { noDraw = value; }
        }
        private bool noDraw;

        /// <summary>
        /// Empty arrays by default, so Save and CreateEntity work on pipes that never had
        /// neighbours set and on files older than version 37.
        /// </summary>
        private int[] neighbourCurrentPipes = new int[0];
        private int[] neighbourConductiveBlocks = new int[0];

        /// <summary>
        /// This sets the same pipe array that SetNieghbourCurrentPipes sets.
        /// </summary>
        public void SetBodyBatchNeighbours(int[] neighbours)
        {
            this.neighbourCurrentPipes = neighbours;
        }

        public int[] GetBodyBatchNeighbours()
        {
            return this.neighbourCurrentPipes;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <param name="_Scale">Scaling</param>
        /// <param name="dir">direction</param>
        public CurrentPipeBlockTile(uint x, uint y, uint z, float _Scale = 1.0f, Direction dir = Direction.FORWARD, bool _SteelCage = false)
            : base(x, y, z)
        {
            this.Direction = dir;
            this.SteelCage = _SteelCage;
            this.NoDraw = false;
        }

        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public CurrentPipeBlockTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            if (streamVersion >= 22)
            {
                Direction = (Direction)stream.ReadInt32();
            }
            else
            {
                Direction = Direction.FORWARD;
            }

            // Before version 24 SteelCage stays false, which also makes the tile count as not
            // static-solid.
            if (streamVersion >= 24)
            {
                SteelCage = stream.ReadBoolean();
            }

            // The neighbour arrays are saved as ints but handed to the entity as shorts in
            // CreateEntity.
            if (streamVersion >= 37)
            {
                neighbourCurrentPipes = stream.ReadInt32Array();
                neighbourConductiveBlocks = stream.ReadInt32Array();
            }

            if (streamVersion >= 65)
            {
                NoDraw = stream.ReadBoolean();
            }
        }
        /// <summary>
        /// Saves the Tile to a binary file
        /// </summary>
        /// <param name="stream">stream</param>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write((int)Direction);
            stream.Write(SteelCage);
            stream.Write(this.neighbourCurrentPipes);
            stream.Write(this.neighbourConductiveBlocks);
            stream.Write(NoDraw);
        }

        /// <summary>
        /// Sets this pipe's neighbours
        /// </summary>
        /// <param name="neighPipes">this pipe's neighbour pipes to be set</param>
        public void SetNieghbourCurrentPipes(int[] neighPipes)
        {
            this.neighbourCurrentPipes = neighPipes;
        }

        /// <summary>
        /// Sets this pipe's neigbour conductive blocks
        /// </summary>
        /// <param name="neighBlocks">this pipe's neigbour conductive blocks to be set</param>
        public void SetNieghbourConductiveBlocks(int[] neighBlocks)
        {
            this.neighbourConductiveBlocks = neighBlocks;
        }

        /// <summary>
        /// Creates the entity of the Conductor
        /// </summary>
        /// <param name="scene">scene where the entity exists in</param>
        /// <returns>list of entities</returns>
        public override System.Collections.Generic.List<Entity> CreateEntity(FluidScene scene)
        {
            short[] neighbourCurrentPipesShort = new short[this.neighbourCurrentPipes.Length];
            for (int i = 0; i < this.neighbourCurrentPipes.Length; i++)
            {
                // Only the upper bound is checked. Values below short.MinValue would wrap around
                // when cast.
                if (this.neighbourCurrentPipes[i] > short.MaxValue)
                {
                    throw new Exception("TargetID must be " + short.MaxValue + " or less");
                }
                neighbourCurrentPipesShort[i] = (short)this.neighbourCurrentPipes[i];
            }
            short[] neighbourConductiveBlocksShort = new short[this.neighbourConductiveBlocks.Length];
            for (int i = 0; i < this.neighbourConductiveBlocks.Length; i++)
            {
                if (this.neighbourConductiveBlocks[i] > short.MaxValue)
                {
                    throw new Exception("TargetID must be " + short.MaxValue + " or less");
                }
                neighbourConductiveBlocksShort[i] = (short)this.neighbourConductiveBlocks[i];
            }

            // The scale is always 1, because this tile does not keep the _Scale constructor
            // argument.
            return new System.Collections.Generic.List<Entity>(new Entity[] 
            		{
                        new CurrentPipeBlockEntity(this.Position, scene, blockID, neighbourCurrentPipesShort, neighbourConductiveBlocksShort, 1.0f, Direction, SteelCage, null, ID, NoDraw)
            });
        }
    }
}
