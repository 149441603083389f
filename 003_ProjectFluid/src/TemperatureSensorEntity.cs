/*
 * Each visual update, sums a volume-weighted heat over the lava bodies that reach into the pool
 * and divides it by TEMPERATURE_SENSOR_ACTIVATION_COUNT. The resulting ratio goes to a
 * TemperatureTriggerEntity found by TargetID. The target is looked up only once, and a failed
 * lookup is logged once and never retried.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Pool that sums the heat of the lava inside it and drives a named TemperatureTriggerEntity
    /// with the resulting ratio each visual update (the heat sibling of AciditySensorEntity).
    /// </summary>
    public class TemperatureSensorEntity : FluidPoolEntity
    {
        protected override EntityType _type
        {
            get { return EntityType.TemperatureSensor; }
        }

        /// <summary>
        /// A summed, volume-weighted heat of 2.9 gives a ratio of 1.0 on the target.
        /// </summary>
        public const float TEMPERATURE_SENSOR_ACTIVATION_COUNT = 2.90F;

        public readonly string TargetID;
        public bool TargetResolved { get; private set; }
        public TemperatureTriggerEntity Target { get; private set; }

        /// <summary>
        /// Square of half the pool scale: scale 1 gives 0.25.
        /// </summary>
        readonly float rangeSq;
        readonly Vector3 poolCenter;

        public TemperatureSensorEntity(
            Vector3 pos, FluidScene scene,
            string _TargetID,
            float _Scale = 1F, float YOffset = 0F,
            Effect eSolid = null,
            float ForceMultiplier = 1F,
            float DampingFactor = 1F)
            : base(pos, scene, _Scale, YOffset, eSolid, ForceMultiplier, DampingFactor)
        {
            borderColorMapName = "textures/temperaturesensor";
            PrefetchTextures();

            TargetID = _TargetID;
            rangeSq = (float)Math.Pow(_Scale * 0.5F, 2);
            // Half a scale above Center, which serves as the reference point for the distance
            // test.
            poolCenter = Center + new Vector3(0F, scale * 0.5F, 0F);
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);

            float factorCount = 0F;
            // fakeDepthList is filled by the pool base class; entries that are not lava are
            // skipped.
            int count = fakeDepthList.Count;
            for (int i = 0; i < count; i++)
            {
                LavaFluidEntity lava = fakeDepthList[i] as LavaFluidEntity;
                if (lava == null)
                {
                    continue;
                }
                // A lava body counts while its squared centre distance minus its squared radius is
                // below rangeSq. At distance 0.6 with radius 0.4, 0.36 − 0.16 = 0.20 < 0.25 for a
                // scale-1 pool, so it counts.
                if (Vector3.DistanceSquared(lava.Center, poolCenter) - lava.RadiusSquared >= rangeSq)
                {
                    continue;
                }
                // A lava body with RadiusCubic 0.064 adds exactly its Factor, and one with twice
                // that volume adds twice as much.
                factorCount += (lava.Factor * lava.RadiusCubic / 0.064F);
            }

            // Not clamped: a sum of 1.45 gives 0.5, and 5.8 gives 2.0.
            float ratioState = factorCount / TEMPERATURE_SENSOR_ACTIVATION_COUNT;
            // TargetResolved is set on success and failure alike. A found entity that is not a
            // TemperatureTriggerEntity leaves Target null.
            if (!TargetResolved)
            {
                Entity ent;
                if (scene.TryGetFirstEntityWithId(TargetID, out ent))
                {
                    Target = ent as TemperatureTriggerEntity;
                }
                else
                {
                    GameManager.Logger.LogError("temperaturesensorentity", "update", "failed to resolve target ID: " + TargetID, 0);
                }
                TargetResolved = true;
            }
            if (Target != null)
            {
                Target.SetState(ratioState);
            }
        }
    }
}
