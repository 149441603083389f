/*
 * Level tile for a controller that names up to five groups of teleport blocks by string ID. It
 * also holds a resolved array of block IDs, which is set either by SetTargetIDs or by loading.
 * Save and the stream constructor handle the five names, then the transition time, then the array,
 * in one fixed order. CreateEntity narrows the resolved IDs to shorts and builds one
 * MovableBlockTriggerEntity from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Controller block that moves up to five groups of teleport blocks; the editor resolves the
    /// five IDs to block IDs with SetTargetIDs before export.
    /// </summary>
    public class MovableBlockTriggerTile : BlockTile
    {
        /// <summary>
        /// Resolved block IDs; this stays null for a tile built in code until SetTargetIDs is
        /// called.
        /// </summary>
        private int[] TargetIDs;

        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.MovableBlockTrigger; } }

        [Category("MovableBlockTriggerTile")]
        [Description("ID of the first group of teleport blocks")]
        public string MovableBlockID0 { get; set; }
        [Category("MovableBlockTriggerTile")]
        [Description("ID of the second group of teleport blocks")]
        public string MovableBlockID1 { get; set; }
        [Category("MovableBlockTriggerTile")]
        [Description("ID of the third group of teleport blocks")]
        public string MovableBlockID2 { get; set; }
        [Category("MovableBlockTriggerTile")]
        [Description("ID of the fourth group of teleport blocks")]
        public string MovableBlockID3 { get; set; }
        [Category("MovableBlockTriggerTile")]
        [Description("ID of the fifth group of teleport blocks")]
        public string MovableBlockID4 { get; set; }

        [Category("MovableBlockTriggerTile")]
        [Description("Time to smoothly do all transitions in a row. 0.0 for immediate transition.")]
        public float TriggerTransitionTime { get; set; }

        public MovableBlockTriggerTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            // A new controller starts with five empty group IDs and an immediate transition.
            MovableBlockID0 = MovableBlockID1 = MovableBlockID2 = MovableBlockID3 = MovableBlockID4 = "";
            TriggerTransitionTime = 0f;
        }

        /// <summary>
        /// Fields are read in the same order Save writes them, and the resolved ID array comes
        /// last.
        /// </summary>
        public MovableBlockTriggerTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            MovableBlockID0 = stream.ReadString();
            MovableBlockID1 = stream.ReadString();
            MovableBlockID2 = stream.ReadString();
            MovableBlockID3 = stream.ReadString();
            MovableBlockID4 = stream.ReadString();
            TriggerTransitionTime = stream.ReadSingle();
            TargetIDs = stream.ReadInt32Array();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(MovableBlockID0);
            stream.Write(MovableBlockID1);
            stream.Write(MovableBlockID2);
            stream.Write(MovableBlockID3);
            stream.Write(MovableBlockID4);
            stream.Write(TriggerTransitionTime);
            // A null array is written as an empty one, so after a reload the tile holds an empty
            // array instead of null.
            stream.Write(TargetIDs ?? new int[] { });
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Block IDs are shorts in the entities, as in InvisibleTriggerTile.
            short[] convertedTargetIDs = new short[TargetIDs == null ? 0 : TargetIDs.Length];
            // A null or empty ID array gives the entity no targets.
            for (int i = 0; i < convertedTargetIDs.Length; i++)
            {
                // Only the upper bound is checked: 32767 passes, while 40000 throws and stops the
                // entity from being created.
                if (TargetIDs[i] > short.MaxValue) throw new Exception("TargetID must be " + short.MaxValue + " or less");
                convertedTargetIDs[i] = (short)TargetIDs[i];
            }
            // The entity gets the converted IDs and the transition time, but not the five string
            // group IDs.
            return new List<Entity>(new Entity[] { new MovableBlockTriggerEntity(Position, scene, blockID, convertedTargetIDs, TriggerTransitionTime) });
        }

        /// <summary>
        /// Stores the given array itself, not a copy, so later changes to it by the caller show up
        /// in Save and CreateEntity; null is accepted as well.
        /// </summary>
        public void SetTargetIDs(int[] IDs)
        {
            TargetIDs = IDs;
        }
    }
}
