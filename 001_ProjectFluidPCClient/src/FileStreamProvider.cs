/*
 * Builds file paths for level packs, special levels, and per-account and per-profile stats and
 * config files under a game directory and a game-data directory, and opens load or save streams on
 * them. The constructor fixes both roots and creates the data root if it is missing. SetupPlayer
 * must run before the account and profile stats and config accessors. SetupLevelPackStart, or
 * ChangeLevelPack, must run before the level-stats and level-pack accessors. Accessors called too
 * early throw. ChangeLevelPack reuses the profile id stored by SetupLevelPackStart.
 */
using ProjectFluid;
using QUARAREN;
using QUARAREN.IO;
using QUARAREN.Security;
using System;
using System.IO;

namespace ProjectFluid_PCClient 
{
    public class FileStreamProvider : ProjectFluid.IFileStreamProvider
    {
        /// <summary>
        /// Root for the LevelsSpecial folder, GameConstants.bin and Materials.bin.
        /// </summary>
        private readonly string gameDir;
        /// <summary>
        /// Root holding the AccountData and ProfileData subfolders.
        /// </summary>
        private readonly string gameDataDir;
        /// <summary>
        /// Checked first by GetLevelLoadStream, ahead of the current pack.
        /// </summary>
        private readonly string specialLevelDir;

        private string levelPackDir;
        /// <summary>
        /// A prefix, not a full path: a level index and ".stats" are appended to it. For example,
        /// profile 7 with pack "Main" gives ...\ProfileData\7_Level_Main_ as the prefix, and level
        /// 3 becomes ...\ProfileData\7_Level_Main_3.stats.
        /// </summary>
        private string levelStatsPath;
        private string accountStatsFilePath;
        private string profileStatsFilePath;
        private string profileConfigFilePath;
        /// <summary>
        /// Set only by SetupLevelPackStart and read by ChangeLevelPack. It stays 0 until
        /// SetupLevelPackStart runs, even after SetupPlayer.
        /// </summary>
        private long profile;

        private FluidGame _game = null;

        /// <summary>
        /// The pack chosen through ChangeLevelPack; null while none is chosen.
        /// </summary>
        public string ChangedLevelPackName { get; private set; }

        public string GetGamedataDir()
        {
            return gameDataDir;
        }

        public FileStreamProvider(string gameDir_, string gameDataDir_)
        {
            gameDir = gameDir_;
            gameDataDir = gameDataDir_;

            // Creates the data root so later subfolder creation has a parent.
            if (!Directory.Exists(gameDataDir))
            {
                Directory.CreateDirectory(gameDataDir);
            }

            specialLevelDir = gameDir + "\\LevelsSpecial";

            levelPackDir = null;
            levelStatsPath = null;
            accountStatsFilePath = null;
            profileStatsFilePath = null;
            profileConfigFilePath = null;
        }

        /// <summary>
        /// Creates AccountData and ProfileData if absent. Account stats are keyed by account name,
        /// while profile stats and config are keyed by profile id. For example, profileId 42 gives
        /// ProfileData\42.stats and ProfileData\42.cfg. This method does not store the profile id
        /// in the profile field.
        /// </summary>
        public void SetupPlayer(string accountName, long profileId)
        {
            string accountStatsPath = gameDataDir + "\\AccountData";
            string profileStatsPath = gameDataDir + "\\ProfileData";

            if (!Directory.Exists(accountStatsPath))
            {
                Directory.CreateDirectory(accountStatsPath);
            }

            if (!Directory.Exists(profileStatsPath))
            {
                Directory.CreateDirectory(profileStatsPath);
            }

            accountStatsFilePath = accountStatsPath + "\\" + accountName + ".stats";
            profileStatsFilePath = profileStatsPath + "\\" + profileId + ".stats";
            profileConfigFilePath = profileStatsPath + "\\" + profileId + ".cfg";
        }

        /// <summary>
        /// levelPackDir is assigned before the existence check, so it keeps the new value even when
        /// the exception is thrown. ProfileData is created here too, so this does not depend on
        /// SetupPlayer having run first.
        /// </summary>
        public void SetupLevelPackStart(string accountName, long profileId, string levelPackDir_, string levelPackName)
        {
            levelPackDir = levelPackDir_;
            string levelStatPath = gameDataDir + "\\ProfileData";

            if (!Directory.Exists(levelPackDir))
            {
                throw new Exception("Level pack directory does not exist: " + levelPackDir);
            }

            if (!Directory.Exists(levelStatPath))
            {
                Directory.CreateDirectory(levelStatPath);
            }

            profile = profileId;
            levelStatsPath = levelStatPath + "\\" + profileId + "_Level_" + levelPackName + "_";
        }

        /// <summary>
        /// Like SetupLevelPackStart, but it builds the stats prefix from the stored profile id and
        /// records the new pack name in ChangedLevelPackName. The directory is assigned before the
        /// check here as well.
        /// </summary>
        public void ChangeLevelPack(string levelPackDirNew, string levelPackNameNew)
        {
            levelPackDir = levelPackDirNew;
            string levelStatPath = gameDataDir + "\\ProfileData";

            if (!Directory.Exists(levelPackDir))
            {
                throw new Exception("Level pack directory does not exist: " + levelPackDir);
            }

            if (!Directory.Exists(levelStatPath))
            {
                Directory.CreateDirectory(levelStatPath);
            }

            levelStatsPath = levelStatPath + "\\" + profile + "_Level_" + levelPackNameNew + "_";
            ChangedLevelPackName = levelPackNameNew;
        }

        public void SetGame(FluidGame game)
        {
            _game = game;
        }

        /// <summary>
        /// A file with the same index under LevelsSpecial wins over the pack. For example, index 5
        /// loads LevelsSpecial\5.level if it exists, otherwise &lt;pack&gt;\5.level. Because the
        /// special folder is checked before the null check, special levels load even when no pack
        /// is set.
        /// </summary>
        public QUARAREN.StreamOperator GetLevelLoadStream(uint levelIndex)
        {
            string specialLvlPath = specialLevelDir + "\\" + levelIndex + ".level";
            if (File.Exists(specialLvlPath))
            {
                string finalPath = specialLevelDir + "\\" + levelIndex + ".level";
                return FileStreamOperator.GetLoadStream(finalPath, GameManager.Logger, true, null);
            }

            if (levelPackDir == null)
            {
                throw new Exception("LevelPack directory not initialized");
            }
            
            string finalPath2 = levelPackDir + "\\" + levelIndex + ".level";
            return FileStreamOperator.GetLoadStream(finalPath2, GameManager.Logger, true, null);
        }

        public StreamOperator GetLevelStatsLoadStream(uint levelIndex)
        {
            if (levelStatsPath == null)
            {
                throw new Exception("LevelPack directory not initialized");
            }

            // Appends index and extension to the prefix, giving, for example,
            // ...\7_Level_Main_3.stats.
            return FileStreamOperator.GetLoadStream(levelStatsPath + levelIndex + ".stats", GameManager.Logger, true, null);
        }

        public StreamOperator GetLevelStatsSaveStream(uint levelIndex)
        {
            if (levelStatsPath == null)
            {
                throw new Exception("LevelPack directory not initialized");
            }

            return FileStreamOperator.GetSaveStream(levelStatsPath + levelIndex + ".stats", GameManager.Logger, true, null);
        }

        public bool ExistsLevelStatFile(uint levelIndex)
        {
            if (levelStatsPath == null)
            {
                throw new Exception("LevelPack directory not initialized");
            }

            return File.Exists(levelStatsPath + levelIndex + ".stats");
        }

        public string GetLevelPackFolderPath()
        {
            if (levelPackDir == null)
            {
                throw new Exception("LevelPack directory not initialized");
            }
            return levelPackDir;
        }

        /// <summary>
        /// Rebuilds the same string that is stored in specialLevelDir.
        /// </summary>
        public string GetSpecialLevelFolderPath()
        {
            return gameDir + "\\LevelsSpecial";
        }

        public StreamOperator GetAccountStatsLoadStream()
        {
            if (accountStatsFilePath == null)
            {
                throw new Exception("AccountStat directory not initialized");
            }

            return FileStreamOperator.GetLoadStream(accountStatsFilePath, GameManager.Logger, true, null);
        }

        public StreamOperator GetAccountStatsSaveStream()
        {
            if (accountStatsFilePath == null)
            {
                throw new Exception("AccountStat directory not initialized");
            }

            return FileStreamOperator.GetSaveStream(accountStatsFilePath, GameManager.Logger, true, null);
        }

        public StreamOperator GetProfileStatsLoadStream()
        {
            if (profileStatsFilePath == null)
            {
                throw new Exception("ProfileStat directory not initialized");
            }

            return FileStreamOperator.GetLoadStream(profileStatsFilePath, GameManager.Logger, true, null);
        }

        public StreamOperator GetProfileStatsSaveStream()
        {
            if (profileStatsFilePath == null)
            {
                throw new Exception("ProfileStat directory not initialized");
            }

            return FileStreamOperator.GetSaveStream(profileStatsFilePath, GameManager.Logger, true, null);
        }

        public bool ExistsAccountStatFile()
        {
            if (accountStatsFilePath == null)
            {
                throw new Exception("AccountStat directory not initialized");
            }

            return File.Exists(accountStatsFilePath);
        }

        public bool ExistsProfileStatFile()
        {
            if (profileStatsFilePath == null)
            {
                throw new Exception("ProfileStat directory not initialized");
            }

            return File.Exists(profileStatsFilePath);
        }

        /// <summary>
        /// Reads from the game directory and needs no player or pack setup.
        /// </summary>
        public StreamOperator GetGameConstantsStream()
        {
            return FileStreamOperator.GetLoadStream(gameDir + "\\GameConstants.bin", GameManager.Logger, true, null);
        }

        public StreamOperator GetMaterialStream()
        {
            return FileStreamOperator.GetLoadStream(gameDir + "\\Materials.bin", GameManager.Logger, true, null);
        }

        /// <summary>
        /// There is no null check here. With no pack set, concatenating null gives just
        /// "\LP_InfoBlockTexts.txt".
        /// </summary>
        public string GetInfoTextPath()
        {
            return levelPackDir + "\\LP_InfoBlockTexts.txt";
        }

        /// <summary>
        /// Returns null when SetupPlayer has not run or the .cfg file does not exist yet, so
        /// callers must handle null. It opens a plain FileStream rather than a FileStreamOperator.
        /// </summary>
        public Stream GetProfileConfigLoadStream()
        {
            if (profileConfigFilePath != null && File.Exists(profileConfigFilePath))
            {
                return new FileStream(profileConfigFilePath, FileMode.Open, FileAccess.Read);
            }
            return null;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file or creates a new one. The path must already
        /// be set by SetupPlayer, since FileStream throws on a null path.
        /// </summary>
        public Stream GetProfileConfigSaveStream()
        {
            return new FileStream(profileConfigFilePath, FileMode.Create, FileAccess.Write);
        }
    }
}
