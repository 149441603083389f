/*
 * Stores the settings of an attraction area in the level and turns them into one AttractionEntity.
 * The dimension field holds the area size that is saved and passed to the entity. Dimension is an
 * editable wrapper around it, and its OnUpdated event copies edits back into that field.
 * InitVectorWrappers rebuilds the wrapper at the end of both constructors, after dimension has its
 * value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using QUARAREN;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Tile of an attraction point: watching it from close enough for long enough calls the magic
    /// or pushes an achievement.
    /// </summary>
    public class AttractionTile : Tile
    {
        /// <summary>
        /// This field, not the wrapper, is what Save and CreateEntity use; edits made through
        /// Dimension reach it only through DimensionUpdated.
        /// </summary>
        protected Vector3 dimension;

        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.Attraction; } }

        [Category("AttractionTile")]
        [Description("Size (X,Y,Z) of the attraction area, starting at the tile corner")]
        public Vector3Wrapper Dimension { get; private set; }
        private void DimensionUpdated()
        {
            dimension = Dimension.ToVector3();
        }

        [Category("AttractionTile")]
        [Description("Max distance of the player to this point to count as watching")]
        public float MinDistance { get; set; }

        [Category("AttractionTile")]
        [Description("Time in seconds the player has to watch this point")]
        public float Time { get; set; }

        [Category("AttractionTile")]
        [Description("Event when the point was watched long enough")]
        public AttractionEntity.AttractionEvent Action { get; set; }

        [Category("AttractionTile")]
        [Description("Achievement to push, if Action is PushAchievement")]
        public int AchievementID { get; set; }

        public AttractionTile(uint x, uint y, uint z, float minDistance)
            : base(x, y, z)
        {
            // Defaults: an area of one unit on each axis, watched for 3 seconds, calling the
            // magic, with achievement -1.
            dimension = Vector3.One;
            MinDistance = minDistance;
            Time = 3f;
            Action = AttractionEntity.AttractionEvent.CallMagic;
            AchievementID = -1;
            InitVectorWrappers();
        }

        public AttractionTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Read in the order Save writes: three dimension floats, the minimum distance, the
            // time, the action as an int, then the achievement ID.
            dimension = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            MinDistance = stream.ReadSingle();
            Time = stream.ReadSingle();
            Action = (AttractionEntity.AttractionEvent)stream.ReadInt32();
            AchievementID = stream.ReadInt32();
            // Must come after dimension is read so that the wrapper starts with the loaded size.
            InitVectorWrappers();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(dimension.X);
            stream.Write(dimension.Y);
            stream.Write(dimension.Z);
            stream.Write(MinDistance);
            stream.Write(Time);
            // The action is stored as its integer value, so changing the enum's numbering would
            // change the meaning of saved levels.
            stream.Write((int)Action);
            stream.Write(AchievementID);
        }

        private void InitVectorWrappers()
        {
            // Vector3 is a struct, so the wrapper gets a copy of dimension; without the OnUpdated
            // handler, edits would change only the wrapper.
            Dimension = new Vector3Wrapper(dimension);
            Dimension.OnUpdated += DimensionUpdated;
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Each call creates a new entity from the tile's current settings.
            return new List<Entity>() { new AttractionEntity(Position, scene, dimension, Action, MinDistance, Time, AchievementID) };
        }
    }
}
