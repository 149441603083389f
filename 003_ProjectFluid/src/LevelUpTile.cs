/*
 * Editor tile that spawns a LevelUpEntity with a trigger range, a next-level mode and a level
 * index. The custom index can be read or set through its property only while the mode is Custom.
 * Otherwise reads return 0, and writes show a message box and are dropped. Loading gives defaults
 * to fields that older stream versions lack, and CreateEntity refuses to build when the stored
 * index is -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Level up tiles make the player level up 
    /// when it enters this tile. 
    /// </summary>
    public class LevelUpTile : OrientedTile
    {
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
                return TileType.LevelUp;
            }
        }


        [Category("LevelUpTile"), Description("Range to trigger LevelUp")]
        public float Range { get; set; }

        /// <summary>
        /// Save and CreateEntity use this field directly, so a value set while the mode was Custom
        /// is still saved and passed on after the mode changes.
        /// </summary>
        int levelUpCustomIndex;

        [Category("LevelUpTile"), Description("Level up tile behaviour")]
        public NextLevelMode LevelUpMode { get; set; }

        public enum NextLevelMode { LevelpackNext, End, Custom };

        [Category("LevelUpTile"), Description("EXPERT: Custom index for next level")]
        public int LevelUpCustomIndex
        {
            get
            {
                if (LevelUpMode == NextLevelMode.Custom)
                {
                    return levelUpCustomIndex;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (LevelUpMode == NextLevelMode.Custom)
                {
                    levelUpCustomIndex = value;
                }
                else
                {
                    // A Windows Forms message box, shown from within the property setter.
                    System.Windows.Forms.MessageBox.Show(
                        "CustomNextIndex can only be changed when LevelUpMode set to \"Custom\"");
                }
            }
        }

        public LevelUpTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            Range = 1.5f;
            levelUpCustomIndex = 0;
            LevelUpMode = NextLevelMode.LevelpackNext;
        }

        public LevelUpTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Fields are gated by version: Range from 103, the custom index from 111, the mode
            // from 125. A version-110 stream reads Range, gets index -1 and mode Custom, so
            // CreateEntity throws until an index is set.
            if (streamVersion >= 103)
            {
                Range = stream.ReadSingle();
            }
            else
            {
                Range = 1.5f;
            }
            if (streamVersion >= 111)
            {
                levelUpCustomIndex = stream.ReadInt32();
            }
            else
            {
                levelUpCustomIndex = -1;
            }
            if (streamVersion >= 125)
            {
                LevelUpMode = (NextLevelMode)stream.ReadInt32();
            }
            else
            {
                // Streams older than 125 default to Custom, so their stored index can still be
                // read and edited through the property.
                LevelUpMode = NextLevelMode.Custom;
            }
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            // All three fields are written, whatever the version that was read, in the same order
            // the stream constructor reads them.
            stream.Write(Range);
            stream.Write(levelUpCustomIndex);
            stream.Write((int)LevelUpMode);
        }

        public const int INVALID_NEXT_LEVEL_ID = -1;

        public const int NEXT_LEVELPACK_LEVEL = -2;

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // New tiles start at index 0 and pass this check, so only tiles loaded with index -1
            // reach the exception.
            if (levelUpCustomIndex == INVALID_NEXT_LEVEL_ID)
            {
                throw new Exception("NextLevel is " + INVALID_NEXT_LEVEL_ID + " this means that no next level is configured. " +
                                       "Please configure NextLevel for this LevelUpTile. LevelUpTile at " + Position);
            }
            return new List<Entity> { new LevelUpEntity(Position, scene, Range, LevelUpMode, levelUpCustomIndex) };
        }
    }
}
