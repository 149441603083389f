/*
 * Keeps scene entities in an octree of integer-bounded cells so that frustum culling, radius
 * queries and movement tracking only visit nearby cells. Each node is either a leaf holding an
 * entity list or an inner node with eight children. A leaf splits when it holds more than four
 * entries, and an inner node collapses back into a leaf when CheckChildrenMaybeMerge finds fewer
 * than two entries below it. An entity that straddles cell borders is listed in every leaf it
 * overlaps, and the entity keeps its own record of those leaves through AddContainingOctree and
 * RemoveContainingOctree. Only the root also keeps flat, lock-guarded lists of all added entities
 * and of those needing updates. Update walks the leaves and moves entities whose accumulated
 * movement passed a threshold into the leaves they now overlap.
 */
#region USING

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ProjectFluid
{
    #region OCTREE (and then there was none!)

    /// <summary>
    /// The root is the node built without a parent, and only it may be asked for the flat lists,
    /// the copy buffer or visibility results; Debug.Assert checks this.
    /// </summary>
    public class SceneOctree
    {
        #region Constants and Variables

        /// <summary>
        /// Merge threshold: an inner node collapses when its leaves hold fewer than 2 entries in
        /// total, and a straddling entity counts once per leaf it sits in.
        /// </summary>
        private const Int32 MinEntityCount = 2;
        /// <summary>
        /// Split threshold: a leaf with more than 4 entries, so 5 or more, splits. Entity lists
        /// start with twice this capacity.
        /// </summary>
        private const Int32 MaxEntityCount = 4;

        /// <summary>
        /// A node splits only if every edge is at least this long. A 4-wide node still splits into
        /// 2-wide children, which can then no longer split.
        /// </summary>
        private const Int32 MinOctreeEdgeLength = 4;

        /// <summary>
        /// Accumulated movement an entity must reach before Update rechecks its leaves. The squared
        /// form lets the check use LengthSquared: 0.25 squared is 0.0625, so a movement of (0.2,
        /// 0.2, 0), giving 0.08, triggers a check, while (0.2, 0.1, 0), giving 0.05, does not.
        /// </summary>
        public const Single EntityMovementForCheck = 0.25f;
        public const Single EntityMovementForCheckSq = EntityMovementForCheck * EntityMovementForCheck;

        /// <summary>
        /// Integer corners of this cell. They are halved with integer division when the node splits
        /// and converted once into BoundingBox for all float tests.
        /// </summary>
        protected Integer3 Min;
        protected Integer3 Max;

        /// <summary>
        /// Null only for the root and after DisposeOctree; FindLowestContainingParent climbs
        /// through it.
        /// </summary>
        private SceneOctree parent;
        public SceneOctree Parent { get { return parent; } }

        /// <summary>
        /// Entries of a leaf. The list is set to null when the node splits and recreated when it
        /// merges, so a non-null list marks a leaf; ContainsEntity, ContainingOctrees and ToString
        /// branch on that.
        /// </summary>
        private List<Entity> entities = new List<Entity>(MaxEntityCount * 2);
        /// <summary>
        /// Eight children once split, null for a leaf; most traversals test this field to tell
        /// leaves from inner nodes.
        /// </summary>
        private SceneOctree[] children = null;

        public readonly BoundingBox BoundingBox;

        /// <summary> All added entities. (never null when isRoot) </summary>
        private readonly List<Entity> addedEntities;

        /// <summary> Helper for looping over all entities needing an update. (never null when isRoot) </summary>
        private readonly List<Entity> entitiesToUpdate;

        /// <summary>
        /// Decides whether the add and remove methods also maintain addedEntities and
        /// entitiesToUpdate.
        /// </summary>
        private readonly Boolean isRoot;
        

        // optimization: stamp value for visUpdates to avoid checking entities multiple times
        protected UInt32 VisibleCullStamp = 1;

        #endregion

        #region Constructors

        /// <summary>
        /// The root's flat lists are created here and stay null in every child. enableBloom is
        /// handed to the children when a leaf splits, so the whole tree shares the setting.
        /// </summary>
        public SceneOctree(Integer3 min, Integer3 max, SceneOctree parent = null, Boolean _enableBloom = true)
        {
            this.enableBloom = _enableBloom;

            this.Min = min;
            this.Max = max;
            this.parent = parent;
            this.BoundingBox = new BoundingBox(min.ToVector3(), max.ToVector3());
            this.IsClosed = false;

            if (parent == null)
            {
                this.isRoot = true;
                this.addedEntities = new List<Entity>();
                this.entitiesToUpdate = new List<Entity>();
            }
            else
            {
                this.isRoot = false;
                this.addedEntities = null;
                this.entitiesToUpdate = null;
            }
        }

        #endregion

        #region AddedRemoved helpers

        /// <summary>
        /// Returns the live list itself, without taking its lock; GetAllEntitiesCopy is the locked
        /// alternative.
        /// </summary>
        public virtual List<Entity> AllAddedEntities
        {
            get
            {
                Debug.Assert(this.isRoot);
                return this.addedEntities;
            }
        }

        /// <summary>
        /// Copies the root list into a caller-owned buffer under the same lock that the add and
        /// remove methods take. Slots from entityCount onward keep whatever they held before.
        /// </summary>
        public void GetAllEntitiesCopy(Entity[] entityBuffer, out int entityCount)
        {
            Debug.Assert(this.isRoot);

            lock (this.addedEntities)
            {
                // The buffer is never grown: a 10-slot buffer with 12 entities throws before
                // anything is copied.
                if (entityBuffer.Length < this.addedEntities.Count) throw new InvalidOperationException("entityBuffer to small");

                for (int i = 0; i < this.addedEntities.Count; i++)
                {
                    Debug.Assert(this.addedEntities[i] != null, "No Entity in allEntities should be null");
                    entityBuffer[i] = this.addedEntities[i];
                }
                entityCount = this.addedEntities.Count;
            }
        }

        /// <summary>
        /// Returns the live list, unlocked. It holds entities whose NeedUpdate was set when they
        /// were added.
        /// </summary>
        public virtual List<Entity> GetAllEntitiesToUpdate()
        {
            Debug.Assert(this.isRoot);
            return this.entitiesToUpdate;
        }

        #endregion

        #region IEntityConstainer Members

        /// <summary>
        /// Counts leaf entries, not distinct entities: an entity overlapping three leaves adds 3.
        /// </summary>
        public virtual int AllEntityOccurances
        {
            get
            {
                if (this.children == null)
                {
                    return this.entities.Count;
                }
                else
                {
                    int result = 0;
                    foreach (SceneOctree oct in this.children)
                        result += oct.AllEntityOccurances;
                    return result;
                }
            }
        }

        #endregion

        #region Visibility calculations

        /// <summary>
        /// Starts the cull at the root. It bumps the root's stamp and walks the tree with the
        /// reused scratch frustum. Results are appended to visEnts, which is not cleared here.
        /// </summary>
        public virtual void GetAllVisibleEntities(List<Entity> visEnts, BoundingFrustum viewFrustum)
        {
            // create scratch frustum on first call
            if (this.scratchFrustum == null)
            {
                this.scratchFrustum = new PlaneCoherencyBoundingFrustum();
                Debug.Assert(isRoot);
            }
            this.scratchFrustum.Set(viewFrustum);

            // Each call gets a new stamp. An entity listed in several leaves is added only once,
            // because after the first add its Octree_TimeStampTemp equals this value. The stamp
            // starts at 1, so the first call uses 2.
            this.VisibleCullStamp++;
            this._CollectVisibleEntitiesWithPlaneMaskingAndTemporalCoherency(visEnts, this.scratchFrustum, this.VisibleCullStamp);
        }

        /// <summary>
        /// Plain frustum walk without plane masking. Disjoint nodes add nothing, and fully
        /// contained nodes hand over every entity below them untested. Intersected nodes recurse to
        /// the leaves, where each entity box is tested.
        /// </summary>
        private void _CollectVisibleEntities(List<Entity> visEnts, BoundingFrustum viewFrustum, UInt32 OctreeStamp)
        {
            ContainmentType ctpOctree = viewFrustum.Contains(this.BoundingBox);

            if (ctpOctree == ContainmentType.Disjoint)
            {
            }
            else if (ctpOctree == ContainmentType.Contains)
            {
                this._CollectVisibleEntities_Directly(visEnts, OctreeStamp);
            }
            else //Intersects:
            {
                if (this.children == null)
                    for (int i = 0; i < this.entities.Count; i++)
                    {
                        Entity ent = this.entities[i];
                        // Entities outside the frustum stay unstamped, so another leaf may test
                        // them again in the same pass.
                        if (ent.Octree_TimeStampTemp != OctreeStamp)
                        {
                            ContainmentType ctp = viewFrustum.Contains(ent.BoundingBox);

                            // Always Visible overrides visible-bool
                            if (ent.AlwaysVisible || ctp != ContainmentType.Disjoint)
                            {
                                visEnts.Add(ent);
                                ent.Octree_TimeStampTemp = OctreeStamp;
                            }
                        }
                    }
                else
                    for (Int32 i = 0; i < this.children.Length; i++)
                        this.children[i]._CollectVisibleEntities(visEnts, viewFrustum, OctreeStamp);
            }
        }

        /// <summary>
        /// Per-node hint passed into each frustum test of this node's box and overwritten with the
        /// value returned, so it carries over from one call to the next.
        /// </summary>
        int hintPlane = 0;

        /// <summary>
        /// Same walk as _CollectVisibleEntities, with plane bookkeeping added. The mask that the
        /// test of this node's box returns in deactivatedPlanesSave is passed as the masked planes
        /// for the children and for each entity test in a leaf. The root starts with mask 0.
        /// </summary>
        private void _CollectVisibleEntitiesWithPlaneMaskingAndTemporalCoherency(List<Entity> visEnts, PlaneCoherencyBoundingFrustum viewFrustum, UInt32 OctreeStamp, UInt32 maskedPlanes = 0)
        {
            UInt32 deactivatedPlanesSave;
            ContainmentType ctpOctree = viewFrustum.Contains(this.BoundingBox, maskedPlanes, out deactivatedPlanesSave, hintPlane, out hintPlane);

            if (ctpOctree == ContainmentType.Disjoint)
            {
            }
            else if (ctpOctree == ContainmentType.Contains)
            {
                this._CollectVisibleEntities_Directly(visEnts, OctreeStamp);
            }
            else //Intersects:
            {
                if (this.children == null)
                    for (int i = 0; i < this.entities.Count; i++)
                    {
                        Entity ent = this.entities[i];
                        if (ent.Octree_TimeStampTemp != OctreeStamp)
                        {
                            UInt32 DeactivatedPlanesSaveEntity;
                            // Each entity keeps its own hint plane, which is read and rewritten in
                            // place through the out argument.
                            ContainmentType ctp = viewFrustum.Contains(ent.BoundingBox, deactivatedPlanesSave, out DeactivatedPlanesSaveEntity, ent.Octree_TemporalCoherency_hintPlane, out ent.Octree_TemporalCoherency_hintPlane);


                            // Always Visible overrides visible-bool
                            if (ent.AlwaysVisible || ctp != ContainmentType.Disjoint)
                            {
                                visEnts.Add(ent);
                                ent.Octree_TimeStampTemp = OctreeStamp;
                            }
                        }
                    }
                else
                    for (Int32 i = 0; i < this.children.Length; i++)
                        this.children[i]._CollectVisibleEntitiesWithPlaneMaskingAndTemporalCoherency(visEnts, viewFrustum, OctreeStamp, deactivatedPlanesSave);
            }
        }

        /// <summary>
        /// Used once a node lies fully inside the frustum. It adds every unstamped entity of all
        /// leaves below, with no box test and no AlwaysVisible check.
        /// </summary>
        private void _CollectVisibleEntities_Directly(List<Entity> visEnts, UInt32 OctreeStamp)
        {
            if (this.children == null)
            {
                for (int i = 0; i < this.entities.Count; i++)
                {
                    Entity ent = this.entities[i];
                    if (ent.Octree_TimeStampTemp != OctreeStamp)
                    {
                        visEnts.Add(ent);
                        ent.Octree_TimeStampTemp = OctreeStamp;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.children.Length; i++)
                {
                    this.children[i]._CollectVisibleEntities_Directly(visEnts, OctreeStamp);
                }
            }
        }


        /// <summary>
        /// Zone-filtered cull. Nodes whose zone bits share nothing with zoneMask are skipped, and
        /// entities need a ZoneBits bit in zoneMask. With zoneMask 0 the node gate is off,
        /// intersected leaves add nothing, and fully contained nodes yield only AlwaysVisible
        /// entities.
        /// </summary>
        public virtual void GetAllVisibleEntities(List<Entity> visEnts, BoundingFrustum viewFrustum, UInt32 zoneMask)
        {
            // create scratch frustum on first call
            if (this.scratchFrustum == null)
            {
                this.scratchFrustum = new PlaneCoherencyBoundingFrustum();
                Debug.Assert(isRoot);
            }
            this.scratchFrustum.Set(viewFrustum);

            this.VisibleCullStamp++;
            this._CollectVisibleEntitiesWithPlaneMaskingAndTemporalCoherency(visEnts, this.scratchFrustum, this.VisibleCullStamp, zoneMask, 0);
        }

        private void _CollectVisibleEntities(List<Entity> visEnts, BoundingFrustum viewFrustum, UInt32 OctreeStamp, UInt32 zoneMask)
        {
            // The node gate applies only when a mask is given and the tree was built with
            // enableBloom. Each node checks only its own ZonesBloom, which starts at 0 and gains
            // bits only through AddZone. For example, mask 0b0100 against ZonesBloom 0b0011 skips
            // the whole subtree.
            if (zoneMask != 0)
            {
                if (this.enableBloom)
                {
                    if ((this.ZonesBloom & zoneMask) == 0)
                    {
                        return;
                    }
                }
            }

            ContainmentType ctpOctree = viewFrustum.Contains(this.BoundingBox);

            if (ctpOctree == ContainmentType.Disjoint)
            {
                return;
            }
            else if (ctpOctree == ContainmentType.Contains)
            {
                this._CollectVisibleEntities_Directly(visEnts, OctreeStamp, zoneMask);
            }
            else //Intersects:
            {
                if (this.children == null)
                {
                    for (int i = 0; i < this.entities.Count; i++)
                    {
                        Entity ent = this.entities[i];
                        if (ent.Octree_TimeStampTemp != OctreeStamp)
                        {
                            // Entities whose zone bits miss the mask stay unstamped, so another
                            // leaf may reconsider them. Zone-matching entities are stamped even
                            // when found outside the frustum, so each is tested once per pass.
                            // AlwaysVisible is only considered after the zone match.
                            if ((ent.ZoneBits & zoneMask) != 0)
                            {
                                ContainmentType ctp = viewFrustum.Contains(ent.BoundingBox);

                                // Always Visible overrides visible-bool
                                if (ent.AlwaysVisible || ctp != ContainmentType.Disjoint)
                                {
                                    visEnts.Add(ent);
                                }
                                ent.Octree_TimeStampTemp = OctreeStamp;
                            }
                        }
                    }
                }
                else
                {
                    for (Int32 i = 0; i < this.children.Length; i++)
                    {
                        this.children[i]._CollectVisibleEntities(visEnts, viewFrustum, OctreeStamp, zoneMask);
                    }
                }
            }
        }

        /// <summary>
        /// Zone-filtered form of the plane-mask walk, used by the public zone overload. The gate,
        /// mask passing and hint handling match the variants above.
        /// </summary>
        private void _CollectVisibleEntitiesWithPlaneMaskingAndTemporalCoherency(List<Entity> visEnts, PlaneCoherencyBoundingFrustum viewFrustum, UInt32 OctreeStamp, UInt32 zoneMask, UInt32 maskedPlanes = 0)
        {
            if (zoneMask != 0)
            {
                if (this.enableBloom)
                {
                    if ((this.ZonesBloom & zoneMask) == 0)
                    {
                        return;
                    }
                }
            }

            UInt32 deactivatedPlanesSave;
            ContainmentType ctpOctree = viewFrustum.Contains(this.BoundingBox, maskedPlanes, out deactivatedPlanesSave, hintPlane, out hintPlane);

            if (ctpOctree == ContainmentType.Disjoint)
            {
                return;
            }
            else if (ctpOctree == ContainmentType.Contains)
            {
                this._CollectVisibleEntities_Directly(visEnts, OctreeStamp, zoneMask);
            }
            else //Intersects:
            {
                if (this.children == null)
                {
                    for (int i = 0; i < this.entities.Count; i++)
                    {
                        Entity ent = this.entities[i];
                        if (ent.Octree_TimeStampTemp != OctreeStamp)
                        {
                            if ((ent.ZoneBits & zoneMask) != 0)
                            {
                                UInt32 DeactivatedPlanesSaveEntity;
                                ContainmentType ctp = viewFrustum.Contains(ent.BoundingBox, deactivatedPlanesSave, out DeactivatedPlanesSaveEntity, ent.Octree_TemporalCoherency_hintPlane, out ent.Octree_TemporalCoherency_hintPlane);

                                // Always Visible overrides visible-bool
                                if (ent.AlwaysVisible || ctp != ContainmentType.Disjoint)
                                {
                                    visEnts.Add(ent);
                                }
                                ent.Octree_TimeStampTemp = OctreeStamp;
                            }
                        }
                    }
                }
                else
                {
                    for (Int32 i = 0; i < this.children.Length; i++)
                    {
                        this.children[i]._CollectVisibleEntitiesWithPlaneMaskingAndTemporalCoherency(visEnts, viewFrustum, OctreeStamp, zoneMask, deactivatedPlanesSave);
                    }
                }
            }
        }

        /// <summary>
        /// In this bulk path AlwaysVisible bypasses the zone test, while in intersected leaves an
        /// entity must match the zone first. Every visited entity is stamped, whether it is added
        /// or not.
        /// </summary>
        private void _CollectVisibleEntities_Directly(List<Entity> visEnts, UInt32 OctreeStamp, UInt32 zoneMask)
        {
            if (this.children == null)// LeafNode
            {
                for (int i = 0; i < this.entities.Count; i++)
                {
                    Entity ent = this.entities[i];
                    if (ent.Octree_TimeStampTemp != OctreeStamp)
                    {
                        if (ent.AlwaysVisible || (ent.ZoneBits & zoneMask) != 0)
                        {
                            visEnts.Add(ent);
                        }
                        ent.Octree_TimeStampTemp = OctreeStamp;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.children.Length; i++)
                {
                    this.children[i]._CollectVisibleEntities_Directly(visEnts, OctreeStamp, zoneMask);
                }
            }
        }

        #endregion

        #region EntitiesInRadius

        /// <summary>
        /// Fills a caller array with distinct entities of type T whose centers lie within radius of
        /// pos and whose Type shares a bit with filter. It stops once the array is full, sets the
        /// unused tail to null and returns the count. With a 3-slot array and 5 matches, 3 are
        /// returned.
        /// </summary>
        public virtual int GetEntitiesInRadius<T>(T[] output, Vector3 pos, Single radius, EntityType filter = EntityType.All)
            where T : class
        {
            int used = 0;
            // The squared radius is used for center tests and the sphere for node box tests; the
            // recursion advances used in place.
            this._GetEntitiesInRadius(output, pos, radius, radius * radius, new BoundingSphere(pos, radius), filter, ref used);
            Debug.Assert(used <= output.Length);
            for (int i = used; i < output.Length; i++)
                output[i] = default(T);
            return used;
        }

        public List<Entity> GetEntitiesInRadius(Vector3 pos, Single radius, EntityType filter = EntityType.All)
        {
            List<Entity> ents = new List<Entity>();
            this.GetEntitiesInRadius(ents, pos, radius, filter);
            return ents;
        }

        /// <summary>
        /// Appends to the caller's list. Entities already in that list are not added again, because
        /// the recursion checks Contains against the whole list.
        /// </summary>
        public virtual void GetEntitiesInRadius(List<Entity> ents, Vector3 pos, Single radius, EntityType filter = EntityType.All)
        {
            this._GetEntitiesInRadius(ents, pos, radius, radius * radius, new BoundingSphere(pos, radius), filter);
        }

        /// <summary>
        /// Leaves test entity centers only, and inner nodes test each child box against the sphere
        /// before descending. The descent goes into _GetEntitiesInRadius rather than back into this
        /// method, so only the starting node uses this ordering.
        /// </summary>
        private void _GetEntitiesInRadius_Old(List<Entity> ents, Vector3 pos, Single radius, Single radiusSq, BoundingSphere area, EntityType filter)
        {
            if (this.children == null)
            {
                for (int i = 0; i < this.entities.Count; i++)
                {
                    Entity ent = this.entities[i];
                    if (Vector3.DistanceSquared(pos, ent.Center) <= radiusSq)
                    {
                        if ((ent.Type & filter) != 0 && ents.Contains(ent) == false)
                            ents.Add(ent);
                    }
                }
            }
            else
            {
                switch (area.Contains(this.BoundingBox))
                {
                    case ContainmentType.Contains:
                        for (int i = 0; i < this.children.Length; i++)
                            this.children[i]._GetEntitiesInRadius(ents, pos, radius, radiusSq, area, filter);
                        break;
                    case ContainmentType.Intersects:
                        for (int i = 0; i < this.children.Length; i++)
                        {
                            SceneOctree child = this.children[i];
                            if (child.BoundingBox.Intersects(area))
                            {
                                child._GetEntitiesInRadius(ents, pos, radius, radiusSq, area, filter);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each node tests its own box against the sphere and returns on Disjoint, so an inner node
        /// can descend into every child and let each child reject itself. Leaves skip null entries,
        /// then apply the type filter, then the center distance.
        /// </summary>
        private void _GetEntitiesInRadius(List<Entity> ents, Vector3 pos, Single radius, Single radiusSq, BoundingSphere area, EntityType filter)
        {
            ContainmentType ctp = area.Contains(this.BoundingBox);

            if (ctp == ContainmentType.Disjoint)
                return;

            if (this.children == null)
            {
                for (int i = 0; i < this.entities.Count; i++)
                {
                    Entity ent = this.entities[i];
                    if (ent != null)
                    {
                        if ((ent.Type & filter) != 0)
                        {
                            // Compares squared distances. With pos (0,0,0) and radius 2, radiusSq
                            // is 4: a center at (1,1,1) gives 3 and is kept, while (2,1,0) gives 5
                            // and is dropped.
                            if (Vector3.DistanceSquared(pos, ent.Center) <= radiusSq)
                            {
                                // A straddling entity reached through a second leaf is caught by
                                // this linear scan of the output list.
                                if (ents.Contains(ent) == false)
                                {
                                    ents.Add(ent);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                switch (ctp)
                {
                    case ContainmentType.Contains:
                        for (int i = 0; i < this.children.Length; i++)
                            this.children[i]._GetEntitiesInRadius(ents, pos, radius, radiusSq, area, filter);
                        break;

                    case ContainmentType.Intersects:
                        for (int i = 0; i < this.children.Length; i++)
                        {
                            SceneOctree child = this.children[i];
                            child._GetEntitiesInRadius(ents, pos, radius, radiusSq, area, filter);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Compares references over the first count slots only, so leftover entries past the filled
        /// prefix are ignored.
        /// </summary>
        private static Boolean ArrayContains<T>(T[] arr, Int32 count, T value)
            where T : class
        {
            for (int i = 0; i < count; i++)
            {
                if (arr[i] == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns at once when the array is full, which includes a zero-length array. In the
        /// Intersects case an inner node tests each child box before descending. A Disjoint result
        /// matches no case and ends the branch.
        /// </summary>
        private void _GetEntitiesInRadius<T>(T[] output, Vector3 pos, Single radius, Single radiusSq, BoundingSphere area, EntityType filter, ref int used)
            where T : class
        {
            if (used == output.Length)
                return;

            if (this.children == null)
            {
                for (int i = 0; i < this.entities.Count; i++)
                {
                    Entity ent = this.entities[i];
                    if (Vector3.DistanceSquared(pos, ent.Center) <= radiusSq)
                    {
                        if ((ent.Type & filter) != 0)
                        {
                            // Entities that are not a T are skipped without using a slot. Repeats
                            // from other leaves are caught by scanning the filled prefix.
                            T castEnt = ent as T;
                            if (castEnt != null 
                                && !ArrayContains(output, used, castEnt)
                                )
                            {
                                // Filling the last slot ends this leaf; the outer calls then hit
                                // the full-array check at their next child.
                                output[used++] = castEnt;
                                if (used == output.Length)
                                    return;
                            }
                        }
                    }
                }
            }
            else
            {
                switch (area.Contains(this.BoundingBox))
                {
                    case ContainmentType.Contains:
                        for (int i = 0; i < this.children.Length; i++)
                            this.children[i]._GetEntitiesInRadius(output, pos, radius, radiusSq, area, filter, ref used);
                        break;

                    case ContainmentType.Intersects:
                        for (int i = 0; i < this.children.Length; i++)
                        {
                            SceneOctree child = this.children[i];
                            if (child.BoundingBox.Intersects(area))
                            {
                                child._GetEntitiesInRadius(output, pos, radius, radiusSq, area, filter, ref used);
                            }
                        }
                        break;
                }
            }
        }

        #endregion

        #region General Octree Actions

        /// <summary>
        /// Places the entity from this node down. On the root, the asserts require that a fresh add
        /// is not yet listed and that a re-add is; a re-add skips the root lists. Splits and
        /// TryAddEntityAtChildren call this on children, where it only places the entity.
        /// </summary>
        public virtual void AddEntity(Entity entityToAdd, Boolean reAdding = false)
        {
            //reAdding == true checks
            if (reAdding == false && this.isRoot == true)
            {
                Debug.Assert(this.addedEntities.Contains(entityToAdd) == false);
            }
            else if (reAdding == true && this.isRoot == true)
            {
                Debug.Assert(this.addedEntities.Contains(entityToAdd));
            }

            if (this.children == null)
            {
                // A leaf accepts the entity if its box overlaps the leaf box, otherwise the add
                // throws. A successful add may then split this leaf.
                if (this.TryAddEntityHere(entityToAdd) == false)
                {
                    throw new InvalidOperationException("Adding to octree failed - Entity out of Octree");
                }

                this.CheckChildrenMaybeSeperate();
            }
            else
            {
                // Nothing throws on a split node: an entity that overlaps no child ends up in no
                // leaf, while the root still records it below.
                this.TryAddEntityAtChildren(entityToAdd);
            }

            // Registration follows placement, so an entity whose leaf add throws is never
            // recorded. NeedUpdate is read only at add and remove time.
            if (this.isRoot == true && reAdding == false)
            {
                lock (this.addedEntities)
                {
                    this.addedEntities.Add(entityToAdd);
                }
                if (entityToAdd.NeedUpdate)
                {
                    lock (this.entitiesToUpdate)
                    {
                        this.entitiesToUpdate.Add(entityToAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Bulk insert that defers splitting. While this node is a leaf, every entity is appended
        /// without a split check, and one CheckChildrenMaybeSeperate at the end splits and
        /// redistributes them all, recursing as needed. On an already split node each entity goes
        /// through the children's AddEntity, as usual.
        /// </summary>
        public virtual void AddEntities(IEnumerable<Entity> entitiesToAdd)
        {
            foreach (var entityToAdd in entitiesToAdd)
            {
                if (this.children == null)
                {
                    if (this.TryAddEntityHere(entityToAdd) == false)
                    {
                        throw new InvalidOperationException("Adding to octree failed - Entity out of Octree");
                    }
                }
                else
                {
                    this.TryAddEntityAtChildren(entityToAdd);
                }

                if (this.isRoot)
                {
                    Debug.Assert(this.addedEntities.Contains(entityToAdd) == false);
                    lock (this.addedEntities)
                    {
                        this.addedEntities.Add(entityToAdd);
                    }
                    if (entityToAdd.NeedUpdate)
                    {
                        lock (this.entitiesToUpdate)
                        {
                            this.entitiesToUpdate.Add(entityToAdd);
                        }
                    }
                }
            }

            // seperate the root first, then children may seperate if still necessary
            if (this.children == null)
                this.CheckChildrenMaybeSeperate();
        }

        /// <summary>
        /// Overlap, not containment, decides acceptance, so a straddling entity is accepted by
        /// several leaves. A duplicate is logged and still reported as success, and the entity is
        /// told about this node only on the first add.
        /// </summary>
        private Boolean TryAddEntityHere(Entity entityToAdd)
        {
            if (this.BoundingBox.Intersects(entityToAdd.BoundingBox))
            {
                if (entities.Contains(entityToAdd) == false)
                {
                    this.entities.Add(entityToAdd);
                    entityToAdd.AddContainingOctree(this);
                }
                else
                {
                    GameManager.Logger.LogError(this.ToString(), "TryAddEntityHere(1)", "Tried to add an entity twice");
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the children in index order and adds the entity to each one it overlaps. A child
        /// that fully contains the entity takes it and ends the walk.
        /// </summary>
        private void TryAddEntityAtChildren(Entity entityToAdd)
        {
            for (int i = 0; i < this.children.Length; i++)
            {
                SceneOctree childNode = this.children[i];

                ContainmentType test = childNode.BoundingBox.Contains(entityToAdd.BoundingBox);
                if (test == ContainmentType.Contains)
                {
                    childNode.AddEntity(entityToAdd);
                    return;
                }
                else if (test == ContainmentType.Intersects)
                {
                    childNode.AddEntity(entityToAdd);
                }
            }
        }

        /// <summary>
        /// Removes the entity from every leaf in GetContainingOctrees, then runs a merge check on
        /// each of those nodes. The leaves are copied to an array first, so the loop runs over a
        /// fixed snapshot while RemoveContainingOctree updates the entity's record. On the root the
        /// flat lists are also updated.
        /// </summary>
        public virtual void RemoveEntity(Entity entityToRemove)
        {
            SceneOctree[] octs = entityToRemove.GetContainingOctrees().ToArray();
            for (int i = 0; i < octs.Length; ++i)
            {
                SceneOctree oct = octs[i];
                oct.TryRemoveEntityHere(entityToRemove);
                // CheckChildrenMaybeMerge acts only on nodes that have children.
                oct.CheckChildrenMaybeMerge();
            }

            if (this.isRoot == true)
            {
                Debug.Assert(this.addedEntities.Contains(entityToRemove));
                lock (this.addedEntities)
                {
                    this.addedEntities.Remove(entityToRemove);
                }
                if (entityToRemove.NeedUpdate)
                {
                    lock (this.entitiesToUpdate)
                    {
                        this.entitiesToUpdate.Remove(entityToRemove);
                    }
                }
            }
        }

        /// <summary>
        /// Faster removal of a whole collection of entities, check missing children-merging.
        /// </summary>
        public virtual void RemoveEntities(IEnumerable<Entity> entitiesToRemove)
        {
            bool removedAny = false;
            // Distinct nodes touched, so that each is merge-checked once after all removals rather
            // than once per entity.
            var octsSet = new List<SceneOctree>();

            foreach (var entityToRemove in entitiesToRemove)
            {
                var octs = entityToRemove.GetContainingOctrees().ToArray();
                for (int i = 0; i < octs.Length; ++i)
                {
                    var oct = octs[i];
                    oct.TryRemoveEntityHere(entityToRemove);
                    
                    if (!octsSet.Contains(oct))
                    {
                        octsSet.Add(oct);                        
                    }
                }
                removedAny = true;

                if (this.isRoot == true)
                {
                    Debug.Assert(this.addedEntities.Contains(entityToRemove));
                    lock (this.addedEntities)
                    {
                        this.addedEntities.Remove(entityToRemove);
                    }

                    if (entityToRemove.NeedUpdate)
                    {
                        lock (this.entitiesToUpdate)
                        {
                            this.entitiesToUpdate.Remove(entityToRemove);
                        }
                    }
                }
            }

            // Check missing children merging
            if (removedAny)
            {
                // Runs after every entity is gone, so the merge checks see the final occurrence
                // counts.
                for (int i = 0; i < octsSet.Count; ++i)
                {
                    octsSet[i].CheckChildrenMaybeMerge();
                }
            }
        }

        /// <summary>
        /// Removing an entity the leaf does not hold throws, so callers pass only nodes taken from
        /// the entity's own record.
        /// </summary>
        private void TryRemoveEntityHere(Entity entityToRemove)
        {
            if (entities.Contains(entityToRemove))
            {
                entities.Remove(entityToRemove);
                entityToRemove.RemoveContainingOctree(this);
            }
            else
            {
                throw new Exception("Octree doesnt contain this Entity-Instance");
            }
        }

        /// <summary>
        /// DisposeOctree nulls both entities and children, so a fresh list is made to turn the root
        /// back into a valid empty leaf.
        /// </summary>
        public void ClearOctree()
        {
            Debug.Assert(isRoot);

            DisposeOctree();
            this.entities = new List<Entity>();
        }

        /// <summary>
        /// Tears down this node and its subtree. The root clears its flat lists under their locks,
        /// leaves clear and drop their lists, inner nodes dispose all eight children, and every
        /// node loses its parent link. Unlike CloseOctree, it does not call RemoveContainingOctree
        /// on the entities.
        /// </summary>
        public void DisposeOctree()
        {
            if (this.isRoot)
            {
                lock (this.addedEntities)
                {
                    this.addedEntities.Clear();
                }
                lock (this.entitiesToUpdate)
                {
                    this.entitiesToUpdate.Clear();
                }
            }
            else
            {
                Debug.Assert(addedEntities == null && entitiesToUpdate == null);
            }

            if (this.children == null)
            {
                Debug.Assert(this.entities != null && this.children == null);
                this.entities.Clear();
                this.entities = null;
            }
            else
            {
                Debug.Assert(this.entities == null && this.children != null);
                for (int i = 0; i < 8; i++)
                {
                    this.children[i].DisposeOctree();
                }
                this.children = null;
            }

            this.parent = null;
        }

        /// <summary>
        /// DO NOT USE THIS IN PRODUCTION!
        /// </summary>
        public virtual Boolean ContainsEntityOctreeScan(Entity entity)
        {
            // Despite its name, this checks the root's flat list under its lock, not the tree
            // cells.
            Debug.Assert(this.isRoot);
            lock (this.addedEntities)
            {
                return addedEntities.Contains(entity);
            }
        }

        /// <summary>
        /// Depth-first search that returns the first leaf, in child index order, listing the
        /// entity. firstContainingOctree is null when no leaf does.
        /// </summary>
        public virtual Boolean ContainsEntity(Entity entity, out SceneOctree firstContainingOctree)
        {
            if (this.entities != null)
            {
                if (this.entities.Contains(entity))
                {
                    firstContainingOctree = this;
                    return true;
                }
                else
                {
                    firstContainingOctree = null;
                    return false;
                }
            }
            else
            {
                foreach (SceneOctree child in this.children)
                {
                    if (child.ContainsEntity(entity, out firstContainingOctree) == true)
                        return true;
                }

                firstContainingOctree = null;
                return false;
            }
        }

        /// <summary>
        /// Collects every leaf that lists the entity; a leaf without it yields an empty list.
        /// </summary>
        public virtual List<SceneOctree> ContainingOctrees(Entity entity)
        {
            List<SceneOctree> result;

            if (this.entities != null)
            {
                if (this.entities.Contains(entity))
                {
                    result = new List<SceneOctree>(1);
                    result.Add(this);
                    return result;
                }
                else
                {
                    return new List<SceneOctree>();
                }
            }
            else
            {
                result = new List<SceneOctree>();

                foreach (SceneOctree child in this.children)
                {
                    result.AddRange(child.ContainingOctrees(entity));
                }
                return result;
            }
        }

        #endregion

        #region Missing and Obsolete Children

        /// <summary>
        /// Runs the restructuring that fits the node's current shape: a split check for a leaf, a
        /// merge check for an inner node.
        /// </summary>
        private void CheckChildren()
        {
            if (this.children == null)
            {
                this.CheckChildrenMaybeSeperate();
            }
            else
            {
                this.CheckChildrenMaybeMerge();
            }
        }

        /// <summary>
        /// Splits an overfull leaf into eight cells by integer halving; the upper cells end at Max,
        /// so odd remainders go to them. For Min (0,0,0) and Max (9,10,10) the halves are 4, 5 and
        /// 5, so x splits into widths 4 and 5. Each entity then moves into the children it
        /// overlaps.
        /// </summary>
        private void CheckChildrenMaybeSeperate()
        {
            if (this.children == null
                && this.entities.Count > MaxEntityCount)
            {
                // starte TeilungsProzess
                Int32 lengthX = Max.X - Min.X;
                Int32 halfLengthX = lengthX / 2;

                Int32 lengthY = Max.Y - Min.Y;
                Int32 halfLengthY = lengthY / 2;

                Int32 lengthZ = Max.Z - Min.Z;
                Int32 halfLengthZ = lengthZ / 2;

                // All three edges must reach MinOctreeEdgeLength; a leaf with an edge of 3 stays a
                // leaf however many entities it holds.
                if ((lengthX >= MinOctreeEdgeLength)
                    && (lengthY >= MinOctreeEdgeLength)
                    && (lengthZ >= MinOctreeEdgeLength))
                {
                    this.children = new SceneOctree[8];

                    this.children[0] = new SceneOctree(new Integer3(Min.X, Min.Y, Min.Z), new Integer3(Min.X + halfLengthX, Min.Y + halfLengthY, Min.Z + halfLengthZ), this, this.enableBloom); //BottomLeftBack
                    this.children[1] = new SceneOctree(new Integer3(Min.X + halfLengthX, Min.Y, Min.Z), new Integer3(Min.X + lengthX, Min.Y + halfLengthY, Min.Z + halfLengthZ), this, this.enableBloom); //BottomRightBack
                    this.children[2] = new SceneOctree(new Integer3(Min.X, Min.Y, Min.Z + halfLengthZ), new Integer3(Min.X + halfLengthX, Min.Y + halfLengthY, Min.Z + lengthZ), this, this.enableBloom); //BottomLeftFront
                    this.children[3] = new SceneOctree(new Integer3(Min.X + halfLengthX, Min.Y, Min.Z + halfLengthZ), new Integer3(Min.X + lengthX, Min.Y + halfLengthY, Min.Z + lengthZ), this, this.enableBloom); //BottomRightFront
                    this.children[4] = new SceneOctree(new Integer3(Min.X, Min.Y + halfLengthY, Min.Z), new Integer3(Min.X + halfLengthX, Min.Y + lengthY, Min.Z + halfLengthZ), this, this.enableBloom); //TopLeftBack
                    this.children[5] = new SceneOctree(new Integer3(Min.X + halfLengthX, Min.Y + halfLengthY, Min.Z), new Integer3(Min.X + lengthX, Min.Y + lengthY, Min.Z + halfLengthZ), this, this.enableBloom); //TopRightBack
                    this.children[6] = new SceneOctree(new Integer3(Min.X, Min.Y + halfLengthY, Min.Z + halfLengthZ), new Integer3(Min.X + halfLengthX, Min.Y + lengthY, Min.Z + lengthZ), this, this.enableBloom); //TopLeftFront
                    this.children[7] = new SceneOctree(new Integer3(Min.X + halfLengthX, Min.Y + halfLengthY, Min.Z + halfLengthZ), new Integer3(Min.X + lengthX, Min.Y + lengthY, Min.Z + lengthZ), this, this.enableBloom); //TopRightFront

                    // Each entity forgets this node, because an inner node holds no entries, and
                    // the child adds register the children instead. Every overlapping child takes
                    // the entity, and the first child that fully contains it stops the loop.
                    for (int i = 0; i < this.entities.Count; i++)
                    {
                        Entity entityToAdd = this.entities[i];
                        entityToAdd.RemoveContainingOctree(this);

                        for (int j = 0; j < this.children.Length; j++)
                        {
                            SceneOctree childNode = this.children[j];
                            ContainmentType test = childNode.BoundingBox.Contains(entityToAdd.BoundingBox);
                            if (test == ContainmentType.Intersects)
                            {
                                // AddEntity on a child leaf may split that child straight away.
                                childNode.AddEntity(entityToAdd);
                            }
                            else if (test == ContainmentType.Contains)
                            {
                                childNode.AddEntity(entityToAdd);
                                break;
                            }
                        }
                    }

                    // Nulling the list turns this node into an inner node, so queries now descend
                    // into its children.
                    this.entities = null;

                    // Repeats the split check on each child after redistribution; children that
                    // AddEntity already split are left unchanged.
                    for (Int32 i = 0; i < this.children.Length; i++)
                    {
                        this.children[i].CheckChildrenMaybeSeperate();
                    }
                }
            }
        }

        /// <summary>
        /// One entity in a single leaf triggers a merge, while one entity spanning two leaves
        /// counts 2 and does not. The gathered entities are removed from the children, deduplicated
        /// and registered with this node, which becomes a leaf again.
        /// </summary>
        private void CheckChildrenMaybeMerge()
        {
            if (this.children != null && this.GetAllEntityCount() < MinEntityCount)
            {
                // starte Sammelprozess

                List<Entity> gathered = new List<Entity>();
                this.GetAllEntities(gathered);

                foreach (SceneOctree child in this.children)
                {
                    // Unregisters each child's whole subtree from its entities and marks those
                    // nodes closed.
                    child.CloseOctree();
                }

                this.children = null;
                this.entities = new List<Entity>(MaxEntityCount * 2);
                for (int i = 0; i < gathered.Count; i++)
                {
                    if (!this.entities.Contains(gathered[i]))
                    {
                        this.entities.Add(gathered[i]);
                        gathered[i].AddContainingOctree(this);
                    }
                }
            }
        }

        /// <summary>
        /// Occurrence count over all leaves below; a straddling entity counts once per leaf.
        /// </summary>
        private Int32 GetAllEntityCount()
        {
            if (this.children == null)
            {
                return this.entities.Count;
            }

            int result = 0;
            for (int i = 0; i < 8; i++)
            {
                result += this.children[i].GetAllEntityCount();
            }

            return result;
        }

        /// <summary>
        /// Appends the leaf lists in child order without deduplication; the merge removes repeats
        /// itself.
        /// </summary>
        private void GetAllEntities(List<Entity> allEntityList)
        {
            if (this.children == null)
            {
                allEntityList.AddRange(this.entities);
            }
            else
            {
                for (int i = 0; i < 8; i++)
                {
                    this.children[i].GetAllEntities(allEntityList);
                }
            }
        }

        #endregion

        #region Helper/Temp Variables and Functions

        /// <summary>
        /// False from construction, and set true only by CloseOctree when a merge retires this
        /// node.
        /// </summary>
        public Boolean IsClosed { get; private set; }

        /// <summary>
        /// Retires a subtree that is being merged away. Leaves unregister themselves from each
        /// entity and drop their lists, inner nodes recurse, and each node is marked closed. Never
        /// called on the root.
        /// </summary>
        private void CloseOctree()
        {
            Debug.Assert(!this.isRoot);

            if (this.children == null)
            {
                for (int i = 0; i < this.entities.Count; i++)
                {
                    entities[i].RemoveContainingOctree(this);
                }

                this.entities = null;
            }
            else
            {
                foreach (SceneOctree childr in this.children)
                {
                    childr.CloseOctree();
                }
                this.children = null;
            }

            this.IsClosed = true;

        }

        #endregion

        #region Update

        /// <summary>
        /// Only moves entities between existing leaves; Update never splits or merges cells.
        /// </summary>
        public virtual void Update()
        {
            CheckEntityMovments();
        }



        /// <summary>
        /// Recurses to the leaves. For each non-static entity past the movement threshold, zones
        /// are refreshed and the accumulator reset first, so a later leaf holding the same entity
        /// skips it in this update unless the accumulator is restored. Entities no longer fully
        /// inside the leaf are moved after the loop, because moving removes them from the list
        /// being walked.
        /// </summary>
        private void CheckEntityMovments()
        {
            if (this.children != null)
            {
                foreach (SceneOctree child in this.children)
                {
                    child.CheckEntityMovments();
                }
            }
            else
            {
                this.entitiesNotContained.Clear();

                for (Int32 i = 0; i < this.entities.Count; i++)
                {
                    Entity ent = this.entities[i];
                    if (!ent.IsStatic && ent.Octree_MovementTemp.LengthSquared() >= EntityMovementForCheckSq)
                    {
                        ent.UpdateZones();
                        ent.Reset_Octree_MovementTemp();
                        // An entity still fully inside this leaf needs no other leaf, so only the
                        // others are moved.
                        if (this.BoundingBox.Contains(ent.BoundingBox) != ContainmentType.Contains)
                        {
                            this.entitiesNotContained.Add(ent);
                        }
                    }
                }

                for (int i = 0; i < this.entitiesNotContained.Count; i++)
                {
                    this.CheckEntityEntries(this.entitiesNotContained[i]);
                }
            }
        }

        /// <summary>
        /// Moves an entity to the leaves its current box overlaps. It gathers the overlapping
        /// leaves under the lowest ancestor that contains the box and compares them by reference
        /// with the entity's current leaves. New leaves are added first, and old ones are dropped
        /// only if an add succeeded or none was needed. Uses this node's scratch lists, so calls on
        /// one node must not overlap.
        /// </summary>
        public void CheckEntityEntries(Entity en)
        {
            // finde container und (löschcontainer und addContainer)
            BoundingBox bBoxEntity = en.BoundingBox;
            // Every leaf the box can overlap lies under this ancestor. If even the root does not
            // contain the box, the search starts at the root.
            SceneOctree lowestParent = this.FindLowestContainingParent(ref bBoxEntity);
            potentialConts.Clear();
            lowestParent.FindPotentialContainers(potentialConts, ref bBoxEntity);

            List<SceneOctree> tmpCont = en.ContainingOctrees;

            OctsToDel.Clear();
            OctsToAdd.Clear();

            for (int i = 0; i < tmpCont.Count; i++)
            {
                SceneOctree octTMP = tmpCont[i];
                if (!this.potentialConts.Contains(octTMP))
                {
                    this.OctsToDel.Add(octTMP);
                }
            }
            for (int i = 0; i < potentialConts.Count; i++)
            {
                SceneOctree octTMP = potentialConts[i];
                if (!tmpCont.Contains(octTMP))
                {
                    this.OctsToAdd.Add(octTMP);
                }
            }

            // Nothing changes when both sets are empty, meaning the entity still overlaps exactly
            // the leaves it is listed in.
            if (OctsToAdd.Count > 0 || OctsToDel.Count > 0)
            {
                bool added = false;

                for (int i = 0; i < this.OctsToAdd.Count; i++)
                {
                    SceneOctree octTMP = OctsToAdd[i];
                    if (octTMP == null) GameManager.Logger.LogWarning("SceneOctree", "CheckEntityEntries", "octTMP == null");
                    added |= octTMP.TryAddEntityHere(en);
                }

                // If every add failed, the old leaves are kept and the movement accumulator is
                // restored so a later update retries. When the box overlaps no leaf at all,
                // OctsToAdd is empty, and the entity leaves all its leaves while the root's flat
                // lists still hold it.
                if (OctsToAdd.Count == 0 || added) // skip : OctsToDel.Count == OctsToAdd.Count == 0
                {
                    for (int i = 0; i < this.OctsToDel.Count; i++)
                    {
                        SceneOctree octTMP = OctsToDel[i];
                        if(octTMP != null) octTMP.TryRemoveEntityHere(en);
                    }
                }
                else
                {
                    en.Restore_Octree_MovementTemp();
                }
            }
        }

        /// <summary>
        /// Climbs parent links until a node's box fully contains the given box, returning the root
        /// if none does.
        /// </summary>
        private SceneOctree FindLowestContainingParent(ref BoundingBox bBox_ToContain)
        {
            if (this.BoundingBox.Contains(bBox_ToContain) == ContainmentType.Contains)
            {
                return this;
            }
            else
            {
                if (parent != null)
                {
                    return parent.FindLowestContainingParent(ref bBox_ToContain);
                }
                else
                {
                    return this;
                }
            }
        }

        /// <summary>
        /// Allocating form of the leaf search: a leaf that does not overlap returns null, and an
        /// inner node joins its children's lists.
        /// </summary>
        private List<SceneOctree> FindPotentialContainers(ref BoundingBox bBox_ToContain)
        {
            if (this.children == null)
            {
                if (BoundingBox.Intersects(bBox_ToContain))
                {
                    List<SceneOctree> result = new List<SceneOctree>(1);
                    result.Add(this);
                    return result;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                var result = new List<SceneOctree>();

                for (int i = 0; i < this.children.Length; i++)
                {
                    List<SceneOctree> tmp = children[i].FindPotentialContainers(ref bBox_ToContain);
                    if (tmp != null)
                    {
                        result.AddRange(tmp);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Appending form used by CheckEntityEntries. It adds every leaf below this node whose box
        /// overlaps the given box, in child index order.
        /// </summary>
        private void FindPotentialContainers(List<SceneOctree> result, ref BoundingBox bBox_ToContain)
        {
            if (this.children == null)
            {
                if (BoundingBox.Intersects(bBox_ToContain))
                {
                    result.Add(this);
                }
            }
            else
            {
                for (int i = 0; i < this.children.Length; i++)
                {
                    this.children[i].FindPotentialContainers(result, ref bBox_ToContain);
                }
            }
        }
        #endregion


        #region ZoneSystem
        /// <summary>
        /// ORs bits into this node only; children, including those a later split creates, keep
        /// their own bits.
        /// </summary>
        public void AddZone(uint bit)
        {
            this.ZonesBloom |= bit;
        }

        /// <summary>
        /// Zone bits read by the zone-filtered culls when enableBloom is set; every node starts at
        /// 0.
        /// </summary>
        private uint ZonesBloom;
        private readonly Boolean enableBloom;
        #endregion

        /// <summary>
        /// Formats Octree{min-max|entries here|entries below}. A split node reports 0 for its own
        /// entries, and both counts include a straddling entity once per leaf, so a leaf holding 3
        /// shows |3|3.
        /// </summary>
        public override string ToString()
        {
            if (this.entities != null)
            {
                return "Octree{" + Min.ToString() + "-" + Max.ToString() + "|" + this.entities.Count.ToString() + "|" + this.GetAllEntityCount().ToString() + "}";
            }
            else
            {
                return "Octree{" + Min.ToString() + "-" + Max.ToString() + "|0|" + this.GetAllEntityCount().ToString() + "}";
            }
        }

        /// <summary>
        /// Not the best idea, all this scratch variable stuff. Eh.
        /// </summary>
        private readonly List<Entity> entitiesNotContained = new List<Entity>();
        /// <summary>
        /// Not the best idea, all this scratch variable stuff. Eh.
        /// </summary>        
        private readonly List<SceneOctree> potentialConts = new List<SceneOctree>();
        /// <summary>
        /// Not the best idea, all this scratch variable stuff. Eh.
        /// </summary>        
        private readonly List<SceneOctree> OctsToDel = new List<SceneOctree>();
        /// <summary>
        /// Not the best idea, all this scratch variable stuff. Eh.
        /// </summary>
        private readonly List<SceneOctree> OctsToAdd = new List<SceneOctree>();

        /// <summary>
        /// Not the best idea, all this scratch variable stuff. Eh.
        /// </summary>        
        private PlaneCoherencyBoundingFrustum scratchFrustum = null; 
    }

    #endregion
}
