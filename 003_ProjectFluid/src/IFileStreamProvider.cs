/*
 * Single source of game data paths and streams: level, constants and material loads; stats load
 * and save for account, profile and level; existence checks for those stat files; and profile
 * configuration. Most calls return a StreamOperator, while profile configuration uses a plain
 * Stream.
 */
using System.IO;
using QUARAREN;

namespace ProjectFluid
{
	public interface IFileStreamProvider
	{
		string GetGamedataDir();

		StreamOperator GetLevelLoadStream(uint levelIndex);

		StreamOperator GetGameConstantsStream();

		StreamOperator GetMaterialStream();

		string GetInfoTextPath();

		StreamOperator GetAccountStatsLoadStream();

		StreamOperator GetAccountStatsSaveStream();

		StreamOperator GetProfileStatsLoadStream();

		StreamOperator GetProfileStatsSaveStream();

		bool ExistsAccountStatFile();

		bool ExistsProfileStatFile();

		bool ExistsLevelStatFile(uint levelIndex);

		StreamOperator GetLevelStatsLoadStream(uint levelIndex);

		StreamOperator GetLevelStatsSaveStream(uint levelIndex);

		string GetLevelPackFolderPath();

		string GetSpecialLevelFolderPath();

		Stream GetProfileConfigLoadStream();

		Stream GetProfileConfigSaveStream();
	}
}
