/*
 * Builds an in-memory tree of one directory: every file becomes a FileElement and, while
 * UseSubDirectories is true, every subdirectory becomes a child DirectoryElement built the same
 * way. The tree can be turned into bytes with ToBytes and rebuilt with SetFromBytes, which must
 * read the fields in exactly the order they were written. WriteToDirectory recreates the tree on
 * disk, and Size sums file sizes over the whole tree.
 */
using System;
using System.Linq;
using System.IO;

namespace QUARAREN.IO
{
    public class DirectoryElement : IGSerializable
    {
        private string name;
        /// <summary>
        /// Field initializers run before the constructor body, so this is already true when
        /// LoadFromDir runs, and construction from a path always recurses into every subdirectory.
        /// </summary>
        private bool useSubDirectories = true;
        private DirectoryElement[] subDirectories;
        private FileElement[] files;

        private Logger logger;
        private bool saveValues;

        /// <param name="logger">If "null" a logger with "Logger.Console" will be used.</param>
        public DirectoryElement(string directoryPath, Logger logger, bool saveValues)
        {
            this.saveValues = saveValues;
            if (logger != null)
                this.logger = logger;
            else
                this.logger = new Logger(5, false, true);

            LoadFromDir(directoryPath);
        }
        /// <param name="logger">If "null" a logger with "Logger.Console" will be used.</param>
        public DirectoryElement(DirectoryInfo directory, Logger logger, bool saveValues)
        {
            this.saveValues = saveValues;
            if (logger != null)
                this.logger = logger;
            else
                this.logger = new Logger(5, false, true);

            LoadFromDir(directory.FullName);
        }
        private void LoadFromDir(string directoryPath)
        {
            var dir = new DirectoryInfo(directoryPath);
            name = dir.Name;

            FileInfo[] filesInDir = dir.GetFiles();

            files = new FileElement[filesInDir.Length];
            for (int i = 0; i < files.Length; i++)
                files[i] = new FileElement(filesInDir[i], null, saveValues);

            // Each child is built with a null logger, so each node creates its own default Logger
            // rather than sharing this one.
            if (UseSubDirectories)
            {
                DirectoryInfo[] dirs = dir.GetDirectories();
                subDirectories = new DirectoryElement[dirs.Length];
                for (int i = 0; i < subDirectories.Length; i++)
                    subDirectories[i] = new DirectoryElement(dirs[i], null, saveValues);
            }
            else
                subDirectories = null;
        }

        /// <param name="logger">If "null" a logger with "Logger.Console" will be used.</param>
        public DirectoryElement(byte[] data, Logger logger)
        {
            saveValues = true;
            if (logger != null)
                this.logger = logger;
            else
                this.logger = new Logger(5, false, true);

            SetFromBytes(data);
        }
        /// <summary>
        /// Layout is name, flag, file count, the files, then subdirectory count and subdirectories
        /// only when the flag is true. For example, a directory with two files and the flag false
        /// writes the name, false, 2, and the two files, with no count after them.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArrayWriter w = new ByteArrayWriter(logger);
            w.Write(name);
            w.Write(UseSubDirectories);
            w.Write(files.Length);
            foreach (FileElement f in files)
                w.Write(f);

            if (UseSubDirectories)
            {
                w.Write(subDirectories.Length);
                foreach (DirectoryElement d in subDirectories)
                    w.Write(d);
            }
            return w.GetArray();
        }
        public void SetFromBytes(byte[] values)
        {
            ByteArrayReader r = new ByteArrayReader(values, logger);
            name = r.ReadString();
            // This goes through the property setter, so subDirectories is set to an empty array or
            // to null before the flag-dependent read below replaces it.
            UseSubDirectories = r.ReadBoolean();

            files = new FileElement[r.ReadInt32()];
            for (int i = 0; i < files.Length; i++)
                files[i] = r.ReadFileElement();

            if (UseSubDirectories)
            {
                subDirectories = new DirectoryElement[r.ReadInt32()];
                for (int i = 0; i < subDirectories.Length; i++)
                    subDirectories[i] = r.ReadDirectoryElement();
            }
            else
                subDirectories = null;
        }

        /// <param name="targetDirectory">
        /// The full path of the target directory as string or DirectoryInfo.
        /// Use  "DirectoryInfo.FullName" to get the path from a DirectoryInfo.
        /// </param>
        public void WriteToDirectory(DirectoryInfo targetDirectory)
        {
            WriteToDirectory(targetDirectory.FullName);
        }
        /// <param name="targetDirectory">
        /// The full path of the target directory as string or DirectoryInfo.
        /// Use  "DirectoryInfo.FullName" to get the path from a DirectoryInfo.
        /// </param>
        public void WriteToDirectory(string targetDirPath)
        {
            try
            {
                Directory.CreateDirectory(targetDirPath);
                foreach (FileElement f in files)
                    f.WriteToDirectory(targetDirPath);

                // Relies on subDirectories being non-null whenever the flag is true, which the
                // UseSubDirectories setter keeps.
                if (UseSubDirectories)
                foreach (DirectoryElement d in subDirectories)
                {
                    // Names read back from bytes are not checked elsewhere. Rejecting "." and
                    // "..", invalid file-name characters and backslashes keeps each child path one
                    // level below targetDirPath.
                    if (!IsPlainDirectoryName(d.Name))
                        throw new InvalidDataException("Invalid directory name: \"" + d.Name + "\"");
                    d.WriteToDirectory(targetDirPath + "\\" + d.Name);
                }
            }
            catch (Exception ex)
            {
                // The recursive call for a child is inside this try, so a failure deep in the tree
                // is wrapped again at each level, and its message gains one prefix per ancestor.
                throw new Exception("[" + this.ToString() + ".WriteToDirectory(...)]: " + ex.Message, ex);
            }
        }

        private static bool IsPlainDirectoryName(string dirName)
        {
            // The separate backslash test is needed because this path is later joined with a
            // literal backslash.
            return !string.IsNullOrEmpty(dirName)
                && dirName != "." && dirName != ".."
                && dirName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && !dirName.Contains("\\");
        }

        public string Name
        {
            get { return name; }
        }
        public long Size
        {
            get
            {
                // The total is a long and is summed recursively over files and all descendant
                // directories.
                long size = 0;
                foreach (FileElement f in files)
                    size += f.Size;

                if (UseSubDirectories)
                foreach (DirectoryElement d in subDirectories)
                    size += d.Size;

                return size;
            }
        }

        /// <summary>
        /// If this property is false the directory contains no subdirectories.
        /// If true more subdirectories might be added later on.
        /// </summary>
        public bool UseSubDirectories
        {
            get { return useSubDirectories; }
            // The setter keeps the rule that subDirectories is null exactly when the flag is
            // false. Setting it to true keeps any existing children, and setting it to false
            // discards them.
            set
            {
                useSubDirectories = value;
                if (value)
                {
                    if (subDirectories == null)
                        subDirectories = new DirectoryElement[0];
                }
                else
                    subDirectories = null;
            }
        }
    }
}
