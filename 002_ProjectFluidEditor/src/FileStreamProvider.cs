/*
 * Supplies the editor's file locations and streams through IFileStreamProvider, with paths rooted
 * at the directory given to the constructor. Performance tracks, camera paths, game constants and
 * materials resolve to files under that directory. The info text path comes from the level pack
 * manager's current path instead. Requests for exported levels, stats and profiles throw, and the
 * remaining members return null or false, or do nothing.
 */
using QUARAREN;
using QUARAREN.IO;
using ProjectFluid;
using System;
using System.IO;

namespace ProjectFluidEditor
{
    public class FileStreamProvider : IFileStreamProvider
    {
        /// <summary>
        /// Root for the paths built below. It is joined with a literal backslash, so a trailing
        /// separator here would produce a doubled one.
        /// </summary>
        private readonly string editorDir;

        public FileStreamProvider(string editorDir)
        {
            this.editorDir = editorDir;
        }

        /// <summary>
        /// Returns null rather than throwing, so callers get no game data directory in the editor.
        /// </summary>
        public string GetGamedataDir()
        {
            return null;
        }


        #region Level Load & Save

        public StreamOperator GetLevelLoadStream(uint levelIndex)
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public StreamOperator GetLevelStatsLoadStream(uint levelIndex)
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public StreamOperator GetLevelStatsSaveStream(uint levelIndex)
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public string GetLevelPackFolderPath()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public string GetSpecialLevelFolderPath()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        /// <summary>
        /// Answers without throwing, unlike ExistsAccountStatFile and ExistsProfileStatFile further
        /// down, which throw.
        /// </summary>
        public bool ExistsLevelStatFile(uint levelIndex)
        {
            return false;
        }

        public StreamOperator GetAccountStatsLoadStream()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public StreamOperator GetAccountStatsSaveStream()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public StreamOperator GetProfileStatsLoadStream()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public StreamOperator GetProfileStatsSaveStream()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public bool ExistsAccountStatFile()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public bool ExistsProfileStatFile()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }
        #endregion

        #region Perf Track

        /// <summary>
        /// Creates the PerfTracks subfolder on first use so the save stream can be opened in it.
        /// fileName is appended unchanged, including any extension.
        /// </summary>
        public StreamOperator GetPerfTrackSaveStream(string fileName)
        {
            if (!Directory.Exists(editorDir + "\\PerfTracks"))
                Directory.CreateDirectory(editorDir + "\\PerfTracks");

            return FileStreamOperator.GetSaveStream(editorDir + "\\PerfTracks\\" + fileName, GameManager.Logger);
        }

        #endregion

        #region Camera Rec

        /// <summary>
        /// Same pattern as the perf track stream, but the files go under the CamPaths subfolder.
        /// </summary>
        public StreamOperator GetCamRecSaveStream(string fileName)
        {
            if (!Directory.Exists(editorDir + "\\CamPaths"))
                Directory.CreateDirectory(editorDir + "\\CamPaths");

            return FileStreamOperator.GetSaveStream(editorDir + "\\CamPaths\\" + fileName, GameManager.Logger);
        }

        #endregion

        #region Constants & Materials

        /// <summary>
        /// There is only a load stream for game constants. Materials use one path, Materials.bin,
        /// for both loading and saving.
        /// </summary>
        public StreamOperator GetGameConstantsStream()
        {
            return FileStreamOperator.GetLoadStream(editorDir + "\\GameConstants.bin", GameManager.Logger);
        }

        public StreamOperator GetMaterialStream()
        {
            return FileStreamOperator.GetLoadStream(editorDir + "\\Materials.bin", GameManager.Logger);
        }

        public StreamOperator GetMaterialSaveStream()
        {
            return FileStreamOperator.GetSaveStream(editorDir + "\\Materials.bin", GameManager.Logger);
        }

        #endregion

        /// <summary>
        /// Depends on EditorManager.LevelpackMgr having a level pack path. The file sits beside the
        /// level pack rather than under editorDir.
        /// </summary>
        public string GetInfoTextPath()
        {
            return EditorManager.LevelpackMgr.LevelpackPath + "\\LP_InfoBlockTexts.txt";
        }


        #region not used methods

        /// <summary>
        /// These two return a plain Stream rather than a StreamOperator.
        /// </summary>
        public Stream GetProfileConfigLoadStream()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        public Stream GetProfileConfigSaveStream()
        {
            throw new Exception("Editor does not supprort loading exported levels");
        }

        /// <summary>
        /// Editor doesn't use sdk. So it doesn't upload savegame.
        /// </summary>
        public void SaveUserData()
        {
            return;
        }
        #endregion
    }
}
