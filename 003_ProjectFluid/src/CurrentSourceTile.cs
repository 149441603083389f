using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Tile for pump sources
    /// </summary>
    public class CurrentSourceTile : BlockTile
    {
        /// <summary>
        /// Specifies whether the CurrentSourceTile is static and a solid block or destroyable/moveable (read-only)
        /// </summary>
        public override bool IsStaticSolid { get { return false; } }
        /// <summary>
        /// Specifies whether the CurrentSourceTile intransparent (read-only)
        /// </summary>
        public override bool IsIntransparent { get { return false; } }
        /// <summary>
        /// Type of the CurrentSourceTile (read-only)
        /// </summary>
        public override TileType Type { get { return TileType.CurrentSource; } }

        /// <summary>
        /// Scaling
        /// </summary>
        [Category("CurrentSourceTile")]
        [Description("Scaling")]
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        private float scale;

        /// <summary>
        /// Has Sound
        /// </summary>
        [Category("CurrentSourceTile")]
        [Description("Has sound")]
        public bool HasSound
        {
            get { return hasSound; }
            set { hasSound = value; }
        }
        private bool hasSound;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <param name="_Scale">Scaling</param>
        /// <param name="_hasSound">has Sound</param>
        public CurrentSourceTile(uint x, uint y, uint z, float _Scale = 1.0f, bool _hasSound = true)
			: base(x, y, z)
		{
            this.Scale = _Scale;
            this.HasSound = _hasSound;
        }
        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public CurrentSourceTile(StreamOperator stream, int streamVersion)
			: base(stream, streamVersion)
		{
            Scale = stream.ReadSingle();
            // Sound flag added in version 57; older files default to sound on, as new tiles do.
            if (streamVersion >= 57)
            {
                HasSound = stream.ReadBoolean();
            }
            else
            {
                HasSound = true;
            }
        }
		/// <summary>
		/// Saves the Tile to a binary file
		/// </summary>
		/// <param name="stream">stream</param>
		public override void Save (StreamOperator stream)
		{
			base.Save (stream);
            stream.Write(Scale);
            // Must stay in the same order, Scale then HasSound, that the loading constructor
            // reads.
            stream.Write(HasSound);
        }
		
		/// <summary>
		/// Creates the entity of the CurrentSource
		/// </summary>
		/// <param name="scene">scene where the entity exists in</param>
		/// <returns>list of entities</returns>
		public override System.Collections.Generic.List<Entity> CreateEntity (FluidScene scene)
		{
			return new System.Collections.Generic.List<Entity>(new Entity[] 
            		{
                        new CurrentSourceEntity(this.Position, scene, Scale, HasSound)
			});
		}
	}
}
