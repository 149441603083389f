/*
 * Records per-entity state snapshots into a ring buffer of up to 6000 frames and replays them
 * backwards. Reset clears the buffer and supplies the entity array that frames index by UniqueID,
 * and must come before recording or reversing. UpdateStateRecording appends a frame once at least
 * 0.1 s has accumulated, storing scene time, entity IDs and their bool, short and float states in
 * fixed-size per-frame slots. TimeReverse drops frames newer than a target time and uses
 * ReverseFrameStep to apply states and, for logic state, add or remove entities through caller
 * delegates.
 */
using System;
using System.Diagnostics;
using ProjectFluid;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    public class TimeMachine
    {
        /// <summary>
        /// Selects which set of states entities save and restore; only LogicState makes
        /// ReverseFrameStep add or remove entities.
        /// </summary>
        public enum StateType { LogicState = 0, PhysicsState = 1 };

        public const short MaxBoolStates_PerLogicFrame = 700;
        public const short MaxShortStates_PerLogicFrame = 1400;
        public const short MaxFloatStates_PerLogicFrame = 1600;
        public const short MaxBoolStates_PerPhysicsFrame = 600;
        public const short MaxFloatStates_PerPhysicsFrame = 3000;
        /// <summary>
        /// Bounds UniqueIDs. The per-entity offset tables and output buffers have this length, and
        /// each frame's ID row has one extra cell for the count.
        /// </summary>
        public const short MaxEntityCreations = 3000;
        /// <summary>
        /// MaxFrameCount equals MaxRecordDuration times MaxFramesPerSecond (600 × 10). Frames are
        /// at least MinFrameDur = 0.1 s of accumulated time apart, so a full buffer spans at least
        /// 600 s.
        /// </summary>
        public const int MaxRecordDuration = 600;
        private const int MaxFramesPerSecond = 10;
        private const int MaxFrameCount = 6000;
        private const float MinFrameDur = 0.1f;
        private readonly StateType stateType;
        public readonly short maxBoolStatesPerFrame;
        public readonly short maxShortStatesPerFrame;
        public readonly short maxFloatStatesPerFrame;
        /// <summary>
        /// For each frame, cell 0 holds the entity count and cells 1..count hold UniqueIDs in
        /// recording order. That is also the order of their states in the frame's slots.
        /// </summary>
        private short[,] entitiesInStateFrames;
        private float[] frameTimes;
        /// <summary>
        /// Flat state arrays split into MaxFrameCount slots; frame f's bool states start at
        /// maxBoolStatesPerFrame * f, and likewise for shorts and floats.
        /// </summary>
        private readonly bool[] boolStates;
        private readonly short[] shortStates;
        private readonly float[] floatStates;
        public int FrameCount { get; private set; }
        /// <summary>
        /// firstFrameIndex is the oldest and lastFrameIndex the newest frame in the ring, with
        /// FrameCount frames between them, wrapping past the end.
        /// </summary>
        private int firstFrameIndex;
        private int lastFrameIndex;
        private float currentFrameLength;
        private readonly short[] boolFrameStateBufferOffsets; // entity unique id to start index of bool states in current frame
        private readonly short[] shortFrameStateBufferOffsets; // entity unique id to start index of short states in current frame
        private readonly short[] floatFrameStateBufferOffsets; // entity unique id to start index of float states in current frame

        private Entity[] sceneEntities;
        private readonly Logger logger;
        private readonly Entity[] missEntOutBuff;
        private readonly Entity[] redEntOutBuff;
        private readonly Entity[] frameEntsBuff;

        public TimeMachine(StateType stateType, short maxBoolsPerFrame, short maxShortsPerFrame, short maxFloatsPerFrame, Logger logger)
        {
            this.stateType = stateType;
            this.entitiesInStateFrames = new short[MaxFrameCount, MaxEntityCreations + 1];
            this.frameTimes = new float[MaxFrameCount];
            this.maxBoolStatesPerFrame = maxBoolsPerFrame;
            this.maxShortStatesPerFrame = maxShortsPerFrame;
            this.maxFloatStatesPerFrame = maxFloatsPerFrame;
            this.boolStates = new bool[maxBoolsPerFrame * MaxFrameCount];
            this.shortStates = new short[maxShortsPerFrame * MaxFrameCount];
            this.floatStates = new float[maxFloatsPerFrame * MaxFrameCount];
            this.boolFrameStateBufferOffsets = new short[MaxEntityCreations];
            this.shortFrameStateBufferOffsets = new short[MaxEntityCreations];
            this.floatFrameStateBufferOffsets = new short[MaxEntityCreations];
            this.entitiesInStateFrames = new short[MaxFrameCount, MaxEntityCreations + 1];
            this.frameTimes = new float[MaxFrameCount];
            this.logger = logger;
            missEntOutBuff = new Entity[MaxEntityCreations];
            redEntOutBuff = new Entity[MaxEntityCreations];
            frameEntsBuff = new Entity[MaxEntityCreations];
            // The logged figure covers only the three state arrays, counts a bool as one byte and
            // is integer-divided to whole MB. With 700, 1400 and 1600 per frame it is (4,200,000 +
            // 16,800,000 + 38,400,000) / 1,048,576 = 56.
            int totalStateMemory = this.boolStates.Length + this.shortStates.Length * sizeof(short) + this.floatStates.Length * sizeof(float);
            logger.LogInformation(
                "Allocated memory for TimeMachine: " + totalStateMemory / (1024 * 1024) + "mB");
        }

        /// <summary>
        /// Empties the ring without clearing arrays. lastFrameIndex starts at MaxFrameCount - 1 so
        /// the first frame wraps to index 0, and currentFrameLength starts at MinFrameDur so the
        /// next UpdateStateRecording records at once. The array must be indexable by every UniqueID
        /// later recorded.
        /// </summary>
        public void Reset(Entity[] sceneEntities)
        {
            FrameCount = 0;
            lastFrameIndex = MaxFrameCount - 1;
            currentFrameLength = MinFrameDur;
            this.sceneEntities = sceneEntities;
        }

        public void UpdateStateRecording(float deltaSecs, float sceneTime, Entity[] stateEntities, int stateEntityCount)
        {
            try {
            currentFrameLength += deltaSecs;

            // At most one frame is taken per call, and time beyond 0.1 s is dropped by resetting
            // to 0, so a delta of 0.25 s still yields one frame.
            if (currentFrameLength >= MinFrameDur)
            {
                currentFrameLength = 0.0f;

                // rotate frame indices
                lastFrameIndex = lastFrameIndex + 1 < MaxFrameCount ? lastFrameIndex + 1 : 0;
                // The first frame makes the new index the oldest. Once 6000 frames exist, the new
                // frame has overwritten the oldest, so firstFrameIndex moves one ahead: first 0,
                // last 5999 gives last 0, first 1.
                if (FrameCount == 0)
                    firstFrameIndex = lastFrameIndex;
                if (FrameCount != MaxFrameCount)
                    ++FrameCount;
                else
                {
                    // rotate first frame index if frame buffer is full
                    Debug.Assert(firstFrameIndex == lastFrameIndex);
                    firstFrameIndex = lastFrameIndex + 1 < MaxFrameCount ? lastFrameIndex + 1 : 0;
                }

                // write current points into frame
                frameTimes[lastFrameIndex] = sceneTime;
                entitiesInStateFrames[lastFrameIndex, 0] = (short)stateEntityCount;
                int boolStatesOffset = maxBoolStatesPerFrame * lastFrameIndex;
                int shortStatesOffset = maxShortStatesPerFrame * lastFrameIndex;
                int floatStatesOffset = maxFloatStatesPerFrame * lastFrameIndex;
                short boolOffsetCounter = 0;
                short shortOffsetCounter = 0;
                short floatOffsetCounter = 0;

                for (short i = 0; i < stateEntityCount; ++i)
                {
                    Entity stateEntity = stateEntities[i];
                    // Each entity writes its states at the running positions, then the counters
                    // advance by its counts, the same counts ReverseFrameStep uses to find them
                    // again.
                    stateEntity.SaveState(stateType, boolStates, shortStates, floatStates, boolStatesOffset + boolOffsetCounter, shortStatesOffset + shortOffsetCounter, floatStatesOffset + floatOffsetCounter);
                    entitiesInStateFrames[lastFrameIndex, i + 1] = stateEntity.UniqueID;
                    boolOffsetCounter += stateEntity.GetBoolStateCount(stateType);
                    shortOffsetCounter += stateEntity.GetShortStateCount(stateType);
                    floatOffsetCounter += stateEntity.GetFloatStateCount(stateType);

                    // If any running count passes the slot size, the error is logged,
                    // GameManager.TimepadEnabled is set false, and the method returns without
                    // recording the remaining entities.
                    if (boolOffsetCounter > maxBoolStatesPerFrame) {
                        logger.LogError(this.ToString(), "UpdateStateRecording(2)", "To many bool-" + stateType + "s this frame");
                        GameManager.TimepadEnabled = false;
                        logger.LogInformation("Timepad disabled");
                        return;
                    }
                    else if (shortOffsetCounter > maxShortStatesPerFrame) {
                        logger.LogError(this.ToString(), "UpdateStateRecording(2)", "To many short-" + stateType + "s this frame");
                        GameManager.TimepadEnabled = false;
                        logger.LogInformation("Timepad disabled");
                        return;
                    }
                    else if (floatOffsetCounter > maxFloatStatesPerFrame) {
                        logger.LogError(this.ToString(), "UpdateStateRecording(2)", "To many float-" + stateType + "s this frame");

                        GameManager.TimepadEnabled = false;
                        logger.LogInformation("Timepad disabled");
                        return;
                    }
                }
            }
             }
             catch (System.Exception e) {
                 logger.LogException(this.ToString(), "UpdateStateRecording(2)", e);
             }
        }

        /// <summary>
        /// Moves recorded state back toward currentTime. It needs at least two frames and never
        /// goes earlier than the oldest frame's time. While the predecessor of the newest frame is
        /// still later than the target, that predecessor is applied at weight 0 and the newest
        /// frame is popped, keeping at least two. The newest remaining frame is then blended with
        /// its predecessor and stays in the buffer.
        /// </summary>
        public void TimeReverse(float currentTime, AddEntitiesReversingDelegate addEntsPtr, RemoveEntitiesReversingDelegate remEntsPtr, GetEntitiesSetDelegate getEntsPtr)
        {
            try {
            if (FrameCount > 1)
            {
                if (currentTime < frameTimes[firstFrameIndex])
                    currentTime = frameTimes[firstFrameIndex];

                float first;
                int frame1Index = lastFrameIndex - 1 >= 0 ? lastFrameIndex - 1 : MaxFrameCount - 1;
                while ((first = frameTimes[frame1Index]) > currentTime && FrameCount > 2)
                {
                    ReverseFrameStep(frame1Index, frame1Index, 0.0f, addEntsPtr, remEntsPtr, getEntsPtr);
                    lastFrameIndex = lastFrameIndex - 1 >= 0 ? lastFrameIndex - 1 : MaxFrameCount - 1;
                    frame1Index = lastFrameIndex - 1 >= 0 ? lastFrameIndex - 1 : MaxFrameCount - 1;
                    --FrameCount;
                }

                // Calculate lerps between frames, for smoother motion.
                float second = frameTimes[lastFrameIndex];
                int frame2Index;
                float frame2Weight;
                // At or after the newest time, the newest frame is used with weight 0. At or
                // before the predecessor, the predecessor becomes the first source with weight 0.
                // Otherwise the weight is the target's fraction of the gap: first 4.0, second 4.2,
                // currentTime 4.05 gives 0.05 / 0.2 = 0.25.
                if (second <= currentTime)
                {
                    frame2Index = lastFrameIndex;
                    frame2Weight = 0.0f;
                }
                else if (first >= currentTime)
                {
                    frame2Index = frame1Index;
                    frame2Weight = 0.0f;
                }
                else
                {
                    frame2Index = lastFrameIndex - 1 >= 0 ? lastFrameIndex - 1 : MaxFrameCount - 1;
                    Debug.Assert(second != first);
                    frame2Weight = (float)(currentTime - first) / (float)(second - first);
                }

                // set interpolated frame states (always one step back)
                ReverseFrameStep(frame2Index, lastFrameIndex, frame2Weight, addEntsPtr, remEntsPtr, getEntsPtr);
            }
             }
             catch (Exception e) {
                 logger.LogException(this.ToString(), "TimeReverse(1)", e);
             }
        }

        /// <summary>
        /// The first frame decides which entities take part and where their states lie in its slot.
        /// The second frame supplies its slot and ID order. Only entities present in both get
        /// SetState with the weight and absolute offsets into both slots. Offsets are rebuilt from
        /// each entity's current Get*StateCount, so those counts must equal the ones used when
        /// saving.
        /// </summary>
        private void ReverseFrameStep(int frame1IndexTMP, int frame2IndexTMP, float frame2WeightTMP, AddEntitiesReversingDelegate addEntsPtr, RemoveEntitiesReversingDelegate remEntsPtr, GetEntitiesSetDelegate getEntsPtr)
        {
            short missingEntsCount = 0;
            short redundantEntsCount = 0;
            Entity[] missingEntsOut = missEntOutBuff;
            Entity[] redundantEntsOut = redEntOutBuff;
            int frameEntsBuffCount = 0;
            var oldSceneEnts = getEntsPtr();
            // set start points for all entities (frame states are sequentially stored in their respective buffers)
            short frame1EntityCount = entitiesInStateFrames[frame1IndexTMP, 0];
            short frame2EntityCount = entitiesInStateFrames[frame2IndexTMP, 0];
            // Only the bool table is reset. A -1 there marks IDs absent from the first frame, and
            // the short and float tables are read only for IDs that pass this test.
            for (int i = 0; i < boolFrameStateBufferOffsets.Length; ++i)
                boolFrameStateBufferOffsets[i] = -1;
            short boolStateOffsetCounter = 0;
            short shortStateOffsetCounter = 0;
            short floatStateOffsetCounter = 0;
            for (short i = 0; i < frame1EntityCount; ++i)
            {
                short frame2EntUId = entitiesInStateFrames[frame1IndexTMP, i + 1];
                var frame2Entity = sceneEntities[frame2EntUId];
                boolFrameStateBufferOffsets[frame2EntUId] = boolStateOffsetCounter;
                shortFrameStateBufferOffsets[frame2EntUId] = shortStateOffsetCounter;
                floatFrameStateBufferOffsets[frame2EntUId] = floatStateOffsetCounter;
                // take only the states from first frame entities into account
                boolStateOffsetCounter += frame2Entity.GetBoolStateCount(stateType);
                shortStateOffsetCounter += frame2Entity.GetShortStateCount(stateType);
                floatStateOffsetCounter += frame2Entity.GetFloatStateCount(stateType);
            }

            int boolStatesOffset = maxBoolStatesPerFrame * frame2IndexTMP;
            int shortStatesOffset = maxShortStatesPerFrame * frame2IndexTMP;
            int floatStatesOffset = maxFloatStatesPerFrame * frame2IndexTMP;
            for (int i = 0; i < frame2EntityCount; ++i)
            {
                short frame2EntUId = entitiesInStateFrames[frame2IndexTMP, i + 1];
                var frame2Entity = sceneEntities[frame2EntUId];
                if (boolFrameStateBufferOffsets[frame2EntUId] != -1)
                {
                    // Kept entities are collected in frameEntsBuff, and those missing from the
                    // caller's current set are queued for adding.
                    bool containsFirstInSecond = oldSceneEnts.Contains(frame2Entity);
                    frameEntsBuff[frameEntsBuffCount] = frame2Entity;
                    frameEntsBuffCount++;
                    if (!containsFirstInSecond)
                    {
                        missingEntsOut[missingEntsCount] = frame2Entity;
                        missingEntsCount++;
                    }
                    frame2Entity.SetState(stateType, frame2WeightTMP, boolStates, shortStates, floatStates, maxBoolStatesPerFrame * frame1IndexTMP + boolFrameStateBufferOffsets[frame2EntUId], boolStatesOffset,
                                    maxShortStatesPerFrame * frame1IndexTMP + shortFrameStateBufferOffsets[frame2EntUId], shortStatesOffset,
                                    maxFloatStatesPerFrame * frame1IndexTMP + floatFrameStateBufferOffsets[frame2EntUId], floatStatesOffset);
                }
                // Offsets advance even for skipped entities, so later entities in the second frame
                // still line up with their states.
                boolStatesOffset += frame2Entity.GetBoolStateCount(stateType);
                shortStatesOffset += frame2Entity.GetShortStateCount(stateType);
                floatStatesOffset += frame2Entity.GetFloatStateCount(stateType);
            }
            // For logic state, every current entity not among the kept ones is queued for removal,
            // giving the delegates what is needed to match the entities common to both frames.
            // Physics state changes no membership and is not checked for null delegates.
            if (stateType == StateType.LogicState)
            {
                Debug.Assert(addEntsPtr != null && remEntsPtr != null);
                foreach (Entity first in oldSceneEnts)
                {
                    bool containsSecondInFirst = false;
                    for (int i = 0; i < frameEntsBuffCount; ++i)
                        if (frameEntsBuff[i] == first)
                        {
                            containsSecondInFirst = true;
                            break;
                        }
                    if (containsSecondInFirst == false)
                    {
                        redundantEntsOut[redundantEntsCount] = first;
                        redundantEntsCount++;
                    }
                }
                // Both buffers are shared and overwritten on the next step; only the first count
                // entries are meaningful.
                addEntsPtr(missingEntsOut, missingEntsCount);
                remEntsPtr(redundantEntsOut, redundantEntsCount);
            }
        }

        #region Delegates
        /// <summary>
        /// Callbacks through which the caller supplies the current entity set and applies additions
        /// and removals.
        /// </summary>
        public delegate void AddEntitiesReversingDelegate(Entity[] entsToAddBuf, short entsToAddCount);
        public delegate HashSet<Entity> GetEntitiesSetDelegate();
        public delegate void RemoveEntitiesReversingDelegate(Entity[] entsToRemBuf, short entsToRemCount);
        #endregion
    }//class close 
}//namespace close
