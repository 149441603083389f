/*
 * A static, non-colliding, block-sized waypoint on a numbered path of magic movement. Every
 * hangout of one path is registered under the same scene id, and InitializeEntity links each to
 * its nearest lower- and higher-index neighbour, gathers the build blocks and magic markers
 * sharing BuildBlockID sorted by their index, and computes MoveNextTime. Magic entities register
 * to get a queue slot position near the hangout, and workers poll unused build blocks, markers or
 * pooled special-action blocks one at a time, each poll marking the item so it is not returned
 * again. The special-action pool exists only for SpawnBuildBlocks and is exposed as the child
 * entities.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectFluid.Util;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class MagicHangoutEntity : OrientedEntity
    {
        /// <summary>
        /// Exact accepts only the given index; Next and Last fall back to the nearest index above
        /// or below it.
        /// </summary>
        public enum HangoutFindMode
        {
            Last, Next, Exact
        }

        public enum MagicSpecialAction
        {
            None, DropBuildBlocks, SpawnBuildBlocks, KillBuildBlocks
        }
        public readonly MagicSpecialAction SpecialAction;
        protected BoundingBox boundingBox;

        public readonly float TriggerTransitionTime;

        public readonly Direction Direction;
        public readonly int Index;
        public readonly int Path;
        public readonly bool AutoDirection;

        public MagicHangoutEntity LastHangout { get; private set; }
        public MagicHangoutEntity NextHangout { get; private set; }

        MagicMoveMode _moveNextMode;
        public enum MagicMoveMode
        {
            FixedTime, FixedSpeed
        }
        /// <summary>
        /// Read according to _moveNextMode: a duration in FixedTime mode, a speed in FixedSpeed
        /// mode.
        /// </summary>
        readonly float _moveNextTimeSpeed;
        public readonly float MoveNextSmoothness;
        public float MoveNextTime { get; private set; }
        public readonly float MaxBuildBlockSpeed;

        public readonly float Duration;
        public readonly bool NoAutoMove;
        public readonly string BuildBlockID;

        /// <summary>
        /// Spacing between queued magics, multiplied by their slot number in
        /// GetMagicPositionRegisterMagic.
        /// </summary>
        readonly float distanceBetweenMagics;
        LinkedList<MagicBuildBlockEntity> allBuildBlocks = null;
        LinkedList<MarkerEntity> allMarkers = null;

        /// <summary>
        /// Created only for SpawnBuildBlocks and left null otherwise, so the special-action poll
        /// methods then find nothing.
        /// </summary>
        readonly LinkedList<MagicBuildBlockEntity> allSpecialActionBuilds = null;
        readonly Entity[] specialActionBuilds = null;

        /// <summary>
        /// Maps each registered magic to its queue slot; slot numbers are unique among current
        /// entries.
        /// </summary>
        Dictionary<IMagicEntity, int> registeredMagics = new Dictionary<IMagicEntity, int>();

        protected override bool _isCollidableBodyParent
        {
            get { return false; }
        }
        protected override EntityType _type
        {
            get { return EntityType.None; }
        }
        protected override bool _needUpdate
        {
            get { return false; }
        }
        protected override bool _isStatic
        {
            get { return true; }
        }
        protected override bool _causesCollisions
        {
            get { return false; }
        }

        public override Vector3 Position
        {
            get { return _pos; }
            protected set { _pos = value; }
        }
        public override Vector3 Center
        {
            // Offset by half a unit on each axis from the stored corner position.
            get { return _pos + new Vector3(0.5f, 0.5f, 0.5f); }
        }
        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public MagicHangoutEntity(Vector3 Position, FluidScene scene, int _Index, Direction _Direction, bool _AutoDirection, int _Path,
            float _Duration, bool _NoAutoMove, string _BuildBlockID,
            MagicSpecialAction _SpecialAction, int _SpecialActionTextureIndex, int specialActionBuildNumber,
            float distanceBetweenMagics,
            MagicMoveMode _MoveNextMode, float _MoveNextTimeSpeed, float _MoveNextSmoothness, float _MaxBuildBlockSpeed)
            : base(Position, scene)
        {

            // Spans one block from the stored position as its minimum corner.
            this.boundingBox = new BoundingBox(_pos, _pos + Vector3.One * GameConstants.BlockSize);

            this.Direction = _Direction;
            this.Duration = _Duration;
            this.BuildBlockID = _BuildBlockID;
            this.SpecialAction = _SpecialAction;

            this._moveNextMode = _MoveNextMode;
            this._moveNextTimeSpeed = _MoveNextTimeSpeed;
            this.MoveNextSmoothness = _MoveNextSmoothness;

            this.MaxBuildBlockSpeed = _MaxBuildBlockSpeed;

            this.NoAutoMove = _NoAutoMove;
            this.distanceBetweenMagics = distanceBetweenMagics;

            // create special action build pool at the start
            if (SpecialAction == MagicSpecialAction.SpawnBuildBlocks)
            {
                // The pool size is fixed here; all pooled blocks start Dead with an empty id and
                // are moved when polled.
                specialActionBuilds = new MagicBuildBlockEntity[specialActionBuildNumber];
                allSpecialActionBuilds = new LinkedList<MagicBuildBlockEntity>();
                for (int i = 0; i < specialActionBuildNumber; i++)
                {
                    // add somewhere out of the way, they will be replaced if needed
                    MagicBuildBlockEntity bb = new MagicBuildBlockEntity(Center + new Vector3(0, -2, 0), scene,
                        "", _SpecialActionTextureIndex, 0, MagicBuildBlockEntity.MagicBuildBlockState.Dead, -1, false);

                    specialActionBuilds[i] = bb;
                    allSpecialActionBuilds.AddLast(bb);
                }
            }

            this.Path = _Path;
            this.Index = _Index;
            // All hangouts of one path share this id, so GetAllEntitiesWithId returns the whole
            // path for GetNextHangout.
            scene.RegisterEntityWithId(GetHangoutEntityId(_Path), this);
            this.AutoDirection = _AutoDirection;
        }

        /// <summary>
        /// Returns the pooled special-action blocks, or null when the action is not
        /// SpawnBuildBlocks.
        /// </summary>
        public override Entity[] GetChildrenEntities()
        {
            return specialActionBuilds;
        }

        static string GetHangoutEntityId(int path)
        {
            return "$$MagicHangout_" + path;
        }
        /// <summary>
        /// An exact index match returns at once in any mode. Otherwise Next keeps the smallest
        /// index above the given one, Last the largest below it, and Exact returns null. With
        /// indices 1, 4, 7 and index 5: Next gives 7, Last gives 4, Exact gives null. Entities
        /// under the id that are not hangouts are ignored.
        /// </summary>
        public static MagicHangoutEntity GetNextHangout(int path, int index, HangoutFindMode findeMode, FluidScene scene)
        {
            string plamagicHangout = GetHangoutEntityId(path);
            var allNextHangouts = scene.GetAllEntitiesWithId(plamagicHangout);
            if (allNextHangouts == null)
            {
                return null;
            }
            else
            {
                MagicHangoutEntity nextWithExactIndex = null;
                foreach (var entity in allNextHangouts)
                {
                    MagicHangoutEntity magHangout = entity as MagicHangoutEntity;
                    if (magHangout != null)
                    {
                        if (magHangout.Index == index)
                        {
                            return magHangout;
                        }
                        else if (findeMode != HangoutFindMode.Exact)
                        {
                            if (findeMode == HangoutFindMode.Next)
                            {
                                if (magHangout.Index > index && (nextWithExactIndex == null || magHangout.Index < nextWithExactIndex.Index))
                                {
                                    nextWithExactIndex = magHangout;
                                }
                            }
                            else // find last
                            {
                                if (magHangout.Index < index && (nextWithExactIndex == null || magHangout.Index > nextWithExactIndex.Index))
                                {
                                    nextWithExactIndex = magHangout;
                                }
                            }
                        }

                    }
                }
                return nextWithExactIndex;
            }
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // An empty BuildBlockID, or one with no registered entities, leaves both lists null,
            // so the build and marker poll methods return nothing.
            if (BuildBlockID != "")
            {
                HashSet<Entity> entities;
                if (scene.TryGetAllEntitiesWithId(BuildBlockID, out entities))
                {
                    List<MarkerEntity> markerLst = new List<MarkerEntity>();
                    List<MagicBuildBlockEntity> buildBlockLst = new List<MagicBuildBlockEntity>();
                    foreach (var ent in entities)
                    {
                        MarkerEntity mark;
                        MagicBuildBlockEntity buildBlock;

                        // Markers count only when IsMagicMarker is set; entities that are neither
                        // markers nor build blocks are skipped.
                        if ((mark = ent as MarkerEntity) != null && mark.IsMagicMarker)
                        {
                            markerLst.Add(mark);
                        }
                        else if ((buildBlock = ent as MagicBuildBlockEntity) != null)
                        {
                            buildBlockLst.Add(buildBlock);
                        }
                    }

                    // Sorting by index makes the polls below hand items out in index order.
                    markerLst.Sort((MarkerEntity x, MarkerEntity y) => x.MarkerIndex.CompareTo(y.MarkerIndex));
                    buildBlockLst.Sort((MagicBuildBlockEntity x, MagicBuildBlockEntity y) => x.BuildBlockIndex.CompareTo(y.BuildBlockIndex));

                    allMarkers = new LinkedList<MarkerEntity>(markerLst);
                    allBuildBlocks = new LinkedList<MagicBuildBlockEntity>(buildBlockLst);
                }
                else
                {
                    allMarkers = null;
                    allBuildBlocks = null;
                }
            }
            else
            {
                allMarkers = null;
                allBuildBlocks = null;
            }


            // Searching Index - 1 in Last mode yields the hangout with the largest index below
            // this one, e.g. 3 when the path holds 1, 3 and 5 and this is 5; the Next search
            // mirrors it. A hangout sharing this index is never linked.
            if (LastHangout == null)
            {
                MagicHangoutEntity lt = GetNextHangout(Path, Index - 1, HangoutFindMode.Last, scene);
                if (lt != null)
                {
                    LastHangout = lt;
                }
            }
            if (NextHangout == null)
            {
                MagicHangoutEntity nt = GetNextHangout(Path, Index + 1, HangoutFindMode.Next, scene);
                if (nt != null)
                {
                    NextHangout = nt;
                }
            }

            // FixedSpeed turns distance into time: 6 units apart at speed 2 gives 3 seconds.
            // Without a next hangout the raw value is used as the time.
            if (_moveNextMode == MagicMoveMode.FixedSpeed && NextHangout != null)
            {
                float dis = Vector3.Distance(NextHangout.Position, Position);
                MoveNextTime = dis / _moveNextTimeSpeed;
            }
            else
            {
                MoveNextTime = _moveNextTimeSpeed;
            }
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return null;
        }

        /// <summary>
        /// With AutoDirection and a next hangout it points toward that hangout; otherwise it uses
        /// the configured Direction.
        /// </summary>
        public Vector3 GetDirectionVectorForward()
        {
            if (AutoDirection && NextHangout != null)
            {
                Vector3 dir = NextHangout.Position - Position;
                dir.Normalize();
                return dir;
            }
            else
            {
                return GeoUtils.DirectionVector(Direction);
            }
        }
        public Vector3 GetDirectionVectorBackward()
        {
            if (AutoDirection && LastHangout != null)
            {
                Vector3 dir = Position - LastHangout.Position;
                dir.Normalize();
                return dir;
            }
            else
            {
                return -GeoUtils.DirectionVector(Direction);
            }
        }

        /// <summary>
        /// A new magic gets the lowest slot not in use: with slots 0 and 2 taken it gets 1. A known
        /// magic keeps its slot. The position starts at Center for slot 0 and steps back against
        /// the backward direction, toward the previous hangout, by distanceBetweenMagics per slot.
        /// </summary>
        public Vector3 GetMagicPositionRegisterMagic(IMagicEntity magic)
        {
            int regId;
            if (!registeredMagics.TryGetValue(magic, out regId))
            {
                regId = 0;
                if (registeredMagics.Count > 0)
                {
                    var lst = new List<int>(registeredMagics.Values);
                    while (lst.Contains(regId))
                    {
                        regId++;
                    }
                }
                registeredMagics.Add(magic, regId);
            }

            return Center - Vector3.Normalize(GetDirectionVectorBackward()) * distanceBetweenMagics * regId;
        }

        /// <summary>
        /// The freed slot becomes available to the next magic that registers.
        /// </summary>
        public void UnregisterMagic(IMagicEntity magic)
        {
            registeredMagics.Remove(magic);
        }

        /// ////////////////////////////////////////////
        /// magic build handling
        /// //////////////////////////////////////////

        public bool HasNextBuildBlock()
        {
            // Uses the same test as PollNextBuildBlock, so a true result means the poll will
            // return a block.
            if (allBuildBlocks != null)
            {
                foreach (var bb in allBuildBlocks)
                {
                    if (bb.CurrentState == MagicBuildBlockEntity.MagicBuildBlockState.StaticSingle && !bb.WasPickedUpByMagic)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public MagicBuildBlockEntity PollNextBuildBlock(WorkerMagicEntity poller, MagicBuildBlockEntity.MagicBuildBlockState initialState)
        {
            if (allBuildBlocks != null)
            {
                foreach (var bb in allBuildBlocks)
                {
                    if (bb.CurrentState == MagicBuildBlockEntity.MagicBuildBlockState.StaticSingle && !bb.WasPickedUpByMagic)
                    {
                        // Marked as picked up before its state changes, so later polls and
                        // HasNextBuildBlock skip it.
                        bb.OnPickedUpByMagic();
                        bb.SetStateByMagic(initialState, poller);
                        return bb;
                    }
                }
            }
            return null;
        }

        public bool HasNextBuildMarker()
        {
            if (allMarkers != null)
            {
                foreach (var bm in allMarkers)
                {
                    if (!bm.WasUsedByMagic)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public MarkerEntity PollNextBuildMarker()
        {
            if (allMarkers != null)
            {
                foreach (var bm in allMarkers)
                {
                    if (!bm.WasUsedByMagic)
                    {
                        // Marked used so each marker is handed out once, in index order.
                        bm.OnUsedByMagic();
                        return bm;
                    }
                }
            }
            return null;
        }

        public bool HasNextSpecialActionBuildBlock()
        {
            if (allSpecialActionBuilds != null)
            {
                foreach (var bb in allSpecialActionBuilds)
                {
                    // A pooled block is available only while Dead, not picked up and not deadly
                    // touched.
                    if (bb.CurrentState == MagicBuildBlockEntity.MagicBuildBlockState.Dead && !bb.WasPickedUpByMagic && !bb.DeadlyTouched)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public MagicBuildBlockEntity PollNextSpecialActionBuildBlock(WorkerMagicEntity poller, MagicBuildBlockEntity.MagicBuildBlockState initialState)
        {
            if (allSpecialActionBuilds != null)
            {
                foreach (var bb in allSpecialActionBuilds)
                {
                    if (bb.CurrentState == MagicBuildBlockEntity.MagicBuildBlockState.Dead && !bb.WasPickedUpByMagic && !bb.DeadlyTouched)
                    {
                        bb.OnPickedUpByMagic();
                        // Moved to the same spot below the center used when the pool was built,
                        // with the new state, before the poller takes it over.
                        bb.SetBodyCenterCheckReAdd(Center + new Vector3(0, -2, 0), initialState);
                        bb.SetStateByMagic(initialState, poller);
                        return bb;
                    }
                }
            }
            return null;
        }
    }
}
