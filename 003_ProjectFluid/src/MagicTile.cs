/*
 * Holds the settings of a placed magic tile and turns them into scene entities. Path and MagicType
 * are kept paired so that path 0 goes with PlayerMagic and any other path with ConstructionMagic:
 * the Path setter adjusts the type, and the MagicType setter refuses mismatches. The stream
 * constructor fills in defaults for values that an older stream version lacks, and Save writes
 * every field in the newest layout. CreateEntity builds the matching magic entity, preceded by a
 * hangout entity when IsStartTile is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARAREN;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using System.Windows.Forms;
using System.ComponentModel;

namespace ProjectFluid
{
    public class MagicTile : OrientedTile
    {
        private float moveNextSmoothness;
        private float maxBuildBlockSpeed;
        private int path = 1;
        private WorkerMagicEntity.MagicFluidType magicType = WorkerMagicEntity.MagicFluidType.ConstructionMagic;


        #region === Basic Props ===

        public override bool IsStaticSolid { get { return false; } }

        public override bool IsIntransparent { get { return false; } }

        public override TileType Type
        {
            get { return TileType.Magic; }
        }

        #endregion

        #region === Properties ===


        [Category("MagicTile"), Description("Hangout path index. 0 is the pink magic that attracts the player")]
        public int Path
        {
            get { return path; }
            set 
            {
                // The path is stored before the type is adjusted because the MagicType setter
                // checks Path; with the new value already in place, the switch passes those
                // checks. Example: PlayerMagic with Path set to 2 stores 2 and switches to
                // ConstructionMagic.
                path = value;

                if (magicType == WorkerMagicEntity.MagicFluidType.PlayerMagic && value != 0)
                    MagicType = WorkerMagicEntity.MagicFluidType.ConstructionMagic;

                if (magicType != WorkerMagicEntity.MagicFluidType.PlayerMagic && value == 0)
                    MagicType = WorkerMagicEntity.MagicFluidType.PlayerMagic;                    
            }
        }

        [Category("MagicTile"), Description("Character of the Magic")]
        public WorkerMagicEntity.MagicFluidType MagicType
        {
            get { return magicType; }
            set 
            {
                // Deprecated types throw instead of being stored.
                if (value == WorkerMagicEntity.MagicFluidType.Deprecated_Water ||
                    value == WorkerMagicEntity.MagicFluidType.Deprecated_Acid ||
                    value == WorkerMagicEntity.MagicFluidType.Deprecated_Stone ||
                    value == WorkerMagicEntity.MagicFluidType.Deprecated_Lava)
                    throw new Exception("Water, Acid, Stone and Lava magics are deprecated - use FluidThrowMagic");

                // A type that does not fit the current Path only shows a message box and leaves
                // the type unchanged; nothing is thrown.
                if (value == WorkerMagicEntity.MagicFluidType.PlayerMagic && Path != 0)
                    MessageBox.Show("PlayerMagic must have Path=0");
                else if (value != WorkerMagicEntity.MagicFluidType.PlayerMagic && Path == 0)
                    MessageBox.Show("Path=0 must be player type");
                else
                magicType = value;
            }
        }

        [Category("MagicTile"), Description("Indicates if this magic is a mini child magic")]
        public bool IsChildMagic { get; set; }

		[Category("MagicTile-Start"), Description("Indicates if this tile also generates a magic hangout with ID=0")]
        public bool IsStartTile { get; set; }

		[Category("MagicTile-Start"), Description("Time until the magic entity steps forward automatically, negative values indicate that only the player can trigger the next step")]
		public float StartDuration { get; set; }


        [Category("MagicTile-Start"), Description("Specifies the type of MoveNextTimeSpeed - speed or time")]
        public ProjectFluid.MagicHangoutEntity.MagicMoveMode MoveNextMode { get; set; }


        [Category("MagicTile-Start"), Description("Time (s) or speed (blocks/s), depending on MoveNextMode, the transition to the next hangout takes")]
        public float MoveNextTimeSpeed { get; set; }

        [Category("MagicTile-Start"), Description("Smoothness (between 0.0 and 1.0) for the transition to next hangout")]
        public float MoveNextSmoothness
        {
          get
            {
                return moveNextSmoothness;
            }
          set 
            {
                // Out-of-range values throw. Both constructors run this setter, so a stored value
                // outside [0, 1] makes construction throw.
                if (value < 0f || value > 1f) throw new Exception("MoveNextSmoothness must be between 0.0 and 1.0");                
                moveNextSmoothness = value; 
             }
        }

        [Category("MagicTile-Start"), Description("Max. speed the transition to the next hangout has (if magic is carrying something)")]
        public float MaxBuildBlockSpeed
        {
            get
            {
                return maxBuildBlockSpeed;
            }
            set
            {
                // Values below 0.5 throw, including values read from a stream of version 110 or
                // later.
                if (value < 0.5f) throw new Exception("MaxBuildBlockSpeed must be >= 0.5");
                maxBuildBlockSpeed = value;
            }
        }

        #endregion


        public MagicTile(uint x, uint y, uint z, WorkerMagicEntity.MagicFluidType type, int path)
            : base(x, y, z)
        {
            Path = path;
			// CreateEntity compares against -1 when it builds the start hangout.
			StartDuration = -1f;
            // Written to the field, bypassing the MagicType setter, so the passed type is kept as
            // is even when it does not fit the path.
            magicType = type;
			IsStartTile = true;

            MoveNextMode = MagicHangoutTile.DEFAULT_MOVE_NEXT_MODE;
            MoveNextTimeSpeed = MagicHangoutTile.DEFAULT_MOVE_NEXT_TIME_SPEED;
            MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
            MaxBuildBlockSpeed = MagicHangoutTile.DEFAULT_MAX_BUILDBLOCK_SPEED;

            IsChildMagic = false;
        }

        public MagicTile(StreamOperator stream, int streamVersion)
            :
            base(stream, streamVersion)
        {
            // Each block below is gated by the stream version that first holds the field, so older
            // streams still load. Fields are read in the order Save writes them.
            if (streamVersion >= 61)
            {
                Path = stream.ReadInt32();
            }
            else
            {
                // Setting Path to 0 also switches the type to PlayerMagic through the Path setter,
                // before the type block below decides the type.
                Path = 0;
            }

            if (streamVersion >= 88)
            {
                magicType = (WorkerMagicEntity.MagicFluidType)stream.ReadInt32();
            }
            else
            {
                // Before version 88 the type was not stored, so it is derived from the path,
                // following the same pairing the Path setter keeps.
                magicType = (Path == 0 ? WorkerMagicEntity.MagicFluidType.PlayerMagic : WorkerMagicEntity.MagicFluidType.ConstructionMagic);
            }

            if (streamVersion >= 90)
            {
                IsStartTile = stream.ReadBoolean();
                StartDuration = stream.ReadSingle();
            }

            else
            {
                // Older streams give false here, while the constructor for new tiles sets true.
                IsStartTile = false;
                StartDuration = -1f;
            }


            if (streamVersion >= 102)
            {
                MoveNextTimeSpeed = stream.ReadSingle();
            }
            else
            {
                MoveNextTimeSpeed = 0.6f;
            }            

            if (streamVersion >= 105)
            {
                if (streamVersion >= 110)
                {
                    MoveNextSmoothness = stream.ReadSingle();
                }
                else
                {
                    // Versions 105 to 109 hold a float at this position. It is read and dropped to
                    // keep the stream aligned, and the default smoothness is used instead.
                    stream.ReadSingle();
                    MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
                }
            }
            else
            {
                MoveNextSmoothness = MagicHangoutTile.DEFAULT_MOVE_NEXT_SMOOTHNESS;
            }

            if (streamVersion >= 110)
            {
                MoveNextMode = (MagicHangoutEntity.MagicMoveMode)stream.ReadInt32();
                MaxBuildBlockSpeed = stream.ReadSingle();
            }
            else
            {
                MoveNextMode = MagicHangoutTile.DEFAULT_MOVE_NEXT_MODE;
                MaxBuildBlockSpeed = MagicHangoutTile.DEFAULT_MAX_BUILDBLOCK_SPEED;
            }

            if (streamVersion >= 117)
            {
                IsChildMagic = stream.ReadBoolean();
            }
            else
            {
                IsChildMagic = false;
            }
        }


        #region === Serialization ===

        /// <summary>
        /// Writes every field in the order the stream constructor reads them when the version is
        /// 117 or later.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(Path);
            stream.Write((int)MagicType);
            stream.Write(IsStartTile);
            stream.Write(StartDuration);
            stream.Write(MoveNextTimeSpeed);
            stream.Write(MoveNextSmoothness);
            stream.Write((int)MoveNextMode);
            stream.Write(MaxBuildBlockSpeed);
			stream.Write(IsChildMagic);
        }

        #endregion

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            Entity mago;

            // Only PlayerMagic and ConstructionMagic produce an entity; any other type throws.
            if (MagicType == WorkerMagicEntity.MagicFluidType.PlayerMagic)
                mago = new PlayerMagicEntity(Position, scene, Path, blockID,
                PlayerMagicEntity.PlayerMagicState.Free);

            else if (MagicType == WorkerMagicEntity.MagicFluidType.ConstructionMagic)
            {
                // A worker counts as a child when its ID contains KINDERGARTEN or IsChildMagic is
                // set. With a null or empty ID, only the flag decides.
                bool kg = string.IsNullOrEmpty(ID) ? false : ID.Contains("KINDERGARTEN");
                kg = kg || IsChildMagic;
                
                mago = new WorkerMagicEntity(Position, scene, Path, blockID,
                WorkerMagicEntity.ConstructionMagicState.Free, kg);
            }
            else throw new Exception("Invalid Magic Type: " + MagicType);

            if (IsStartTile)
            {
                // The hangout comes first in the list, at the tile's own position, and takes its
                // move settings from this tile. The boolean passed after StartDuration is true
                // only when StartDuration is exactly -1.
                return new List<Entity>(new Entity[] {
                    new MagicHangoutEntity(Position, scene, -1, Direction.FORWARD, true, Path, StartDuration, StartDuration == -1f, "", MagicHangoutEntity.MagicSpecialAction.None, 0, 0, 0f,
                    MoveNextMode, MoveNextTimeSpeed, moveNextSmoothness, maxBuildBlockSpeed),
                    mago });
            }
            else
                return new List<Entity>(new Entity[] { mago });
        }
    }
}
