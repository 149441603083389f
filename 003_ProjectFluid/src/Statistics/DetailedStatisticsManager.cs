using System;
using System.Collections.Generic;
using System.Linq;
using QUARAREN;
using QUARAREN.IO;
using System.IO;

namespace ProjectFluid.Statistics
{
    /// <summary>
    /// The manager handling the recording of the <see cref="DetailedStats"/>
    /// </summary>
    public class DetailedStatisticsManager
    {
        /// <summary>
        /// The file version for .dstats files
        /// </summary>
        private const int DSTATS_FILE_VERSION = 1;

        /// <summary>
        /// True if statistics are currently being recorded
        /// </summary>
        public bool IsRecording { private set; get; }
        /// <summary>
        /// The time interval between two recorded frames
        /// </summary>
        private readonly float frameInterval;
        /// <summary>
        /// The total recorded time
        /// </summary>
        private float totalTime;
        /// <summary>
        /// The level index of the level that recording was started for
        /// </summary>
        private uint recLevel;
        /// <summary>
        /// The total recorded time since the last recorded level start was restarted
        /// </summary>
        private float recTime;
        /// <summary>
        /// The time since the last frame was recorded
        /// </summary>
        private float timeSinceFrame;
        /// <summary>
        /// List of entities that are observed each frame
        /// </summary>
        private List<Entity> observingEntities;

        /// <summary>
        /// A memory stream used to serialize the currently recorded frame data
        /// </summary>
        private MemoryStream frameSerialStream = new MemoryStream();
        /// <summary>
        /// A list of recorded frames
        /// </summary>
        private List<byte[]> recFrames = new List<byte[]>();
        /// <summary>
        /// Creates a new DetailedStatisticsManager
        /// </summary>
        /// <param name="frameInterval_">The time interval between two recorded frames</param>
        public DetailedStatisticsManager(float frameInterval_)
        {
            this.frameInterval = frameInterval_;
            this.totalTime = 0;
        }
        /// <summary>
        /// Restarts the recording and clears all already recorded data for the current level
        /// </summary>
        public void RestartRecording()
        {
            // Stopping first writes the frames recorded so far to disk, so a restart saves the
            // previous attempt before discarding it; recLevel and the observed entities are kept.
            this.StopRecording();
            GameManager.Logger.LogInformation("DetailedStatisticsManager restarting recording level " + recLevel,0);
            this.recFrames.Clear();
            this.timeSinceFrame = 0;
            this.recTime = 0;
            this.IsRecording = true;
        }
        /// <summary>
        /// Starts recording for a level
        /// </summary>
        /// <param name="levelIndex">The index of the level</param>
        /// <param name="entsToObserve">The entities to observe with each frame</param>
        public void StartRecording(uint levelIndex, List<Entity> entsToObserve)
        {
            // Switching levels without a stop still saves the running recording before the buffers
            // are cleared.
            if (this.IsRecording)
            {
                this.StopRecording();
            }
            GameManager.Logger.LogInformation("DetailedStatisticsManager starting recording level " + levelIndex,0);
            this.recLevel = levelIndex;
            this.recFrames.Clear();
            this.timeSinceFrame = 0;
            this.recTime = 0;
            this.IsRecording = true;
            // The list is stored by reference, so entities added to or removed from it later
            // change what each frame and the saved header contain.
            this.observingEntities = entsToObserve;
        }
        /// <summary>
        /// Attempts to stop the recording of the current level.
        /// If successful, the file will be saved
        /// </summary>
        public void StopRecording()
        {
            // Saving reads paths and level data from the scene, so this must be called while a
            // scene still exists.
            System.Diagnostics.Debug.Assert(GameManager.Scene != null);
            if (this.IsRecording)
            {
                // Cleared before saving so a failed save is not retried and leaves the manager
                // stopped.
                this.IsRecording = false;
                GameManager.Logger.LogInformation("DetailedStatisticsManager stopped redording level " + recLevel,0);
                // Save errors are logged and swallowed; the recorded frames stay in memory until
                // the next start or restart clears them.
                try
                {
                    Directory.CreateDirectory(GameManager.Scene.TesterLevelStatsSavePath);
                    GameManager.Logger.SaveLogging(GameManager.Scene.TesterLevelStatsSavePath + "\\Logging.txt");
                    using (FileStreamOperator s = FileStreamOperator.GetSaveStream(GameManager.Scene.TesterLevelStatsSavePath + "\\Statistics.dstats",
                        GameManager.Logger))
                    {
                        // A reader must follow exactly this field order; changing, adding or
                        // removing any write requires raising DSTATS_FILE_VERSION.
                        s.Write(DSTATS_FILE_VERSION);
                        s.Write(GameManager.AccountId);
                        s.Write(GameManager.AccountPersonaName);
                        s.Write(GameManager.ProfileName);
                        s.Write(GameManager.Scene.Name); s.Write(GameManager.Scene.LevelStartedTime);
                        s.Write(DateTime.Now);
                        s.Write(GameManager.Scene.LevelFinished);
                        s.Write(Environment.OSVersion.ToString());
                        s.Write(Environment.ProcessorCount);
                        s.Write(Environment.Version.ToString());
                        s.Write(Environment.WorkingSet);
                        s.Write(Environment.CurrentDirectory);
                        s.Write((int)GameManager.GameSettingsTbl.WindowMode);
                        s.Write(GameManager.GameSettingsTbl.Width);
                        s.Write(GameManager.GameSettingsTbl.Height);
                        s.Write((int)GameManager.GameSettingsTbl.Quality);
                        s.Write((int)GameManager.GameSettingsTbl.TextureResolution);
                        s.Write(GameManager.GameSettingsTbl.Fov);
                        s.Write(GameManager.GameSettingsTbl.NoSound);
                        s.Write(GameManager.GameSettingsTbl.NoVSync);
                        s.Write(GameManager.GameSettingsTbl.MusicVolume);
                        s.Write(GameManager.GameSettingsTbl.SoundVolume);
                        s.Write(GameManager.GameSettingsTbl.Brightness);
                        s.Write(GameManager.GameSettingsTbl.NoVibration);
                        s.Write(GameManager.GameSettingsTbl.YInverted);
                        s.Write(GameManager.GameSettingsTbl.ControllerSensitivity);

                        GameManager.GameStatsMgr.AccountStatistics.SaveToStream(s);
                        GameManager.GameStatsMgr.ProfileStatistics.SaveToStream(s);
                        GameManager.Scene.LevelStatsMgr.RecordingStatistics.SaveToStream(s);
                        // The entity table's order is the order in which each frame's observation
                        // data was written, so it maps frame data back to entities.
                        s.Write(observingEntities.Count);
                        foreach (Entity ent in observingEntities)
                        {
                            s.Write((long)ent.Type);
                            s.Write(ent.UniqueID);
                            s.Write(ent.InitialPosition.X);
                            s.Write(ent.InitialPosition.Y);
                            s.Write(ent.InitialPosition.Z);
                        }

                        s.Write(recFrames.Count);
                        foreach (byte[] b in recFrames)
                        {
                            // Frames are written raw without length prefixes, so a reader must
                            // parse each frame fully to find the next one.
                            s.UnderlyingStream.Write(b, 0, b.Length);
                        }
                        s.Close();
                    }
                    GameManager.Logger.LogInformation("DetailedStatisticsManager statistics saved for " + recLevel,0);
                }
                catch (Exception ex)
                {
                    GameManager.Logger.LogException(this.ToString(), "StopRecording-Save", ex,0);
                }
            }
        }
        /// <summary>
        /// Updates the <see cref="DetailedStatisticsManager"/>. 
        /// If enough time has passed, a frame will be recorded
        /// </summary>
        /// <param name="deltaSecs">The time since the last update</param>
        public void Update(float deltaSecs)
        {
            // Time only advances while in game, so pauses and menus add nothing to recTime or
            // totalTime.
            if (GameManager.Scene == null || !this.IsRecording || GameManager.CurrentGameState != GameState.INGAME)
            {
                return;
            }

            this.timeSinceFrame += deltaSecs;
            this.totalTime += deltaSecs;
            this.recTime += deltaSecs;
            if (this.timeSinceFrame >= this.frameInterval)
            {
                // These rates come from the last single update, not an average over the interval;
                // e.g. a delta of 0.02 s gives 50 fps.
                float dayRenderFps = 1.0f / deltaSecs;
                float dayUpdateFps = 1.0f / GameManager.LastUpdateTime;
                float dayPhysFps = 1.0f / GameManager.Scene.Aver_PhysUpdTime;
                float dayUpdateDur = GameManager.LastUpdateDur;
                // Bytes to megabytes; the first division is integer, so e.g. 5,500,000 bytes gives
                // 5 rather than about 5.25.
                float memUsage = GC.GetTotalMemory(false) / 1024 / 1024.0f;
                PlayerEntity player = GameManager.Scene.CurrentPlayer;
                try
                {
                    //Serialize interesting data
                    this.frameSerialStream.Position = 0;
                    StreamOperator s = new StreamOperator(this.frameSerialStream, true, GameManager.Logger);
                    //Base frame information
                    s.Write(this.timeSinceFrame);
                    s.Write(this.recTime);
                    s.Write(this.totalTime);
                    s.Write(dayRenderFps);
                    s.Write(dayUpdateFps);
                    s.Write(dayPhysFps);
                    s.Write(dayUpdateDur);
                    s.Write(memUsage);
                    //Player-Infomation
                    Microsoft.Xna.Framework.Vector3 playerPos = player.Position;
                    s.Write(playerPos.X); s.Write(playerPos.Y); s.Write(playerPos.Z);
                    Microsoft.Xna.Framework.Quaternion playerRot =
                        Microsoft.Xna.Framework.Quaternion.CreateFromRotationMatrix(player.PlayerLookMatrix);
                    s.Write(playerRot.X); s.Write(playerRot.Y); s.Write(playerRot.Z); s.Write(playerRot.W);
                    s.Write(player.HealthController.Health);
                    s.Write(player.PlayerBody.IsJumping);
                    s.Write(player.HasDraggingEntity());
                    s.Write(GameManager.Scene.TimeReverse);
                    //Day statistics
                    GameManager.Scene.LevelStatsMgr.RecordingStatistics.SaveToStream(s);
                    //Entity Observation
                    foreach (Entity ent in this.observingEntities)
                    {
                        ent.WriteObservStats(s);
                    }

                    this.frameSerialStream.Flush();
                    // The written length is taken from the position before rewinding, which trims
                    // stale bytes from longer earlier frames.
                    byte[] newData = new byte[this.frameSerialStream.Position];
                    this.frameSerialStream.Position = 0;
                    this.frameSerialStream.Read(newData, 0, newData.Length);
                    this.recFrames.Add(newData);
                }
                catch (Exception ex)
                {
                    GameManager.Logger.LogException(this.ToString(), "Update-Serialize", ex,0);
                }
                // Reset to zero rather than subtracting the interval, so the overshoot is dropped
                // and frames drift later over time; this also runs after a failed frame, which is
                // then skipped.
                this.timeSinceFrame = 0;
            }
        }
    }
}
