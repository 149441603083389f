using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Glowing link from a charging conductive entity (Source) to the one it charges (Target),
    /// with a few short-lived lightning bolts along it.
    /// </summary>
    public class CurrentConnection : IDisposable
    {
        public const int MAX_LIGHTNING = 2;
        public const float LIGHTNING_TTL = 0.1f;

        public readonly Entity Source;
        public readonly Entity Target;

        private int visibleFrameIndex = -1;
        private readonly int[] lightningSlots = new int[MAX_LIGHTNING];
        private readonly float[] lightningTTL = new float[MAX_LIGHTNING];
        private int lightningCount = 0;

        public CurrentConnection(Entity a, Entity b)
        {
            Source = a;
            Target = b;
        }

        /// <summary> The charge state of the target, 1 when fully charged </summary>
        public float Strength
        {
            get
            {
                ConductiveComponent c = Target.GetConductiveComp();
                return c != null ? c.ChargeState : 0f;
            }
        }

        /// <summary> How far the target is stretched beyond the source's charge radius </summary>
        public float ConnectionStress
        {
            get
            {
                ConductiveComponent c = Target.GetConductiveComp();
                return c != null ? c.ConnectionStress : 0f;
            }
        }

        /// <summary> True if one of the ends drew itself in this frame </summary>
        public bool IsKnownVisible()
        {
            return visibleFrameIndex == GameManager.FrameIndex;
        }

        public void MarkVisible()
        {
            visibleFrameIndex = GameManager.FrameIndex;
        }

        public bool CanHaveMoreLighting()
        {
            return lightningCount < MAX_LIGHTNING;
        }

        public bool HasLighting()
        {
            return lightningCount > 0;
        }

        /// <summary> Adds a bolt from source to target; nothing happens when the manager is out of slots </summary>
        public void AddLightning()
        {
            if (!CanHaveMoreLighting()) return;
            LightningManager lm = GameManager.CurrentDrawManager.LightningManager;
            int slot;
            Lightning l = lm.GetSlot(out slot);
            if (l == null) return;
            Vector3 a = ((ICurrentConnectionEnd)Source).ChargeCenter;
            Vector3 b = ((ICurrentConnectionEnd)Target).ChargeCenter;
            l.GenerateToTarget(ref a, ref b);
            lightningSlots[lightningCount] = slot;
            lightningTTL[lightningCount] = LIGHTNING_TTL;
            lightningCount++;
        }

        /// <summary> Ages the bolts, frees the expired ones and draws the rest if draw is set </summary>
        public void UpdateDrawLightning(float elapsedSeconds, bool draw)
        {
            LightningManager lm = GameManager.CurrentDrawManager.LightningManager;
            for (int i = 0; i < lightningCount; i++)
            {
                lightningTTL[i] -= elapsedSeconds;
                if (lightningTTL[i] < 0f)
                {
                    lm.FreeSlot(lightningSlots[i]);
                    lightningCount--;
                    lightningSlots[i] = lightningSlots[lightningCount];
                    lightningTTL[i] = lightningTTL[lightningCount];
                    i--;
                }
                else if (draw)
                {
                    lm.cache[lightningSlots[i]].Draw(Strength, true);
                }
            }
        }

        public void Dispose()
        {
            LightningManager lm = GameManager.CurrentDrawManager.LightningManager;
            for (int i = 0; i < lightningCount; i++)
            {
                lm.FreeSlot(lightningSlots[i]);
            }
            lightningCount = 0;
        }
    }
}
