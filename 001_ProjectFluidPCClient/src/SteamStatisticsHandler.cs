/*
 * Passes game events on to Steam user stats and achievements. Play and reverse time arrive as
 * fractional seconds, are summed in fields and written in whole seconds once a threshold is
 * passed, with the remainder kept. Counters are read, raised by one and written; collection totals
 * are written only when higher than the stored value, and some totals also show progress toward an
 * achievement. Each change is stored right away with StoreStats.
 */
using System;
using QUARAREN;
using Steamworks;
using ProjectFluid.Statistics;

namespace ProjectFluid_PCClient
{
    public class SteamStatisticsHandler : IGameStatsEventHandler
    {
        /// <summary>
        /// Seconds of play, and of reversed time, that must gather before the Steam stat is
        /// updated.
        /// </summary>
        private const int COLLECT_TIME_INTERVAL = 10;
        private const int COLLECT_TIMEREVERSE_INTERVAL = 2;

        /// <summary>
        /// Totals shown in the progress pop-ups, and how often progress is shown for each
        /// collectible.
        /// </summary>
        private const uint BBLOCK_COUNT = 42;
        private const uint BBLOCK_PROGRESS_FREQUENCY = 5; 
        private const uint LAVAMAGIC_COUNT = 42;
        private const uint LAVAMAGIC_PROGRESS_FREQUENCY = 5; 
        private const uint HPAINTING_COUNT = 12;

        private readonly Logger logger;

        /// <summary>
        /// Fractional seconds not yet written to Steam, carried between calls.
        /// </summary>
        private float collectedTimePlayed = 0.0f;
        private float collectedTimeReversed = 0.0f;

        public SteamStatisticsHandler(Logger log)
        {
            this.logger = log;
        }

        /// <summary>
        /// Stores any stats still pending when the game closes.
        /// </summary>
        public void OnClose()
        {
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Only whole seconds are written and the fraction is kept: 10.3 seconds collected
        /// (strictly over 10) adds 10 and leaves 0.3 for later.
        /// </summary>
        public void OnTimePlayed(float timeElapsed)
        {
            this.collectedTimePlayed += timeElapsed;
            if (this.collectedTimePlayed > COLLECT_TIME_INTERVAL)
            {
                int timeAdd = (int)this.collectedTimePlayed;
                this.collectedTimePlayed -= timeAdd;

                int oldTime;
                SteamUserStats.GetStat("TOTAL_PLAY_TIME", out oldTime);
                SteamUserStats.SetStat("TOTAL_PLAY_TIME", oldTime + timeAdd);
                SteamUserStats.StoreStats();
            }
        }

        /// <summary>
        /// Same scheme with a 2-second threshold: 2.5 collected adds 2 and keeps 0.5.
        /// </summary>
        public void OnTimeReversed(float timeElapsed)
        {
            this.collectedTimeReversed += timeElapsed;
            if (this.collectedTimeReversed > COLLECT_TIMEREVERSE_INTERVAL)
            {
                int timeAdd = (int)this.collectedTimeReversed;
                this.collectedTimeReversed -= timeAdd;

                int oldTime;
                SteamUserStats.GetStat("TOTAL_REVERSE_TIME", out oldTime);
                SteamUserStats.SetStat("TOTAL_REVERSE_TIME", oldTime + timeAdd);
                SteamUserStats.StoreStats();
            }
        }

        /// <summary>
        /// Read, add one, write and store at once, so a count is not lost if the game stops later.
        /// </summary>
        public void OnDied()
        {
            int oldValue;
            SteamUserStats.GetStat("TOTAL_DEATHS", out oldValue);
            SteamUserStats.SetStat("TOTAL_DEATHS", oldValue + 1);
            SteamUserStats.StoreStats();
        }

        public void OnShotAnchored()
        {
            int oldValue;
            SteamUserStats.GetStat("TOTAL_SHOTS_ANCH", out oldValue);
            SteamUserStats.SetStat("TOTAL_SHOTS_ANCH", oldValue + 1);
            SteamUserStats.StoreStats();
        }

        public void OnLevelStarted()
        {
            int oldValue;
            SteamUserStats.GetStat("TOTAL_LEVEL_STARTS", out oldValue);
            SteamUserStats.SetStat("TOTAL_LEVEL_STARTS", oldValue + 1);
            SteamUserStats.StoreStats();
        }

        public void OnLevelFinished()
        {
            int oldValue;
            SteamUserStats.GetStat("TOTAL_LEVEL_FINISHS", out oldValue);
            SteamUserStats.SetStat("TOTAL_LEVEL_FINISHS", oldValue + 1);
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Writes the total only when no value can be read or the new total is higher, so the stat
        /// never goes down; returns whether it wrote.
        /// </summary>
        public bool OnBuildblockCollected(int totalCollected)
        {
            int old;
            if (!SteamUserStats.GetStat("BBLOCKS_COLLECTED", out old) || totalCollected > old)
            {
                this.logger.LogInformation("Steam Achievement statistics update: BBLOCKS_COLLECTED, " + totalCollected, 0);
                SteamUserStats.SetStat("BBLOCKS_COLLECTED", totalCollected);
                SteamUserStats.StoreStats();

                // Progress shows at 2 and then at each multiple of 5 (5, 10, 15 …), never at 1;
                // e.g. 3 and 4 show nothing.
                if(totalCollected > 1 && (totalCollected == 2 || (totalCollected % BBLOCK_PROGRESS_FREQUENCY) == 0))
                {
                    SteamUserStats.IndicateAchievementProgress("ALL_BBLOCK", (uint)totalCollected, BBLOCK_COUNT);
                }

                return true;
            }
            else return false;
        }

        public bool OnLavaMagicTriggered(int totalTriggered)
        {
            int old;
            if (!SteamUserStats.GetStat("LAVAMAGICS_TRIGGERED", out old) || totalTriggered > old)
            {
                this.logger.LogInformation("Steam Achievement statistics update: LAVAMAGICS_TRIGGERED, " + totalTriggered, 0);
                SteamUserStats.SetStat("LAVAMAGICS_TRIGGERED", totalTriggered);
                SteamUserStats.StoreStats();

                if (totalTriggered > 1 && (totalTriggered == 2 || (totalTriggered % LAVAMAGIC_PROGRESS_FREQUENCY) == 0))
                {
                    SteamUserStats.IndicateAchievementProgress("ALL_LAVAMAGIC", (uint)totalTriggered, LAVAMAGIC_COUNT);
                }

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Same rule as the other totals, but progress toward 12 shows for every total above 1.
        /// </summary>
        public bool OnHiddenPaintingFound(int totalFound)
        {
            int old;
            if (!SteamUserStats.GetStat("HPAINTINGS_FOUND", out old) || totalFound > old)
            {
                this.logger.LogInformation("Steam Achievement statistics update: HPAINTINGS_FOUND, " + totalFound, 0);
                SteamUserStats.SetStat("HPAINTINGS_FOUND", totalFound);
                SteamUserStats.StoreStats();

                if (totalFound > 1)
                {
                    SteamUserStats.IndicateAchievementProgress("ALL_HPAINTING", (uint)totalFound, HPAINTING_COUNT);
                }

                return true;
            }
            else return false;
        }

        /// <summary>
        /// Each named achievement below is passed on to OnAchievementGeneric with its Steam ID.
        /// </summary>
        public bool OnAgonyAchievement()
        {
            return this.OnAchievementGeneric("AGONY");
        }

        public bool OnReincarnAchievement()
        {
            return this.OnAchievementGeneric("REINCARN");
        }

        public bool OnFireworksAchievement()
        {
            return this.OnAchievementGeneric("FIREWORKS");
        }

        public bool OnBurstBubbleAchievement()
        {
            return this.OnAchievementGeneric("BURST_BUBBLE");
        }

        public bool OnAchievementMinGravShot()
        {
            return this.OnAchievementGeneric("MIN_GRAV_SHOTS");
        }

        public bool OnAchievementMinLevelTime()
        {
            return this.OnAchievementGeneric("MIN_TIME_LEVELS");
        }

        public bool OnAchievementNoReverse()
        {
            return this.OnAchievementGeneric("NO_REVERSE_LEVELS");
        }

        public bool OnAchievementNoDeath()
        {
            return this.OnAchievementGeneric("NO_DEATH_LEVELS");
        }

        public bool OnAchievementThreeStar()
        {
            return this.OnAchievementGeneric("3_STAR_LEVELS");
        }

        public bool OnAchievementCurious()
        {
            return this.OnAchievementGeneric("CURIOUS");
        }

        /// <summary>
        /// Sets the achievement and stores it each time it is called, and returns true whatever
        /// Steam answers.
        /// </summary>
        public bool OnAchievementGeneric(String achId)
        {
            this.logger.LogInformation("Steam Achievement trigger: " + achId, 0);
            
            SteamUserStats.SetAchievement(achId);
            SteamUserStats.StoreStats();

            return true;
        }
    }
}
