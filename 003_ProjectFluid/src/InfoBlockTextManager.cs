/*
 * Loads a text file of keyed text blocks into memory and returns the lines for a key. A line
 * starting with "@" opens a new key, and each later non-blank line is added, trimmed, to that
 * key's list until the next "@" line. The constructor loads at once, and ReloadLoadInfoTexts
 * changes the path and loads again.
 */
using System;
using System.Collections.Generic;
using QUARAREN;
using System.Linq;


namespace ProjectFluid
{
    public class InfoBlockTextManager
    {
        private string infoFileLocation;
        readonly Logger logger;
        readonly Dictionary<String, List<String>> infoBlockTexts;

        public InfoBlockTextManager(string infoFileLocation, Logger logger)
        {
            this.infoFileLocation = infoFileLocation;
            this.logger = logger;
            infoBlockTexts = new Dictionary<string, List<string>>();
            LoadInfoTexts();
        }

        public void ReloadLoadInfoTexts(string infoFile)
        {
            infoFileLocation = infoFile;
            LoadInfoTexts();
        }

        public void LoadInfoTexts()
        {
            // Cleared first, so a load that fails partway keeps only the keys read before the
            // failing line.
            infoBlockTexts.Clear();
            try
            {
                string[] allLines = System.IO.File.ReadAllLines(infoFileLocation);
                logger.LogInformation("Read " + allLines.Length + " lines from " + infoFileLocation, 0);
                string currentKey = null;
                foreach (var line in allLines)
                {
                    // Only a "//" at the very start of a line marks a comment; an indented "//"
                    // line is kept as text.
                    if (line == null || line.Length == 0 || line.StartsWith("//"))
                    {
                        continue;
                    }
                    else if (line.StartsWith("@"))
                    {
                        currentKey = line.Substring(1).Trim();
                        // A key seen twice makes Add throw, and a text line before any "@" line
                        // indexes with a null key and throws; either way the catch below ends the
                        // load at that line.
                        infoBlockTexts.Add(currentKey, new List<String>());
                    }
                    else
                    {
                        var trimmedLine = line.Trim();
                        if (trimmedLine.Length > 0)
                        {
                            infoBlockTexts[currentKey].Add(line.Trim());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "InfoBlockTextLoader", e, 0);
            }
        }

        /// <summary>
        /// Returns the stored list itself, so callers share it. An unknown key gets a one-line
        /// placeholder list instead of null, and the lookup trims the key first.
        /// </summary>
        public List<String> GetLinesForKey(string key)
        {
            if (key != null && infoBlockTexts.ContainsKey(key.Trim()))
            {
                return infoBlockTexts[key.Trim()];
            }
            else
            {
                if (key == null) return (new List<String>() { "KEY FOR INFOBLOCK IS NULL" });
                if (key.Length == 0) return (new List<String>() { "NO ID SET FOR INFOBLOCK (EMPTY STRING AS ID)" });
                return (new List<String>() { "INFO MISSING FOR KEY \"" + key + "\"" });
            }
        }

    }
}
