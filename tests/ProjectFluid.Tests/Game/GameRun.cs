/*
 * Builds a game folder under the temp path on first use and starts the game library on it. The
 * static constructor creates the folders and writes GameConstants.bin, a pack listing levels 1 and
 * 2, and three level files. It then runs GameManager's static constructor with the current
 * directory switched to that folder. Finally it creates the XNA game, the graphics device manager,
 * a logger without a stream and an input that presses nothing. Start prepares and initialises
 * GameManager with these objects and a Files provider that maps file requests into this folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using ProjectFluid.Statistics;
using QUARAREN;
using QUARAREN.IO;

namespace ProjectFluid.Tests.Game
{
    /// <summary>
    /// Starts the game library the way the launcher does (PrepareGameManager and
    /// InitializeGameManager), on a game folder with the plainest data: GameConstants.bin and a
    /// level pack whose levels the tests write with the tile classes.
    /// </summary>
    internal static class GameRun
    {
        public const uint FirstLevel = 1;
        public const uint SecondLevel = 2;
        /// <summary>
        /// The credits level is written under this index in LevelsSpecial, which Files checks
        /// before the pack folder.
        /// </summary>
        public const uint CreditsLevel = 0x10000;

        /// <summary>
        /// A GUID in the folder name keeps separate test runs from sharing game files.
        /// </summary>
        public static readonly string GameFolder = Path.Combine(Path.GetTempPath(), "pf-game-" + Guid.NewGuid().ToString("N"));
        public static string PackFolder { get { return Path.Combine(GameFolder, "LevelPacks", "Default"); } }
        public static string SpecialFolder { get { return Path.Combine(GameFolder, "LevelsSpecial"); } }

        static GameRun()
        {
            foreach (string sub in new[] { "ProjectFluidContent", "ShaderContent", "LevelPacks/Default", "LevelsSpecial", "Data" })
                Directory.CreateDirectory(Path.Combine(GameFolder, sub));
            WriteGameConstants();
            WriteFile(Path.Combine(PackFolder, "LP_Info.bin"), so => { so.Write(1); so.Write("Test pack"); });
            // LP_Levels.bin holds a leading 1, the count 2, then the indices 1 and 2 in pack
            // order.
            WriteFile(Path.Combine(PackFolder, "LP_Levels.bin"), so => { so.Write(1); so.Write(2); so.Write(FirstLevel); so.Write(SecondLevel); });
            // level 1 ends with the next pack level, level 2 with the credits
            WriteLevel(Path.Combine(PackFolder, FirstLevel + ".level"), FirstLevel, Floor(),
                new PlayerTile(2, 1, 2, PlayerEntity.StartDir.Forward), LevelUp(8, 1, 2, LevelUpTile.NextLevelMode.LevelpackNext));
            WriteLevel(Path.Combine(PackFolder, SecondLevel + ".level"), SecondLevel, Floor(),
                new PlayerTile(2, 1, 2, PlayerEntity.StartDir.Forward), LevelUp(8, 1, 2, LevelUpTile.NextLevelMode.End));
            ProjectorTile projector = new ProjectorTile(4, 2, 4) { ID = "credits_projector", InitiallyOn = false };
            WriteLevel(Path.Combine(SpecialFolder, CreditsLevel + ".level"), CreditsLevel, Floor(),
                new PlayerTile(2, 1, 2, PlayerEntity.StartDir.Forward), projector);

            // GameManager's static constructor runs with the game folder as the current directory,
            // so relative paths it resolves point there; the old directory is restored right
            // after.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = GameFolder;
            RuntimeHelpers.RunClassConstructor(typeof(GameManager).TypeHandle);
            Environment.CurrentDirectory = cwd;

            // These objects are static readonly, so they are created once per test process and
            // reused by every Start.
            game = new Microsoft.Xna.Framework.Game();
            graphics = new GraphicsDeviceManager(game);
            graphics.ApplyChanges();
            logger = new ProjFluidLogger((Stream)null, 0, false);
            Input = new NoInput();
        }

        private static readonly Microsoft.Xna.Framework.Game game;
        private static readonly GraphicsDeviceManager graphics;
        private static readonly ProjFluidLogger logger;

        public static NoInput Input { get; private set; }

        /// <summary>
        /// Starts the game library anew on this folder: the game manager is static, and an earlier
        /// test's game (the editor's, the launcher's) must not be what this test finds.
        /// </summary>
        public static void Start()
        {
            // The "Default" argument matches the name of the pack folder the constructor writes.
            GameManager.PrepareGameManager(game, graphics, logger, Input, new Files(), false);
            GameManager.InitializeGameManager(1f, 65, false, "Default", "test", "test", "test", new GameSettingsTable(), null, null);
        }

        private static LevelUpTile LevelUp(uint x, uint y, uint z, LevelUpTile.NextLevelMode mode)
        {
            return new LevelUpTile(x, y, z) { LevelUpMode = mode, Range = 1.5f };
        }

        /// <summary> Collision box of a 16 x 1 x 16 floor at y 0 </summary>
        private static Vector3[] Floor()
        {
            // The two corners span x and z from 0 to 16 and y from 0 to 1, matching the 16-unit
            // level size that WriteLevel writes.
            return new[] { Vector3.Zero, new Vector3(16, 1, 16) };
        }

        public static void WriteFile(string path, Action<StreamOperator> write)
        {
            // Only the FileStream is inside the using block, so the file is closed as soon as
            // write returns.
            using (FileStream fs = File.Create(path))
            {
                write(new StreamOperator(fs, true, null));
            }
        }

        private static void WriteGameConstants()
        {
            WriteFile(Path.Combine(GameFolder, "GameConstants.bin"), so =>
            {
                // These writes must keep their order and count: a leading 1, seven uints, a font
                // path and 38 floats of 1.
                so.Write(1);
                foreach (uint v in new uint[] { 64, 32, 64, 4, 4, 4, 1 }) so.Write(v);
                so.Write("fonts/all/PlaySmall");
                for (int i = 0; i < 38; i++) so.Write(1f);
            });
        }

        /// <summary>
        /// A level in the current format (version Tile.LevelSaveVersion) holding the given tiles and
        /// one static collision box.
        /// </summary>
        public static void WriteLevel(string path, uint index, Vector3[] boxCorners, params Tile[] tiles)
        {
            WriteFile(path, so =>
            {
                // The game's level loader reads these fields in exactly this order, so any change
                // must be made field for field; the level extent is 0 to 16 on each axis.
                so.Write(Tile.LevelSaveVersion);
                new Integer3(0, 0, 0).WriteToStream(so);
                new Integer3(16, 16, 16).WriteToStream(so);
                so.Write("Level " + index);
                so.Write(0);
                new LevelBestPossibleStatistics(index, new HashSet<string>(), 0, 60f, 0f, 0f, 0, new HashSet<int>(), new HashSet<int>()).SaveToStream(so);
                so.Write(true);
                so.Write(false); so.Write(50f); so.Write((byte)0); so.Write((byte)0); so.Write((byte)0);
                so.Write(0);
                for (int i = 0; i < 3; i++) { so.Write(0f); so.Write(-1f); so.Write(0f); so.Write((byte)0); so.Write((byte)0); so.Write((byte)0); }
                so.Write(0.1f); so.Write(100f);
                so.Write(false); so.Write(0f); so.Write(0f); so.Write(0f); so.Write(0f);
                so.Write((byte)64); so.Write((byte)64); so.Write((byte)64);
                so.Write(1f);
                so.Write(true); so.Write(true); so.Write(true);
                so.Write(false); so.Write(false); so.Write(false);
                so.Write(0);
                // The tile count precedes the tiles, each written by its own Save, and the corner
                // count precedes the corners, where two corners make the one box.
                so.Write(tiles.Length);
                foreach (Tile t in tiles) t.Save(so);
                so.Write(boxCorners.Length);
                foreach (Vector3 v in boxCorners) { so.Write(v.X); so.Write(v.Y); so.Write(v.Z); }
                so.Write(0);
                so.Write(0);
                so.Write(0);
                so.Write(0);
                so.Write("");
                so.Write(1f); so.Write(1f);
            });
        }

        private class Files : IFileStreamProvider
        {
            /// <summary>
            /// Statistics and profile files all live under Data and are named by kind or level
            /// index, e.g. level 2's statistics become Data/2.stats.
            /// </summary>
            private string Data(string name) { return Path.Combine(GameFolder, "Data", name); }

            public string GetGamedataDir() { return Path.Combine(GameFolder, "Data"); }
            public StreamOperator GetLevelLoadStream(uint levelIndex)
            {
                // A file in LevelsSpecial takes precedence, so the credits index loads from there
                // while levels 1 and 2 fall through to LevelPacks/Default.
                string special = Path.Combine(SpecialFolder, levelIndex + ".level");
                return FileStreamOperator.GetLoadStream(File.Exists(special) ? special : Path.Combine(PackFolder, levelIndex + ".level"), GameManager.Logger, true, null);
            }
            public StreamOperator GetGameConstantsStream() { return FileStreamOperator.GetLoadStream(Path.Combine(GameFolder, "GameConstants.bin"), GameManager.Logger, true, null); }
            public StreamOperator GetMaterialStream() { return FileStreamOperator.GetLoadStream(Path.Combine(GameFolder, "Materials.bin"), GameManager.Logger, true, null); }
            public string GetInfoTextPath() { return Path.Combine(PackFolder, "LP_InfoBlockTexts.txt"); }
            public StreamOperator GetAccountStatsLoadStream() { return FileStreamOperator.GetLoadStream(Data("account.stats"), GameManager.Logger, true, null); }
            public StreamOperator GetAccountStatsSaveStream() { return FileStreamOperator.GetSaveStream(Data("account.stats"), GameManager.Logger, true, null); }
            public StreamOperator GetProfileStatsLoadStream() { return FileStreamOperator.GetLoadStream(Data("profile.stats"), GameManager.Logger, true, null); }
            public StreamOperator GetProfileStatsSaveStream() { return FileStreamOperator.GetSaveStream(Data("profile.stats"), GameManager.Logger, true, null); }
            public bool ExistsAccountStatFile() { return File.Exists(Data("account.stats")); }
            public bool ExistsProfileStatFile() { return File.Exists(Data("profile.stats")); }
            public bool ExistsLevelStatFile(uint levelIndex) { return File.Exists(Data(levelIndex + ".stats")); }
            public StreamOperator GetLevelStatsLoadStream(uint levelIndex) { return FileStreamOperator.GetLoadStream(Data(levelIndex + ".stats"), GameManager.Logger, true, null); }
            public StreamOperator GetLevelStatsSaveStream(uint levelIndex) { return FileStreamOperator.GetSaveStream(Data(levelIndex + ".stats"), GameManager.Logger, true, null); }
            public string GetLevelPackFolderPath() { return PackFolder; }
            public string GetSpecialLevelFolderPath() { return SpecialFolder; }
            /// <summary>
            /// The profile config streams open profile.cfg under Data directly rather than through
            /// a StreamOperator.
            /// </summary>
            public Stream GetProfileConfigLoadStream() { return File.OpenRead(Data("profile.cfg")); }
            public Stream GetProfileConfigSaveStream() { return File.Create(Data("profile.cfg")); }
        }

        /// <summary> Input that presses nothing </summary>
        internal class NoInput : IInputManager
        {
            /// <summary>
            /// All movement values are zero and every key reports up, so game updates see no player
            /// input.
            /// </summary>
            public Vector2 PlayerMove { get { return Vector2.Zero; } }
            public Vector2 PlayerRotate { get { return Vector2.Zero; } }
            public float PlayerRun { get { return 0f; } }
            public bool KeyDown_UseTimepad { get { return false; } }
            public bool KeyDown_FastReverse { get { return false; } }
            public bool KeyDown_PlayerJump { get { return false; } }
            public bool KeyDown_PlayerAction { get { return false; } }
            public bool KeyDown_PlayerShoot { get { return false; } }
            public bool KeyDown_MenuLeft { get { return false; } }
            public bool KeyDown_MenuRight { get { return false; } }
            public bool KeyDown_MenuDown { get { return false; } }
            public bool KeyDown_MenuUp { get { return false; } }
            public bool KeyDown_MenuAccept { get { return false; } }
            public bool KeyDown_MenuBreak { get { return false; } }
            public bool KeyDown_Pause { get { return false; } }
            /// <summary>
            /// UpdateInput does nothing because no input state is kept.
            /// </summary>
            public void UpdateInput(float elapsedSeconds) { }
            public PlayerIndex PlayerIndex { get { return PlayerIndex.One; } }
        }
    }
}
