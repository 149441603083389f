/*
 * Starts the game client: it checks and initialises the Steam connection, loads the player
 * profiles kept under the user's documents folder, picks or creates a profile, shows the launcher
 * and then runs the game with that profile's settings and level pack. Each profile is one
 * "<id>.profile" file in ProfileData holding only its name, mirrored in two maps (ID to name, name
 * to ID) that the profile methods keep in step. last_player.txt remembers the last ID so the next
 * start preselects it. Logger and FileStreamProvider are created inside Main, so LoadProfileOpts
 * and SaveProfileOpts only work after that point.
 */
namespace ProjectFluid_PCClient
{
    using ProjectFluid;
    using ProjectFluid.Statistics;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
	using Steamworks;
    using System.IO;

    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Working directory at type initialisation; level packs are looked up below it, so the
        /// game must be started from the folder that holds them.
        /// </summary>
        public static readonly string GameDir = Environment.CurrentDirectory;
        /// <summary>
        /// Per-user folder under Documents (SpecialFolder.Personal) that holds ProfileData,
        /// last_player.txt and crash logs; paths below are built with Windows backslashes.
        /// </summary>
        public static readonly string GameDataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\My Games\\Entropy Rising";

        /// <summary>
        /// Null until Main creates it after a profile is chosen, so nothing that runs earlier, such
        /// as LoadAllProfiles, can log through it.
        /// </summary>
        public static ProjFluidLogger Logger
        {
            get;
            private set;
        }

        /// <summary>
        /// Created once in Main; SetupPlayer must be called with the account and profile before its
        /// profile config streams are requested, as LoadProfileOpts and SaveProfileOpts do.
        /// </summary>
        public static FileStreamProvider FileStreamProvider
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays null until the game object is built; the crash handler in Main uses that to tell
        /// an initialisation crash from one during play.
        /// </summary>
        public static FluidGame game
        {
            get;
            private set;
        }

        /// <summary>
        /// Name of the first profile LoadAllProfiles read, used when the last-used ID is not among
        /// the loaded profiles.
        /// </summary>
        private static String defaultProfile;
        /// <summary>
        /// Steam account ID as a decimal string once Steam is up; passed to FileStreamProvider to
        /// select this account's folders.
        /// </summary>
        private static String accountId;

        /// <summary>
        /// Returns the ID on the first line of last_player.txt, or -1 when the file is missing or
        /// cannot be read or parsed (after a warning); an empty file yields 0, because
        /// Convert.ToInt64 turns a null string into 0. Main treats any ID not in profileNames as
        /// having no last profile.
        /// </summary>
        public static long GetLastProfile()
        {
            try
            {
                if (File.Exists(GameDataDir + "\\last_player.txt"))
                {
                    using (TextReader reader = new StreamReader(GameDataDir + "\\last_player.txt"))
                    {
                        return Convert.ToInt64(reader.ReadLine());
                    }
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to load profile last profile:\r\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
        }

        /// <summary>
        /// Overwrites the file with a single line; nothing is caught here, so a write failure
        /// reaches Main's crash handler.
        /// </summary>
        public static void SaveLastProfile(long playerId)
        {
            using (TextWriter writer = new StreamWriter(GameDataDir + "\\last_player.txt"))
            {
                writer.WriteLine(playerId.ToString());
            }
        }

        /// <summary>
        /// Two mirrored maps; since names are keys of profileIDs, two profiles cannot share a name,
        /// and Add throws on a repeat.
        /// </summary>
        private static Dictionary<long, string> profileNames = new Dictionary<long, string>();
        private static Dictionary<string, long> profileIDs = new Dictionary<string, long>();

        /// <summary>
        /// The new ID is the current local time in ticks, so IDs are plain positive numbers that
        /// grow over time; an existing file with that ID throws before anything is written or added
        /// to the maps.
        /// </summary>
        public static long CreateProfile(String profileName)
        {
            long id = DateTime.Now.Ticks;
            if(File.Exists(GameDataDir + "\\ProfileData\\" + id + ".profile"))
            {
                throw new Exception("Unable to create profile: File already exists");
            }
            WriteProfile(id, profileName);

            profileNames.Add(id, profileName);
            profileIDs.Add(profileName, id);

            return id;
        }

        /// <summary>
        /// Rewrites the profile file with the new name, then swaps the entries in both maps; the
        /// old name must be read before the profileNames entry is replaced, because it is the key
        /// to drop from profileIDs.
        /// </summary>
        public static void RenameProfile(long profileId, String profileName)
        {
            WriteProfile(profileId, profileName);
            
            String oldName = profileNames[profileId];
            profileNames.Remove(profileId);
            profileNames.Add(profileId, profileName);

            profileIDs.Remove(oldName);
            profileIDs.Add(profileName, profileId);
        }

        /// <summary>
        /// Deletes every file of the profile and then writes the .profile file again with the name
        /// still held in profileNames, so the profile keeps its ID and name but loses all its other
        /// files.
        /// </summary>
        public static void ResetProfile(long profileId)
        {
            DeleteProfileFiles(profileId);
            WriteProfile(profileId, GetProfileName(profileId));
        }

        /// <summary>
        /// The name is looked up before the profileNames entry is removed, since GetProfileName
        /// reads that map; swapping these two lines would throw.
        /// </summary>
        public static void DeleteProfile(long profileId)
        {
            DeleteProfileFiles(profileId);

            profileIDs.Remove(GetProfileName(profileId));
            profileNames.Remove(profileId);
        }

        /// <summary>
        /// Matches files whose name starts with the decimal ID, which covers the .profile file and
        /// any other file named after the profile; a file that cannot be deleted is reported and
        /// the loop goes on with the rest.
        /// </summary>
        private static void DeleteProfileFiles(long profileId)
        {
            String prefix = profileId.ToString();
            DirectoryInfo profileDataFolder = new DirectoryInfo(GameDataDir + "\\ProfileData");
            foreach (FileInfo file in profileDataFolder.EnumerateFiles())
            {
                if (file.Name.StartsWith(prefix))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Failed to delete profile file: " + file + "\r\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Errors are shown to the user and not rethrown, so callers go on to update their maps
        /// whether or not the file was written.
        /// </summary>
        private static void WriteProfile(long profileId, String profileName)
        {
            try
            {
                QUARAREN.StreamOperator writer = QUARAREN.IO.FileStreamOperator.GetSaveStream(GameDataDir + "\\ProfileData\\" + profileId + ".profile", null, true);
                writer.Write(profileName);
                writer.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to create player file: " + e.Message);
                MessageBox.Show("Failed to create player file: " + e.Message, "Entropy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Returns the stored name, or null after showing the error, so callers get null rather
        /// than an exception.
        /// </summary>
        public static String ReadProfile(long profileId)
        {
            try
            {
                QUARAREN.StreamOperator reader = QUARAREN.IO.FileStreamOperator.GetLoadStream(GameDataDir + "\\ProfileData\\" + profileId + ".profile", null, true);
                String name = reader.ReadString();
                reader.Close();

                return name;
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to create player file: " + e.Message);
                MessageBox.Show("Failed to create player file: " + e.Message, "Entropy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Fills both maps from every .profile file in ProfileData; it does not clear them first,
        /// so a second call would hit duplicate keys and skip every file with a warning.
        /// </summary>
        private static void LoadAllProfiles()
        {
            defaultProfile = null;

            if(Directory.Exists(GameDataDir + "\\ProfileData"))
            {
                DirectoryInfo profileDataFolder = new DirectoryInfo(GameDataDir + "\\ProfileData");
                foreach (FileInfo file in profileDataFolder.EnumerateFiles())
                {
                    if(file.Extension == ".profile")
                    {
                        try
                        {
                            // The ID is the file name without its 8-character ".profile"
                            // extension, e.g. "1234.profile" gives 1234; a non-numeric name makes
                            // Convert throw, and the catch below skips that file.
                            long iD = Convert.ToInt64(file.Name.Substring(0, file.Name.Length - 8));
                            String profileName = ReadProfile(iD);

                            // Set before the Adds, so the default is the first non-null name read,
                            // in the order EnumerateFiles returns the files.
                            if(defaultProfile == null)
                            {
                                defaultProfile = profileName;
                            }

                            // A null name (failed read) or a name already taken throws here,
                            // before profileNames holds the ID, so the two maps still agree.
                            profileIDs.Add(profileName, iD);
                            profileNames.Add(iD, profileName);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show("Failed to load profile file: " + file + "\r\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that is not loaded.
        /// </summary>
        public static long GetProfileID(String profileName)
        {
            return profileIDs[profileName];
        }

        /// <summary>
        /// Throws KeyNotFoundException for an ID that is not loaded.
        /// </summary>
        public static String GetProfileName(long id)
        {
            return profileNames[id];
        }

        /// <summary>
        /// Points FileStreamProvider at this account and profile, then reads the settings; any
        /// failure is logged and a default table returned, so the launcher always gets options.
        /// </summary>
        public static GameSettingsTable LoadProfileOpts(long profileId)
        {
            try
            {
                FileStreamProvider.SetupPlayer(accountId, profileId);
                return new GameSettingsTable(FileStreamProvider.GetProfileConfigLoadStream(), Logger);
            }
            catch (Exception e)
            {
                Logger.LogException("Program", "LoadProfileOpts", e, 0);
                return new GameSettingsTable();
            }
        }

        /// <summary>
        /// Same setup as LoadProfileOpts; a failed save is only logged.
        /// </summary>
        public static void SaveProfileOpts(long profileId, GameSettingsTable opts)
        {
            try
            {
                FileStreamProvider.SetupPlayer(accountId, profileId);
                opts.Save(FileStreamProvider.GetProfileConfigSaveStream(), Logger);
            }
            catch (Exception e)
            {
                Logger.LogException("Program", "SaveProfileOpts", e, 0);
               
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            //EXTERN INITIALIZATION START:
            Application.EnableVisualStyles();
            accountId = null;
            String playerName = "DefaultAccount";

            // Each Steam check below shows a message and ends Main when it fails, since nothing
            // follows the nested else branches.
            if (!SteamAPI.IsSteamRunning())
            {
                Console.WriteLine("SteamAPI.Init() failed - steam not started");
                MessageBox.Show("Steam not running. Please start steam service.\r\nExiting now.", "Entropy", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                Console.WriteLine("Start init SteamAPI");
                if (!SteamAPI.Init())
                {
                    Console.WriteLine("SteamAPI.Init() failed");
                    MessageBox.Show("Failed to connect to STEAM API. Please start steam service.\r\nExiting now.", "Entropy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    Console.WriteLine("SteamAPI.Init() successful");

                    // This Dll Import makes sure that the Managed Dll and the Native Dll have the same Version.
                    // this is required to make sure the 64bit wrapper calls the right functions.
                    if (!Packsize.Test())
                    {
                        Console.WriteLine("You're using the wrong Steamworks.NET Assembly for this platform!");
                        MessageBox.Show("Failed testing STEAM API. Wrong assembly for this platform.\r\nExiting now.", "Entropy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        Console.WriteLine("Packsize.Test() successful");
                        // Returns true when Steam will relaunch the app itself, in which case this
                        // process has to stop.
                        if (SteamAPI.RestartAppIfNecessary(new AppId_t(334830)))
                        {
                            Console.WriteLine("Application STEAM API not properly started");
                            MessageBox.Show("Application STEAM API not properly started. Please start steam service correctly.\r\nExiting now.", "Entropy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            // Get the account ID for profile directory access permission:
                            accountId = SteamFriends.GetPersonaName();
                            // Account ID of the signed-in Steam user, as text.
                            accountId = SteamUser.GetSteamID().GetAccountID().ToString();
                            playerName = SteamFriends.GetPersonaName();

                            SteamWorkshopAccess.DownloadSubscribedContents();

                            //EXTERN INITIALIZATION END
                            try
                            {
                                // Both folders must exist before LoadAllProfiles,
                                // DeleteProfileFiles and WriteProfile touch ProfileData.
                                if (!Directory.Exists(GameDataDir))
                                {
                                    Directory.CreateDirectory(GameDataDir);
                                }

                                if (!Directory.Exists(GameDataDir + "\\ProfileData"))
                                {
                                    Directory.CreateDirectory(GameDataDir + "\\ProfileData");
                                }

                                LoadAllProfiles();

                                // Preselection order: the last-used profile if it is still loaded,
                                // else defaultProfile, else a new one the player names.
                                long lastProfile = GetLastProfile();
                                String profileName;

                                if (profileNames.ContainsKey(lastProfile))
                                {
                                    profileName = GetProfileName(lastProfile);
                                }
                                else
                                {
                                    profileName = null;
                                }

                                if (profileName == null)
                                {
                                    if (profileNames.Count > 0)
                                    {
                                        profileName = defaultProfile;
                                    }
                                    else
                                    {
                                        // Only reached with no profiles at all; cancelling ends
                                        // the program, and the finally block below still shuts
                                        // Steam down.
                                        EnterProfileName promptForm = new EnterProfileName("Create Profile",
                                            "Please enter profile name", "Player");

                                        if (promptForm.ShowDialog() == DialogResult.OK)
                                        {
                                            profileName = promptForm.EnteredName;
                                            // CreateProfile must run before GetProfileID, because
                                            // it is what puts the name into profileIDs.
                                            CreateProfile(promptForm.EnteredName);
                                            SaveLastProfile(GetProfileID(profileName));
                                        }
                                        else
                                        {
                                            //Stop execution
                                            return;
                                        }
                                    }
                                }
                                // Built only after the profile is chosen; everything above ran
                                // without a logger.
                                FileStreamProvider = new FileStreamProvider(GameDir, GameDataDir);

                                int MaxLogLevels = 4;
                                bool LogToConsole = true;

                                Logger = new ProjFluidLogger(
                                    FileStreamProvider.GetGamedataDir(),
                                    MaxLogLevels, LogToConsole);

                                GameSettingsTable callOptions;
                                if (profileName != null)
                                {
                                    // profileName was set above to a loaded or a new profile.
                                    callOptions = LoadProfileOpts(GetProfileID(profileName));
                                }
                                else
                                {
                                    // Default settings, used when no profile name is set.
                                    callOptions = new GameSettingsTable();
                                }

                                Launcher launcher = new Launcher(callOptions, playerName, profileNames, profileName);
                                DialogResult result = launcher.ShowDialog();

                                // Empty when the launcher ends with no profile chosen; then
                                // neither the last profile nor the settings are saved.
                                if (!String.IsNullOrEmpty(launcher.selectedProfile))
                                {
                                    profileName = launcher.selectedProfile;
                                    SaveLastProfile(GetProfileID(profileName));
                                    // Settings are saved even when the launcher is cancelled, so that
                                    // changes made in the dialog persist. With every profile deleted
                                    // there is none to save them to, and only Exit is left.
                                    SaveProfileOpts(GetProfileID(profileName), launcher.options);
                                }

                                // Cancel leaves after the save above; the finally block still
                                // shuts Steam down.
                                if (result == DialogResult.Cancel)
                                {
                                    return;
                                }


                                //get level pack: the one chosen in the launcher's level pack dialog, else Default
                                string callLevelPack = FileStreamProvider.ChangedLevelPackName ?? "Default";
                                // With no level pack chosen, the pack is "Default" and its folder
                                // is GameDir + "\LevelPacks\Default".
                                string callLevelPackDir = FileStreamProvider.ChangedLevelPackName != null ? FileStreamProvider.GetLevelPackFolderPath() : GameDir + "\\LevelPacks\\" + callLevelPack;

                                // The level pack setup comes before the player setup, both for the
                                // same account and profile ID.
                                FileStreamProvider.SetupLevelPackStart(accountId, GetProfileID(profileName), callLevelPackDir, callLevelPack);
                                FileStreamProvider.SetupPlayer(accountId, GetProfileID(profileName));

                                IGameStatsEventHandler statsHandler = new SteamStatisticsHandler(Logger);

                                game = new FluidGame(FileStreamProvider, Logger,
                                    launcher.options, callLevelPack, accountId, playerName, profileName, statsHandler,
                                    GameDataDir);

                                // The provider gets the game only after the game is built, since
                                // the game is constructed with the provider.
                                FileStreamProvider.SetGame(game);

                                // Returns when the game loop ends; the lines after it close the
                                // log.
                                game.Run();


                                game.Logger.LogInformation("Game exited");
                                game.Logger.EndLogging();
                            }
                            catch (Exception error)
                            {
                                MessageBox.Show("Fatal error at game execution: " + error.Message, "Entropy Rising - Crash", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // Millisecond timestamp so crash logs written in the same second
                                // still get distinct file names.
                                string timestamp = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff");
                                try
                                {

                                    // No game or no logger means the crash came before the game
                                    // was built, so there is no log to save.
                                    if (game == null || game.Logger == null)
                                    {
                                        MessageBox.Show("Game crashed at intialization - please contact Developer-Team", "Entropy Rising - Crash", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        game.Logger.LogException("Program", "Main", error);
                                        String savePath = GameDataDir + "\\Crashlog_" + timestamp + ".txt";
                                        GameManager.Logger.SaveLogging(savePath);
                                        game.Logger.EndLogging();
                                        MessageBox.Show("Logging saved at\r\n" + savePath + "\r\nPlease contact Developer-Team", "Entropy Rising - Crash", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                }
                                catch (Exception loggingError)
                                {
                                    // A failure while saving the log is reported here so it cannot
                                    // escape Main.
                                    MessageBox.Show("Unable to save logging: " + loggingError.Message, "Entropy Rising - Crash", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            finally
                            {
                                //Shut down steam connection
                                try
                                {
                                    // The finally block runs on every way out of the try,
                                    // including both returns and a crash, so Steam is shut down on
                                    // each of them.
                                    SteamAPI.Shutdown();
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show("Failed to shutdown Steam API: " + e.Message, "Entropy Rising", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
