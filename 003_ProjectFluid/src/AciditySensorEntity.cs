/*
 * Measures how much acid fluid sits in this pool and drives a linked trigger with the result. On
 * each visualization update it sums a weighted amount over the AcidFluidEntity objects in the base
 * pool's fakeDepthList that reach into a range around the raised pool center. It divides that sum
 * by the activation count and passes the ratio to the target. The target is looked up by ID on the
 * first update only, and a failed lookup is logged once, after which the sensor never drives
 * anything.
 */
using System;
using QUARAREN;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class AciditySensorEntity : FluidPoolEntity
    {
        protected override EntityType _type
        {
            get { return EntityType.AcidSensor; }
        }

        /// <summary>
        /// Divisor for the summed acid amount, so a sum equal to this value yields a ratio of
        /// exactly 1.
        /// </summary>
        public const float ACID_SENSOR_ACTIVATION_COUNT = 2.90F;

        public readonly string TargetID;
        /// <summary>
        /// Set after the first lookup attempt, whether it succeeded or not, so the scene is
        /// searched at most once.
        /// </summary>
        bool _TargetResolved;
        public bool TargetResolved
        {
            get { return _TargetResolved; }
            private set { _TargetResolved = value; }
        }

        AcidityTriggerEntity _Target;
        public AcidityTriggerEntity Target
        {
            get { return _Target; }
            private set { _Target = value; }
        }

        readonly float rangeSq;
        readonly Vector3 poolCenter;

        public AciditySensorEntity(
            Vector3 pos, FluidScene scene,
            string _TargetID,
            float _Scale = 1F, float YOffset = 0F,
            Effect eSolid = null,
            float ForceMultiplier = 1F,
            float DampingFactor = 1F)
            : base(pos, scene, _Scale, YOffset, eSolid, ForceMultiplier, DampingFactor)
        {
            borderColorMapName = "textures/acidsensor";
            PrefetchTextures();

            TargetID = _TargetID;
            // The half-scale is squared once here so the loop can compare it with squared
            // distances; a scale of 1 gives 0.25, a reach of 0.5.
            rangeSq = (float)Math.Pow((double)(_Scale * 0.5F), 2);

            // The measuring point is the entity center raised by half the scale.
            poolCenter = Center + new Vector3(0F, scale * 0.5F, 0F);
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);

            float factorCount = 0F;

            int count = fakeDepthList.Count;
            for (int i = 0; i < count; i++)
            {
                FluidEntity fe = fakeDepthList[i];
                AcidFluidEntity acide = fe as AcidFluidEntity;
                if (acide == null)
                {
                    continue;
                }

                // skip non-relevant acide entities
                if (Vector3.DistanceSquared(acide.Center, poolCenter) - acide.RadiusSquared >= rangeSq)
                {
                    continue;
                }

                // Example: an entity with Factor 1 and RadiusCubic 0.064 adds exactly 1 to the
                // sum.
                factorCount += (acide.Factor * acide.RadiusCubic / 0.064F);
            }

            // Three such entities sum to 3.0 and give a ratio of about 1.03, because the ratio is
            // not clamped before it is passed to the target.
            float ratioState = factorCount / ACID_SENSOR_ACTIVATION_COUNT;
            if (!TargetResolved)
            {
                Entity ent;
                if (scene.TryGetFirstEntityWithId(TargetID, out ent))
                {
                    // If the found entity is of another type, Target stays null and SetState is
                    // never called.
                    Target = ent as AcidityTriggerEntity;
                }
                else
                {
                    GameManager.Logger.LogError("acidsensorentity", "update", "failed to resolve target ID: " + TargetID, 0);
                }

                // Set even after a failure, so a target added to the scene later is never picked
                // up.
                TargetResolved = true;
            }
            if (Target != null)
            {
                Target.SetState(ratioState);
            }
        }
    }
}
