/*
 * Dispenses a fixed pool of free-moving blocks into the scene over time. The constructor builds
 * every block up front, each with a random size and a start velocity drawn between the given
 * bounds, and registers the dispenser under its id. While dispensing is on, each UpdateState call
 * adds blocks from the pool in order at the configured average rate until the pool runs out. The
 * dispensing flag and the next pool index are saved to and restored from logic state arrays.
 */
using System;
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class BlockDispenserEntity : OrientedEntity
    {
        protected BoundingBox boundingBox;
        private readonly bool startImmediate;
        /// <summary>
        /// The pool is filled once in the constructor, and dispenseIndex marks how many blocks have
        /// been handed to the scene so far.
        /// </summary>
        private readonly FreeBlockEntity[] blocksToDispense;
        private readonly float blocksPerSecond;
        private readonly int maxBlockCount;
        private short dispenseIndex;
        private bool isDispensing;

        protected override bool _isCollidableBodyParent => false;

        protected override EntityType _type => EntityType.None;

        protected override bool _needUpdate => true;

        protected override bool _isStatic => false;

        protected override bool _causesCollisions => false;

        public override Vector3 Position
        {
            get { return _pos; }
            // Rebuilding the box on each move keeps BoundingBox in step with the position, sized
            // one block edge times Scale.
            protected set
            {
                _pos = value;
                boundingBox = new BoundingBox(_pos, _pos + new Vector3((float)GameConstants.BlockSize) * Scale);
            }
        }

        public override Vector3 Center => _pos + new Vector3(GameConstants.HalfBlockSize);

        public override BoundingBox BoundingBox => boundingBox;

        public bool IsDispensing
        {
            get => isDispensing;
            private set
            {
                isDispensing = value;
            }
        }

        public BlockDispenserEntity(Vector3 _pos, FluidScene scene, string id, float blocksPerSecond, int maxBlockCount, 
            bool startImmediate, int blockTexIndex, float minSize, float maxSize, Vector3 _startLinVelMin, Vector3 _startLinVelMax,
            Vector3 _startAngVelMin, Vector3 _startAngVelMax, short blockID) 
            : base(_pos, scene, null, 1, null, -1, blockID, null)
        {
            // The initial box is one block edge wide on each axis and ignores Scale.
            boundingBox = new BoundingBox(_pos, _pos + new Vector3(1, 1, 1) * (float)GameConstants.BlockSize);
            this.blocksPerSecond = blocksPerSecond;
            this.maxBlockCount = maxBlockCount;
            scene.RegisterEntityWithId(id, this);
            blocksToDispense = new FreeBlockEntity[maxBlockCount];
            for (int i = 0; i < maxBlockCount; i++)
            {
                // Each vector gets its own random factor per block, so velocities vary across the
                // pool; the linear one is later split into speed and direction.
                Vector3 linVel = Entity.Interpolate(_startLinVelMin, _startLinVelMax, QUARAREN.Helper.GetRandomSingle(0, 1));
                Vector3 angVel = Entity.Interpolate(_startAngVelMin, _startAngVelMax, QUARAREN.Helper.GetRandomSingle(0, 1));
                blocksToDispense[i] = new FreeBlockEntity(Center, scene, QUARAREN.Helper.GetRandomSingle(minSize, maxSize),
                    false, blockTexIndex, false, false, false, linVel.Length(), Vector3.Normalize(linVel), angVel, null, false, false);
            }
            this.startImmediate = startImmediate;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            IsDispensing = startImmediate;
        }

        public override void DisposeEntity()
        {
            IsDispensing = false;
            base.DisposeEntity();
        }

        /// <summary>
        /// Returns the whole pool, including blocks not yet dispensed.
        /// </summary>
        public override Entity[] GetChildrenEntitiesNoAdd()
        {
            return blocksToDispense;
        }

        public override void UpdateState(float deltaSec)
        {
            if (IsDispensing)
            {
                // A fractional rate is spread out by chance: at 30 blocks per second and a 1/60 s
                // frame, newCount is 0.5, so there is no whole block but a 50% chance of one,
                // which averages 30 per second.
                float newCount = blocksPerSecond * deltaSec;
                float decimalPart = newCount % 1;
                int wholePart = (int)(newCount - decimalPart);
                if (QUARAREN.Helper.Random.NextDouble() < decimalPart)
                {
                    wholePart++;
                }
                // The loop stops early once the pool is used up, and dispenseIndex is not reset
                // here, so a spent dispenser adds nothing more.
                for (int i = 0; i < wholePart; i++)
                {
                    // Dispense
                    if (dispenseIndex < maxBlockCount)
                    {
                        scene.AddEntity(blocksToDispense[dispenseIndex], false);
                        dispenseIndex++;
                    }
                    else
                    {
                        // No more blocks
                        break;
                    }
                }
            }
            base.UpdateState(deltaSec);
        }

        public void SetDispenseEnabled(bool dispense)
        {
            IsDispensing = dispense;
        }

        /// <summary>
        /// The on/off flag is only stored when the dispenser did not start immediately, and the
        /// save and restore methods skip it under the same condition.
        /// </summary>
        protected override short GetBoolLogicStateCount()
        {
            return startImmediate ? (short) 0 : (short) 1;
        }

        protected override short GetShortLogicStateCount()
        {
            return 1;
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset,
            int shortOffset, int floatOffset)
        {
            if (!startImmediate)
            {
                boolStates[boolOffset] = IsDispensing;
            }
            shortStates[shortOffset] = dispenseIndex;
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2,
            int floatOffsetF1, int floatOffsetF2)
        {
            if (!startImmediate)
            {
                // Discrete state takes the first frame's value, and frame2Weight is not used for
                // it here.
                IsDispensing = boolStates[boolOffsetF1];
            }
            dispenseIndex = shortStates[shortOffsetF1];
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1,
                shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
    }
}
