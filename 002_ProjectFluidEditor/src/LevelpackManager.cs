/*
 * Holds one level pack in memory and keeps it in three text files inside a folder named after the
 * pack. The pack's data is its name, its description, an ordered list of game level ids and info
 * block texts grouped by block name. CreateNewLevelpack makes the folder and writes all three
 * files. TryLoadLevelpack first checks that the folder and files exist, then reads the levels, the
 * info and the texts in that order. The setters write their data straight back to disk. File
 * errors are shown through MessageboxHelper and reported as a false return, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProjectFluidEditor.GUI;
using System.IO;

namespace ProjectFluidEditor
{
    public class LevelpackManager
    {
        /// <summary>
        /// Set true only after a successful create or full load, and cleared at the start of each
        /// load, so a failed load leaves it false.
        /// </summary>
        public bool LevelpackLoaded { get; private set; }
        public string LevelpackName { get; private set; }
        /// <summary>
        /// Built from LevelpackName on every read, so each Load and Save targets whichever pack
        /// name is current at the time of the call.
        /// </summary>
        public string LevelpackPath { get
        {
            return EditorManager.LevelDataPath + "\\LevelPacks\\" + LevelpackName;
        }
        }

        /// <summary>
        /// The game levels in the order they are stored in LP_Levels.txt. It stays null until a
        /// pack is created or loaded.
        /// </summary>
        List<uint> gameLevelList;
        string packDescription;
        /// <summary>
        /// Each key is a block name taken from a line starting with '@'; its list holds that
        /// block's text lines in file order.
        /// </summary>
        Dictionary<string, List<string>> infoBlockTexts;

        public bool CreateNewLevelpack(string packName, string packDescr)
        {
            string packPath = EditorManager.LevelDataPath + "\\LevelPacks\\" + packName;
            // An existing folder stops creation before any file is touched.
            if (Directory.Exists(packPath))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to create levelpack \"" + packName + "\"" + ": Already a levelpack folder with this name", MessageBoxButtons.OK);
                return false;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(packPath);
                    // The name has to be set before the saves below, because each of them builds
                    // its path from LevelpackPath.
                    LevelpackName = packName;
                    gameLevelList = new List<uint>();
                    packDescription = packDescr;
                    infoBlockTexts = new Dictionary<string, List<string>>();
                    SaveLpInfo();
                    SaveLpLevels();
                    SaveLpInfoBlockTexts();
                    // The Save methods catch and report their own errors, so only a failure in
                    // CreateDirectory reaches the catch below and returns false.
                    LevelpackLoaded = true;
                    return true;
                }
                catch (Exception ex)
                {
                    MessageboxHelper.ShowEditorErrorMessage("Unable to create levelpack \"" + packName + "\"" + ": " + ex.Message, MessageBoxButtons.OK);
                    return false;
                }
            }
        }

        public bool TryLoadLevelpack(string packToLoad)
        {
            // Asking for the pack that is already loaded returns at once and does not reread its
            // files.
            if (packToLoad == LevelpackName && LevelpackLoaded)
                return true;
            // These checks run before any state changes, so a missing folder or file leaves the
            // previously loaded pack untouched.
            string packPath = EditorManager.LevelDataPath + "\\LevelPacks\\" + packToLoad;
            if (!Directory.Exists(packPath))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to load levelpack \"" + packToLoad + "\"" + ": No pack folder", MessageBoxButtons.OK);
                return false;
            }
            else if (!File.Exists(packPath + "\\LP_Info.txt"))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to load levelpack \"" + packToLoad + "\"" + ": No LP_Info.txt file", MessageBoxButtons.OK);
                return false;
            }
            else if (!File.Exists(packPath + "\\LP_Info.txt"))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to load levelpack \"" + packToLoad + "\"" + ": No LP_Info.txt file", MessageBoxButtons.OK);
                return false;
            }
            else if (!File.Exists(packPath + "\\LP_InfoBlockTexts.txt"))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to load levelpack \"" + packToLoad + "\"" + ": No LP_InfoBlockTexts.txt file", MessageBoxButtons.OK);
                return false;
            }
            else if (!File.Exists(packPath + "\\LP_Levels.txt"))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to load levelpack \"" + packToLoad + "\"" + ": No LP_Levels.txt file", MessageBoxButtons.OK);
                return false;
            }
            // From here on, a failing step leaves LevelpackLoaded false. LevelpackName then points
            // at the new pack, and the fields read so far are already replaced.
            LevelpackLoaded = false;
            LevelpackName = packToLoad;

            if (!LoadLpLevels())
                return false;
            if (!LoadLpInfo())
                return false;
            if (!LoadLpInfoBlockTexts())
                return false;

            LevelpackLoaded = true;
            return true;
        }

        public bool RenameLevelpack(string newName)
        {
            if (!LevelpackLoaded)
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to rename levelpack - no levelpack loaded", MessageBoxButtons.OK);
                return false;
            }
            string newPath = EditorManager.LevelDataPath + "\\LevelPacks\\" + newName;
            if (Directory.Exists(newPath))
            {
                MessageboxHelper.ShowEditorErrorMessage("Unable to rename levelpack to \"" + newName + "\": Already a levelpack folder with this name", MessageBoxButtons.OK);
                return false;
            }
            else
            {
                try
                {
                    // The whole folder moves. LevelpackName changes only after the move succeeds,
                    // so LevelpackPath never points at a folder that does not exist yet.
                    Directory.Move(LevelpackPath, newPath);
                    LevelpackName = newName;
                    return true;
                }
                catch (Exception e)
                {
                    MessageboxHelper.ShowEditorErrorMessage("Error when renaming levelpack: " + e.Message, MessageBoxButtons.OK);
                    return false;
                }
            }
        }

        public string GetPackDescription()
        {
            return packDescription;
        }

        public void SetPackDescription(string descr)
        {
            // The field changes even if the save fails; SaveLpInfo shows its own error and returns
            // nothing.
            packDescription = descr;
            SaveLpInfo();
        }

        /// <summary>
        /// Lines before "$Description:" are ignored, and all lines after it are joined with CRLF.
        /// For example, the lines "$Description:", "Hello" and "World" give "Hello\r\nWorld".
        /// Without the marker, the description is empty.
        /// </summary>
        bool LoadLpInfo()
        {
            string infoPath = LevelpackPath + "\\LP_Info.txt";
            if (File.Exists(infoPath))
            {
                try
                {
                    packDescription = "";
                    using (TextReader tr = new StreamReader(infoPath))
                    {
                        string line;
                        while ((line = tr.ReadLine()) != null)
                        {
                            if (line == "$Description:")
                            {
                                line = tr.ReadLine();
                                if (line != null)
                                {
                                    packDescription = line;
                                    // This inner loop reads to the end of the file, so the outer
                                    // loop stops right after it.
                                    while ((line = tr.ReadLine()) != null)
                                    {
                                        packDescription += "\r\n" + line;
                                    }
                                }
                            }
                        }

                        return true;
                    }
                }
                catch (Exception e)
                {
                    MessageboxHelper.ShowEditorErrorMessage("Failed to read " + infoPath + ": " + e.Message, MessageBoxButtons.OK);
                    return false;
                }
            }
            else 
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to read " + infoPath + ": No LP_Info.txt file", MessageBoxButtons.OK);
                return false; 
            }
        }

        void SaveLpInfo()
        {
            string infoPath = LevelpackPath + "\\LP_Info.txt";
            try
            {
                // The StreamWriter replaces any existing file. A multi-line description is written
                // with its line breaks, which LoadLpInfo splits apart and joins again with CRLF.
                using (TextWriter tw = new StreamWriter(infoPath))
                {
                    tw.WriteLine("# Level Pack Information");
                    tw.WriteLine("$Description:");
                    tw.WriteLine(packDescription);
                }
            }
            catch (Exception e)
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to save " + infoPath + ": " + e.Message, MessageBoxButtons.OK);
            }
        }

        public List<uint> GetGameLevelList()
        {
            // A copy is returned, so changes made by callers do not reach the stored list.
            return new List<uint>(gameLevelList);
        }

        public List<uint> GetAllLevelList()
        {
            List<uint> allLevels = new List<uint>();
            try
            {
                foreach (FileInfo fi in EditorManager.GetAllLevelFiles())
                {
                    // The id is the file name with its last four characters removed, so "17"
                    // followed by a four-character extension gives 17. A name that fails to
                    // convert ends the loop, and the ids collected before it are still returned.
                    allLevels.Add(Convert.ToUInt32(fi.Name.Substring(0, fi.Name.Length - 4)));
                }
            }
            catch (Exception e)
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to load all levels list: " + e.Message, MessageBoxButtons.OK);
            }
            return allLevels;
        }

        public List<uint> GetNonGameLevelList()
        {
            List<uint> allLevels = GetAllLevelList();
            List<uint> gameLvls = GetGameLevelList();
            List<uint> nonGameLevels = new List<uint>();

            // Each level is checked with a linear Contains against the pack list, and the order of
            // GetAllLevelList is kept.
            foreach (uint lvl in allLevels)
            {
                if (!gameLvls.Contains(lvl))
                    nonGameLevels.Add(lvl);
            }

            return nonGameLevels;
        }

        public void SetGameLevelList(List<uint> levels)
        {
            // The caller's list is stored as it is, not copied, so later changes by the caller
            // show up in the next save.
            gameLevelList = levels; 
            SaveLpLevels();
        }

        bool LoadLpLevels()
        {
            string levelsPath = LevelpackPath + "\\LP_Levels.txt";
            // The list is reset before anything else. If a line fails to parse, the list keeps the
            // entries read before it and the load returns false.
            gameLevelList = new List<uint>();
            if (File.Exists(levelsPath))
            {
                try
                {
                    using (TextReader tr = new StreamReader(levelsPath))
                    {
                        string line;
                        while ((line = tr.ReadLine()) != null)
                        {
                            // Blank lines and lines starting with '#' are skipped. Any other line
                            // must convert to a uint; "-1" or "abc" throws and fails the whole
                            // load.
                            if (line != string.Empty && !line.StartsWith("#"))
                            {
                                gameLevelList.Add(Convert.ToUInt32(line));
                            }
                        }

                        return true;
                    }
                }
                catch (Exception e)
                {
                    MessageboxHelper.ShowEditorErrorMessage("Failed to read " + levelsPath + ": " + e.Message, MessageBoxButtons.OK);
                    return false;
                }
            }
            else
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to read " + levelsPath + ": No LP_Levels.txt file", MessageBoxButtons.OK);
                return false;
            }
        }

        void SaveLpLevels()
        {
            string levelsPath = LevelpackPath + "\\LP_Levels.txt";
            try
            {
                using (TextWriter tw = new StreamWriter(levelsPath))
                {
                    // The header starts with '#', so LoadLpLevels skips it when the file is read
                    // back.
                    tw.WriteLine("# All MapPack levels (level menu order");
                    foreach (uint i in gameLevelList)
                    {
                        tw.WriteLine(i.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to save " + levelsPath + ": " + e.Message, MessageBoxButtons.OK);
            }
        }

        public Dictionary<string,List<string>> GetInfoBockTexts()
        {
            // The dictionary is new, but its List values are the same objects as the stored ones.
            return new Dictionary<string, List<string>>(infoBlockTexts);
        }

        public void SetInfoBockTexts(Dictionary<string,List<string>> texts)
        {
        }

        bool LoadLpInfoBlockTexts()
        {
            string infoTextsPath = LevelpackPath + "\\LP_InfoBlockTexts.txt";
            // A line "@Intro" starts the block "Intro", and a following line "  Hello  " adds
            // "Hello" to it. A repeated block name makes Add throw, and a text line before any '@'
            // line indexes with a null key. Either failure is caught below and the load returns
            // false.
            infoBlockTexts = new Dictionary<string, List<string>>();
            if (File.Exists(infoTextsPath))
            {
                try
                {
                    string[] lines = File.ReadAllLines(infoTextsPath);
                    string currentBlock = null;
                    foreach (string text in lines)
                    {
                        // Whitespace-only lines get past this check. Because they do not start
                        // with '@', they are trimmed to nothing and dropped below, even before the
                        // first block.
                        if (text == null || text.Length == 0 || text.StartsWith("//"))
                            continue;
                        if (text.StartsWith("@"))
                        {
                            currentBlock = text.Substring(1).Trim();
                            infoBlockTexts.Add(currentBlock, new List<string>());
                        }
                        else
                        {
                            string trimmed = text.Trim();
                            if (trimmed.Length > 0)
                                infoBlockTexts[currentBlock].Add(trimmed);
                        }
                    }

                    return true;
                }
                catch (Exception e)
                {
                    MessageboxHelper.ShowEditorErrorMessage("Failed to read " + infoTextsPath + ": " + e.Message, MessageBoxButtons.OK);
                    return false;
                }
            }
            else
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to read " + infoTextsPath + ": No LP_InfoBlockTexts.txt file", MessageBoxButtons.OK);
                return false;
            }
        }

        /// <summary>
        /// Opening the writer creates the file or empties an existing one. No lines are written,
        /// and LoadLpInfoBlockTexts reads an empty file as a pack with no blocks.
        /// </summary>
        void SaveLpInfoBlockTexts()
        {
            string textsPath = LevelpackPath + "\\LP_InfoBlockTexts.txt";
            try
            {
                using (TextWriter tw = new StreamWriter(textsPath))
                {
                }
            }
            catch (Exception e)
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to save " + textsPath + ": " + e.Message, MessageBoxButtons.OK);
            }
        }
    }
}
