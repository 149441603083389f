/*
 * Maps each kind of game data to a file stream. Levels, constants and materials are read from the
 * application directory passed in. User progress and user settings live in a per-user folder under
 * the roaming application-data path, which is created on construction if it is missing. The load
 * streams for those two per-user files come back null when the file does not exist, and
 * FluidGame's loaders treat that as a first run with defaults. SetGame must be called before
 * SaveUserData, which only forwards to the game.
 */
using System.IO;
using QUARAREN;
using QUARAREN.IO;
using ProjectFluid;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// Provides writeable and readable streams
    /// </summary>
    public class FileStreamProvider
        : ProjectFluid.IFileStreamProvider
    {
        #region fields

        /// <summary>
        /// Root for the read-only game files. Every path is joined with backslashes, so the layout
        /// assumes Windows separators.
        /// </summary>
        private readonly string _appDir;

        private readonly string _appDataDir;

        /// <summary>
        /// Null until SetGame is called; SaveUserData relies on it being set.
        /// </summary>
        private FluidGame _game;

        #endregion

        #region ctor

        public string GetAppdataDir()
        {
            return _appDataDir;
        }

        public FileStreamProvider(string appDir)
        {
            _appDir = appDir;

            // The folder is created up front so that the save streams, and the logger that Program
            // points at this directory, have somewhere to write.
            _appDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) +
                "\\TalsaTor\\Entropy";
            
            if(!Directory.Exists(_appDataDir))
            {
                Directory.CreateDirectory(_appDataDir);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets the game.
        /// </summary>
        /// <param name="game">The game.</param>
        public void SetGame(FluidGame game)
        {
            _game = game;
        }

        /// <summary>
        /// Gets the level load stream.
        /// </summary>
        /// <param name="levelIndex">Index of the level.</param>
        /// <returns>Stream with level-number</returns>
        public StreamOperator GetLevelLoadStream(uint levelIndex)
        {
            // For levelIndex 3 this opens <appDir>\Levels\3.level.
            return FileStreamOperator.GetLoadStream(_appDir + "\\Levels\\" + levelIndex + ".level", ProjectFluid.GameManager.Logger);
        }

        /// <summary>
        /// Gets the config stream.
        /// </summary>
        /// <returns>Stream with configs</returns>
        public StreamOperator GetConfigStream()
        {
            return FileStreamOperator.GetLoadStream(_appDir + "\\GameConstants.bin", GameManager.Logger);
        }

        /// <summary>
        /// Gets the material stream.
        /// </summary>
        /// <returns>Stream with materials</returns>
        public StreamOperator GetMaterialStream()
        {
            return FileStreamOperator.GetLoadStream(_appDir + "\\Materials.bin", GameManager.Logger);
        }

        public StreamOperator GetUserDataLoadStream()
        {
            // A missing file yields null instead of a stream, so callers must check before
            // reading.
            if(!File.Exists(_appDataDir + "\\UserData.bin"))
            {
                return null;
            }

            return FileStreamOperator.GetLoadStream(_appDataDir + "\\UserData.bin", GameManager.Logger);
        }

        public StreamOperator GetUserDataSaveStream()
        {
            return FileStreamOperator.GetSaveStream(_appDataDir + "\\UserData.bin", GameManager.Logger);
        }

        public StreamOperator GetUserConfigLoadStream()
        {
            if (!File.Exists(_appDataDir + "\\UserConfig.bin"))
            {
                return null;
            }

            return FileStreamOperator.GetLoadStream(_appDataDir + "\\UserConfig.bin", GameManager.Logger);
        }

        public StreamOperator GetUserConfigSaveStream()
        {
            return FileStreamOperator.GetSaveStream(_appDataDir + "\\UserConfig.bin", GameManager.Logger);
        }

        /// <summary>
        /// Saves the user data.
        /// </summary>
        public void SaveUserData()
        {
            _game.SaveUserData();
        }

        #endregion
    }
}
