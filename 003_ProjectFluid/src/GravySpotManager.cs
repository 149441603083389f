using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Jitter;
using Jitter.Dynamics;
using Jitter.LinearMath;
using System;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Manager for 3D gravity spots (volume based)
    /// </summary>
    public class GravySpotManager
    {
        private readonly FluidScene scene;
        private readonly ProjFluidLogger logger;

        /// <summary>
        /// Active gravity spots
        /// </summary>
        private readonly List<GravySpot> activeSpots = new List<GravySpot>();

        /// <summary>
        /// GameEntities in range of the gravy spot, will be sorted out if they fulfill further requirements
        /// </summary>
        private List<Entity> entsInRange = new List<Entity>(16);

        /// <summary>
        /// Ctor
        /// </summary>
        public GravySpotManager(FluidScene scene, ProjFluidLogger logger)
        {
            this.scene = scene;
            this.logger = logger;
        }

        #region 3D SPots

        /// <summary>
        /// Add spot
        /// </summary>
        public void AddSpot(GravySpot spot)
        {
            Debug.Assert(spot != null && !activeSpots.Contains(spot));
            if (spot != null && !activeSpots.Contains(spot))
                activeSpots.Add(spot);
        }

        /// <summary>
        /// Remove spot
        /// </summary>
        /// <param name="spot">The spot to remove</param>
        public void RemoveSpot(GravySpot spot)
        {
            Debug.Assert(spot != null && activeSpots.Contains(spot));
            if (spot != null && activeSpots.Contains(spot))
                activeSpots.Remove(spot);
        }

        public void TryRemoveSpot(GravySpot spot)
        {
            Debug.Assert(spot != null);
            if (spot != null && activeSpots.Contains(spot))
                activeSpots.Remove(spot);
        }

        /// <summary>
        /// Clear all of the spots
        /// </summary>
        public void ClearSpots()
        {
            activeSpots.Clear();
        }

        /// <summary>
        /// Apply gravity
        /// </summary>
        public void ApplyGravity(float deltaSecs)
        {
            for (int spotIndex = 0; spotIndex < activeSpots.Count; spotIndex++)
            {
                // A failure on one spot is logged and the loop moves on to the other spots.
                try
                {
                    GravySpot spot = activeSpots[spotIndex];
                    if (spot != null)
                    {
                        JVector gravyCenter = JitterConvert.Convert(spot.Center);
                        BoundingSphere bounds = new BoundingSphere(spot.Center, spot.Range);
                        // One list is reused for all spots, so ApplyGravity must not run more than
                        // once at the same time.
                        entsInRange.Clear();//reused list to avoid garbage
                        scene.GetDynamicEntitiesInRadius(entsInRange, spot.Center, spot.Range, spot.TypeFilter);
                        for (int j = 0; j < entsInRange.Count; j++)
                        {
                            Entity dynamicEnt = entsInRange[j];//predicted filtered by bounding sphere
                            if (dynamicEnt == null)
                            {
                                continue;//can be null if dead
                            }
                            if (spot.NotAffectedEntities != null && spot.NotAffectedEntities.Contains(dynamicEnt))
                            {
                                continue;
                            }
                            if (!dynamicEnt.IsCollidableBodyParent)
                            {
                                continue;
                            }
                            // The radius query is a coarse filter; the box test against the spot
                            // sphere is the real range check.
                            if (dynamicEnt.BoundingBox.Intersects(bounds))
                            {
                                IDynBodyEntity idbe = dynamicEnt as IDynBodyEntity;
                                // Static bodies and entities without a body are never pulled.
                                if (idbe == null || idbe.Body == null || idbe.Body.IsStatic)
                                    continue;

                                JVector pos = idbe.Body.Position;
                                JVector toCenter = JitterConvert.Convert(spot.Center) - pos;
                                // A body exactly at the center is skipped, because Normalize of a
                                // zero vector has no direction.
                                if (toCenter != JVector.Zero)
                                {
                                    if (!idbe.Body.IsActive)
                                    {
                                        // Fluid entities use their own WakeUp; other sleeping
                                        // bodies are just set active so the force takes effect.
                                        if (dynamicEnt is FluidEntity)
                                        {
                                            (dynamicEnt as FluidEntity).WakeUp();
                                        }
                                        else
                                        {
                                            idbe.Body.IsActive = true;
                                        }
                                    }
                                    // The pull scales with mass, so all bodies speed up at the
                                    // same rate whatever their weight.
                                    idbe.Body.AddForce((JVector.Normalize(toCenter)) * (idbe.Body.Mass * GameConstants.GRAVYSPOT_GRAVITYFORCE_FACTOR * spot.Force));
                                    idbe.Body.AddForce(JVector.Up * (idbe.Body.Mass * 0.05f * spot.Force));
                                    // Velocity loses Damping*deltaSecs of itself each step; at the
                                    // default 1.5 and 1/60 s that is 2.5% per frame. A product
                                    // above 1 reverses the motion.
                                    idbe.Body.LinearVelocity = idbe.Body.LinearVelocity - idbe.Body.LinearVelocity * spot.Damping * deltaSecs;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogException("GravySpotManager", "ApplyGravity(1)", ex);
                }                
            }
        }

        #endregion
    }

    /// <summary>
    /// A 3D gravity spot
    /// </summary>
    public class GravySpot
    {
        /// <summary>
        /// Position of the gravity spot
        /// </summary>
        public Vector3 Center;

        /// <summary>
        /// Radius of the gravity spot
        /// </summary>
        public float Range;

        /// <summary>
        /// Gravity Force
        /// </summary>
        public float Force;

        /// <summary>
        /// damping, higher values let particles stop faster (default: 1.5)
        /// </summary>
        public readonly float Damping;

        public readonly EntityType TypeFilter;
        public readonly List<Entity> NotAffectedEntities;

        /// <summary>
        /// virtual gravity spot that pulls dynamicly simulated entities into a direction, if dynamic enter range, damping is 1.5, force multi 1.0
        /// </summary>
        /// <param name="center"></param>
        /// <param name="range"></param>
        /// <param name="force"></param>
        /// <param name="typeFilter"></param>
        /// <param name="notAffectedEntities"></param>
        /// <param name="_Damping">crushes entities at this border range, 0.3 should be ok for some effects</param>
        public GravySpot(Vector3 center, float range, float force, EntityType typeFilter = EntityType.All, List<Entity> notAffectedEntities = null, float _Damping = -1.0f)
        {
            this.Center = center;
            this.Range = range;
            this.Force = force;
            this.TypeFilter = typeFilter;
            this.NotAffectedEntities = notAffectedEntities;
            // Any negative value, the -1 default included, selects the shared default damping.
            this.Damping = _Damping >= 0 ? _Damping : GameConstants.GRAVYSPOT_DAMPING_FACTOR;
        }
    }
}
