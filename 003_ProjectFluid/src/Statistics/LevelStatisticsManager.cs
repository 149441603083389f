/*
 * Collects statistics for one play of a level in RecordingStatistics. It keeps the previous best
 * run and the level's achievable maxima beside it. Each On method updates the recording. It
 * forwards the event to GameManager.GameStatsMgr only when the level is a developer level and not
 * a special one. Hidden paintings and building blocks are counted once per id and shown against
 * the BestPossibleStatistics totals, with a sound. The Reversed methods only take ids back out of
 * the recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Statistics
{
    public class LevelStatisticsManager
    {
        /// <summary>
        /// These two flags gate every forward to the global statistics manager. Forwarding happens
        /// only when isDeveloperLevel is true and isSpecialLevel is false.
        /// </summary>
        private readonly bool isDeveloperLevel;
        private readonly bool isSpecialLevel;

        public LevelPlayStatistics RecordingStatistics { get; private set; }
        public LevelPlayStatistics LastBestStatistics { get; private set; }
        public LevelBestPossibleStatistics BestPossibleStatistics { get; private set; }

        /// <summary>
        /// Threshold on the accumulated walked distance. Both walking and time forwarding compare
        /// distSinceUpdate against it.
        /// </summary>
        private float WALKING_DIST_STATS_UPDATE= 1;
        private float distSinceUpdate = 0;
        private float timeSinceUpdate = 0;

        public LevelStatisticsManager(LevelPlayStatistics _lastBestStatistics, LevelBestPossibleStatistics _bestPossibleStatistics, bool isDeveloperLevel, bool isSpecialLevel)
        {
            this.isDeveloperLevel = isDeveloperLevel;
            this.isSpecialLevel = isSpecialLevel;
            // The assert runs only in debug builds. _bestPossibleStatistics must not be null,
            // because its LevelIndex is read on the next lines without a check.
            System.Diagnostics.Debug.Assert(_lastBestStatistics == null || _lastBestStatistics.LevelIndex == _bestPossibleStatistics.LevelIndex);
            
            // The previous best's CompletionNumber, or 0 when there is no previous best, becomes
            // the second argument of the new recording.
            int levelId = _lastBestStatistics != null ? _lastBestStatistics.CompletionNumber : 0;

            this.RecordingStatistics = new LevelPlayStatistics(_bestPossibleStatistics.LevelIndex, levelId);
            this.LastBestStatistics = _lastBestStatistics;
            this.BestPossibleStatistics = _bestPossibleStatistics;
        }

        /// <summary>
        /// The recording always gets the full distance, but only calls made after the total passes
        /// the threshold are forwarded. With a threshold of 1, calls of 0.6 and 0.6 forward only
        /// the second 0.6.
        /// </summary>
        public void OnDistanceWalked(float distanceWalked)
        {
            this.distSinceUpdate += distanceWalked;
            this.RecordingStatistics.WalkedDistance += distanceWalked;
            // distSinceUpdate is never reset, so once it passes the threshold every later call is
            // forwarded to the global walked distance.
            if (this.distSinceUpdate > WALKING_DIST_STATS_UPDATE)
            {
                if (this.isDeveloperLevel && !this.isSpecialLevel)
                {
                    GameManager.GameStatsMgr.OnDistanceWalked(distanceWalked);
                }
            }
        }

        public void OnTimeElapsed(float timeElapesed)
        {
            this.timeSinceUpdate += timeElapesed;
            this.RecordingStatistics.LevelPlayTime += timeElapesed;
            // Forwarding of play time is gated by walked distance, not by timeSinceUpdate. Time
            // spent before more than 1 unit has been walked stays local.
            if (this.distSinceUpdate > WALKING_DIST_STATS_UPDATE)
            {
                if (this.isDeveloperLevel && !this.isSpecialLevel)
                {
                    GameManager.GameStatsMgr.OnTimeElapsed(timeElapesed);
                }
            }
        }

        public void OnJumped()
        {
            this.RecordingStatistics.Jumps++;
            if (this.isDeveloperLevel && !this.isSpecialLevel)
            {
                GameManager.GameStatsMgr.OnJumped();
            }
        }

        public void OnGravishotFired(bool willAnchor)
        {
            // Every shot counts as fired. Anchored is counted in addition only when willAnchor is
            // true.
            this.RecordingStatistics.GraviShotsFired++;
            if (willAnchor)
            {
                this.RecordingStatistics.GraviShotsAnchored++;
            }
            if (this.isDeveloperLevel && !this.isSpecialLevel)
            {
                GameManager.GameStatsMgr.OnGravishotFired(willAnchor);
            }
        }

        public void OnDied(DamageKind kind)
        {
            this.RecordingStatistics.Deaths++;
            if (this.isDeveloperLevel && !this.isSpecialLevel)
            {
                GameManager.GameStatsMgr.OnDied(kind);
            }
        }

        public void OnHiddenPaintingFound(string hiddenPaintingId)
        {
            // A repeated id is ignored completely: no count, overlay, sound or forwarding.
            if (!this.RecordingStatistics.HiddenPaintingsFound.Contains(hiddenPaintingId))
            {
                this.RecordingStatistics.HiddenPaintingsFound.Add(hiddenPaintingId);

                // For example, 2 found of 3 shows "2 out of 3 hidden paintings found". When
                // exactly one painting is to be found, the plural s is dropped.
                GameManager.OverlayManager.Set("HIDDEN PAINTING FOUND", new TextOverlay(RecordingStatistics.HiddenPaintingsFound.Count + " out of " + BestPossibleStatistics.HiddenPaintingsToFind.Count + " hidden painting" + (BestPossibleStatistics.HiddenPaintingsToFind.Count == 1 ? "" : "s") + " found",
                    new Vector2(0.5f, 0.55f), Color.White, true,
                    GameManager.GameContentManager.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(@"fonts/all/PlayInfoText"), true, 5.0f, 1f, 0f));
                
                // The cue is placed at the current player's position and orientation.
                GameManager.SoundManager.QuickStartGeneral3DCue(Sounds.SoundManager.GeneralSound.HiddenPainting, GameManager.Scene.CurrentPlayer.Position, GameManager.Scene.CurrentPlayer.Forward, GameManager.Scene.CurrentPlayer.Up);

                if (this.isDeveloperLevel && !this.isSpecialLevel)
                {
                    GameManager.GameStatsMgr.OnHiddenPaintingFound(hiddenPaintingId);
                }
            }
        }

        public void OnBuildBlockCollected(int buildBlockId)
        {
            if (!this.RecordingStatistics.CollectedBuildBlocks.Contains(buildBlockId))
            {
                this.RecordingStatistics.CollectedBuildBlocks.Add(buildBlockId);

                // Same pattern as hidden paintings: the count is shown against the collectable
                // total, with "s" dropped when the total is 1.
                GameManager.OverlayManager.Set("COLLECTED_BUILDING_BLOCK", new TextOverlay(RecordingStatistics.CollectedBuildBlocks.Count + " out of " + BestPossibleStatistics.CollectableBuildBlocks.Count + " building block" + (BestPossibleStatistics.CollectableBuildBlocks.Count == 1 ? "" : "s") + " collected",
                    new Vector2(0.5f, 0.55f), Color.White, true,
                    GameManager.GameContentManager.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(@"fonts/all/PlayInfoText"), true, 5.0f, 1f, 0f));

                GameManager.SoundManager.AddNewSimpleSound("block_pickup", 1.0f, 0.0f, false).Play();

                if (this.isDeveloperLevel && !this.isSpecialLevel)
                {
                    GameManager.GameStatsMgr.OnBuildBlockCollected(buildBlockId);
                }
            }
        }

        /// <summary>
        /// Removing the id lets a later collect count, show and forward again. The global
        /// statistics are not told about the removal.
        /// </summary>
        public void OnBuildBlockCollectedReversed(int buildBlockId)
        {
            if (this.RecordingStatistics.CollectedBuildBlocks.Contains(buildBlockId))
            {
                this.RecordingStatistics.CollectedBuildBlocks.Remove(buildBlockId);
            }
        }

        /// <summary>
        /// Same once-per-id rule as collectibles, but with no overlay or sound.
        /// </summary>
        public void OnLavathrowerTriggered(int throwerId)
        {
            if (!this.RecordingStatistics.TriggeredLavaThrowers.Contains(throwerId))
            {
                this.RecordingStatistics.TriggeredLavaThrowers.Add(throwerId);
                if (this.isDeveloperLevel && !this.isSpecialLevel)
                {
                    GameManager.GameStatsMgr.OnLavathrowerTriggered(throwerId);
                }
            }
        }

        /// <summary>
        /// Removes the id so the same thrower can be recorded again. Nothing is forwarded.
        /// </summary>
        public void OnLavathrowerTriggeredReversed(int throwerId)
        {
            if (this.RecordingStatistics.TriggeredLavaThrowers.Contains(throwerId))
            {
                this.RecordingStatistics.TriggeredLavaThrowers.Remove(throwerId);
            }
        }

    }
}
