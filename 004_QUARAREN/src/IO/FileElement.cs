using System;
using System.IO;

namespace QUARAREN.IO
{
    /// <summary>
    /// Holds one file (name, last write time and content), so it can be turned into bytes and
    /// recreated on disk elsewhere.
    /// </summary>
    public class FileElement : IGSerializable
    {
        private string name;
        private DateTime lastWriteTime;
        private string filePath;
        private byte[] values;

        private Logger logger;

        /// <param name="logger">If "null" a logger with "Logger.Console" will be used.</param>
        /// <param name="saveValues">If true the content is read now, else when it is needed.</param>
        public FileElement(string filePath, Logger logger, bool saveValues)
            : this(new FileInfo(filePath), logger, saveValues)
        {
        }
        /// <param name="logger">If "null" a logger with "Logger.Console" will be used.</param>
        /// <param name="saveValues">If true the content is read now, else when it is needed.</param>
        public FileElement(FileInfo file, Logger logger, bool saveValues)
        {
            if (logger != null)
                this.logger = logger;
            else
                this.logger = new Logger(5, false, true);

            name = file.Name;
            lastWriteTime = file.LastWriteTime;
            filePath = file.FullName;
            if (saveValues)
                values = File.ReadAllBytes(filePath);
        }
        /// <param name="logger">If "null" a logger with "Logger.Console" will be used.</param>
        public FileElement(byte[] data, Logger logger)
        {
            if (logger != null)
                this.logger = logger;
            else
                this.logger = new Logger(5, false, true);

            ByteArrayReader r = new ByteArrayReader(data, this.logger);
            name = r.ReadString();
            lastWriteTime = r.ReadDateTime();
            values = r.ReadBytes();
        }

        /// <summary>
        /// Written in the order the byte constructor reads: name, last write time, content.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArrayWriter w = new ByteArrayWriter(logger);
            w.Write(name);
            w.Write(lastWriteTime);
            w.Write(Values);
            return w.GetArray();
        }

        /// <summary>
        /// Writes the file under its own name into the directory. The name may come from bytes,
        /// so it must be one plain name, or the file could land outside targetDirPath.
        /// </summary>
        public void WriteToDirectory(string targetDirPath)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == ".."
                || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains("\\"))
                throw new InvalidDataException("Invalid file name: \"" + name + "\"");
            WriteToPath(targetDirPath + "\\" + name);
        }

        /// <summary>
        /// Writes the content to the full path and sets the stored last write time.
        /// </summary>
        public void WriteToPath(string targetFilePath)
        {
            FileInfo file = new FileInfo(targetFilePath);
            Directory.CreateDirectory(file.DirectoryName);
            File.WriteAllBytes(file.FullName, Values);
            file.LastWriteTime = lastWriteTime;
        }

        public long Size
        {
            get
            {
                if (values != null)
                    return values.Length;
                return new FileInfo(filePath).Length;
            }
        }

        /// <summary>
        /// The stored content, or the current content of the file when it was not read at once.
        /// </summary>
        private byte[] Values
        {
            get
            {
                if (values != null)
                    return values;
                return File.ReadAllBytes(filePath);
            }
        }
    }
}
