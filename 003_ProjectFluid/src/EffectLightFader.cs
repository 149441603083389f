/*
 * Keeps a fixed pool of 35 fading point lights keyed by entity, merges nearby lights of similar
 * colour into one, and draws them through deferred lighting. The entities and scratch arrays are
 * parallel, and each entity's EffectFaderTemp holds its slot index. Callers invoke Set every frame
 * a light should stay alive, which refreshes its fade-out timer. DispatchEffectLights, run once
 * per frame, counts timers down, draws unbatched lights with fade scaling, and frees slots whose
 * fade-out ran out. A light batched into a host is neither drawn nor timed itself; the host's
 * intensity and range grow instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public class EffectLightFader
    {
        public const float FADE_TIME = 1.5f; // in seconds
        public const int MAX_LIGHTS_IN_BATCHER = 35;
        public const int MAX_LIGHTS_DRAWN = 20;
        public const float BATCH_RADIUS = 1.5f;
        public const float BATCH_RADIUS_SQR = 2.25f;
        public const float MAX_EFFECT_LIGHT_DRAW_DISTANCE = 20;
        public const float MAX_EFFECT_LIGHT_DRAW_DISTANCE_SQR = 400;

        /// <summary>
        /// Elapsed time of the last dispatch; Set uses it for its position smoothing factors, so
        /// those factors lag one frame.
        /// </summary>
        private float lastElapsedTime = 0; // in seconds


        /// <summary>
        /// Per-slot light state. Batched is the host entity this light is merged into, and
        /// BatchTarget is the frame index when this light last served as a host.
        /// </summary>
        private class EffectPointLightInfo
        {
            public EffectPointLightInfo() { }
            public EffectPointLightInfo(Vector3 _Position, float _Range, Vector3 _Attenuation, Vector3 _Color, float _Intensity, bool _DoNotBatch, bool _DoPhong)
            {
                FadeInTimeRemaining = FADE_TIME;
                FadeTimeRemaining = FADE_TIME;
                Range = _Range;
                Attenuation = _Attenuation;
                Color = _Color;
                Intensity = _Intensity;
                Position = _Position;
                DoNotBatch = _DoNotBatch;
                DoPhong = _DoPhong;
            }

            public float FadeTimeRemaining;
            public float FadeInTimeRemaining;
            public Vector3 Position;
            public float Range;
            public Vector3 Attenuation;
            public Vector3 Color;
            public float Intensity;
            public Entity Batched = null;
            public int BatchTarget = 0;
            public bool DoNotBatch = false;
            public bool DoPhong = false;
            public bool IsPriorityLight = false;
        }

        private List<Entity> removal = new List<Entity>(16);
        /// <summary>
        /// The constructor fills this with reusable entries, so Set never allocates.
        /// </summary>
        private EffectPointLightInfo[] scratch = new EffectPointLightInfo[MAX_LIGHTS_IN_BATCHER];
        private Entity[] entities = new Entity[MAX_LIGHTS_IN_BATCHER];

        public EffectLightFader()
        {
            for (int i = 0; i < MAX_LIGHTS_IN_BATCHER; i++)
                scratch[i] = new EffectPointLightInfo();
        }

        /// <summary>
        /// Releases an entity's light at once. EffectFaderTemp is advanced by one (mod 35), so a
        /// later Set checks a different slot than the freed one. If the slot still holds this
        /// entity, the slot is cleared and its info zeroed, and the host it was batched into is
        /// abandoned as well.
        /// </summary>
        public void AbandonEffectLight(Entity ent)
        {
            int idx = ent.EffectFaderTemp;

            ent.EffectFaderTemp = (ent.EffectFaderTemp + 1) % entities.Length;

            Entity compareTo = entities[idx];
            if (!ReferenceEquals(compareTo, ent))
                return;

            entities[idx] = null;

            EffectPointLightInfo info = scratch[idx];
            if (info == null)
                return;

            info.Position = ent.Position;
            info.FadeInTimeRemaining = -1;
            info.FadeTimeRemaining = -1;
            info.Intensity = 0;
            if (info.Batched != null)
                AbandonEffectLight(info.Batched);
        }
        
        /// <summary>
        /// Registers or refreshes a light for this frame. When batching applies, the first matching
        /// neighbour absorbs the light and the method returns without updating this light's own
        /// fields. Otherwise it claims a slot if needed and copies all parameters. With all 35
        /// slots taken, the light is dropped.
        /// </summary>
        public void Set(Entity ent,
            float Range, Vector3 Attenuation, Vector3 Color, float Intensity,
            bool DoNotBatch, bool _DoPhong = false, Vector3? OverwritePosition = null, bool IsPriorityLight = false)
        {
            EffectPointLightInfo info = null;

            int curIndex = GameManager.FrameIndex;

            Vector3 pos = (OverwritePosition != null) ? ((Vector3)OverwritePosition) : ent.Position;
            Vector3 camPos = GameManager.Camera.Position;

            if (ReferenceEquals(entities[ent.EffectFaderTemp], ent))
                info = scratch[ent.EffectFaderTemp];

            float distancSq = (camPos - pos).LengthSquared();

            // Lights farther than 20 units from the camera are ignored, except in the scene whose
            // Index is 65534u.
            if (distancSq > MAX_EFFECT_LIGHT_DRAW_DISTANCE_SQR && 
                GameManager.Scene.Index != 65534u)
                return;

            // Squared radius within which lights may merge, shrunk at higher quality. For example,
            // Range 2 at quality 3 gives 4 × 0.7 = 2.8, so lights up to about 1.67 units apart
            // merge.
            float batchableAttenuationRadius = (Range * Range) * 
                (GameManager.PcQualityLevel < 3 ? 1 : 
                GameManager.PcQualityLevel < 4 ? 0.7f : 0.5f);

            if ((!DoNotBatch) && ((info == null) || // always batch when it's trying to allocate a new effect light
                (info.BatchTarget < curIndex - 5))) // if it's been 5 or more frames since
            {
                // An already batched light resumes scanning at its host's slot, so it finds that
                // host again before any later candidate.
                int startIndex = info != null && info.Batched != null ? info.Batched.EffectFaderTemp : 0;
                int len = entities.Length;
                for (int i = startIndex; i < len; i++)
                {
                    Entity possibleBatch = entities[i];
                    if (possibleBatch == null || ReferenceEquals(possibleBatch, ent))
                        continue;

                    EffectPointLightInfo possibleInfo = scratch[i];
                    // A host must itself be unbatched and batchable, so merges never chain.
                    if (possibleInfo.Batched != null || possibleInfo.DoNotBatch)
                        continue;

                    float colorDiffSq = (possibleInfo.Color - Color).LengthSquared();
                    
                    // dont batch if the colour isn't similar to the light we want to batch to
                    if (colorDiffSq > 0.1f)
                        continue;

                    Vector3 distance = possibleInfo.Position - pos;
                    float distSsq = Vector3.Dot(distance, distance);

                    if (distSsq > batchableAttenuationRadius)
                        continue;

                    if (info == null || !ReferenceEquals(info.Batched, possibleBatch))
                    {
                        // Pulls the host toward this light by at most 0.5% of the gap per merge.
                        // At 60 fps 1 − e^(−0.05) is about 0.049, so the 0.005 cap applies.
                        possibleInfo.Position -= distance * Math.Min(0.005f, (1.0f - (float)Math.Exp(-lastElapsedTime * 3)));

                        // Host intensity becomes 10% more than the brighter of the two, capped at
                        // 10: a host at 3 merging a light at 2 becomes 3.3.
                        possibleInfo.Intensity = Math.Min(10.0f, Math.Max(possibleInfo.Intensity, Intensity) * 1.1f);
                        if (GameManager.PcQualityLevel < 2)
                        {
                            possibleInfo.Range = Math.Max(possibleInfo.Range, Range * distance.Length());
                        }
                        else
                        {
                            possibleInfo.Range = Math.Max(possibleInfo.Range, Range * distance.Length() * 1.5f);
                            possibleInfo.Attenuation.Z = (float)Math.Pow(possibleInfo.Attenuation.Z, 0.9f);
                        }
                        // Marks the host as used this frame. For the next five frames this keeps
                        // the host from batching into others, and it makes the host's own position
                        // lerp instead of snap.
                        possibleInfo.BatchTarget = curIndex;

                        if (info == null)
                        {
                            // A new light takes the first free slot with a fresh fade-in and is
                            // linked to its host; if no slot is free, it is dropped.
                            for (int j = 0; j < entities.Length; j++)
                                if (entities[j] == null)
                                {
                                    entities[j] = ent;
                                    ent.EffectFaderTemp = j;
                                    info = scratch[ent.EffectFaderTemp];
                                    info.FadeInTimeRemaining = FADE_TIME;
                                    break;
                                }

                            if (info == null)
                                return;
                            info.Batched = possibleBatch;
                        }
                        else
                            scratch[ent.EffectFaderTemp].Batched = possibleBatch;
                    }
                    else
                    {
                        if (info == null)
                        {
                            info = scratch[ent.EffectFaderTemp];
                            info.FadeTimeRemaining = FADE_TIME;
                        }
                        else if (info.Batched != null)
                        {
                            // Already linked to this host: only a small further nudge, using
                            // e^(−3·dt) itself capped at 0.005.
                            possibleInfo.Position -= distance * Math.Min(0.005f, (float)Math.Exp(-lastElapsedTime * 3));
                        }
                    }

                    return;
                }
            }

            // Unbatched path: a new light claims the first free slot and fades in from zero.
            if (info == null)
            {
                int len = entities.Length;
                for (int i = 0; i < len; i++)
                {
                    if (entities[i] == null)
                    {
                        entities[i] = ent;
                        ent.EffectFaderTemp = i;
                        info = scratch[ent.EffectFaderTemp];
                        break;
                    }
                }

                if (info == null)
                    return;

                info.FadeInTimeRemaining = FADE_TIME;
            }
            else if (info.FadeTimeRemaining < FADE_TIME - 0.075 &&
                info.FadeTimeRemaining > 0)
            {
                // Reviving a light that is fading out: the fade-in is set so brightness continues
                // from the current level. For example, with 0.5 s left of 1.5, fade-in remaining
                // becomes 1.0, giving 1 − 1.0/1.5 = 1/3, the same as the fading level 0.5/1.5.
                info.FadeInTimeRemaining = (1 - info.FadeTimeRemaining / FADE_TIME) * FADE_TIME;
            }

            info.Attenuation = Attenuation;
            info.Color = Color;
            info.Intensity = Intensity;
            info.Range = Range;
            // Resetting to the full fade time is what keeps a light alive. Clearing Batched
            // unlinks it, so it is drawn on its own again.
            info.FadeTimeRemaining = FADE_TIME;
            info.Batched = null;
            info.DoNotBatch = DoNotBatch;
            info.DoPhong = _DoPhong;
            info.IsPriorityLight = IsPriorityLight;

            Vector3 deltaPosition = pos - info.Position;
            // Small moves, or moves right after acting as a host, are smoothed by at most 4% per
            // call (about 1.65% at 60 fps). Larger jumps and unbatchable lights snap to the new
            // position.
            if (!DoNotBatch && (((deltaPosition).LengthSquared() < batchableAttenuationRadius) ||
                (info.BatchTarget >= curIndex - 1))) // if we batched last frame, then lerp to it since it might have move quite abit
                // This lerp is really usefull when a EffectLight is getting translated
                info.Position += (deltaPosition) * Math.Min(0.04f, 1.0f - (float)Math.Exp(-lastElapsedTime));
            else
                info.Position = pos;
        }

        /// <summary>
        /// Empties all slots; the pooled info entries keep their old values, and entities keep
        /// their EffectFaderTemp.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < entities.Length; i++)
                entities[i] = null;
        }

        public void DispatchEffectLights(float elapsedTime, DeferredLighting lighter)
        {
            lastElapsedTime = elapsedTime;

            removal.Clear();

            // Counts every light that reaches the cap check, priority ones included. Past 20, only
            // priority lights are still drawn.
            int displayed = 0;
            int len = entities.Length;
            for (int i = 0; i < len; i++)
            {
                if (entities[i] == null)
                    continue;
                EffectPointLightInfo info = scratch[i];
                if (info.Batched != null)
                    continue;

                // Both timers run down together. Because Set resets the fade-out timer on each
                // call, a light refreshed every frame stays near full, e.g. (1.5 − 1/60)/1.5 ≈
                // 0.99.
                info.FadeTimeRemaining -= elapsedTime;
                info.FadeInTimeRemaining -= elapsedTime;
                if (info.FadeTimeRemaining < 0)
                {
                    removal.Add(entities[i]);
                    continue;
                }

                if (((displayed++) >= MAX_LIGHTS_DRAWN) && !info.IsPriorityLight)
                    continue;

                float intensity;
                // Fade-in ramps linearly to full over 1.5 s (0.75 s left gives 50%); after that,
                // brightness follows the fade-out timer.
                if (info.FadeInTimeRemaining > 0)
                    intensity = (info.Intensity * (1 - info.FadeInTimeRemaining / FADE_TIME));
                else
                    intensity = (info.Intensity * ((info.FadeTimeRemaining / FADE_TIME)));

                lighter.DrawPointLight(
                    info.Position,
                    info.Attenuation, info.Color,
                    info.Range,
                    intensity,
                    info.DoPhong ? ShadingMode.Phong : ShadingMode.Gouraud,
                    1.0f,
                    true);
            }

            // remove entities after the loop, simply to keep people safe from themselves
            len = removal.Count;
            for (int i = 0; i < len; i++)
                entities[removal[i].EffectFaderTemp] = null;
        }
    }
}
