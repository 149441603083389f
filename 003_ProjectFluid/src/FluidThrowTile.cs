/*
 * Editor tile that holds a thrown-fluid type, a fluid scale, a nervosity radius and
 * level-statistics settings, and writes them to and reads them from a stream. It spawns one
 * FluidThrowEntity that carries these values. Statistics IDs come from the static
 * MaxLevelStatisticsID counter shared by every instance. New tiles take the next counter value,
 * and any ID that is loaded or set lifts the counter, so later new tiles get higher IDs. The
 * stream constructor must read fields in exactly the order Save writes them, and the two
 * statistics fields exist only from stream version 108.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace ProjectFluid
{
    public class FluidThrowTile : OrientedTile
    {
        private FluidThrowEntity.FluidThrowType throwtype;

        private float fluidScale;

        private float nervosityRadius;

        /// <summary>
        /// Stellt sicher, daß nur EINEN ID pro block im level benutzt wird
        /// siehe constructor
        /// </summary>
        private int levelStatisticsId;

        /// <summary>
        /// Der statistics ID der streamweit höchste ist
        /// </summary>
        public static int MaxLevelStatisticsID = 0;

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
                return TileType.FluidThrow;
            }
        }

        #region emitter editor properties

        [Category("FluidThrowTile"),
        Description("Type of the fluid that is thrown by this entiy")]
        public FluidThrowEntity.FluidThrowType ThrowType
        {
            get
            {
                return this.throwtype;
            }
            set
            {
                this.throwtype = value;
            }
        }

        [Category("FluidThrowTile"),
        Description("Scale of the fluid to throw")]
        public float FluidScale
        {
            get
            {
                return this.fluidScale;
            }
            set
            {
                this.fluidScale = value;
            }
        }

        [Category("FluidThrowTile"),
        Description("Radius when this entity will start to get visibly nervous")]
        public float NervosityRadius
        {
            get
            {
                return this.nervosityRadius;
            }
            set
            {
                this.nervosityRadius = value;
            }
        }
        /// <summary>
        /// Display, und changeable als BuildBlockOfMagicBlock ID
        /// </summary>
        [Category("FluidThrowTile"),
        Description("ID Index of the BuildBlockOfMagicBlock for the level statistics")]
        public int LevelStatisticsID
        {
            get
            {
                return this.levelStatisticsId;
            }
            // Every assignment lifts the shared maximum, whether it comes from the editor, a
            // constructor or a stream. For example, setting 12 while the maximum is 7 makes the
            // maximum 12, so the next new tile gets 13.
            set
            {
                this.levelStatisticsId = value;

                // update streammax
                MaxLevelStatisticsID = Math.Max(MaxLevelStatisticsID, this.levelStatisticsId);
            }
        }

        [Category("FluidThrowTile"),
        Description("Specifies if this block is ignored for the level statistics")]
        public bool LevelStatisticsIgnore
        {
            get;
            set;
        }

        #endregion

        public FluidThrowTile(uint x, uint y, uint z, FluidThrowEntity.FluidThrowType throwType)
            : base(x, y, z)
        {
            this.ThrowType = throwType;

            // New tiles start with scale 0.4 and nervosity radius 4.8, and both can be changed in
            // the editor.
            this.FluidScale = 0.4f;

            this.NervosityRadius = 4.8f;

            // interlocked.increment -> thread-safe x++
            this.LevelStatisticsID = System.Threading.Interlocked.Increment(ref MaxLevelStatisticsID);

            this.LevelStatisticsIgnore = false;
        }

        public FluidThrowTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Reads the throw type as an Int32, then the scale and radius as singles, matching the
            // first three writes in Save.
            this.ThrowType = (FluidThrowEntity.FluidThrowType)stream.ReadInt32();

            this.FluidScale = stream.ReadSingle();

            this.NervosityRadius = stream.ReadSingle();

            // streamversion 108 hinzugefügt
            if (streamVersion >= 108)
            {
                // A stored ID is kept unchanged and raises the counter, so tiles created after
                // loading never receive a lower number than any loaded tile.
                this.LevelStatisticsID = stream.ReadInt32();
                MaxLevelStatisticsID = Math.Max(MaxLevelStatisticsID, LevelStatisticsID);
                LevelStatisticsIgnore = stream.ReadBoolean();
            }
            else
            {
                // kompatibilitäts abkapselung
                this.LevelStatisticsID = System.Threading.Interlocked.Increment(ref MaxLevelStatisticsID);
                // Tiles from streams older than 108 carry no statistics data, so they get a fresh
                // counter ID and are always included in the statistics.
                this.LevelStatisticsIgnore = false;
            }
        }

        /// <summary>
        /// Always writes the version-108 layout, so data written here must be reloaded with a
        /// stream version of at least 108, or the ID and ignore flag are not read back.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);

            stream.Write((int)this.ThrowType);

            stream.Write(this.FluidScale);

            stream.Write(this.NervosityRadius);

            // 108
            stream.Write(LevelStatisticsID);
            stream.Write(LevelStatisticsIgnore);
        }

        /// <summary>
        /// Each call builds a new entity at the tile's position, hands it the tile itself plus the
        /// statistics ID and ignore flag, and returns it as a one-item list.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            FluidThrowEntity throwEntity = new FluidThrowEntity(this.Position,
                                                                scene,
                                                                this.blockID,
                                                                this,
                                                                // 108
                                                                LevelStatisticsID,
                                                                LevelStatisticsIgnore);

            return new List<Entity>(new Entity[] { throwEntity });
        }
    }
}
