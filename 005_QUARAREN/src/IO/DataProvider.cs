using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARAREN.IO
{
    /// <summary>
    /// Default implementation of IDataProvider. Provides centralized file i/o 
    /// to data files. This class is game-independent.
    /// </summary>
    public class DataProvider : IDataProvider
    {
        /// <summary>
        /// The logger may be null; every logging call checks for that first.
        /// </summary>
        protected Logger logger;
        protected bool throwExceptions;
        protected string rootDirectory;
        /// <summary>
        /// The files that are are loaded by the DataProvider
        /// </summary>
        protected Dictionary<string, byte[]> virtualFiles;

        /// <summary>
        /// Creates a new DataProvider
        /// </summary>
        /// <param name="rootDirectory">The root directory that is appended automatically when loading in a real file</param>
        public DataProvider(string rootDirectory, bool throwExceptions, Logger logger)
        {
            this.rootDirectory = rootDirectory;
            this.logger = logger;
            this.throwExceptions = throwExceptions;
            this.virtualFiles = new Dictionary<string, byte[]>();
        }

        /// <summary>
        /// Returns a stream to a data file defined in the given string
        /// </summary>
        /// <param name="filePath">The string containing the path to a game data file relative to the root directory</param>
        /// <returns>A usable stream, or null if no stream could be created</returns>
        public StreamOperator GetStream(string filePath)
        {
            // Memory entries take priority, so a loaded virtual file hides the disk file with the
            // same path.
            try
            {
                byte[] fileData = null;
                //Try to load the file from ram...
                if (virtualFiles.TryGetValue(filePath, out fileData))
                {
                    // The stream wraps the stored array, so each caller reads the same bytes
                    // without copying them from disk again.
                    return new StreamOperator(new System.IO.MemoryStream(fileData), throwExceptions, logger);
                }
                //...if it isn't in ram, try to load it from its real location
                else if(System.IO.File.Exists(rootDirectory + "\\" + filePath))
                {
                    return new FileStreamOperator(new System.IO.FileStream(rootDirectory + "\\" + filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read), throwExceptions, logger, null);
                }
            }
            catch (Exception ex)
            {
                if (logger != null) logger.LogException(this.ToString(), "GetStream(1)", ex);
                // When throwExceptions is false, errors are only logged and the caller receives
                // null.
                if (throwExceptions) throw ex;
            }
            return null;
        }

        /// <summary>
        /// Loads the file given in the string into memory (DataProvider provides that memory)
        /// </summary>
        /// <param name="filePath">The path to the file that is to be loaded</param>
        public void LoadFileToRAM(string filePath)
        {
            // The virtual name stays the relative path, which is the name GetStream later looks
            // up.
            LoadFileToRAM(rootDirectory + "\\" + filePath,filePath);
        }

        /// <summary>
        /// Loads the realFilePath into memory (DataProvider provides that memory) and marks it as if it were the file
        /// specified by the virtualFilePath for anyone using DataProvider.GetStream()
        /// </summary>
        /// <param name="realFilePath">The path to the real file that is to be loaded into memory</param>
        /// <param name="virtualFilePath">The path to the file as it is to be called by DataProvider.GetStream()</param>
        public void LoadFileToRAM(string realFilePath, string virtualFilePath)
        {
            try
            {
                // A duplicate virtual path is reported and the existing entry is kept, never
                // overwritten.
                if (!virtualFiles.ContainsKey(virtualFilePath))
                {
                    if (System.IO.File.Exists(realFilePath))
                    {
                        //Load the requested file:
                        using (System.IO.FileStream s = new System.IO.FileStream(realFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            byte[] tmp = new byte[s.Length];
                            // A single Read call is trusted to fill the whole buffer sized from
                            // the file length.
                            s.Read(tmp, 0, tmp.Length);
                            virtualFiles.Add(virtualFilePath, tmp);
                        }
                    }
                    else
                    {
                        System.IO.IOException ex = new System.IO.IOException("Angegebene Datei existiert nicht");
                        if (logger != null) logger.LogException(this.ToString(), "LoadFileToRAM(2)", ex);
                        // A missing file is logged here; if it is thrown, the outer catch logs it
                        // a second time.
                        if (throwExceptions) throw ex;
                    }
                }
                else
                {
                    Exception ex = new Exception("Es wurde bereits eine Datei mit diesem Namen geladen");
                    if (logger != null) logger.LogException(this.ToString(), "LoadFileToRAM(2)", ex);
                    // This thrown exception is also caught below and logged again before being
                    // rethrown.
                    if (throwExceptions) throw ex;
                }
            }
            catch (Exception ex)
            {
                if (logger != null) logger.LogException(this.ToString(), "LoadFileToRAM(2)", ex);
                if (throwExceptions) throw ex;
            }
        }

        /// <summary>
        /// Adds bytes in memory as if they were a file to this data provider
        /// </summary>
        /// <param name="virtualFilePath">The virtual path of the file on the virtual file system</param>
        /// <param name="data">The bytes that represent the virtual file</param>
        public void AddFileToRAM(string virtualFilePath, byte[] data)
        {
            // Unlike LoadFileToRAM, this method has no try block, so Dictionary errors such as a
            // null key are not logged.
            if (!virtualFiles.ContainsKey(virtualFilePath))
            {
                virtualFiles.Add(virtualFilePath, data);
            }
            else
            {
                Exception ex = new Exception("Es wurde bereits eine Datei mit diesem Namen hinzugefügt");
                if (logger != null) logger.LogException(this.ToString(), "AddFileToRAM(2)", ex);
                if (throwExceptions) throw ex;
            }
        }

        /// <summary>
        /// Loads the directory given in the string into memory (DataProvider provides that memory)
        /// </summary>
        /// <param name="dirPath">The path of the directory to load</param>
        public void LoadDirectoryToRAM(string dirPath)
        {
            LoadDirectoryToRAM( rootDirectory + "\\" + dirPath, dirPath);
        }

        /// <summary>
        /// Saves all sub-files of realDirPath in ram, and named like the files in this directory except for beeing named like them in the virtualDirPath.
        /// If virtualDirPath is null or empty, then the files will just be named as normal (not as their directory would predict)
        /// </summary>
        /// <param name="realDirPath">The real directory path</param>
        /// <param name="virtualDirPath">The path that should be appended to the virtual file names (may be null or empty)</param>
        public void LoadDirectoryToRAM(string realDirPath, string virtualDirPath)
        {
            try
            {
                if (System.IO.Directory.Exists(realDirPath))
                {
                    // Only files directly inside the directory are loaded; subdirectories are not
                    // searched.
                    string[] loadedPaths = System.IO.Directory.GetFiles(realDirPath);
                    for (int i = 0; i < loadedPaths.Length; i++)
                        {
                            string realFilePath = loadedPaths[i];
                            // The separator that follows realDirPath is dropped, so "maps" + "\\" +
                            // "a.dat" gives "maps\\a.dat", the name GetStream is asked for.
                            string virtualSuffix = realFilePath.Substring(realDirPath.Length).TrimStart('\\', '/');
                            if (virtualDirPath != null && virtualDirPath != "")
                            {
                                LoadFileToRAM(realFilePath, virtualDirPath + "\\" + virtualSuffix);
                            }
                            else
                            {
                                LoadFileToRAM(realFilePath, "" + virtualSuffix);
                            }
                        }
                }
                else
                {
                    System.IO.IOException ex = new System.IO.IOException("Angegebene Datei existiert nicht");
                    if (logger != null) logger.LogException(this.ToString(), "LoadDirectoryToRAM(2)", ex);
                    if (throwExceptions) throw ex;
                }
            }
            catch (Exception ex)
            {
                if (logger != null) logger.LogException(this.ToString(), "LoadDirectoryToRAM(2)", ex);
                if (throwExceptions) throw ex;
            }
        }

        /// <summary>
        /// Removes a file from the DataProvider
        /// </summary>
        /// <param name="virtualFilePath">The virtual path to this file</param>
        public void RemoveFileFromRAM(string virtualFilePath)
        {
            if (virtualFiles.ContainsKey(virtualFilePath))
            {
                virtualFiles.Remove(virtualFilePath);
            }
            else
            {
                Exception ex = new Exception("Es wurde keine Datei mit diesem Namen hinzugefügt");
                if (logger != null) logger.LogException(this.ToString(), "RemoveFileFromRAM(1)", ex);
                if (throwExceptions) throw ex;
            }
        }

        /// <summary>
        /// Removes directory, and all subdiretories and files from the RAM
        /// </summary>
        /// <param name="virtualDirPath">The virtual path of the directory</param>
        public void RemoveDirectoryFromRAM(string virtualDirPath)
        {
            // The keys are copied into a list first because removing entries while enumerating the
            // dictionary itself would throw.
            foreach (string file in virtualFiles.Keys.ToList())
            {
                // Only keys that start with the path and a "\\" match, so "maps" keeps "maps2\\x.dat"
                // and a key equal to the path itself.
                if (file.Length > virtualDirPath.Length && file.Substring(0, virtualDirPath.Length + 1) == virtualDirPath + "\\")
                {
                    RemoveFileFromRAM(file);
                }
            }
        }
    }
}
