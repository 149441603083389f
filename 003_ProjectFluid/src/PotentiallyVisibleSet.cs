/*
 * Removes entities hidden behind large occluders from the render list. Generate fills a fixed pool
 * of occluder slots: first it reuses the highest-hit half of the previous call's occluders, then
 * it samples random entities inside a cone around the view direction. For each occluder it builds
 * a six-plane volume from the camera through the occluder's silhouette out to the far plane.
 * Entities whose boxes lie wholly inside any such volume, together with the entries of fully
 * enclosed octrees, are stamped with PvsMask, and every unstamped entity goes to
 * PotentiallyVisibleEntities. Slot order, Hits, Age and LastOccluderCount carry over from one call
 * to the next and drive the reuse step.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// One slot of the reusable occluder pool; Generate overwrites its fields in place instead of
    /// allocating new occluders.
    /// </summary>
    public class Occluder
    {
        /// <summary>
        /// World-space box, taken either from the occlusion-body table or from the entity's own
        /// bounding box.
        /// </summary>
        public BoundingBox BoundingBox;
        /// <summary>
        /// Six planes filled in by BoundingFrustumForOccluder; a box counts as inside only when it
        /// is on the back side of every plane.
        /// </summary>
        public Plane[] Frustum = new Plane[6];
        /// <summary>
        /// Four silhouette corners in world space, written by BoundingFrustumForOccluder; Generate
        /// does not read them.
        /// </summary>
        public Vector3[] FrontHull = new Vector3[4];
        /// <summary>
        /// Copied from the entity's TempSortSlot when the slot is filled.
        /// </summary>
        public float Distance;
        /// <summary>
        /// Number of marks credited to this occluder in the last Generate; it is reset for all
        /// slots each call and used to rank slots for reuse at the next call.
        /// </summary>
        public int Hits;
        /// <summary>
        /// Number of calls the occluder has passed the reuse check; it is set to 0 when the slot is
        /// refilled, and the occluder is dropped once Age exceeds TemporalCoherenceAgeLimit.
        /// </summary>
        public int Age;
    }


    public class OccluderHitSorter : IComparer<Occluder>
    {
        int IComparer<Occluder>.Compare(Occluder x, Occluder y) 
        {
            // Gives descending order by Hits; e.g. x.Hits 5 and y.Hits 2 give Sign(-3), so x sorts
            // first.
            return Math.Sign(y.Hits - x.Hits);
        }
    }

    public class PotentiallyVisibleSet
    {
        public List<Entity> PotentiallyVisibleEntities { get; private set; }
        private ICamera Camera;
        public List<Occluder> Occluders { get; private set; }
        /// <summary>
        /// Size of the pool; the number of active slots in a call never exceeds it.
        /// </summary>
        public int OccluderCount { get; private set; }
        /// <summary>
        /// Flat array of min and max corner pairs, indexed through an entity's OcclusionBodyRef.
        /// </summary>
        private Vector3[] OcclusionBodies;
        /// <summary>
        /// Stamp written into Entity.PVSTemp to mark hidden entities; incrementing it after a call
        /// makes older marks stop matching without a clearing pass.
        /// </summary>
        private uint PvsMask;
        /// <summary>
        /// Number of active slots from the last call that found occluders; it limits the sort and
        /// the reuse step in the next call.
        /// </summary>
        public int LastOccluderCount;
        public float SearchFOVFraction;
        public float DistanceRatio;
        public float TemporalCoherenceCosAngleLimit;
        public int TemporalCoherenceAgeLimit;

        public const float DEFAULT_SEARCH_FOV_FRACTION = 0.9f;
        public const float DEFAULT_DISTANCE_RATIO = 0.9f;
        public const float DEFAULT_TC_COS_ANGLE_LIMIT = 0.9f;
        public const int DEFAULT_TC_AGE_LIMIT = 300;

        public float AbsSearchAngleDeg
        {
            get
            {
                // Half-angle of the search cone in degrees, 0.9 times the camera FieldOfView,
                // which is read as degrees.
                return Camera.FieldOfView * DEFAULT_SEARCH_FOV_FRACTION;
            }
        }

        public float CosTreshold
        {
            get
            {
              // Compared against dot products of unit vectors; e.g. FieldOfView 60 gives 54
              // degrees and a threshold of about 0.588.
              return (float)System.Math.Cos(System.Math.PI * AbsSearchAngleDeg / 180.0);
            }
        }

        public PotentiallyVisibleSet(ICamera _Camera, Vector3[] _OcclusionBodies, int _OccluderCount = 12, float _SearchAngle = DEFAULT_SEARCH_FOV_FRACTION, 
            float _DistanceRatio = DEFAULT_DISTANCE_RATIO, 
            float _TemporalCoherenceCosAngleLimit = DEFAULT_TC_COS_ANGLE_LIMIT, 
            int _TemporalCoherenceAgeLimit = DEFAULT_TC_AGE_LIMIT)
        {
            this.OccluderCount = _OccluderCount;
            this.Camera = _Camera;
            this.OcclusionBodies = _OcclusionBodies;
            
            this.TemporalCoherenceAgeLimit = _TemporalCoherenceAgeLimit;
            this.TemporalCoherenceCosAngleLimit = _TemporalCoherenceCosAngleLimit;

            PvsMask = 1;
            this.PotentiallyVisibleEntities = new List<Entity>();
            this.Occluders = new List<Occluder>(OccluderCount);
            // Slots are allocated once here; Generate indexes them up to OccluderCount on every
            // call.
            for (int i = 0; i < OccluderCount; i++) { Occluders.Add(new Occluder()); }
        }

        public void Generate(List<Entity> ents, bool sortedByDrawOrder = false)
        {
            Vector3 cameraPosition = Camera.Position;
            PotentiallyVisibleEntities.Clear();

            float CosTreshold = this.CosTreshold; // just for optimization
            // Normalized so that dot products with other unit vectors are cosines of the angle
            // between them.
            Vector3 cameraDir = Camera.LookDirection; cameraDir.Normalize();

            // temporal coherence
            int foundOccluders = 0;
            // Only last call's active slots are ranked, highest Hits first.
            Occluders.Sort(0, LastOccluderCount, new OccluderHitSorter());

            // At most the top half is kept; e.g. 12 active last time allows up to 6 to be reused.
            int keptOccluderCount = LastOccluderCount / 2;
            for (int id = 0; id < keptOccluderCount; id++)
            {
                var occluder = Occluders[id];
                Vector3 occluderCenter = (occluder.BoundingBox.Max + occluder.BoundingBox.Min) * 0.5f - cameraPosition;
                occluderCenter.Normalize();

                // Drops an occluder whose centre has left the TemporalCoherenceCosAngleLimit cone
                // around the view direction, or whose Age is over the limit.
                if (Vector3.Dot(occluderCenter, cameraDir) < TemporalCoherenceCosAngleLimit || occluder.Age > TemporalCoherenceAgeLimit)
                {
                    // Deleting current occluder
                    keptOccluderCount--;
                    {
                        var temp = Occluders[id];
                        // Shifts the later kept slots down by one and parks the dropped occluder
                        // just past the kept range, so kept slots stay contiguous and no Occluder
                        // object is lost.
                        for (int k = id; k < keptOccluderCount; k++)
                        {
                            Occluders[k] = Occluders[k + 1];
                        }
                        Occluders[keptOccluderCount] = temp;
                    }
                    // Checks this index again, since it now holds the occluder shifted in from the
                    // next slot.
                    id--;
                }
                else
                {
                    Occluders[id].Age++;
                    foundOccluders++;
                }
            }

            for (int id = 0; id < OccluderCount; id++)
            {
                // Hits is cleared for every slot, kept or not, so this call's counts start from
                // zero.
                Occluders[id].Hits = 0;
            }

            int entityStartId = 0;
            // For a list sorted by draw order, entities before the first with WaterFlowGrate order
            // are not picked as occluders; they can still be hidden later.
            if(sortedByDrawOrder){
                while (entityStartId < ents.Count && ents[entityStartId].DrawOrder < (int)EntityDrawOrder.WaterFlowGrate) entityStartId++;
            }
            QUARAREN.ThreadSafeRandom rand = GameManager.rand;

            int entsSubCount = ents.Count - entityStartId;
            // Picks random indices, with repeats possible, up to as many times as there are
            // candidates, and stops early once the pool is full.
            for (int j = entityStartId; j < ents.Count && foundOccluders < OccluderCount; j++)
            {
                var randomId = rand.Next(entsSubCount) + entityStartId;
                var ent = ents[randomId];
                if(!ent.IsPotentialOccluder) continue;

                // Specify the angle, in other case skip
                Vector3 entCenter = ent.Center - cameraPosition;
                entCenter.Normalize();
                // Skips entities outside the search cone; e.g. with threshold 0.588, an entity 60
                // degrees off axis (cos 0.5) is skipped.
                if (Vector3.Dot(entCenter, cameraDir) < CosTreshold) continue;

                // Find the biggest axis aligned box for the body
                BoundingBox entbb = ent.BoundingBox;

                // After the loop, id equals foundOccluders only when no existing occluder box
                // contains the entity's box, because a match breaks out early.
                int id;
                for (id = 0; id < foundOccluders; id++)
                {
                    BoundingBox occbox = Occluders[id].BoundingBox;
                    // Box contains box. Was it vice versa - it would be removed
                    if (occbox.Min.X <= entbb.Min.X && occbox.Min.Y <= entbb.Min.Y && occbox.Min.Z <= entbb.Min.Z &&
                        occbox.Max.X >= entbb.Max.X && occbox.Max.Y >= entbb.Max.Y && occbox.Max.Z >= entbb.Max.Z)
                        break;
                }

                // ent doesn't fit
                if (!(foundOccluders == id)) continue;


                // We found an occluder, set it to the first free place
                var occ = Occluders[foundOccluders++];

                // The stored box comes from FindOccluderBodyForSingleBlock and can differ from the
                // entity bounding box used in the containment test above.
                occ.BoundingBox = FindOccluderBodyForSingleBlock(ent);
                occ.Distance = ent.TempSortSlot;
                occ.Age = 0;
            }

            // With no occluders, every entity is returned and PvsMask and LastOccluderCount stay
            // unchanged.
            if (foundOccluders == 0)
            {
                PotentiallyVisibleEntities.AddRange(ents);
                return;
            }

            // Using reasonable amount of occluders find its frustums
            int oldPVSEntitiesCount = 0;
            
            for (int i = 0; i < foundOccluders; i++)
            {
                // Volumes are rebuilt for kept occluders as well, since they depend on the current
                // camera position and view.
                BoundingFrustumForOccluder(Occluders[i]);
            }

            System.Diagnostics.Debug.Assert(foundOccluders > 0, "num of foundOccluders <= 0");

            for (int occId = 0; occId < foundOccluders; occId++)
            {
                var occ = Occluders[occId];

                var frustumOfOcc = occ.Frustum;
                float occFDistance = occ.Distance;

                // Scans only the tail of the list, from the last index down to
                // Count*DistanceRatio; e.g. 200 entities with ratio 0.9 test indices 199 down to
                // 180, while ratio 0 tests them all.
                for (int i = (int)(ents.Count * DistanceRatio), k = ents.Count - 1; i <= k; k--)
                {
                    // Skips entities already hidden by an earlier occluder in this call.
                    if (ents[k].PVSTemp == PvsMask) continue;
                {
                    var body = ents[k].BoundingBox;
                    if (InFrustum(ref body, frustumOfOcc))
                    {
                        List<SceneOctree> parentTrees = ents[k].ContainingOctrees;
         
                        for (int parentId = 0, parentCount = parentTrees.Count; parentId < parentCount; parentId++)
                        {
                            SceneOctree tree = parentTrees[parentId];

                            BoundingBox treeBoundBox = tree.BoundingBox;

                            // An octree hides its entries only when its whole box lies inside this
                            // occluder's volume.
                            if (!InFrustum(ref treeBoundBox, frustumOfOcc))
                                continue;

                            List<Entity> subOctreeEntities = tree.AllAddedEntities;
                            for (int subOctreeEntityId = 0, subOctreeEntityCount = subOctreeEntities.Count; subOctreeEntityId < subOctreeEntityCount; subOctreeEntityId++)
                            {
                                if (!subOctreeEntities[subOctreeEntityId].UniqueParentOctree) //if not unique, only count once (form smallest octree) to prevent visibility tests
                                    continue;

                                subOctreeEntities[subOctreeEntityId].PVSTemp = PvsMask;
                                occ.Hits++;
                                oldPVSEntitiesCount++;
                            }
                        }

                        // Hits counts the entity itself and each octree entry it marks; these
                        // counts decide the ranking at the next call.
                        occ.Hits++;
                        ents[k].PVSTemp = PvsMask;
                        oldPVSEntitiesCount++;
                    }
                }
                }
            }

            oldPVSEntitiesCount = oldPVSEntitiesCount / 2; //division by two required to make PVS list have right number of entries, don't ask why
            // The count only presizes the output list; which entities are returned depends only on
            // the marks.
            if (PotentiallyVisibleEntities.Capacity < ents.Count - oldPVSEntitiesCount)
                PotentiallyVisibleEntities.Capacity = ents.Count - oldPVSEntitiesCount;
            
            // Output keeps the input order and leaves out every entity stamped with this call's
            // mask.
            for (int i = 0; i < ents.Count; i++)
            {
                if (ents[i].PVSTemp == PvsMask) continue;
                PotentiallyVisibleEntities.Add(ents[i]);
            }

            // Fresh stamp for the next call, so this call's marks stop matching.
            PvsMask++;
            LastOccluderCount = foundOccluders;
        }

        public void Clear()
        {
            // Empties only the output list; the occluder pool and LastOccluderCount are kept.
            PotentiallyVisibleEntities.Clear();
        }

        /// <summary>
        /// Returns true only when the box is wholly on the back side of all six planes; a box
        /// touching or crossing any plane counts as not hidden.
        /// </summary>
        private bool InFrustum(ref BoundingBox bb, Plane[] planes)
        {
            for (int i = 0; i < 6; i++)
            {
                var res = bb.Intersects(planes[i]);
                if (res != PlaneIntersectionType.Back)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the occluder's volume from the camera's view of its box out to the far plane,
        /// writing both Frustum and FrontHull.
        /// </summary>
        private void BoundingFrustumForOccluder(Occluder occ)
        {
            const float SafeEpsilon = 0.0001f;
            BoundingBox occBounds = occ.BoundingBox;

            Matrix viewMatrix = Camera.View;
            Vector3 cameraPosition = Camera.Position;

            Vector3 max = occBounds.Max;
            Vector3 min = occBounds.Min;

            // The eight box corners are moved into view space so the silhouette extremes can be
            // read from X and Y.
            Vector3[] points = {
                 Vector3.Transform(max, viewMatrix),
                 Vector3.Transform(min, viewMatrix),
                 Vector3.Transform(new Vector3(max.X, min.Y, min.Z), viewMatrix),
                 Vector3.Transform(new Vector3(max.X, max.Y, min.Z), viewMatrix),
                 Vector3.Transform(new Vector3(min.X, max.Y, max.Z), viewMatrix),
                 Vector3.Transform(new Vector3(min.X, min.Y, max.Z), viewMatrix),
                 Vector3.Transform(new Vector3(max.X, min.Y, max.Z), viewMatrix),
                 Vector3.Transform(new Vector3(min.X, max.Y, min.Z), viewMatrix)
            };

            Vector3 up0 = points[0], up1 = points[0], down0 = points[0], down1 = points[0];
            Vector3 right0 = points[0], right1 = points[0], left0 = points[0], left1 = points[0];
            // Finds the extreme corners, treating X or Y within SafeEpsilon as equal and breaking
            // ties on the other axis: left0/left1 are leftmost with lowest/highest Y,
            // right0/right1 rightmost with lowest/highest Y, down1/down0 lowest with
            // smallest/largest X, and up0/up1 highest with smallest/largest X.
            for (int i = 1; i < 8; i++)
            {
                if (points[i].X < left0.X || Math.Abs(points[i].X - left0.X) < SafeEpsilon && points[i].Y < left0.Y) left0 = points[i];
                if (points[i].X < left1.X || Math.Abs(points[i].X - left1.X) < SafeEpsilon && points[i].Y > left1.Y) left1 = points[i];
                if (points[i].X > right0.X || Math.Abs(points[i].X - right0.X) < SafeEpsilon && points[i].Y < right0.Y) right0 = points[i];
                if (points[i].X > right1.X || Math.Abs(points[i].X - right1.X) < SafeEpsilon && points[i].Y > right1.Y) right1 = points[i];
                if (points[i].Y < down1.Y || Math.Abs(points[i].Y - down1.Y) < SafeEpsilon && points[i].X < down1.X) down1 = points[i];
                if (points[i].Y < down0.Y || Math.Abs(points[i].Y - down0.Y) < SafeEpsilon && points[i].X > down0.X) down0 = points[i];
                if (points[i].Y > up0.Y || Math.Abs(points[i].Y - up0.Y) < SafeEpsilon && points[i].X < up0.X) up0 = points[i];
                if (points[i].Y > up1.Y || Math.Abs(points[i].Y - up1.Y) < SafeEpsilon && points[i].X > up1.X) up1 = points[i];
            }

            // A single leftmost corner gives no edge, so the bottom-left corner becomes left0, and
            // the top-left corner becomes left1 when it is farther from left0 and the right side
            // has two distinct corners.
            if (left0 == left1)
            {
                left0 = down1;

                if ((left1 - left0).LengthSquared() < (up0 - left0).LengthSquared() && right0 != right1)
                    left1 = up0;
            }

            // For a single rightmost corner, if the top-right corner is already a left point then
            // the bottom-right corner becomes right0; otherwise up1 becomes right1, and up0
            // replaces right0 when it is nearer to right0 than left1 is.
            if (right0 == right1)
            {
                if (up1 == left0 || up1 == left1) // if useless
                {
                    right0 = down0;
                    if ((up1 - right0).LengthSquared() < (up1 - right0).LengthSquared())
                        right1 = up1;
                }
                else
                {
                    right1 = up1;
                    if ((up0 - right0).LengthSquared() < (left1 - right0).LengthSquared())
                        right0 = up0;
                }
            }

            // Back to world space for the planes and FrontHull.
            Matrix invertView = Matrix.Invert(Camera.View);
            Vector3 v0 = Vector3.Transform(left0, invertView);
            Vector3 v1 = Vector3.Transform(left1, invertView);
            Vector3 v2 = Vector3.Transform(right0, invertView);
            Vector3 v3 = Vector3.Transform(right1, invertView);

            occ.FrontHull[2] = v0;
            occ.FrontHull[0] = v1;
            occ.FrontHull[3] = v2;
            occ.FrontHull[1] = v3;

            float epsilon = 0.0001f;
            // Each side edge runs from a near point along its camera ray to FarPlane distance from
            // the camera.
            float distance = Camera.FarPlane;

            Vector3 far3 = v3 - cameraPosition;
            far3 *= distance / far3.Length();
            // The near point moves away from the camera by FarPlane times epsilon; e.g. FarPlane
            // 1000 moves it 0.1 units, so the near plane sits just behind the silhouette points.
            v3 += far3 * epsilon;
            far3 += cameraPosition;

            Vector3 far0 = v0 - cameraPosition;
            far0 *= distance / far0.Length();
            v0 += far0 * epsilon;
            far0 += cameraPosition;

            Vector3 far2 = v2 - cameraPosition;
            far2 *= distance / far2.Length();
            v2 += far2 * epsilon;
            far2 += cameraPosition;

            Vector3 far1 = v1 - cameraPosition;
            far1 *= distance / far1.Length();
            v1 += far1 * epsilon;
            far1 += cameraPosition;

            var frustumOfOcc = occ.Frustum;

            // The near plane passes through three near points and the far plane through three far
            // points; each of the four sides passes through near and far points of one silhouette
            // edge.
            frustumOfOcc[0] = new Plane(v1, v3, v0);
            frustumOfOcc[1] = new Plane(far3, far1, far0);
            frustumOfOcc[2] = new Plane(v3, v1, far1);
            frustumOfOcc[3] = new Plane(v0, v2, far0);
            frustumOfOcc[4] = new Plane(far1, v1, far0);
            frustumOfOcc[5] = new Plane(v3, far3, far2);


            // The average of the eight corners lies inside the volume and is used to orient the
            // planes.
            Vector3 center = v1 + v3 + far1 + far3 + v0 + v2 + far0 + far2;
            center /= 8;

            // Normal times -D is a point on the plane; any plane whose positive side holds the
            // centre is flipped, so the interior is on the back side that InFrustum tests for.
            for (int i = 0; i < frustumOfOcc.Length; i++)
            {
                var norm = frustumOfOcc[i].Normal * -frustumOfOcc[i].D;
                var dir = center - norm;
                if (Vector3.Dot(dir, frustumOfOcc[i].Normal) > 0)
                {
                    frustumOfOcc[i].Normal = -frustumOfOcc[i].Normal;
                    frustumOfOcc[i].D = -frustumOfOcc[i].D;
                }

                frustumOfOcc[i].Normalize();
            }
        }

        /// <summary>
        /// Reads entries 2*id and 2*id+1 of OcclusionBodies as min and max, e.g. id 3 reads entries
        /// 6 and 7; an id of -1 falls back to the entity's bounding box.
        /// </summary>
        private BoundingBox FindOccluderBodyForSingleBlock(Entity b)
        {
            int id = b.OcclusionBodyRef;
            if (id == -1) // Means if this entity is not a potential occluder (used simple for debug purposes)
            {
                return b.BoundingBox;
            }

            return new BoundingBox(OcclusionBodies[id * 2], OcclusionBodies[id * 2 + 1]);
        }
    }
}
