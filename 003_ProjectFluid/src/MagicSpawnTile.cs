/*
 * Holds the editor-settable configuration of a point that spawns magic entities along a hangout
 * path, and stores it in a versioned binary stream. When the scene is built it expands into
 * entities. Loading reads fields in the same order Save writes them, and gives fixed defaults to
 * fields newer than the stream version. CreateEntity always yields a MagicSpawnEntity that
 * receives this tile. When IsStartTile is set, it also yields a MagicHangoutEntity at the same
 * position, built from the Start-category settings.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;

namespace ProjectFluid
{
    public class MagicSpawnTile : OrientedTile
    {
        [System.ComponentModel.Description("Hangout path index for the spawned entities. 0 is the pink magic that attracts the player")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public int Path
        {
            get;
            set;
        }

        [System.ComponentModel.Description("Specifies if enabled when scene starts (otherwise should be triggered later)")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public bool StartEnabled
        {
            get;
            set;
        }

        [System.ComponentModel.Description("Min. timespan between spawned magics (in seconds)")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public float MinSpawnFrequency
        {
            get;
            set;
        }
        [System.ComponentModel.Description("Max. timespan between spawned magics (in seconds)")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public float MaxSpawnFrequency
        {
            get;
            set;
        }
        [System.ComponentModel.Description("Max. number of MagicEntities that can be active simultanously")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public int MaxActiveMagics
        {
            get;
            set;
        }
        [System.ComponentModel.Description("Max. number of total spawns, set to -1 for infinite number")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public int MaxSpawns
        {
            get;
            set;
        }
        [System.ComponentModel.Description("Extra number of entities to buffer (buffersize=MaxActiveMagics+ExtraSpawnBuffer). Can be used for more \"special\" magics")]
        [System.ComponentModel.Category("MagicSpawnTile-Spawning-General")]
        public int ExtraSpawnBuffer
        {
            get;
            set;
        }

        [System.ComponentModel.Description("Indicates if this tile also generates a magic hangout with ID=0")]
        [System.ComponentModel.Category("MagicSpawnTile-Start")]
        public bool IsStartTile
        {
            get;
            set;
        }

        [System.ComponentModel.Description("Time until the magic entity steps forward automatically, negative values indicate that only the player can trigger the next step")]
        [System.ComponentModel.Category("MagicSpawnTile-Start")]
        public float StartDuration
        {
            get;
            set;
        }

        [System.ComponentModel.Description("Specifies the type of MoveNextTimeSpeed - speed or time")]
        [System.ComponentModel.Category("MagicSpawnTile-Start")]
        public MagicHangoutEntity.MagicMoveMode MoveNextMode
        {
            get;
            set;
        }
        [System.ComponentModel.Description("Time (s) or speed (blocks/s), depending on MoveNextMode, the transition to the next hangout takes")]
        [System.ComponentModel.Category("MagicSpawnTile-Start")]
        public float MoveNextTimeSpeed
        {
            get;
            set;
        }
        [System.ComponentModel.Description("Smoothness (between 0.0 and 1.0) for the transition to next hangout")]
        [System.ComponentModel.Category("MagicSpawnTile-Start")]
        public float MoveNextSmoothness
        {
            get
            {
                return moveNextSmoothness;
            }
            set
            {
                // Validation runs on every assignment, including during stream loading, so a
                // stored value outside 0.0 to 1.0 makes the load throw.
                if (value < 0f || value > 1f)
                    throw new Exception("MoveNextSmoothness must be between 0.0 and 1.0");
                moveNextSmoothness = value;
            }
        }
        private float moveNextSmoothness;

        [System.ComponentModel.Description("Max. speed the transition to the next hangout has (if magic is carrying something)")]
        [System.ComponentModel.Category("MagicSpawnTile-Start")]
        public float MaxBuildBlockSpeed
        {
            get
            {
                return maxBuildBlockSpeed;
            }
            set
            {
                // The 0.5 floor also applies on load; a stream holding 0.4 throws instead of
                // loading.
                if (value < 0.5f)
                    throw new Exception("MaxBuildBlockSpeed must be >= 0.5");
                maxBuildBlockSpeed = value;
            }
        }
        private float maxBuildBlockSpeed;

        public override bool IsIntransparent
        {
            get { return false; }
        }

        public override bool IsStaticSolid
        {
            get { return false; }
        }

        public override TileType Type
        {
            get { return TileType.MagicSpawn; }
        }

        /// <summary>
        /// Defaults for a newly placed tile: enabled, a start tile, one-second spawn spacing, up to
        /// four active magics, path 1, and a StartDuration of -1 so only the player advances the
        /// start hangout. MaxSpawns and ExtraSpawnBuffer are left at 0.
        /// </summary>
        public MagicSpawnTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            Path = 1;
            MinSpawnFrequency = 1f;
            MaxSpawnFrequency = 1f;
            MaxActiveMagics = 4;
            IsStartTile = true;
            StartDuration = -1f;
            MoveNextMode = MagicHangoutTile.DEFAULT_MOVE_NEXT_MODE;
            MoveNextTimeSpeed = MagicHangoutTile.DEFAULT_MOVE_NEXT_TIME_SPEED;
            MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
            MaxBuildBlockSpeed = MagicHangoutTile.DEFAULT_MAX_BUILDBLOCK_SPEED;
            StartEnabled = true;
        }

        /// <summary>
        /// Each version check marks where a field entered the format, and anything missing from an
        /// older stream gets a fixed default. For example, version 84 loads MaxSpawns as -1 and
        /// ExtraSpawnBuffer as 0.
        /// </summary>
        public MagicSpawnTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            Path = stream.ReadInt32();
            MinSpawnFrequency = stream.ReadSingle();
            MaxSpawnFrequency = stream.ReadSingle();
            MaxActiveMagics = stream.ReadInt32();
            if (streamVersion >= 85)
                MaxSpawns = stream.ReadInt32();
            else
                MaxSpawns = -1;
            // Five integers present in every version are read and discarded; they must still be
            // consumed so the fields after them line up.
            stream.ReadInt32();
            stream.ReadInt32();
            stream.ReadInt32();
            stream.ReadInt32();
            stream.ReadInt32();
            if (streamVersion >= 88)
                ExtraSpawnBuffer = stream.ReadInt32();
            else
                ExtraSpawnBuffer = 0;
            if (streamVersion >= 92)
            {
                IsStartTile = stream.ReadBoolean();
                StartDuration = stream.ReadSingle();
            }
            else
            {
                IsStartTile = false;
                StartDuration = -1f;
            }
            // Streams before version 102 get a hard-coded 0.6 rather than the MagicHangoutTile
            // default used by the coordinate constructor.
            if (streamVersion >= 102)
                MoveNextTimeSpeed = stream.ReadSingle();
            else
                MoveNextTimeSpeed = 0.6f;
            if (streamVersion >= 105)
            {
                // Versions 105 through 109 store a float in this slot that is skipped and replaced
                // by the default smoothness; from 110 on, the stored value is used.
                if (streamVersion >= 110)
                    MoveNextSmoothness = stream.ReadSingle();
                else
                {
                    stream.ReadSingle();
                    MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
                }
            }
            else
                MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
            if (streamVersion >= 110)
            {
                // The mode is stored as its int value and cast back, so reordering the enum
                // members would change what saved levels load as.
                MoveNextMode = (MagicHangoutEntity.MagicMoveMode)stream.ReadInt32();
                MaxBuildBlockSpeed = stream.ReadSingle();
            }
            else
            {
                MoveNextMode = MagicHangoutTile.DEFAULT_MOVE_NEXT_MODE;
                MaxBuildBlockSpeed = MagicHangoutTile.DEFAULT_MAX_BUILDBLOCK_SPEED;
            }
            // Streams before 115 load as enabled at scene start.
            if (streamVersion >= 115)
                StartEnabled = stream.ReadBoolean();
            else
                StartEnabled = true;
        }

        /// <summary>
        /// Always writes the newest layout, in exactly the order the stream constructor reads it. A
        /// new field must be appended here and read behind a new version check there.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(Path);
            stream.Write(MinSpawnFrequency);
            stream.Write(MaxSpawnFrequency);
            stream.Write(MaxActiveMagics);
            stream.Write(MaxSpawns);
            // Fixed values fill the five integer slots the loader reads and discards.
            stream.Write(1);
            stream.Write(0);
            stream.Write(0);
            stream.Write(0);
            stream.Write(0);
            stream.Write(ExtraSpawnBuffer);
            stream.Write(IsStartTile);
            stream.Write(StartDuration);
            stream.Write(MoveNextTimeSpeed);
            stream.Write(MoveNextSmoothness);
            stream.Write((int)MoveNextMode);
            stream.Write(MaxBuildBlockSpeed);
            stream.Write(StartEnabled);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // The spawn entity receives this tile object itself rather than individual settings.
            MagicSpawnEntity spawnentity = new MagicSpawnEntity(Position, scene, this, blockID);
            // The boolean after StartDuration is true only when it is exactly -1f; any other
            // negative duration, such as -2, passes false.
            if (IsStartTile)
                return new List<Entity>(new Entity[] {
                    new MagicHangoutEntity(Position, scene, -1, Direction.FORWARD, true, Path, StartDuration, StartDuration==-1f, "", MagicHangoutEntity.MagicSpecialAction.None, 0, 0, 0f, MoveNextMode, MoveNextTimeSpeed, MoveNextSmoothness, MaxBuildBlockSpeed),
                    spawnentity
                });
            else
                return new List<Entity>(new Entity[] { spawnentity });
        }
    }
}
