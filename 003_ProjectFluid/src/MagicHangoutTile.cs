/*
 * Holds the editor settings for one magic hangout point, saves them after the base tile data in a
 * versioned layout, and hands them to a single MagicHangoutEntity when a scene is built. The
 * stream constructor reads fields in the same order Save writes them. It skips each group that was
 * added in a later stream version and fills in a default instead, so older level data still loads.
 * Save always writes the full newest layout. Two properties check their values in their setters,
 * and both constructors go through those setters, so an out-of-range stored value throws while
 * loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProjectFluid
{
    /// <summary>
    /// Teile, das den Hangout des Magic markiert
    /// </summary>
    public class MagicHangoutTile : OrientedTile
    {
        /// <summary>
        /// These are plain public static fields, not readonly, so assigning one changes the
        /// defaults for tiles built afterwards and for older streams where the stream constructor
        /// falls back to them.
        /// </summary>
        public static MagicHangoutEntity.MagicMoveMode DEFAULT_MOVE_NEXT_MODE = MagicHangoutEntity.MagicMoveMode.FixedTime;
        public static float DEFAULT_MOVE_NEXT_TIME_SPEED = 0.6f; // in seconds
        public static float DEFAULT_MOVE_NEXT_SMOOTHNESS = 0.5f; // 0-1
        public static float DEFAULT_MAX_BUILDBLOCK_SPEED = 3.0f;

        /// <summary>
        /// Backing fields for the two checked properties below.
        /// </summary>
        private float moveNextSmoothness;
        private float maxBuildBlockSpeed;

        public override bool IsStaticSolid { get { return false; } }

        public override bool IsIntransparent { get { return false; } }

        /// <summary>
        /// Der Typ des Objektes
        /// Für Details siehe TileFactory
        /// </summary>
        public override TileType Type { get { return TileType.MagicHangout; } }


        #region public editor wrappers
        [Category("MagicHangoutTile"), Description("Activation index, per level, zero-based")]
        public int Index { get; set; }

        [Category("MagicHangoutTile"), Description("Hangout path index. 0 is the pink magic that attracts the player")]
        public int Path { get; set; }

        [Category("MagicHangoutTile"), Description("Direction into which the magic fluid leaves")]
        public Direction FadeOutDirection { get; set; }

        [Category("MagicHangoutTile"), Description("Ignore FadeOutDirection field and pick fade out direction based on the vector to the next hangout? ")]
        public bool AutoDirection { get; set; }


        [Category("MagicHangoutTile-Move"), Description("Specifies the type of MoveNextTimeSpeed - speed or time")]
        public MagicHangoutEntity.MagicMoveMode MoveNextMode { get; set; }

        [Category("MagicHangoutTile-Move"), Description("Time (s) or speed (blocks/s), depending on MoveNextMode, the transition to the next hangout takes")]
        public float MoveNextTimeSpeed { get; set; }


        [Category("MagicHangoutTile-Move"), Description("Smoothness (between 0.0 and 1.0) for the transition to next hangout")]
        public float MoveNextSmoothness
        {
            get
            {
                return this.moveNextSmoothness;
            }
            set
            {
                // Both bounds are inclusive: 0.0 and 1.0 are accepted, while 1.01 throws.
                if (value < 0.0f || value > 1.0f)
                    throw new System.Exception("MoveNextSmoothness must be between 0.0 and 1.0");
                this.moveNextSmoothness = value;
            }
        }


        [Category("MagicHangoutTile-Move"), Description("Max. speed the transition to the next hangout has (if magic is carrying something)")]
        public float MaxBuildBlockSpeed
        {
            get
            {
                return this.maxBuildBlockSpeed;
            }
            set
            {
                // Inclusive lower bound with no upper bound: 0.5 is accepted, while 0.49 throws.
                if (value < 0.5f)
                    throw new System.Exception("MaxBuildBlockSpeed must be >= 0.5");
                this.maxBuildBlockSpeed = value;
            }
        }


        [Category("MagicHangoutTile"), Description("Time until the magic entity steps forward automatically, negative values indicate that only the player can trigger the next step")]
        public float Duration { get; set; }

        [Category("MagicHangoutTile"), Description("ID of the BuildBlockOfMagicBlock to act upon when entering this hangout")]
        public string BuildBlockID { get; set; }

        [Category("MagicHangoutTile"), Description("Type of a special action to be called when magic reaches this hangout")]
        public MagicHangoutEntity.MagicSpecialAction SpecialAction { get; set; }

        [Category("MagicHangoutTile"), Description("Texture index for a spawned BuildBlock if SpecialAction=SpawnBuildBlock")]
        public int SpawnBuildBlockTextureIndex { get; set; }

        [Category("MagicHangoutTile"), Description("Max. number of BuildBlock slots for special actions")]
        public int SpawnBuildBlockNumber { get; set; }

        [Category("MagicHangoutTile"), Description("Distance between Magics if multiple magics on this hangout")]
        public float DistanceBetweenMagics { get; set; }
        #endregion







        #region ConstructorsAndDestructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MagicHangoutTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            // Fields not assigned here, such as Path, FadeOutDirection, SpawnBuildBlockNumber and
            // DistanceBetweenMagics, keep their type default of zero.
            Index = 1;
            AutoDirection = true;
            Duration = -1;
            BuildBlockID = "";
            SpecialAction = MagicHangoutEntity.MagicSpecialAction.None;
            SpawnBuildBlockTextureIndex = 0;
            this.MoveNextMode = MagicHangoutTile.DEFAULT_MOVE_NEXT_MODE;
            this.MoveNextTimeSpeed = MagicHangoutTile.DEFAULT_MOVE_NEXT_TIME_SPEED;
            // These go through the checking setters; the current defaults of 0.5 and 3.0 pass both
            // checks.
            this.MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
            this.MaxBuildBlockSpeed = MagicHangoutTile.DEFAULT_MAX_BUILDBLOCK_SPEED;
        }

        /// <summary>
        /// Konstruktor
        /// Stream Konstruktor
        /// </summary>
        public MagicHangoutTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Index and FadeOutDirection are read for every stream version; the enum is stored as
            // its int value.
            Index = (int)stream.ReadInt32();
            FadeOutDirection = (Direction)stream.ReadInt32();

            // Each version gate must match the version in which Save began writing that field. For
            // example, a version 61 stream yields AutoDirection and Path but not Duration, so
            // Duration falls back to -1.
            if (streamVersion >= 54)
                AutoDirection = stream.ReadBoolean();
            else
                AutoDirection = true;

            if (streamVersion >= 61)
                Path = (int)stream.ReadInt32();
            else
                Path = 0;

            if (streamVersion >= 62)
            {
                Duration = stream.ReadSingle();
                BuildBlockID = stream.ReadString();
            }
            else
            {
                // With -1.0 here, CreateEntity passes true for its flag derived from Duration.
                Duration = -1.0f;
                BuildBlockID = "";
            }

            if (streamVersion >= 64)
            {
                SpecialAction = (MagicHangoutEntity.MagicSpecialAction)stream.ReadInt32();
                SpawnBuildBlockTextureIndex = stream.ReadInt32();
            }
            else
            {
                SpecialAction = MagicHangoutEntity.MagicSpecialAction.None;
                SpawnBuildBlockTextureIndex = 0;
            }

            if (streamVersion >= 87)
            {
                SpawnBuildBlockNumber = stream.ReadInt32();
                DistanceBetweenMagics = stream.ReadSingle();
            }
            else
            {
                // Streams older than 87 default to one slot and a distance of 1.0, whereas the
                // coordinate constructor leaves both at zero.
                SpawnBuildBlockNumber = 1;
                DistanceBetweenMagics = 1.0f;
            }

            if (streamVersion >= 102)
            {
                MoveNextTimeSpeed = stream.ReadSingle();
            }
            else
            {
                // Currently the same value as DEFAULT_MOVE_NEXT_TIME_SPEED, but written as a
                // literal, so changing that static field does not affect streams older than 102.
                MoveNextTimeSpeed = 0.6f; // default value
            }

            // Streams from version 105 to 109 hold a float in this slot; it is read and discarded
            // so the fields after it line up, and smoothness takes the default. From version 110
            // on, the slot holds the smoothness itself.
            if (streamVersion >= 105)
            {
                if (streamVersion >= 110)
                    MoveNextSmoothness = stream.ReadSingle();
                else
                {
                    stream.ReadSingle(); // was MoveNextTime
                    this.MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
                }
            }
            else
            {
                this.MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
            }

            // A stored MaxBuildBlockSpeed below 0.5 makes the setter throw, which stops this tile
            // from loading.
            if (streamVersion >= 110)
            {
                this.MoveNextMode = (MagicHangoutEntity.MagicMoveMode)stream.ReadInt32();
                this.MaxBuildBlockSpeed = stream.ReadSingle();
            }
            else
            {
                this.MoveNextMode = MagicHangoutTile.DEFAULT_MOVE_NEXT_MODE;
                this.MaxBuildBlockSpeed = MagicHangoutTile.DEFAULT_MAX_BUILDBLOCK_SPEED;
            }
        }


        /// <summary>
        /// Speichert den Status
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);

            // The write order must stay identical to the read order in the stream constructor,
            // with fields added later placed at the end.
            stream.Write(Index);
            stream.Write((int)FadeOutDirection);
            stream.Write(AutoDirection);
            stream.Write(Path);
            stream.Write(Duration);
            stream.Write(BuildBlockID);
            stream.Write((int)SpecialAction);
            stream.Write(SpawnBuildBlockTextureIndex);
            stream.Write(SpawnBuildBlockNumber);
            stream.Write(DistanceBetweenMagics);
            stream.Write(MoveNextTimeSpeed);
            stream.Write(MoveNextSmoothness);
            stream.Write((int)MoveNextMode);
            stream.Write(MaxBuildBlockSpeed);
        }
        #endregion

        /// <summary>
        /// Erstellt die entsprechende statische Entität
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // The boolean argument is true only when Duration equals -1.0 exactly, the default
            // used by both constructors.
            return new List<Entity>()
            {
                new MagicHangoutEntity(Position, scene, Index, FadeOutDirection, AutoDirection, Path, Duration, Duration == -1.0f, BuildBlockID, SpecialAction, SpawnBuildBlockTextureIndex, SpawnBuildBlockNumber, DistanceBetweenMagics, MoveNextMode, MoveNextTimeSpeed, MoveNextSmoothness, MaxBuildBlockSpeed),
            };
        }
    }
}
