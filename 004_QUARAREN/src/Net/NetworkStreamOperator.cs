/*
 * Carries typed values over one connected socket and adds three things to the base stream
 * operator: batching of writes and reads, a master/slave directory synchronisation protocol, and
 * single-file transfer with a write-time handshake. Low-level reads and writes go straight to the
 * socket, with the optional encoder applied, or, while a batching flag is set, into a byte list or
 * out of a block read earlier. The synchronisation methods run in pairs on the two ends of a
 * connection, one as master and one as slave. Each step on one side mirrors a step on the other
 * with send and receive swapped, so the calls must stay in the same order on both ends or the byte
 * stream goes out of step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QUARAREN.IO;
using QUARAREN.Security;

namespace QUARAREN.Net {
    /// <summary>
    /// Array reads and writes call Send and Receive on the socket directly, while single bytes go
    /// through the stream built on the same socket, so both reach one connection in call order.
    /// </summary>
    public class NetworkStreamOperator : StreamOperator {
        private readonly Socket baseSocket;
        /// <summary>
        /// When true, every write lands in collectedBytesToWrite instead of the socket, until
        /// EndCollectBytesToWrite sends the whole list as one array.
        /// </summary>
        private bool collectBytesToWrite = false;
        private readonly List<byte> collectedBytesToWrite = new List<byte>();
        /// <summary>
        /// Block fetched by BeginReadCollectedBytes; while readCollectedBytes is true, reads take
        /// bytes from it at collectedReadBytesIndex, which only moves forward.
        /// </summary>
        private byte[] collectedReadBytes = null;
        private int collectedReadBytesIndex = 0;
        private bool readCollectedBytes = false;
        /// <summary>
        /// A System.Threading.Mutex can be re-entered by the thread that owns it.
        /// ReadByteArrayFromStream relies on this when it calls ReadFromStream while holding
        /// readMutex, and WriteAsArrayToStream does the same with writeMutex.
        /// </summary>
        private readonly Mutex readMutex = new Mutex();
        private readonly Mutex writeMutex = new Mutex();
        /// <summary>
        /// Per-receive state for the asynchronous read of large arrays: the socket and a chunk
        /// buffer that ReadCallback copies into asyncBuffer.
        /// </summary>
        private class StateObject {
            public Socket workSocket = null;
            // Size of receive buffer.
            public const int BufferSize = 1024;


            // Receive buffer.
            public byte[] buffer = new byte[BufferSize];

        }
        /// <summary>
        /// Shared between ReadByteArrayFromStream and ReadCallback: the buffer being filled, the
        /// bytes stored so far, the announced total, and the flag the waiting thread polls until
        /// the callback clears it.
        /// </summary>
        private byte[] asyncBuffer = null;
        private int asyncBufferIndex = 0;
        private int asyncLength = 0;
        private bool readingAsync = false;

        #region SynchroniseOptions

        /// <summary>
        /// From the master's view, ThisSide means master and OtherSide means slave. The Copy
        /// options push one side's copies and, without the WithoutDelete suffix, also delete files
        /// the source side lacks. The Always options push one side's copies and also copy files
        /// found only on the target side back to the source. NewerFiles and OlderFiles keep the
        /// copy with the later or earlier write time, and a file present on only one side is copied
        /// across.
        /// </summary>
        public enum SynchroniseFileOptions {
            AlwaysThisSide, AlwaysOtherSide, CopyThisSide, CopyThisSideWithoutDelete, CopyOtherSide, CopyOtherSideWithoutDelete, NewerFiles, OlderFiles
        }
        /// <summary>
        /// GetFilesFromDirectory applies these filters on the local side only. They are never sent,
        /// so master and slave each filter with their own options.
        /// </summary>
        public struct FileSelectOptions {
            public enum FileSelectType {
                OnlyTheseFiles, NotTheseFiles, All
            }
            public interface IFileSelectOption {
                FileSelectType Type { get; }
            }
            public struct SelectOnlyTheseFiles : IFileSelectOption {
                public List<string> NameFilter;
                public List<string> ExtensionFilter;
                public FileSelectType Type { get { return FileSelectType.OnlyTheseFiles; } }
                /// <summary>
                /// Null lists become empty ones, so the filter loops never meet null. The lists are
                /// held by reference, so adding to them later changes the filter.
                /// </summary>
                public SelectOnlyTheseFiles(List<string> nameFilter, List<string> extensionFilter) {
                    if (nameFilter != null) NameFilter = nameFilter;
                    else NameFilter = new List<string>();
                    if (extensionFilter != null) ExtensionFilter = extensionFilter;
                    else ExtensionFilter = new List<string>();
                }
            }
            public struct SelectNotTheseFiles : IFileSelectOption {
                public List<string> NameFilter;
                public List<string> ExtensionFilter;
                public FileSelectType Type { get { return FileSelectType.NotTheseFiles; } }
                public SelectNotTheseFiles(List<string> nameFilter, List<string> extensionFilter) {
                    if (nameFilter != null) NameFilter = nameFilter;
                    else NameFilter = new List<string>();
                    if (extensionFilter != null) ExtensionFilter = extensionFilter;
                    else ExtensionFilter = new List<string>();
                }
            }
            public struct SelectAll : IFileSelectOption {
                public FileSelectType Type { get { return FileSelectType.All; } }
            }

            /// <summary>
            /// Each access returns a new option with empty lists for the caller to fill. If nothing
            /// is added, OnlyTheseFiles selects no file and NotTheseFiles selects every file.
            /// </summary>
            public static SelectOnlyTheseFiles OnlyTheseFiles { get { return new SelectOnlyTheseFiles(null, null); } }
            public static SelectNotTheseFiles NotTheseFiles { get { return new SelectNotTheseFiles(null, null); } }
            public static SelectAll All { get { return new SelectAll(); } }

        }

        #endregion

        public IPEndPoint SocketEndPoint { get { return (IPEndPoint)baseSocket.RemoteEndPoint; } }
        public bool CollectBytesToWrite { get { return collectBytesToWrite; } }
        public bool ReadCollectedBytes { get { return readCollectedBytes; } }
        /// <summary>
        /// Writes made after this call stay in memory and reach the peer only at
        /// EndCollectBytesToWrite.
        /// </summary>
        public void BeginCollectBytesToWrite() { collectBytesToWrite = true; }
        /// <summary>
        /// The flag is cleared before sending, so WriteAsArrayToStream sends the list over the
        /// socket instead of appending the list to itself. The peer reads the batch with
        /// BeginReadCollectedBytes.
        /// </summary>
        public void EndCollectBytesToWrite() {
            collectBytesToWrite = false;
            WriteAsArrayToStream(collectedBytesToWrite.ToArray());
            collectedBytesToWrite.Clear();
        }
        /// <summary>
        /// The flag is still false when the length-prefixed array is read, so the array comes from
        /// the socket and passes through the encoder once as a whole. Only later reads are served
        /// from that block, and reading past its end throws IndexOutOfRangeException.
        /// </summary>
        public void BeginReadCollectedBytes() {
            collectedReadBytes = ReadByteArrayFromStream();
            collectedReadBytesIndex = 0;
            readCollectedBytes = true;
        }
        /// <summary>
        /// Drops the block, including any unread bytes, and sends reads back to the socket.
        /// </summary>
        public void EndReadCollectedBytes() {
            readCollectedBytes = false;
            collectedReadBytes = null;
        }
        /// <summary>
        /// The socket is kept alongside the stream because array reads and writes call Receive and
        /// Send on it directly.
        /// </summary>
        public NetworkStreamOperator(Socket socket, bool throwException, Logger logger) : base(new NetworkStream(socket), throwException, logger, false) { baseSocket = socket; }
        public NetworkStreamOperator(Socket socket, bool throwException, Logger logger, SecurityEncoder encoder) : base(new NetworkStream(socket), throwException, logger, false, encoder) { baseSocket = socket; }
        private void Out(string text) { logger.LogInformation(text); }
        public void SynchroniseDirectoryAsMaster(String directoryPath,
                                                 bool synchroniseSubDirs,
                                                 SynchroniseFileOptions syncOptions,
                                                 FileSelectOptions.IFileSelectOption fileSelectOptions) {
            SynchroniseDirectoryAsMaster(new DirectoryInfo(directoryPath), synchroniseSubDirs, syncOptions, fileSelectOptions);
        }
        /// <summary>
        /// The master opens each directory level with byte 1 when its directory exists, or 0 when
        /// it does not, and goes on only if the slave answers 1. It then sends the options and the
        /// subdirectory flag, so the slave follows the master's choice at every level.
        /// </summary>
        public void SynchroniseDirectoryAsMaster(DirectoryInfo directory,
                                                 bool synchroniseSubDirs,
                                                 SynchroniseFileOptions syncOptions,
                                                 FileSelectOptions.IFileSelectOption fileSelectOptions) {
            if (directory.Exists) {
                stream.WriteByte(1);
                if (stream.ReadByte() == 1) {
                    Write((int)syncOptions);
                    Write(synchroniseSubDirs);
                    // Files come first, then folder names, then recursion;
                    // SynchroniseDirectoryAsSlave runs the same three stages with each exchange
                    // mirrored.
                    _SynchroniseDirectoryAsMaster(directory, synchroniseSubDirs, syncOptions, fileSelectOptions);
                    if (synchroniseSubDirs) {
                        // Captured before the slave's names are read, so the list sent holds the
                        // master's original folders. After the loop below, both sides hold the
                        // union of folder names.
                        DirectoryInfo[] otherDirectories = directory.GetDirectories();
                        Write(otherDirectories.Length);
                        foreach (DirectoryInfo otherDir in directory.GetDirectories()) {
                            Write(otherDir.Name);
                        }
                        // These are the slave's folder names. Each passes CheckFileName because it
                        // becomes part of a local path, and missing folders are created here so
                        // the recursion below finds them.
                        int length = ReadInt32();
                        while (length-- > 0) {
                            bool exist = false;
                            string name = ReadString();
                            CheckFileName(name);
                            foreach (DirectoryInfo otherDir in otherDirectories) {
                                if (otherDir.Name == name) exist = true;
                            }
                            if (!exist) Directory.CreateDirectory(directory.FullName + "\\" + name);
                        }
                    }
                    if (synchroniseSubDirs) {
                        // both sides walk their folders in name order, so each meets the folder of the same name
                        foreach (DirectoryInfo otherDir in directory.GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal)) {
                            SynchroniseDirectoryAsMaster(otherDir, true, syncOptions, fileSelectOptions);
                        }
                    }
                } else logger.LogError(ToString(), "SynchroniseDirectoryAsMaster(4)", "Synchronisiation canceled by Slave: Directory not found");
            } else {
                // Tells the waiting slave to stop; the slave logs the cancellation and returns
                // without answering.
                stream.WriteByte(0);
                logger.LogError(ToString(), "SynchroniseDirectoryAsMaster(4)", "Unable to find Directory");
            }
        }
        /// <summary>
        /// Works in two phases: the master announces its files and the slave answers for each, then
        /// the slave announces its files and the master answers. A file present on both sides takes
        /// part in both phases, and each transfer goes through the SendFile/RecieveFile handshake,
        /// which skips the content when the write times already match.
        /// </summary>
        private void _SynchroniseDirectoryAsMaster(DirectoryInfo directory,
                                                  bool synchroniseSubDirs,
                                                  SynchroniseFileOptions syncOptions,
                                                   FileSelectOptions.IFileSelectOption fileSelectOptions) {
            FileInfo[] files = GetFilesFromDirectory(directory, fileSelectOptions);
            Write(files.Length);
            foreach (FileInfo file in files) {
                Write(file.Name);
                // The slave answers 1 when it has a file of this name and 0 when it does not.
                if (stream.ReadByte() == 1) {
                    switch (syncOptions) {
                        case SynchroniseFileOptions.CopyThisSide:
                        case SynchroniseFileOptions.CopyThisSideWithoutDelete:
                        case SynchroniseFileOptions.AlwaysThisSide:
                            if (SendFile(file)) {
                                Out(file.Name + " sended!");
                            } break;
                        case SynchroniseFileOptions.CopyOtherSide:
                        case SynchroniseFileOptions.CopyOtherSideWithoutDelete:
                        case SynchroniseFileOptions.AlwaysOtherSide:
                            if (RecieveFile(file)) {
                                Out(file.Name + " recieved!");
                            } break;
                        // For NewerFiles and OlderFiles, the master sends its write time and the
                        // slave decides: 0 means the master sends, 1 means it receives, and 2
                        // means the times are equal and nothing moves. Example with NewerFiles:
                        // the master has 100 ticks and the slave 200, so the slave answers 1 and
                        // sends its newer copy.
                        default:
                            Write(file.LastWriteTime.Ticks);
                            switch (stream.ReadByte()) {
                                case 0:
                                    if (SendFile(file)) Out(file.Name + " sended!");
                                    break;
                                case 1:
                                    if (RecieveFile(file)) Out(file.Name + " recieved!");
                                    break;
                                default: break;
                            } break;
                    }
                } else {
                    // The slave lacks this file. CopyOtherSide deletes the master's copy so the
                    // master mirrors the slave, CopyOtherSideWithoutDelete keeps it, and every
                    // other option sends it, matching the slave's rule for receiving.
                    if (syncOptions == SynchroniseFileOptions.CopyOtherSide)
                        file.Delete();
                    else if (syncOptions != SynchroniseFileOptions.CopyOtherSideWithoutDelete)
                        SendFile(file);
                }
            }
            // Second phase: the slave announces its own filtered files by name.
            int length = ReadInt32();
            while (length-- > 0) {
                FileInfo obtainedFile = null;
                string name = ReadString();
                CheckFileName(name);
                // Names within one directory are unique, so at most one entry matches.
                foreach (FileInfo file in files) {
                    if (file.Name == name) {
                        obtainedFile = file;
                    }
                }
                if (obtainedFile != null) {
                    stream.WriteByte(1);
                    switch (syncOptions) {
                        case SynchroniseFileOptions.AlwaysOtherSide:
                        case SynchroniseFileOptions.CopyOtherSide:
                        case SynchroniseFileOptions.CopyOtherSideWithoutDelete:
                            if (RecieveFile(directory.FullName + "\\" + name)) Out(name + " recieved!");
                            break;
                        case SynchroniseFileOptions.AlwaysThisSide:
                        case SynchroniseFileOptions.CopyThisSide:
                        case SynchroniseFileOptions.CopyThisSideWithoutDelete:
                            if (SendFile(directory.FullName + "\\" + name)) Out(name + " sended!");
                            break;
                        default:
                            // Mirrors the slave's decision from phase one; here tic is the slave's
                            // write time. Example with OlderFiles: the master has 300 ticks and
                            // the slave 200, so neither test holds, the master answers 0 and takes
                            // the slave's older copy.
                            long tic = ReadInt64();
                            if (obtainedFile.LastWriteTime.Ticks == tic) {
                                stream.WriteByte(2);
                            } else if ((tic < obtainedFile.LastWriteTime.Ticks && syncOptions == SynchroniseFileOptions.NewerFiles)
                                || (tic > obtainedFile.LastWriteTime.Ticks && syncOptions == SynchroniseFileOptions.OlderFiles)) {
                                stream.WriteByte(1);
                                if (SendFile(directory.FullName + "\\" + name)) Out(name + " sended!");
                            } else {
                                stream.WriteByte(0);
                                if (RecieveFile(directory.FullName + "\\" + name)) Out(name + " recieved!");
                            }break;
                    }
                } else {
                    // The master lacks this file. Under the CopyThisSide options the slave deletes
                    // or keeps it; otherwise the master receives it.
                    stream.WriteByte(0);
                    if (syncOptions != SynchroniseFileOptions.CopyThisSide
                        && syncOptions != SynchroniseFileOptions.CopyThisSideWithoutDelete) {
                        if (RecieveFile(directory.FullName + "\\" + name))
                            Out(name + " recieved!");
                        else
                            Out(name + " recieve failed");
                    }
                }
            }
        }
        /// <summary>
        /// Slave with no filter, so every file in the directory takes part.
        /// </summary>
        public void SynchroniseDirectoryAsSlave(string directoryPath) {
            SynchroniseDirectoryAsSlave(new DirectoryInfo(directoryPath), FileSelectOptions.All);
        }
        public void SynchroniseDirectoryAsSlave(string directoryPath,
                                                FileSelectOptions.IFileSelectOption fileSelectOptions) {
            SynchroniseDirectoryAsSlave(new DirectoryInfo(directoryPath), fileSelectOptions);
        }
        /// <summary>
        /// Answers the master's opening byte and goes on only if the master found its directory; it
        /// then replies 1 or 0 for its own directory. The options and the subdirectory flag come
        /// from the master at every level, while the file filter stays local.
        /// </summary>
        public void SynchroniseDirectoryAsSlave(DirectoryInfo directory,
                                                FileSelectOptions.IFileSelectOption fileSelectOptions) {
            if (stream.ReadByte() == 1) {
                if (directory.Exists) {
                    stream.WriteByte(1);
                    SynchroniseFileOptions syncOptions = (SynchroniseFileOptions)ReadInt32();
                    bool synchroniseSubDirs = ReadBoolean();
                    _SynchroniseDirectoryAsSlave(directory, synchroniseSubDirs, syncOptions, fileSelectOptions);
                    if (synchroniseSubDirs) {
                        // Captured before the master's names create new folders, so the list sent
                        // back holds only the slave's original folders, and the master creates any
                        // it lacks.
                        DirectoryInfo[] otherDirectories = directory.GetDirectories();
                        // Read before writing, because the master sends its folder names first and
                        // then waits for these; the order here is the reverse of the master's.
                        int length = ReadInt32();
                        while (length-- > 0) {
                            bool exist = false;
                            string name = ReadString();
                            CheckFileName(name);
                            foreach (DirectoryInfo otherDir in otherDirectories) {
                                if (otherDir.Name == name) exist = true;
                            }
                            if (!exist) Directory.CreateDirectory(directory.FullName + "\\" + name);
                        }
                        Write(otherDirectories.Length);
                        foreach (DirectoryInfo otherDir in otherDirectories) {
                            Write(otherDir.Name);
                        }
                    }
                    if (synchroniseSubDirs) {
                        // both sides walk their folders in name order, so each meets the folder of the same name
                        foreach (DirectoryInfo otherDir in directory.GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal)) {
                            SynchroniseDirectoryAsSlave(otherDir, fileSelectOptions);
                        }
                    }
                } else {
                    stream.WriteByte(0);
                    logger.LogError(ToString(), "SynchroniseDirectoryAsSlave(2)", "Unable to find Directory");
                }
            } else {
                logger.LogError(ToString(), "SynchroniseDirectoryAsSlave(2)", "Synchronisiation canceled by Master: Directory not found");
            }
        }
        /// <summary>
        /// Mirrors _SynchroniseDirectoryAsMaster with the phases swapped: first it answers for the
        /// master's files, then it announces its own. Every send here pairs with a receive at the
        /// same point on the master.
        /// </summary>
        private void _SynchroniseDirectoryAsSlave(DirectoryInfo directory,
                                                         bool synchroniseSubDirs,
                                                         SynchroniseFileOptions syncOptions,
                                                         FileSelectOptions.IFileSelectOption fileSelectOptions) {
            FileInfo[] files = GetFilesFromDirectory(directory, fileSelectOptions);
            int length = ReadInt32();
            while (length-- > 0) {
                FileInfo obtainedFile = null;
                string name = ReadString();
                CheckFileName(name);
                foreach (FileInfo file in files) {
                    if (file.Name == name) {
                        obtainedFile = file;
                    }
                }
                if (obtainedFile != null) {
                    stream.WriteByte(1);
                    // Under AlwaysThisSide and the CopyThisSide options the master's copy wins, so
                    // the slave receives it.
                    switch (syncOptions) {
                        case SynchroniseFileOptions.AlwaysThisSide:
                        case SynchroniseFileOptions.CopyThisSide:
                        case SynchroniseFileOptions.CopyThisSideWithoutDelete:
                            if (RecieveFile(directory.FullName + "\\" + name))
                                Out(name + " recieved!");
                            else
                                Out(name + " recieve failed");
                            break;
                        case SynchroniseFileOptions.AlwaysOtherSide:
                        case SynchroniseFileOptions.CopyOtherSide:
                        case SynchroniseFileOptions.CopyOtherSideWithoutDelete:
                            if (SendFile(directory.FullName + "\\" + name)) Out(name + " sended!");
                            break;
                        default:
                            // Here tic is the master's write time. With NewerFiles, a master at
                            // 100 ticks and a slave at 200 give a lower tic, so the slave answers
                            // 1 and sends its newer copy.
                            long tic = ReadInt64();
                            if (obtainedFile.LastWriteTime.Ticks == tic) {
                                stream.WriteByte(2);
                            } else if ((tic < obtainedFile.LastWriteTime.Ticks && syncOptions == SynchroniseFileOptions.NewerFiles)
                                || (tic > obtainedFile.LastWriteTime.Ticks && syncOptions == SynchroniseFileOptions.OlderFiles)) {
                                stream.WriteByte(1);
                                if (SendFile(directory.FullName + "\\" + name))
                                    Out(name + " sended!");
                            } else {
                                stream.WriteByte(0);
                                if (RecieveFile(directory.FullName + "\\" + name))
                                    Out(name + " recieved!");
                            }break;
                    }
                } else {
                    // The slave lacks the master's file. Under the CopyOtherSide options the
                    // master deletes or keeps it; otherwise the slave receives it.
                    stream.WriteByte(0);
                    if (syncOptions != SynchroniseFileOptions.CopyOtherSide
                        && syncOptions != SynchroniseFileOptions.CopyOtherSideWithoutDelete) {
                        if (RecieveFile(directory.FullName + "\\" + name))
                            Out(name + "recieved!");
                        else
                            Out(name + " recieve failed");
                    }
                }
            }
            // Second phase: the slave announces its own filtered files and the master answers for
            // each.
            Write(files.Length);
            foreach (FileInfo file in files) {
                Write(file.Name);
                if (stream.ReadByte() == 1) {
                    switch (syncOptions) {
                        case SynchroniseFileOptions.CopyOtherSide:
                        case SynchroniseFileOptions.CopyOtherSideWithoutDelete:
                        case SynchroniseFileOptions.AlwaysOtherSide:
                            if (SendFile(file))
                                Out(file.Name + " sended!");
                            break;
                        case SynchroniseFileOptions.CopyThisSide:
                        case SynchroniseFileOptions.CopyThisSideWithoutDelete:
                        case SynchroniseFileOptions.AlwaysThisSide:
                            if (RecieveFile(file))
                                Out(file.Name + " recieved!");
                            else
                                Out(file.Name + " recieve failed");
                            break;
                        default:
                            Write(file.LastWriteTime.Ticks);
                            switch (stream.ReadByte()) {
                                case 0:
                                    if (SendFile(file))
                                        Out(file.Name + " sended!");
                                    break;
                                case 1:
                                    if (RecieveFile(file))
                                        Out(file.Name + " recieved!");
                                    else
                                        Out(file.Name + " recieve failed");
                                    break;
                                default: break;
                            } break;
                    }
                } else {
                    // The master lacks this file. CopyThisSide deletes the slave's copy so the
                    // slave mirrors the master, CopyThisSideWithoutDelete keeps it, and other
                    // options send it to the master.
                    if (syncOptions == SynchroniseFileOptions.CopyThisSide)
                        file.Delete();
                    else if (syncOptions != SynchroniseFileOptions.CopyThisSideWithoutDelete)
                        SendFile(file);
                }
            }
        }

        /// <summary>
        /// Names come from the peer and are appended to a local directory path, so only a single
        /// plain entry name passes. Empty names, "." and "..", characters invalid in file names,
        /// and backslashes are all rejected. The IOException ends the synchronisation at that
        /// point.
        /// </summary>
        private static void CheckFileName(string name) {
            if (string.IsNullOrEmpty(name) || name == "." || name == ".."
                || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains("\\"))
                throw new IOException("Invalid file name: \"" + name + "\"");
        }

        /// <summary>
        /// A missing directory yields an empty array. Filters use exact, case-sensitive string
        /// equality. OnlyTheseFiles includes a file when its name or extension is listed,
        /// NotTheseFiles excludes it when either is listed, and All includes every file.
        /// </summary>
        public FileInfo[] GetFilesFromDirectory(DirectoryInfo directory, FileSelectOptions.IFileSelectOption fileSelectOptions) {
            List<FileInfo> returnedFiles = new List<FileInfo>();
            if (directory.Exists) {
                FileInfo[] files = directory.GetFiles();
                foreach (FileInfo file in files) {
                    string name = file.Name;
                    string extension = FileHelper.ExtractFileExtension(name);
                    bool include = true;
                    // The cast follows Type, so an option that reports OnlyTheseFiles or
                    // NotTheseFiles must be the matching struct, or the cast throws
                    // InvalidCastException.
                    if (fileSelectOptions.Type == NetworkStreamOperator.FileSelectOptions.FileSelectType.OnlyTheseFiles) {
                        include = false;
                        foreach (String exist in ((FileSelectOptions.SelectOnlyTheseFiles)fileSelectOptions).NameFilter) {
                            if (exist == name) {
                                include = true;
                                break;
                            }
                        }
                        if (!include) {
                            foreach (String exist in ((FileSelectOptions.SelectOnlyTheseFiles)fileSelectOptions).ExtensionFilter) {
                                if (exist == extension) {
                                    include = true;
                                    break;
                                }
                            }
                        }
                    } else if (fileSelectOptions.Type == NetworkStreamOperator.FileSelectOptions.FileSelectType.NotTheseFiles) {
                        foreach (String exist in ((FileSelectOptions.SelectNotTheseFiles)fileSelectOptions).NameFilter) {
                            if (exist == name) {
                                include = false;
                                break;
                            }
                        }
                        if (include) {
                            foreach (String exist in ((FileSelectOptions.SelectNotTheseFiles)fileSelectOptions).ExtensionFilter) {
                                if (exist == extension) {
                                    include = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (include) returnedFiles.Add(file);
                }
            }
            return returnedFiles.ToArray();
        }

        #region Filetransfer

        public bool SendFile(string path) {
            return SendFile(new FileInfo(path));
        }
        /// <summary>
        /// Pairs with RecieveFile on the peer. It sends byte 1 and the write time, or 0 if the file
        /// is missing. The peer answers 1 when it wants the content, which then goes as one array
        /// built by FileElement.
        /// </summary>
        public bool SendFile(FileInfo file) {
            if (file.Exists) {
                WriteByte(1);
                Write(file.LastWriteTime);
                if (stream.ReadByte() == 1) {
                    byte[] buffer = new FileElement(file.FullName, logger, true).ToBytes();
                    Write(buffer);
                    return true;
                } else {
                    // The peer already has a copy with the same write time, which still counts as
                    // success.
                    return true;
                }
            } else {
                // The peer's RecieveFile reads this 0, logs and returns false, so both ends stay
                // in step.
                WriteByte(0);
                logger.LogError(ToString(), "SendFile(1)", "Angeforferte Datei nicht gefunden: \"" + file.FullName + "\"");
                return false;
            }
        }
        public bool RecieveFile(string path) {
            return RecieveFile(new FileInfo(path));
        }
        /// <summary>
        /// Fetches the content only when the local file is missing or its write time differs from
        /// the sender's, and returns true in both cases. A 0 from the sender means the file was not
        /// found there, and the method returns false.
        /// </summary>
        public bool RecieveFile(FileInfo file) {
            if (ReadByte() == 1) {
                DateTime time = ReadDateTime();
                if (!file.Exists
                    || file.LastWriteTime != time) {
                    // Sent before ReadBytes because the sender waits for this byte to decide
                    // whether to send the content.
                    stream.WriteByte(1);
                    byte[] buffer = ReadBytes();
                    new FileElement(buffer, logger).WriteToPath(file.FullName);
                    return true;
                } else {
                    stream.WriteByte(0);
                    return true;
                }
                
            }
            logger.LogError(ToString(), "RecieveFile(1)", "Abbruch: Angeforferte Datei nicht auf anderer Seite gefunden: \"" + file.FullName + "\"");
            return false;
        }

        #endregion

        #region Automatic Read/Write

        /// <summary>
        /// Outside batch mode, the buffer starts at no more than 65536 bytes and doubles as bytes
        /// arrive, capped at length; for example, 200000 grows 65536, 131072, 200000. A receive of
        /// 0 bytes means the peer closed and throws EndOfStreamException. The encoder runs once on
        /// the complete array. In batch mode bytes are copied from the block without the encoder,
        /// which already ran on the block as a whole.
        /// </summary>
        protected override byte[] ReadFromStream(int length, bool endianSensetive) {
            readMutex.WaitOne();
            try {
                if (length > 0) {
                    byte[] recievedBytes = new byte[readCollectedBytes ? length : Math.Min(length, 65536)];
                    if (!readCollectedBytes) {
                        int received = 0;
                        while (received < length) {
                            // the array grows only as bytes arrive, so a peer's length alone cannot exhaust memory
                            if (received == recievedBytes.Length) Array.Resize(ref recievedBytes, (int)Math.Min(length, 2L * received));
                            int count = baseSocket.Receive(recievedBytes, received, recievedBytes.Length - received, SocketFlags.None);
                            if (count == 0) throw new EndOfStreamException("The socket closed before all " + length + " bytes arrived.");
                            received += count;
                        }
                        if (encoder != null) return encoder.Encode(recievedBytes);
                    } else {
                        for (int i = 0; i < length; i++) {
                            recievedBytes[i] = collectedReadBytes[collectedReadBytesIndex];
                            collectedReadBytesIndex++;
                        }
                        return recievedBytes;
                    }
                    return recievedBytes;
                }
                // A length of zero or less returns an empty array without touching the socket.
                return new byte[0];
            } finally { readMutex.ReleaseMutex(); }
        }
        /// <summary>
        /// Reads the framing written by WriteAsArrayToStream. A non-negative Int32 is the length
        /// for a direct read, while -1 is followed by the real length, and the body is then read
        /// asynchronously in chunks. After a large read, this side writes a boolean acknowledgement
        /// that the sender waits for: true unless the body failed.
        /// </summary>
        protected override byte[] ReadByteArrayFromStream() {
            readMutex.WaitOne();
            try {
                int length;
                if (!readCollectedBytes) {
                    length = ReadInt32();
                    if (length >= 0) return ReadFromStream(length, false);
                    // -1 marks a large array, so this second Int32 is its real length.
                    length = ReadInt32();
                    asyncBufferIndex = 0;
                    asyncLength = length;
                    asyncBuffer = new byte[Math.Min(length, 65536)];
                    StateObject state = new StateObject();
                    state.workSocket = baseSocket;
                    readingAsync = true;
                    // ReadCallback re-arms itself until asyncLength bytes have arrived or the read
                    // fails, while this thread polls every 100 ms until the flag is cleared.
                    // Holding readMutex meanwhile keeps other array reads off the socket.
                    baseSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReadCallback, state);
                    while (readingAsync) {
                        Thread.Sleep(100);
                    }
                    if (encoder != null && asyncBuffer != null) asyncBuffer = encoder.Encode(asyncBuffer);
                    // A null asyncBuffer marks a failed read, so the sender is told false.
                    Write(asyncBuffer != null);
                    return asyncBuffer;
                }
                // In batch mode WriteAsArrayToStream wrote the length prefix with
                // BitConverter.GetBytes, so BitConverter reads it back in the same machine byte
                // order.
                length = BitConverter.ToInt32(collectedReadBytes, collectedReadBytesIndex); collectedReadBytesIndex += 4; return ReadFromStream(length, false);
            } finally { readMutex.ReleaseMutex(); }
        }

        /// <summary>
        /// Runs as each chunk arrives. It grows asyncBuffer by doubling, capped at asyncLength; for
        /// example, with 100000 expected, 65536 grows to 100000 once a chunk would pass the end. A
        /// zero-byte receive or any exception sets asyncBuffer to null and clears readingAsync, so
        /// the polling thread stops waiting.
        /// </summary>
        private void ReadCallback(IAsyncResult ar) {
            try {
                StateObject state = (StateObject)ar.AsyncState;
                Socket socket = state.workSocket;
                int bytesRead = socket.EndReceive(ar);
                if (bytesRead > 0) {
                    if (asyncBufferIndex + bytesRead > asyncBuffer.Length) Array.Resize(ref asyncBuffer, (int)Math.Min(asyncLength, 2L * asyncBuffer.Length));
                    // A full chunk is copied whole and a short one byte by byte.
                    if (bytesRead == state.buffer.Length)
                        state.buffer.CopyTo(asyncBuffer, asyncBufferIndex);
                    else {
                        for (int i = 0; i < bytesRead; i++)
                            asyncBuffer[asyncBufferIndex + i] = state.buffer[i];
                    }
                    asyncBufferIndex += bytesRead;
                    if (asyncBufferIndex < asyncLength)
                        socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReadCallback, state);
                    else
                        readingAsync = false;
                } else {
                    asyncBuffer = null;
                    readingAsync = false;
                }
            } catch (Exception exception) {
                logger.LogException(ToString(), "ReadCallback(1)", exception);
                asyncBuffer = null;
                readingAsync = false;
            }
        }

        /// <summary>
        /// Takes no mutex. Outside batch mode it reads one byte from the wrapping stream and
        /// applies the encoder to that byte; in batch mode it returns the next byte of the block.
        /// </summary>
        protected override byte ReadByteFromStream() {
            if (!readCollectedBytes) {
                if (encoder != null) return encoder.Encode((byte)stream.ReadByte());
                return (byte)stream.ReadByte();
            } else {
                collectedReadBytesIndex++;
                return collectedReadBytes[collectedReadBytesIndex - 1];
            }
        }

        /// <summary>
        /// In batch mode raw bytes are appended without encoding; the encoder runs once on the
        /// whole batch when EndCollectBytesToWrite sends it.
        /// </summary>
        protected override void WriteToStream(byte[] buffer, bool endianSensetive) {
            writeMutex.WaitOne();
            try {
                if (!collectBytesToWrite)
                    baseSocket.Send(encoder != null ? encoder.Encode(buffer) : buffer);
                else {
                    for (int i = 0; i < buffer.Length; i++)
                        collectedBytesToWrite.Add(buffer[i]);
                }
            } finally { writeMutex.ReleaseMutex(); }
        }
        /// <summary>
        /// Frames an array for ReadByteArrayFromStream. Up to StateObject.BufferSize bytes it
        /// writes the length and then the body. Larger arrays get -1, the length and the body,
        /// followed by a wait for the receiver's boolean acknowledgement, which is only logged if
        /// false. In batch mode the length goes in as four BitConverter bytes, the form the batch
        /// reader expects.
        /// </summary>
        protected override void WriteAsArrayToStream(byte[] buffer) {
            writeMutex.WaitOne();
            try {
                if (!collectBytesToWrite) {
                    if (buffer.Length <= StateObject.BufferSize) {
                        Write(buffer.Length);
                        // An empty array sends only its length.
                        if (buffer.Length > 0)
                            baseSocket.Send(encoder != null ? encoder.Encode(buffer) : buffer);
                    } else {
                        Write(-1);
                        Write(buffer.Length);
                        baseSocket.Send(encoder != null ? encoder.Encode(buffer) : buffer);
                        if (!ReadBoolean())
                            logger.LogError(ToString(), "WriteAsArrayToStream(1)", "Sending big package failed");
                    }
                } else {
                    // WriteToStream re-enters writeMutex on this thread and, with collection on,
                    // appends the body after these length bytes.
                    foreach (byte arrayByte in BitConverter.GetBytes(buffer.Length))
                        collectedBytesToWrite.Add(arrayByte);
                    WriteToStream(buffer, false);
                }
            } finally { writeMutex.ReleaseMutex(); }
        }
        /// <summary>
        /// Single bytes go through the wrapping stream and bypass writeMutex; in batch mode they
        /// are appended unencoded.
        /// </summary>
        protected override void WriteToStream(byte value) {
            if (!collectBytesToWrite) {
                if (encoder != null) stream.WriteByte(encoder.Encode(value));
                else stream.WriteByte(value);
            } else {
                collectedBytesToWrite.Add(value);
            }
        }

        #endregion
    }
}
