// Stand-in for Steam (Steamworks.NET): user statistics and achievements, kept in memory so the
// game's reports can be read back. Answers false while Steam has not been initialised as owned.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achievements = new HashSet<string>();

        public static bool GetStat(string pchName, out int pData)
        {
            lock (stats)
            {
                pData = 0;
                if (!SteamAPI.Initialized)
                    return false;
                stats.TryGetValue(pchName, out pData);
                return true;
            }
        }

        public static bool SetStat(string pchName, int nData)
        {
            lock (stats)
            {
                if (!SteamAPI.Initialized)
                    return false;
                stats[pchName] = nData;
                return true;
            }
        }

        /// <summary>
        /// Saves nothing: stats and achievements live only in this process's memory, while Steam
        /// would upload them.
        /// </summary>
        public static bool StoreStats()
        {
            return SteamAPI.Initialized;
        }

        /// <summary>
        /// Shows no progress notification, unlike Steam.
        /// </summary>
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
        {
            return SteamAPI.Initialized;
        }

        public static bool SetAchievement(string pchName)
        {
            lock (stats)
            {
                if (!SteamAPI.Initialized)
                    return false;
                achievements.Add(pchName);
                return true;
            }
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            lock (stats)
            {
                pbAchieved = achievements.Contains(pchName);
                return SteamAPI.Initialized;
            }
        }
    }
}
