/*
 * Jostles dynamic bodies near registered entropy spots. ApplyEntropy walks each spot and gathers
 * the dynamic entities within its range that match its type filter. It drops excluded entities,
 * those that are not collidable body parents, and those whose bounding box misses the spot's
 * sphere. On a random roll it then pushes each remaining body with a random force that never
 * points toward the spot. The entity list is a reused scratch buffer, cleared before each spot's
 * query.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Jitter;
using Jitter.LinearMath;
using Jitter.Collision.Shapes;
using Jitter.Collision;

using ProjectFluid.Util;

using QUARAREN;

namespace ProjectFluid
{
    public class EntropySpotManager
    {
        private const float EntropyForceFactor = 10f;

        private readonly FluidScene scene;
        private readonly ProjFluidLogger logger;

        private ThreadSafeRandom rand;

        private readonly List<EntropySpot> activeSpots = new List<EntropySpot>();
        private List<Entity> entsInRange = new List<Entity>(16);

        public EntropySpotManager(FluidScene scene, ProjFluidLogger logger)
        {
            this.scene = scene;
            this.logger = logger;
            this.rand = new ThreadSafeRandom();
        }

        public void AddSpot(EntropySpot spot)
        {
            this.activeSpots.Add(spot);
        }

        public void RemoveSpot(EntropySpot spot)
        {
            this.activeSpots.Remove(spot);
        }

        public void ClearSpots()
        {
            this.activeSpots.Clear();
        }

        public void ApplyEntropy(float deltaSecs)
        {
            // Exponent for the roll below: the inverse of the scene's average physics update time.
            float scale = (1.0f / GameManager.Scene.Aver_PhysUpdTime);
            for (int i = 0; i < this.activeSpots.Count; i++)
            {
                EntropySpot spot = this.activeSpots[i];
                BoundingSphere bsphere = new BoundingSphere(spot.Center, spot.Range);
                this.entsInRange.Clear();
                this.scene.GetDynamicEntitiesInRadius(this.entsInRange, spot.Center, spot.Range, spot.TypeFilter);
                for (int j = 0; j < this.entsInRange.Count; j++)
                {
                    Entity e = this.entsInRange[j];
                    if ((spot.NotAffectedEntities == null || !spot.NotAffectedEntities.Contains(e)) && e.IsCollidableBodyParent)
                    {
                        if (e.BoundingBox.Intersects(bsphere))
                        {
                            IDynBodyEntity eBody = e as IDynBodyEntity;
                            if (eBody != null)
                            {
                                if (eBody.Body != null)
                                {
                                    // For a draw r, the test passes when r <
                                    // Probability^(1/scale). E.g. Probability 0.25 with an average
                                    // update time of 0.5 gives scale 2, so r² < 0.25, which means
                                    // r < 0.5.
                                    if (Math.Pow(this.rand.NextDouble(), scale) < spot.Probability)
                                    {
                                        // Wakes a sleeping body so it is simulated and the force
                                        // takes effect.
                                        if (!eBody.Body.IsActive)
                                        {
                                            eBody.Body.IsActive = true;
                                        }
                                        // Random direction with each component centered on zero;
                                        // it is not normalized, so its length varies from push to
                                        // push.
                                        JVector forceDir = new JVector(
                                            (float)((this.rand.NextDouble() - 0.5) * 2),
                                            (float)((this.rand.NextDouble() - 0.5) * 2),
                                            (float)((this.rand.NextDouble() - 0.5) * 2));
                                        // Despite its name, this vector points from the body
                                        // toward the spot. A positive dot product means the force
                                        // would pull toward the spot, so the force is flipped to
                                        // push outward or sideways.
                                        JVector spotToEnt = JitterConvert.Convert(spot.Center) - eBody.Body.Position;
                                        spotToEnt.Normalize();
                                        if (JVector.Dot(ref spotToEnt, ref forceDir) > 0)
                                        {
                                            //opposite direction
                                            forceDir.Negate();
                                        }
                                        // Applied after the flip, so flattening can remove the
                                        // outward part; only the horizontal motion remains.
                                        if (spot.PlaneOnly)
                                        {
                                            forceDir.Y = 0;
                                        }
                                        // Multiplying by mass gives every body the same
                                        // acceleration for a given spot Force.
                                        eBody.Body.AddForce(forceDir * (eBody.Body.Mass * EntropyForceFactor * spot.Force));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Immutable description of one spot: a sphere at Center with radius Range. A null
    /// NotAffectedEntities excludes nothing, and TypeFilter defaults to all types.
    /// </summary>
    public class EntropySpot
    {
        public readonly Vector3 Center;
        public readonly float Range;
        public readonly bool PlaneOnly;
        public readonly float Force;
        public readonly float Probability;
        public readonly EntityType TypeFilter;
        public readonly List<Entity> NotAffectedEntities;

        public EntropySpot(Vector3 center, float range, float force, float prob, bool planeOnly, EntityType typeFilter = EntityType.All, List<Entity> notAffectedEntities = null)
        {
            Center = center;
            Range = range;
            Force = force;
            Probability = prob;
            TypeFilter = typeFilter;
            NotAffectedEntities = notAffectedEntities;
            PlaneOnly = planeOnly;
        }
    }
}
