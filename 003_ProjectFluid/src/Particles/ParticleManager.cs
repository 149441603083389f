/*
 * Manages particle emitters. Factory methods build emitters and count them against a per-frame
 * creation cap. AddSpot files each spot in an active list and in one of three drawers chosen by
 * its draw order. RemoveSpot either takes a spot out of its drawer at once or moves it to a fading
 * list. Update must run once per frame: it resets both counters, registers the drawers with the
 * draw list, ages timed jobs, updates visible spots and drops spots that have finished fading.
 * Each drawer then draws what it holds, including spots that are fading out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    public class ParticleManager
    {
        #region Fields

        /// <summary>
        /// Spots that are live and updated each frame. A spot here is also in exactly one drawer
        /// list, unless its draw order matches none of the three cases.
        /// </summary>
        readonly List<ParticleSpot> particleEmitters = new List<ParticleSpot>();
        /// <summary>
        /// Spots removed with a fade time. They stay in their drawer, so they keep drawing and
        /// updating until FadingOutTime reaches FadingOutLength.
        /// </summary>
        readonly List<ParticleSpot> particleEmittersFadingOut = new List<ParticleSpot>();
        /// <summary>
        /// Timed plays queued by QuickPlayParticles. Update ends each one once its elapsed time
        /// exceeds its duration.
        /// </summary>
        readonly List<ParticleDrawJob> particleJobs = new List<ParticleDrawJob>();

        /// <summary>
        /// One drawer per ParticleDrawOrder value. AddSpot and RemoveSpotFromDrawing pick the
        /// drawer with the same switch, so a spot is always removed from the list it was added to.
        /// </summary>
        readonly ParticleDrawer alphaBlendDrawer = new ParticleDrawer();
        readonly ParticleDrawer alphaAddDrawer = new ParticleDrawer();
        readonly ParticleDrawer refractDrawer = new ParticleDrawer();

        Texture2D waterSteamTex;
        
        /// <summary>
        /// Only allow 15 new particle emitters each frame.
        /// </summary>
        int emittersCreatedThisFrame = 0;
        /// <summary>
        /// Counts AddSpot calls since the last Update, including forced ones. Only unforced adds
        /// are refused, once this reaches 15.
        /// </summary>
        int emittersAddedThisFrame = 0;

        #endregion

        
        #region Create Methods

        /// <summary>
        /// Builds a particle.manager and creates references to commonly used textures
        /// </summary>
        public ParticleManager()
        {
            // Loads the texture synchronously while the manager is built, so
            // GameManager.TextureManager must already exist.
            waterSteamTex = GameManager.TextureManager.LoadNoAsync<Texture2D>(@"particles\smoke01", null);
        }

        public ParticleSteamSpot CreateSteamSpot(Vector3 pos, float force, uint zones)
        {
            // Every factory increments the counter. Only the five methods further down that
            // compare it with 15 can refuse, so the uncapped factories still use up the budget of
            // the capped ones.
            emittersCreatedThisFrame++;

            return new ParticleSteamSpot(pos, force, zones);
        }

        public ParticleDustSpot CreateDustSpot(Vector3 pos, float force, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleDustSpot(pos, force, zones);
        }

        public ParticleSparkSphere CreateSparkSphere(Vector3 pos, float force, float radius, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleSparkSphere(pos, force, radius, zones);
        }

        public ParticleGrassBurn CreateGrassBurn(Vector3 pos, float force, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleGrassBurn(pos, force, zones);
        }

        public ParticleGrassSmoke CreateGrassSmoke(Vector3 pos, float force, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleGrassSmoke(pos, force, zones);
        }

        public ParticleAcidSphere CreateAcidSphere(Vector3 pos, float force, float radius, uint zones)
        {
            emittersCreatedThisFrame++;
            return new ParticleAcidSphere(pos, force, radius, zones);
        }

        public ParticleSparkLine CreateSparkLine(Vector3 pos, float force, Vector3 pt1, Vector3 pt2, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleSparkLine(pos, force, pt1, pt2, zones);
        }

        public ParticleBuildBlockExplosion CreateBuildBlockExplosion(Vector3 color, MagicBuildBlockEntity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleBuildBlockExplosion(color, parent, zones);
        }

        public ParticleBuildBlockImplosion CreateBuildBlockImplosion(Vector3 color, MagicBuildBlockEntity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleBuildBlockImplosion(color, parent, zones);
        }

        public ParticleBuildBlockEruption CreateBuildBlockEruption(Vector3 color, MagicBuildBlockEntity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleBuildBlockEruption(color, parent, zones);
        }

        public ParticleBuildBlockBonded CreateBuildBlockBonded(MagicBuildBlockEntity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleBuildBlockBonded(parent, zones);
        }

        public ParticleThrowPrepare CreateThrowPrepare(Vector3 color, Entity parent, uint zones, float lifeLength)
        {
            emittersCreatedThisFrame++;

            return new ParticleThrowPrepare(color, parent, zones, lifeLength);
        }

        public ParticleThrowAction CreateThrowAction(Vector3 color, Entity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleThrowAction(color, parent, zones);
        }

        public ParticleGraviTilt CreateGraviTilt(Vector3 position, float scale, GraviTiltEntity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleGraviTilt(position, scale, parent, zones);
        }

        public ParticleBouncerBox CreateBouncerBox(Vector3 position, float force, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleBouncerBox(position, force, zones);
        }

        public ParticlePlayerSpot CreatePlayerEmitter(PlayerEntity parent, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticlePlayerSpot(parent, zones);
        }

        public ParticleDragItemRay CreateDragItemRay(Vector3 pos, Vector3 color, uint zones)
        {
            emittersCreatedThisFrame++;

            return new ParticleDragItemRay(pos, color, zones);
        }

        public ParticleCurrentBreak CreateCurrentBreak(Vector3 pos, Vector3 dir, float force, uint zones, Vector3 color, bool enforceCreate = false)
        {
            emittersCreatedThisFrame++;

            // The increment comes before the check. After 14 creations this frame the next call
            // makes the count 15 and gets null unless enforceCreate is set, so callers must handle
            // a null return. The count still rises even when null is returned.
            if (emittersCreatedThisFrame >= 15 && !enforceCreate)
                return null;

            return new ParticleCurrentBreak(pos, dir, force, zones, color);
        }

        public ParticleGraviLaserImpact CreateGraviLaserImpact(Vector3 pos, float force, uint zones, Vector3 color, bool enforceCreate = false)
        {
            emittersCreatedThisFrame++;

            if (emittersCreatedThisFrame >= 15 && !enforceCreate)
                return null;

            return new ParticleGraviLaserImpact(pos, force, zones, color);
        }

        public ParticleSimpleEmitter CreateSimpleEmitter(Vector3 position, Vector3 direction, float force, Vector4 color, uint zones, bool enforceCreate = false)
        {
            emittersCreatedThisFrame++;

            if (emittersCreatedThisFrame >= 15 && !enforceCreate)
                return null;

            return new ParticleSimpleEmitter(position, direction, force, color, zones);
        }

        public ParticleBlockExplosion CreateBlockExplosion(Vector3 pos, float force, uint zones)
        {
            emittersCreatedThisFrame++;

            // This method has no enforce flag, so once the count reaches 15 it returns null until
            // the next Update resets the counter.
            if (emittersCreatedThisFrame >= 15)
                return null;

            return new ParticleBlockExplosion(pos, force, zones);
        }

        public ParticleMiniExplosion CreateMiniExplosion(Vector3 pos, float force, uint zones, Vector3 pStartColor, Vector3 pEndColor)
        {
            emittersCreatedThisFrame++;

            // Same cap as the block explosion, again with no way to force creation.
            if (emittersCreatedThisFrame >= 15)
                return null;

            return new ParticleMiniExplosion(pos, force, zones, pStartColor, pEndColor);
        }

        #endregion

        #region Functional Methods

        /// <summary>
        /// Queues a timed effect and adds its spot right away, always bypassing the per-frame add
        /// cap (AddSpot is called with true whatever enforceAdd says). With enforcePlay a null spot
        /// still gets a job; the add is then skipped, and Update skips disposing emitters for that
        /// null.
        /// </summary>
        public void QuickPlayParticles(ParticleSpot spotToPlay, float duration, bool enforceAdd, float fadeOutDur = 0.0f, bool enforcePlay=false)
        {
            // A null spot is only queued when enforcePlay is set. AddSpot then ignores it, and the
            // job only spends its duration before being removed.
            if (spotToPlay == null && !enforcePlay)
                return;            

            particleJobs.Add (new ParticleDrawJob(spotToPlay, duration, fadeOutDur));
            AddSpot(spotToPlay, true);
        }

        public void AddSpot(ParticleSpot spotToAdd, bool enforceAdd)
        {
            if (spotToAdd == null)
                return;  
          
            // The check comes before the increment, so 15 unforced adds succeed per frame and the
            // 16th is dropped silently. A forced add still raises the count.
            if (emittersAddedThisFrame >= 15 && !enforceAdd)
                return;
            emittersAddedThisFrame++;

            // Debug.Assert only runs in debug builds. In release a duplicate add puts the spot in
            // the active list twice.
            System.Diagnostics.Debug.Assert(!(particleEmitters.Contains(spotToAdd)), "Added ParticleSpot twice");
             
            // Fix mistake if you're adding it while it's fading.
            spotToAdd.FadingOut = false;
            spotToAdd.FadingOutTime = 0.0f;
            // A spot that is fading out is still in its drawer. Taking it off the fading list and
            // skipping the drawer add keeps it from being drawn twice.
            if (particleEmittersFadingOut.Contains(spotToAdd))
            {
                particleEmittersFadingOut.Remove(spotToAdd);
            }
            else
            {
                switch (spotToAdd.DrawOrder)
                {
                    case ParticleSpot.ParticleDrawOrder.AlphaBlend:
                        alphaBlendDrawer.ParticleEmitters.Add(spotToAdd);
                        break;
                    case ParticleSpot.ParticleDrawOrder.Additive:
                        alphaAddDrawer.ParticleEmitters.Add(spotToAdd);
                        break;
                    case ParticleSpot.ParticleDrawOrder.Refractive:
                        refractDrawer.ParticleEmitters.Add(spotToAdd);
                        break;
                }
            }
            
            particleEmitters.Add(spotToAdd);
        }

        public void RemoveSpot(ParticleSpot spotToRemove, float fadeOutTime = 0.0f)
        {
            if (spotToRemove == null)
                return; 
          
            // The spot leaves the active list first in both branches, so Update's main loop stops
            // updating it right away.
            particleEmitters.Remove(spotToRemove);

            // With a positive fade time the spot stays in its drawer and is timed from zero. Zero
            // or a negative value takes it off the screen at once.
            if (fadeOutTime > 0.0f)
            {
                spotToRemove.FadingOut = true;
                spotToRemove.FadingOutTime = 0.0f;
                spotToRemove.FadingOutLength = fadeOutTime;
                particleEmittersFadingOut.Add(spotToRemove);
                return;
            }            

            RemoveSpotFromDrawing(spotToRemove);
        }
        
        /// <summary>
        /// Takes a spot out of the drawer that matches its draw order. RemoveSpot and the fading
        /// pass in Update both end here, and neither touches the active list.
        /// </summary>
        void RemoveSpotFromDrawing(ParticleSpot spotToRemove)
        {
            if (spotToRemove == null)
                return;

            switch (spotToRemove.DrawOrder)
            {
                case ParticleSpot.ParticleDrawOrder.AlphaBlend:
                    alphaBlendDrawer.ParticleEmitters.Remove(spotToRemove);
                    break;
                case ParticleSpot.ParticleDrawOrder.Additive:
                    alphaAddDrawer.ParticleEmitters.Remove(spotToRemove);
                    break;
                case ParticleSpot.ParticleDrawOrder.Refractive:
                    refractDrawer.ParticleEmitters.Remove(spotToRemove);
                    break;
            }
        }

        public void Update(float deltaSecs, EntityDrawList Sorted, BoundingFrustum frustum)
        {
            #region INITS
            // The creation and add caps count calls made between two Updates, so resetting here
            // starts a fresh budget of 15 each.
            emittersCreatedThisFrame = 0;
            emittersAddedThisFrame = 0;

            uint visBits = GameManager.Scene.VisibleZoneBits;

            // The three drawers are added to the sorted draw list on every Update, under keys 2, 7
            // and 3.
            Sorted.Add(2, alphaBlendDrawer);
            Sorted.Add(7, alphaAddDrawer);
            Sorted.Add(3, refractDrawer);
            #endregion
            
            int i=0;
            #region ParticleDrawJobs
            ParticleDrawJob job;
            for (; i < particleJobs.Count; i++)
            {
                job = particleJobs[i];

                job.TimeElapsed += deltaSecs;
                
                // The comparison is strict, so with a duration of 1.0 and steps of 0.5 the job
                // survives the frame where elapsed time equals 1.0 and ends on the next one.
                if (job.TimeElapsed > job.TotalDuration)
                {
                    // Passing the job's fade time lets the spot fade out instead of vanishing.
                    // DisposeEmitters still runs right after this call, whether or not a fade was
                    // started.
                    RemoveSpot(job.Spot, job.FadeOutDur);
                    particleJobs.Remove(job);
                    if (job.Spot != null)
                        job.Spot.DisposeEmitters();
                    // Removing the job shifts later jobs down one slot. Stepping back keeps the
                    // loop from skipping the next job.
                    i--;
                }   
            }
            #endregion


            i = 0;
            #region ParticleSpots
            ParticleSpot spot;
            ContainmentType cone;
            BoundingBox spotBox;
            while (i < particleEmitters.Count)
            {
                spot = particleEmitters[i];

                // Zones of 0 means the spot is always considered. Otherwise it needs at least one
                // bit in common with the visible zones. For example, Zones 0b0110 with visible
                // bits 0b0100 is updated, but Zones 0b0001 is skipped and gets neither update
                // call.
                if ((spot.Zones != 0) && ((spot.Zones & visBits) == 0))
                {
                    i++;
                    continue;
                }

                spotBox = spot.BoundingBox;
                frustum.Contains(ref spotBox, out cone);

                // Spots fully outside the frustum get OmitUpdate. Spots inside or partly inside
                // get UpdateWithSilentDelta.
                if (cone == ContainmentType.Disjoint)
                    spot.OmitUpdate(deltaSecs);
                else 
                    spot.UpdateWithSilentDelta(deltaSecs);

                i++;
            }
            #endregion

            i=0;
            #region FadingParticleSpots
            while (i < particleEmittersFadingOut.Count)
            {
                spot = particleEmittersFadingOut[i];

                // Fade time grows before the zone test, so a spot in a hidden zone still finishes
                // fading. With a length of 0.5 and steps of 0.2 it is updated at 0.2 and 0.4, then
                // removed when it reaches 0.6.
                spot.FadingOutTime += deltaSecs;
                if (spot.FadingOutTime < spot.FadingOutLength)
                {
                    if ((spot.Zones != 0) && ((spot.Zones & visBits) == 0))
                    {
                        i++;
                        continue;
                    }
                    spotBox = spot.BoundingBox;
                    frustum.Contains(ref spotBox, out cone);

                    if (cone == ContainmentType.Disjoint)
                        spot.OmitUpdate(deltaSecs);
                    else spot.UpdateWithSilentDelta(deltaSecs);
                    i++;
                }
                else
                {
                    // Only the drawer still holds a faded spot, because RemoveSpot already took it
                    // off the active list. RemoveAt without advancing i moves on to the element
                    // that shifted into this slot.
                    RemoveSpotFromDrawing(spot);
                    particleEmittersFadingOut.RemoveAt(i);
                }
            }
            #endregion
        }

        /// <summary>
        /// Empties every list, including the drawers and pending jobs. Spots dropped here do not
        /// have DisposeEmitters called on them.
        /// </summary>
        public void Clear()
        {
            particleEmitters.Clear();
            particleEmittersFadingOut.Clear();
            
            alphaBlendDrawer.ParticleEmitters.Clear();
            alphaAddDrawer.ParticleEmitters.Clear();
            refractDrawer.ParticleEmitters.Clear();

            particleJobs.Clear();
        }
        #endregion
    }

    /// <summary>
    /// Draws the spots in one list, given to the draw list by ParticleManager.Update. The list
    /// holds both active and fading spots.
    /// </summary>
    class ParticleDrawer : ICustomDrawable
    {
        public readonly List<ParticleSpot> ParticleEmitters = new List<ParticleSpot>();

        /// <summary>
        /// The stage argument is not used. Every spot in the list is tested the same way.
        /// </summary>
        public void Draw(float elapsedSeconds, int stage)
        {
            uint visBits = GameManager.Scene.VisibleZoneBits;

            #region Draw Crap
            Matrix view = GameManager.Camera.View;
            Matrix proj = GameManager.Camera.Projection;
            // Culling here uses the camera's CullFrustum, not the frustum passed to
            // ParticleManager.Update. A spot can therefore be updated as visible but not drawn, or
            // the other way round.
            BoundingFrustum frus = GameManager.Camera.CullFrustum;
            int i = 0;
            ParticleSpot spot;
            while (i < ParticleEmitters.Count)
            {
                spot = ParticleEmitters[i];                
                
                // Same zone rule as Update: Zones 0 always passes, otherwise the spot needs at
                // least one bit in common with the visible zones.
                if ((spot.Zones != 0) && ((spot.Zones & visBits) == 0))
                {
                    i++;
                    continue;
                }

                if (frus.Intersects(spot.BoundingBox))
                    spot.Draw(elapsedSeconds, ref view, ref proj);
                i++;
            }
            #endregion
        }
    }

    /// <summary>
    /// One timed play. Update adds the frame time to TimeElapsed until it exceeds TotalDuration,
    /// then removes Spot with FadeOutDur as its fade time.
    /// </summary>
    class ParticleDrawJob
    {
        #region Fields

        /// <summary>
        /// May be null when QuickPlayParticles is called with enforcePlay. Update checks for null
        /// before disposing emitters.
        /// </summary>
        public readonly ParticleSpot Spot;
        public readonly float TotalDuration;
        public readonly float FadeOutDur;

        /// <summary>
        /// The only mutable field. It starts at zero and only Update advances it.
        /// </summary>
        public float TimeElapsed;
        #endregion

        #region Functional Methods

        public ParticleDrawJob(ParticleSpot spot, float duration, float fadeOutDur)
        {
            Spot = spot;
            TotalDuration = duration;
            FadeOutDur = fadeOutDur;
            TimeElapsed = 0.0f;
        }
        #endregion
    }
}
