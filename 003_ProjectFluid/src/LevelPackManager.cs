/*
 * Loads a level pack from the pack folder. It reads the pack description from LP_Info.bin and the
 * ordered level indices from LP_Levels.bin. It loads headers from the .level files in the pack
 * folder and the special folder, and best statistics for each listed index. The constructor does
 * all of this loading and throws if a required file is missing or if no indices or headers are
 * found; later calls are dictionary lookups keyed by level index. CheckUnlockedLevels writes into
 * the current profile's unlocked set using the pack's level order.
 */
using System;
using System.Collections.Generic;
using ProjectFluid.Statistics;

namespace ProjectFluid
{
	public class LevelPackManager
	{
		public const int TITLE_LEVEL_INDEX = 65534;
		public const int MENU_LEVEL_INDEX = 65535;
		public const int CREDITS_LEVEL_INDEX = 65536;
		/// <summary>
		/// How many pack levels CheckUnlockedLevels keeps open, counting both the ones it unlocks
		/// and the ones already unlocked but not yet finished.
		/// </summary>
		public const int LEVEL_COUNT_ALWAYS_UNLOCKED = 3;

		public string LevelPackName {
			get;
			private set;
		}

		public string LevelPackDescription {
			get;
			private set;
		}

		public List<UInt32> LevelIndices {
			get;
			private set;
		}

		public Dictionary<UInt32, FluidScene.FluidSceneHeader> LevelHeaders {
			get;
			private set;
		}

		public Dictionary<UInt32, LevelPlayStatistics> LevelBestStats {
			get;
			private set;
		}

		public LevelPackManager(string levelPackName, string levelPackFolder, string specialLevelFolder)
		{
			this.LevelPackName = levelPackName;
			QUARAREN.IO.FileStreamOperator flsO;
			
			//info
			if(System.IO.File.Exists(levelPackFolder + @"\LP_Info.bin"))
			{
				flsO = QUARAREN.IO.FileStreamOperator.GetLoadStream(levelPackFolder + @"\LP_Info.bin", GameManager.Logger, true);
				try
				{
					// version
					flsO.ReadInt32();
					// The leading Int32 read above is skipped as a version number, so the
					// description is the second value in the file.
					this.LevelPackDescription = flsO.ReadString();
				}
				finally
				{
					flsO.Close();
				}
			}
			else
				throw new System.Exception("Unable to find " + levelPackFolder + @"\LP_Info.bin");
			
			//levels
			this.LevelIndices = new List<UInt32>();
			if(System.IO.File.Exists(levelPackFolder + @"\LP_Levels.bin"))
			{
				flsO = QUARAREN.IO.FileStreamOperator.GetLoadStream(levelPackFolder + @"\LP_Levels.bin", GameManager.Logger, true);
				try
				{
					// version
					flsO.ReadInt32();
					
					// The file stores a count followed by that many UInt32 indices. A count of
					// zero or less leaves the list empty, which the check below rejects.
					for(Int32 c = flsO.ReadInt32(); c > 0; c--)
						this.LevelIndices.Add(flsO.ReadUInt32());
				}
				finally
				{
					flsO.Close();
				}
			}
			else
				throw new System.Exception("Unable to find " + levelPackFolder + @"\LP_Levels.bin");

			// If no level indices are found don't bother loading
			if( this.LevelIndices.Count == 0 )
				throw new System.Exception("No level headers loaded. Empty level packs are not allowed");

			// headers
			this.LevelHeaders = new Dictionary<uint, FluidScene.FluidSceneHeader>();
			foreach(System.IO.FileInfo file in new System.IO.DirectoryInfo(levelPackFolder).EnumerateFiles())
			{
				if(file.Extension == ".level")
				{
					try
					{
						// Removes the six characters of ".level" to get the index, so "12.level"
						// becomes 12. A name that is not a number makes Convert throw, and the
						// file is logged and skipped.
						UInt32 index = Convert.ToUInt32(file.Name.Substring(0, file.Name.Length - 6));
						FluidScene.FluidSceneHeader sceneHeader = FluidScene.LoadHeader(index);
						this.LevelHeaders.Add(index, sceneHeader);
					}
					catch(Exception ex)
					{
						GameManager.Logger.LogError("LevelHeaderLibrary", "ctor", "Failed to load level file header for " + file + ": " + ex.Message);
					}
				}
			}

			// This check runs before the special levels are added, so special levels alone cannot
			// make a pack count as non-empty.
			if( this.LevelHeaders.Count == 0 )
				throw new Exception("No level headers loaded. Empty level packs are not allowed");

			//Get Special Level Info
			foreach (System.IO.FileInfo file in new System.IO.DirectoryInfo(specialLevelFolder).EnumerateFiles())
			{
				if (file.Extension == ".level")
				{
					try
					{
						UInt32 index = Convert.ToUInt32(file.Name.Substring(0, file.Name.Length - 6));
						FluidScene.FluidSceneHeader sceneHeader = FluidScene.LoadHeader(index);
						// A special level whose index is already taken by a pack level makes Add
						// throw on the duplicate key, so it is logged and skipped.
						this.LevelHeaders.Add(index, sceneHeader);
					}
					catch (Exception ex)
					{
						GameManager.Logger.LogError("LevelHeaderLibrary", "ctor", "Failed to load level file header for " + file + ": " + ex.Message);
					}
				}
			}

			// best stats
			this.LevelBestStats = new Dictionary<uint, LevelPlayStatistics>();
			// Only listed indices get an entry. A listed level with no saved stats file gets a
			// fresh statistics object with 0.
			foreach(UInt32 levelIndex in this.LevelIndices)
			{
				if(GameManager.FileStreamProvider.ExistsLevelStatFile(levelIndex))
				{
					QUARAREN.StreamOperator statsStream = GameManager.FileStreamProvider.GetLevelStatsLoadStream(levelIndex);
					LevelPlayStatistics stats = new LevelPlayStatistics(statsStream);
					statsStream.Close();
					
					this.LevelBestStats.Add(levelIndex, stats);
				}
				else
					this.LevelBestStats.Add(levelIndex, new LevelPlayStatistics(levelIndex, 0));
			}
		}

		public FluidScene.FluidSceneHeader GetLevelHeader(uint levelIndex)
		{
			// Throws KeyNotFoundException for an index whose header was not loaded.
			return this.LevelHeaders[levelIndex];
		}

		public LevelPlayStatistics GetLevelBestStatistics(uint levelIndex)
		{
			return this.LevelBestStats[levelIndex];
		}
		
		public void UpdateLevelBestStats(LevelPlayStatistics best)
		{
			// Adds the entry if it is missing, otherwise replaces the existing one keyed by the
			// statistics' own LevelIndex.
			this.LevelBestStats[best.LevelIndex] = best;
		}
		
		public void CheckUnlockedLevels()
		{
			// Does nothing while there is no statistics manager or loaded profile.
			if(GameManager.GameStatsMgr != null && GameManager.GameStatsMgr.ProfileStatistics != null)
			{
				// Walks the levels in pack order. Finished levels are passed over without being
				// counted. Example with indices a..e where a and b are finished and c is unlocked:
				// c counts 1, d is unlocked and counts 2, and e is unlocked and counts 3, which
				// stops the loop.
				for(Int32 i = 0, p = 0; p < this.LevelIndices.Count && i < LEVEL_COUNT_ALWAYS_UNLOCKED; p++)
				{
					if(!GameManager.GameStatsMgr.ProfileStatistics.UnlockedLevels.Contains(this.LevelIndices[p]))
					{
						GameManager.GameStatsMgr.ProfileStatistics.UnlockedLevels.Add(this.LevelIndices[p]);
						i++;
					}
					else if (GameManager.GameStatsMgr.ProfileStatistics.UnlockedLevels.Contains(this.LevelIndices[p]) && GameManager.GameStatsMgr.ProfileStatistics.FinishedLevels.Contains(this.LevelIndices[p]) == false)
					{
						i++;
					}
				}
			}
		}
	}
}
