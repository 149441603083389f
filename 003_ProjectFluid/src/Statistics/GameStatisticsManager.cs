/*
 * Keeps two parallel sets of gameplay statistics, one for the account and one for the current
 * profile, and updates both on every game event. The constructor loads each set from its stats
 * file through GameManager.FileStreamProvider, or starts an empty set named by the account ID or
 * profile name when no file exists. Level starts and finishes save both sets immediately. Other
 * counters change only in memory until SaveGameStats runs, except collection events whose handler
 * asks for a save. Notifications go to the optional event handler, and only while
 * GameManager.IsDeveloperSceneActive is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid.Statistics
{
    public class GameStatisticsManager
    {
        /// <summary>
        /// May be null; every use below checks for null before calling it.
        /// </summary>
        private readonly IGameStatsEventHandler statEvtHandler;

        /// <summary>
        /// The SteamId of the current user
        /// </summary>
        public string AccountId
        {
            get;
            private set;
        }

        /// <summary>
        /// the stats of this user
        /// </summary>
        public GameStatistics AccountStatistics
        {
            get;
            private set;
        }

        /// <summary>
        /// Name of the current GameProfile
        /// </summary>
        public string ProfileName
        {
            get;
            private set;
        }

        /// <summary>
        /// the stats of the current gameprofile
        /// </summary>
        public GameStatistics ProfileStatistics
        {
            get;
            private set;
        }

        /// <summary>
        /// When a stats file exists, its stored data is used and the passed account ID or profile
        /// name is ignored for that set.
        /// </summary>
        public GameStatisticsManager(string _accountId, string _profileName, IGameStatsEventHandler _statEvtHandler)
        {
            this.statEvtHandler = _statEvtHandler;

            if (GameManager.FileStreamProvider.ExistsAccountStatFile())
            {
                using (var stream = GameManager.FileStreamProvider.GetAccountStatsLoadStream())
                {
                    AccountStatistics = new GameStatistics(stream);
                }
            }
            else
            {
                AccountStatistics = new GameStatistics(_accountId);
            }

            if (GameManager.FileStreamProvider.ExistsProfileStatFile())
            {
                using (var stream = GameManager.FileStreamProvider.GetProfileStatsLoadStream())
                {
                    ProfileStatistics = new GameStatistics(stream);
                }
            }
            else
            {
                ProfileStatistics = new GameStatistics(_profileName);
            }
        }

        /// <summary>
        /// Writes the account file first and then the profile file. Each stream is disposed by its
        /// using block even if writing throws.
        /// </summary>
        public void SaveGameStats()
        {
            using (var stream = GameManager.FileStreamProvider.GetAccountStatsSaveStream())
            {
                AccountStatistics.SaveToStream(stream);
            }
            using (var stream = GameManager.FileStreamProvider.GetProfileStatsSaveStream())
            {
                ProfileStatistics.SaveToStream(stream);
            }
        }

        /// <summary>
        /// Counts the start in both sets and marks the level unlocked in both. It saves, notifies
        /// the handler, and lets the level pack manager recheck unlocks.
        /// </summary>
        public void OnLevelStarted(uint levelIndex)
        {
            ProfileStatistics.UnlockedLevels.Add(levelIndex);
            AccountStatistics.UnlockedLevels.Add(levelIndex);
            AccountStatistics.LevelStarts++;
            ProfileStatistics.LevelStarts++;

            // Saving on every start keeps the start count on disk even if the game ends during the
            // level.
            SaveGameStats();

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnLevelStarted();
            }

            if (GameManager.LevelPackMgr != null)
            {
                GameManager.LevelPackMgr.CheckUnlockedLevels();
            }
        }

        /// <summary>
        /// Counts the finish and saves the same way as OnLevelFinished's counterpart for starts,
        /// then checks pack-wide achievements and level unlocks.
        /// </summary>
        public void OnLevelFinished(uint levelIndex)
        {
            ProfileStatistics.FinishedLevels.Add(levelIndex);
            AccountStatistics.FinishedLevels.Add(levelIndex);
            AccountStatistics.LevelFinishs++;
            ProfileStatistics.LevelFinishs++;

            SaveGameStats();

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnLevelFinished();

                // Returning here also skips the unlock check at the end of the method. That is
                // harmless, because that check needs LevelPackMgr as well.
                if (GameManager.LevelPackMgr == null)
                {
                    return;
                }

                List<LevelPlayStatistics> levStats = new List<LevelPlayStatistics>(GameManager.LevelPackMgr.LevelIndices.Count);

                // check for successful finish of gamestages ----------------
                bool mingravShotAchieved = true;
                bool minTimeAchieved = true;
                bool noReverseAchieved = true;
                bool noDieAchieved = true;
                bool threeStarsAchieved = true;

                // Each flag starts true and is cleared by any level whose best statistics miss
                // that goal, so an achievement fires only when every level in the pack meets it.
                // With an empty pack, all five fire.
                LevelPlayStatistics levelStat;
                foreach (uint lvlIndex in GameManager.LevelPackMgr.LevelIndices)
                {
                    levelStat = GameManager.LevelPackMgr.GetLevelBestStatistics(lvlIndex);

                    if (!levelStat.AchievedMinGravshots)
                    {
                        mingravShotAchieved = false;
                    }

                    if (!levelStat.AchievedMinTime)
                    {
                        minTimeAchieved = false;
                    }

                    if (!levelStat.AchievedNotUsedReverse)
                    {
                        noReverseAchieved = false;
                    }

                    if (!levelStat.AchievedNoDie)
                    {
                        noDieAchieved = false;
                    }

                    if (!levelStat.AchievedThreeStars)
                    {
                        threeStarsAchieved = false;
                    }
                }

                // These calls repeat on every qualifying finish, because nothing here remembers
                // that an achievement was already reported.
                if (mingravShotAchieved)
                {
                    statEvtHandler.OnAchievementMinGravShot();
                }

                if (minTimeAchieved)
                {
                    statEvtHandler.OnAchievementMinLevelTime();
                }

                if (noReverseAchieved)
                {
                    statEvtHandler.OnAchievementNoReverse();
                }

                if (noDieAchieved)
                {
                    statEvtHandler.OnAchievementNoDeath();
                }

                if (threeStarsAchieved)
                {
                    statEvtHandler.OnAchievementThreeStar();
                }
            }

            // finished a level, check level unlocks
            if (GameManager.LevelPackMgr != null)
            {
                GameManager.LevelPackMgr.CheckUnlockedLevels();
            }
        }

        /// <summary>
        /// Changes memory only, with no handler call and no save.
        /// </summary>
        public void OnDistanceWalked(float distanceWalked)
        {
            ProfileStatistics.WalkedDistance += distanceWalked;
            AccountStatistics.WalkedDistance += distanceWalked;
        }

        /// <summary>
        /// Rechnet die Spielzeit ab
        /// </summary>
        public void OnTimeElapsed(float timeElapesed)
        {
            // Adds the same amount to both sets and forwards it to the handler. Nothing is saved
            // until the next SaveGameStats call.
            ProfileStatistics.PlayTime += timeElapesed;
            AccountStatistics.PlayTime += timeElapesed;

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnTimePlayed(timeElapesed);
            }
        }

        /// <summary>
        /// Erhöht die Zeitumkehr
        /// </summary>
        public void OnTimeReversed(float timeElapesed)
        {
            // Accumulates reversal time the same way as play time, in both sets and then to the
            // handler.
            ProfileStatistics.TimeReverseTime += timeElapesed;
            AccountStatistics.TimeReverseTime += timeElapesed;

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnTimeReversed(timeElapesed);
            }
        }

        /// <summary>
        /// ++
        /// </summary>
        public void OnJumped()
        {
            ProfileStatistics.Jumps++;
            AccountStatistics.Jumps++;
        }

        /// <summary>
        /// ++
        /// etc
        /// </summary>
        public void OnGravishotFired(bool willAnchor)
        {
            ProfileStatistics.GraviShotsFired++;
            AccountStatistics.GraviShotsFired++;

            // Anchored shots are a subset of fired shots: both counters rise on an anchored shot,
            // and only anchoring is reported to the handler.
            if (willAnchor)
            {
                ProfileStatistics.GraviShotsAnchored++;
                AccountStatistics.GraviShotsAnchored++;


                if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
                {
                    statEvtHandler.OnShotAnchored();
                }
            }
        }

        /// <summary>
        /// Nun ists passiert
        /// </summary>
        /// <param name="kind"></param>
        public void OnDied(DamageKind kind)
        {
            ProfileStatistics.Deaths++;
            AccountStatistics.Deaths++;

            // Any DamageKind not listed here raises only the total Deaths count.
            switch (kind)
            {
                case DamageKind.Acid:
                    ProfileStatistics.DeathsAcid++;
                    AccountStatistics.DeathsAcid++;
                    break;

                case DamageKind.Crushed:
                    ProfileStatistics.DeathsCrushed++;
                    AccountStatistics.DeathsCrushed++;
                    break;

                case DamageKind.Current:
                    ProfileStatistics.DeathsCurrent++;
                    AccountStatistics.DeathsCurrent++;
                    break;

                case DamageKind.FallDown:
                    ProfileStatistics.DeathsFallDown++;
                    AccountStatistics.DeathsFallDown++;
                    break;

                case DamageKind.Lava:
                    ProfileStatistics.DeathsLava++;
                    AccountStatistics.DeathsLava++;
                    break;
            }

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                // The Agony check below uses account totals, so deaths from all profiles count.
                // Once all five kinds are above zero, it fires again on every later death.
                statEvtHandler.OnDied();

                // AgonyAchievement: alle todes arten
                if (AccountStatistics.DeathsAcid > 0 &&
                    AccountStatistics.DeathsCrushed > 0 &&
                    AccountStatistics.DeathsCurrent > 0 &&
                    AccountStatistics.DeathsFallDown > 0 &&
                    AccountStatistics.DeathsLava > 0)
                {
                    statEvtHandler.OnAgonyAchievement();
                }
            }
        }

        public void OnHiddenPaintingFound(string hiddenPaintingId)
        {
            // The Contains checks keep each ID listed at most once per set.
            if (!ProfileStatistics.HiddenPaintingsFound.Contains(hiddenPaintingId))
            {
                ProfileStatistics.HiddenPaintingsFound.Add(hiddenPaintingId);
            }

            if (!AccountStatistics.HiddenPaintingsFound.Contains(hiddenPaintingId))
            {
                AccountStatistics.HiddenPaintingsFound.Add(hiddenPaintingId);
            }

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                // The handler receives the account's count of distinct paintings, for example 3
                // after the third different one. A true return makes the method save immediately.
                if (statEvtHandler.OnHiddenPaintingFound(AccountStatistics.HiddenPaintingsFound.Count))
                {
                    this.SaveGameStats();
                }
            }
        }

        public void OnBuildBlockCollected(int buildBlockId)
        {
            // Same pattern as paintings, with build block IDs instead of painting IDs.
            if (!ProfileStatistics.CollectedBuildBlocks.Contains(buildBlockId))
            {
                ProfileStatistics.CollectedBuildBlocks.Add(buildBlockId);
            }
            
            if (!AccountStatistics.CollectedBuildBlocks.Contains(buildBlockId))
            {
                AccountStatistics.CollectedBuildBlocks.Add(buildBlockId);
            }

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                if (statEvtHandler.OnBuildblockCollected(AccountStatistics.CollectedBuildBlocks.Count))
                {
                    this.SaveGameStats();
                }
            }
        }

        public void OnLavathrowerTriggered(int throwerId)
        {
            // Same pattern for lava throwers; a repeated throwerId adds nothing but still notifies
            // the handler.
            if (!ProfileStatistics.TriggeredLavaThrowers.Contains(throwerId))
            {
                ProfileStatistics.TriggeredLavaThrowers.Add(throwerId);
            }

            if (!AccountStatistics.TriggeredLavaThrowers.Contains(throwerId))
            {
                AccountStatistics.TriggeredLavaThrowers.Add(throwerId);
            }

            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                if (statEvtHandler.OnLavaMagicTriggered(AccountStatistics.TriggeredLavaThrowers.Count))
                {
                    this.SaveGameStats();
                }
            }
        }

        /// <summary>
        /// This method and the ones below store no statistics. They only forward to the handler,
        /// and do nothing when it is missing or the developer scene is inactive.
        /// </summary>
        public void OnEvent_Reincarn()
        {
            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnReincarnAchievement();
            }
        }

        public void OnGenericAchievement(string achId)
        {
            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnAchievementGeneric(achId);
            }
        }

        public void OnFireworksAchievement()
        {
            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnFireworksAchievement();
            }
        }

        public void OnBurstBubbleAchievement()
        {
            if (statEvtHandler != null && GameManager.IsDeveloperSceneActive)
            {
                statEvtHandler.OnBurstBubbleAchievement();
            }
        }

    }
}
