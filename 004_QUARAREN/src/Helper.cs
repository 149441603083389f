using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace QUARAREN
{
    /// <summary>
    /// Small shared helpers: random numbers, differences, lists as text, process and paths.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Shared random source; safe to use from several threads.
        /// </summary>
        public static readonly ThreadSafeRandom Random = new ThreadSafeRandom();

        /// <summary>
        /// A random value from min (inclusive) to max (exclusive).
        /// </summary>
        public static float GetRandomSingle(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }

        /// <summary>
        /// A random value from min (inclusive) to max (exclusive).
        /// </summary>
        public static int GetRandomInt32(int min, int max)
        {
            return Random.Next(min, max);
        }

        /// <summary>
        /// The distance between two values, always positive.
        /// </summary>
        public static float Diff(float value1, float value2)
        {
            return Math.Abs(value1 - value2);
        }

        /// <summary>
        /// Splits a text like "1; 2; 3" into its entries. Empty entries are left out, so an empty
        /// text gives an empty list.
        /// </summary>
        public static List<string> GetListFromString(string text)
        {
            List<string> list = new List<string>();
            foreach (string entry in text.Split(';'))
            {
                if (entry.Trim().Length > 0)
                    list.Add(entry.Trim());
            }
            return list;
        }

        /// <summary>
        /// Joins the entries to a text that GetListFromString reads back.
        /// </summary>
        public static string GetStringFromList<T>(List<T> list)
        {
            return string.Join("; ", list);
        }

        /// <summary>
        /// Ends the running process at once, without any further clean-up.
        /// </summary>
        public static void KillApplication()
        {
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// The roaming application data folder of the current user.
        /// </summary>
        public static string GetPath_ApplicationData()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }
    }
}
