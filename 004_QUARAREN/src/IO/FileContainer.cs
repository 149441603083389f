using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUARAREN.GUI;
namespace QUARAREN.IO
{
    /// <summary>
    /// Whether to show dialogs and whether to rethrow are fixed at construction. Every method
    /// reports problems through dialogs and the logger. Only LoadContainer, RestoreContainer and
    /// SaveMask may rethrow.
    /// </summary>
    public class FileContainer
    {
        private const int MaxFileSize = 0x20000000;
        /// <summary>
        /// Folder the parameterless SaveMask writes into. The file name is maskName followed by
        /// .gfcd.
        /// </summary>
        public string ContainerMaskDir = @"C:\GES\GFileContainers";
        /// <summary>
        /// Decoded working copy of a loaded container, named uniquely for this instance.
        /// </summary>
        private readonly string tempContainerPath = Path.Combine(Path.GetTempPath(), "GFCTMP" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Directories restored as empty folders: only their paths are stored, never contents. The
        /// load methods replace each of these four lists with a new instance instead of clearing
        /// it, so a reference taken earlier keeps its old contents.
        /// </summary>
        public List<string> Folders=new List<string>();
        /// <summary>
        /// Directories whose contents are stored as one DirectoryElement each. They form the second
        /// payload block of a container.
        /// </summary>
        public List<string> FoldersAndContent=new List<string>();
        /// <summary>
        /// Directories stored as a DirectoryElement with UseSubDirectories switched off. They form
        /// the third and last payload block.
        /// </summary>
        public List<string> FoldersAndFiles=new List<string>();
        /// <summary>
        /// Single files, each stored as a FileElement. Although this list comes last in the header,
        /// its payload comes first.
        /// </summary>
        public List<string> Files=new List<string>();
        /// <summary>
        /// Path of the decoded container copy. Only LoadContainer sets it, always to
        /// tempContainerPath.
        /// </summary>
        private string containerDir;
        /// <summary>
        /// Selects the mode. True means contents come from containerDir; false means they come from
        /// the live paths in the lists.
        /// </summary>
        private bool loadedFromContainer = false;
        /// <summary>
        /// Stored in masks and containers. SaveMask() uses it as the file name, so with the default
        /// value it writes Mask.gfcd.
        /// </summary>
        private string maskName = "Mask";
        /// <summary>
        /// Prefix whose length is cut from each stored path when restoring. With the default the
        /// cut is 3 characters, so C:\data\a.txt becomes data\a.txt below the target.
        /// </summary>
        private string rootDir = @"C:\";
        private bool showDialogs;
        private Logger logger;
        private bool throwExceptions;

        /// <summary>
        /// A null logger is replaced by a new Logger. Since logger is assigned only here, it is
        /// never null in the other methods.
        /// </summary>
        public FileContainer(bool showDialogs, Logger logger, bool throwExceptions)
        {
            this.showDialogs = showDialogs;
            this.throwExceptions = throwExceptions;
            if (logger != null)
                this.logger = logger;
            else
                this.logger = new Logger(5, false, false);
        }

        /// <summary>
        /// Clears the selection, deletes the decoded working copy and returns to disk mode.
        /// maskName, rootDir and containerDir are kept.
        /// </summary>
        public void Reset()
        {
            // Clearing the flag makes later saves and restores read the live paths. File.Delete
            // does not throw when the temp copy was never created, so Reset can be called at any
            // time.
            loadedFromContainer = false;
            File.Delete(tempContainerPath);
            Folders = new List<string>();
            FoldersAndContent = new List<string>();
            FoldersAndFiles = new List<string>();
            Files = new List<string>();
        }

        /// <summary>
        /// Reads a mask written by SaveMask and puts the instance in disk mode. Each entry is
        /// checked against the disk, but a missing entry is still kept in its list.
        /// </summary>
        public void LoadFromMask(string maskPath)
        {
            StreamOperator fsIO = null;
            try
            {
                if (File.Exists(maskPath))
                {
                    // The extension test compares the last five characters case-sensitively, so a
                    // name ending in .GFCD is rejected. A path shorter than five characters makes
                    // Substring throw ArgumentOutOfRangeException, which the catch below logs.
                    if (maskPath.Substring(maskPath.Length - 5) == ".gfcd")
                    {
                        // Opened read-only. The finally block calls Close on fsIO on every exit,
                        // including the early returns from the prompts.
                        fsIO = new FileStreamOperator(
                            new FileStream(maskPath, FileMode.Open, FileAccess.Read),
                            false, new Logger(5, false, false), null);
                        // Fields are read in the order SaveMask writes them: name, root, then four
                        // count-prefixed lists. A mask has no 123456 marker, so a container file
                        // cannot be read here and a mask cannot be read by LoadContainer.
                        maskName = fsIO.ReadString();
                        rootDir = fsIO.ReadString();
                        this.Folders = new List<string>();
                        // Count-prefixed list: a count of 2 reads two strings. A count of 0 or a
                        // negative count reads none and leaves the list empty.
                        int num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = fsIO.ReadString();
                            // Added before the existence check, so a missing folder still ends up
                            // in Folders.
                            Folders.Add(temp0001);
                            if (!Directory.Exists(temp0001))
                            {
                                // Answering Yes ends the load at once. Lists read so far are
                                // already replaced, the remaining ones keep their previous
                                // contents, and loadedFromContainer is not touched.
                                if (showDialogs)
                                    if (MessageBox.Show("Ordner nicht vorhanden: " + temp0001 + "\r\nAbbrechen?",
                                        "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                        return;
                                // Reached when the user answers No or dialogs are off. The load
                                // goes on with the next entry.
                                logger.LogError(ToString(), "LoadFromMask(,)",
                                    "Ordner nicht vorhanden: " + temp0001,0);
                            }
                            num--;
                        }
                        FoldersAndContent = new List<string>();
                        num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = fsIO.ReadString();
                            FoldersAndContent.Add(temp0001);
                            // These entries are directories too, so they are checked with
                            // Directory.Exists.
                            if (!Directory.Exists(temp0001))
                            {
                                if (showDialogs)
                                    if (MessageBox.Show("Ordner nicht vorhanden: " + temp0001 + "\r\nAbbrechen?",
                                        "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                        return;
                                logger.LogError(ToString(), "LoadFromMask(,)",
                                    "Ordner mit Inhalt nicht vorhanden: " + temp0001,0);
                            }
                            num--;
                        }
                        FoldersAndFiles = new List<string>();
                        num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = fsIO.ReadString();
                            FoldersAndFiles.Add(temp0001);
                            // Same warn-and-keep rule as for the other directory lists.
                            if (!Directory.Exists(temp0001))
                            {
                                if (showDialogs)
                                    if (MessageBox.Show("Ordner nicht vorhanden: " + temp0001 + "\r\nAbbrechen?",
                                        "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                        return;
                                logger.LogError(ToString(), "LoadContainer(,,)",
                                    "Ordner nicht vorhanden",0);
                            }
                            num--;
                        }
                        Files = new List<string>();
                        num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = fsIO.ReadString();
                            Files.Add(temp0001);
                            // Files entries are checked with File.Exists, not Directory.Exists.
                            if (!File.Exists(temp0001))
                            {
                                if (showDialogs)
                                    if (MessageBox.Show("Datei nicht vorhanden: " + temp0001 + "\r\nAbbrechen?",
                                        "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                        return;
                                logger.LogError(ToString(), "LoadFromMask(,)",
                                   "Ordner nicht vorhanden: " + temp0001,0);
                            }
                            num--;
                        }
                        fsIO.Close();
                        // Disk mode: later saves read the live paths from the mask, and any
                        // previously loaded container is no longer used.
                        loadedFromContainer = false;
                    }
                    else
                    {
                        // The file exists but does not end in .gfcd. Nothing is read and every
                        // list stays as it was.
                        if (showDialogs)
                            MessageBox.Show("Ungültige Datei");
                        logger.LogError(ToString(), "LoadFromMask(,)",
                            "Ungültige Datei",0);
                    }
                }
                else
                {
                    // The mask file does not exist. As with a wrong ending, the state is left
                    // unchanged.
                    if (showDialogs)
                        MessageBox.Show("Maskendatei existiert nicht");
                    logger.LogError(ToString(), "LoadFromMask(,)",
                        "Ungültige Datei",0);
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading ends here. It is shown and logged but never rethrown,
                // whatever throwExceptions says.
                if (showDialogs)
                    MessageBox.Show("Fehler beim Laden der Maske: " + ex);
                logger.LogException(ToString(), "LoadFromMask(,)", ex,0);
            }
            finally
            {
                if (fsIO != null)
                    fsIO.Close();
            }
        }

        /// <summary>
        /// A password-encoded container is decoded with passwordKey; without a key the password is
        /// requested by dialog.
        /// </summary>
        public void LoadContainer(string sourcePath, byte[] passwordKey)
        {
            StreamOperator fsIO=null;
            try
            {
                if(File.Exists(sourcePath))
                {
                    // Same case-sensitive test of the last characters as in LoadFromMask, here
                    // four characters for .gfc. Only files passing it are copied.
                    if (sourcePath.Substring(sourcePath.Length - 4) == ".gfc")
                    {
                        //Copy Container and decode or decompress it
                        File.Copy(sourcePath, tempContainerPath, true);
                        // Only the leading bytes are read, to choose how to decode. Each branch
                        // closes this stream before FileHelper touches the file.
                        FileStream fs = new FileStream(tempContainerPath, FileMode.Open, FileAccess.Read);
                        int temp0001 = fs.ReadByte();
                        // A first byte of 1 followed by the listed second byte selects decoding
                        // without a key. If the second byte differs, the next test fails on the
                        // first byte and the plain branch closes the stream.
                        if (temp0001 == 1 && fs.ReadByte() == 0x86)
                        {
                            // Closed first so this handle does not hold the temp copy open while
                            // FileHelper decodes it.
                            fs.Close();
                            FileHelper.DecodeFile(tempContainerPath, false);
                        }
                        else if (temp0001 == 2 && fs.ReadByte() == 0x86
                              && fs.ReadByte() == 0x96 && fs.ReadByte() == 0x2A
                              && fs.ReadByte() == 0xCB && fs.ReadByte() == 0xC8
                              && fs.ReadByte() == 0xB4 && fs.ReadByte() == 0x14)
                        {
                            fs.Close();
                            // Without a key and without dialogs no password can be obtained, so an
                            // encrypted container fails here. If the dialog is cancelled, nothing
                            // is decoded and the marker check below fails.
                            if (passwordKey != null)
                                FileHelper.DecodeFile(tempContainerPath, passwordKey, false);
                            else if (showDialogs)
                            {
                                // The key from the dialog is used only when the dialog ends with
                                // OK.
                                PasswordDialog passwordDialog = new PasswordDialog(
                                    "Verschlüsselung", "Passwort:", "");
                                if (passwordDialog.ShowDialog() == DialogResult.OK)
                                    FileHelper.DecodeFile(tempContainerPath, passwordDialog.PasswordKey, false);
                            }
                            else
                                throw new Exception("Datei verschlüsselt, Schlüssel angeben");
                        }
                        else
                            fs.Close();
                        // Decoding runs before decompression, the reverse of the
                        // compress-then-encode order in the save methods. DecompressFile is called
                        // whichever header was found.
                        FileHelper.DecompressFile(tempContainerPath, false);
                        loadedFromContainer = true;
                        // From here on containerDir names the decoded working copy.
                        // RestoreContainer and all save methods reopen it from the start.
                        containerDir = tempContainerPath;
                        fsIO = new FileStreamOperator(
                            new FileStream(containerDir, FileMode.Open, FileAccess.Read),
                            false, null, null);
                        // The first Int32 that every save method writes is 123456. This is the
                        // only test of the decoding result, so both a damaged file and a wrong key
                        // are reported here.
                        if (fsIO.ReadInt32() != 123456)
                        {
                            if (showDialogs)
                                MessageBox.Show("Ungültige Datei oder falsches Passwort");
                            // Returning skips reading the lists. The finally block closes fsIO.
                            return;
                        }
                        // Same header layout as a mask. The payload after it is not read now, only
                        // later by RestoreContainer or the save methods.
                        maskName = fsIO.ReadString();
                        rootDir = fsIO.ReadString();
                        this.Folders = new List<string>();
                        // Unlike LoadFromMask, container entries are not checked against the disk.
                        int num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0002 = fsIO.ReadString();
                            Folders.Add(temp0002);
                            num--;
                        }
                        FoldersAndContent = new List<string>();
                        num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0002 = fsIO.ReadString();
                            FoldersAndContent.Add(temp0002);
                            num--;
                        }
                        FoldersAndFiles = new List<string>();
                        num = fsIO.ReadInt32();
                        while (num > 0)
                        {
                            string temp0002 = fsIO.ReadString();
                            FoldersAndFiles.Add(temp0002);
                            num--;
                        }
                        Files = new List<string>();
                        num = fsIO.ReadInt32();
                        while (num>0)
                        {
                            string temp0003 = fsIO.ReadString();
                            Files.Add(temp0003);
                            num--;
                        }
                        fsIO.Close();
                        loadedFromContainer = true;
                    }
                    else
                    {
                        // Wrong ending: no temp copy is made and the state is unchanged.
                        if (showDialogs)
                            MessageBox.Show("Ungültige Datei");
                        logger.LogError(ToString(), "LoadContainer(,,)",
                            "Ungültige Datei",0);
                    }
                }
                else
                {
                    if(showDialogs)
                    MessageBox.Show("Datei existiert nicht");
                    logger.LogError(ToString(), "LoadContainer(,,)",
                    "Datei existiert nicht",0);
                }
            }
            catch(Exception ex)
            {
                // This dialog shows the message and the full stack trace.
                if (showDialogs)
                    MessageBox.Show(ex.Message + "\r\n\r\n" + ex.StackTrace);
                // With throwExceptions set, the exception leaves before the log call below, so
                // this method does not log it.
                if (throwExceptions)
                    throw ex;
                logger.LogException(ToString(), "LoadContainer()", ex,0);
            }
            finally
            {
                if (fsIO!=null)
                    fsIO.Close();
            }
        }

        /// <summary>
        /// Writes the selection into targetDirectory. In container mode the payload comes from the
        /// decoded working copy; in disk mode the live paths are copied.
        /// </summary>
        public void RestoreContainer(string targetDirectory, byte[] passwordKey)
        {
            StreamOperator fsIO=null;
            try
            {
                if (loadedFromContainer)
                {
                    // Reopens the working copy from the start, so the header has to be read again
                    // before the payload can be reached.
                    fsIO = new FileStreamOperator(
                    new FileStream(containerDir, FileMode.Open, FileAccess.Read),
                    false, null, null);
                    if (fsIO.ReadInt32() != 123456)
                    {
                        if (showDialogs)
                            MessageBox.Show("Ungültige Datei oder falsches Passwort");
                        return;
                    }
                    // Reading the header replaces the in-memory lists with those stored in the
                    // container. Changes made to the lists after LoadContainer therefore do not
                    // affect what is restored.
                    maskName = fsIO.ReadString();
                    rootDir = fsIO.ReadString();
                    this.Folders = new List<string>();
                    int num = fsIO.ReadInt32();
                    while (num > 0)
                    {
                        string temp0001 = fsIO.ReadString();
                        Folders.Add(temp0001);
                        num--;
                    }
                    FoldersAndContent = new List<string>();
                    num = fsIO.ReadInt32();
                    while (num > 0)
                    {
                        string temp0001 = fsIO.ReadString();
                        FoldersAndContent.Add(temp0001);
                        num--;
                    }
                    FoldersAndFiles = new List<string>();
                    num = fsIO.ReadInt32();
                    while (num > 0)
                    {
                        string temp0001 = fsIO.ReadString();
                        FoldersAndFiles.Add(temp0001);
                        num--;
                    }
                    Files = new List<string>();
                    num = fsIO.ReadInt32();
                    while (num > 0)
                    {
                        string temp0001 = fsIO.ReadString();
                        Files.Add(temp0001);
                        num--;
                    }
                    #region Existent test
                    // The existence test only decides whether to ask. Without dialogs the restore
                    // goes ahead whatever already exists at the target.
                    bool existent = false;
                    foreach (string temp0001 in Folders)
                        if (Directory.Exists(GetRestorePath(targetDirectory, temp0001)))
                            existent = true;
                    foreach (string temp0001 in FoldersAndContent)
                        if (Directory.Exists(GetRestorePath(targetDirectory, temp0001)))
                            existent = true;
                    foreach (string temp0001 in FoldersAndFiles)
                        if (Directory.Exists(GetRestorePath(targetDirectory, temp0001)))
                            existent = true;
                    foreach (string temp0001 in FoldersAndFiles)
                        if (Directory.Exists(GetRestorePath(targetDirectory, temp0001)))
                            existent = true;
                    foreach (string temp0002 in Files)
                        if (File.Exists(GetRestorePath(targetDirectory, temp0002)))
                            existent = true;
                    // Any answer but Yes cancels before anything is written.
                    if (existent && showDialogs)
                        if (MessageBox.Show("Mindestens ein Element existiert bereits\r\nÜberschreiben?",
                            "Überschreiben?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            return;
                    #endregion
                    // Folders come first. They have no payload in the container, so restoring
                    // means creating them empty.
                    foreach (string temp0001 in Folders)
                        if (!Directory.Exists(GetRestorePath(targetDirectory, temp0001)))
                            Directory.CreateDirectory(GetRestorePath(targetDirectory, temp0001));
                    // Payload order is Files, FoldersAndContent, FoldersAndFiles, with one bool
                    // before each entry; the save methods must write the same order. A false flag
                    // means the item was missing at save time and no bytes follow, so the next
                    // flag is read at once.
                    for (num = 0; num < Files.Count; num++)
                        if (fsIO.ReadBoolean())
                        {
                            // GetRestorePath throws IOException for a path that would leave the
                            // target. The catch below then ends the whole restore, and items
                            // already written stay in place.
                            FileElement temp0005 = new FileElement(fsIO.ReadBytes(), logger);
                            temp0005.WriteToPath(GetRestorePath(targetDirectory, Files[num]));
                        }
                    for (num = 0; num < FoldersAndContent.Count; num++)
                        if (fsIO.ReadBoolean())
                        {
                            // Written with WriteToDirectory at the mapped path. The index keeps
                            // payload and list entry paired, so a skipped flag still advances to
                            // the next name.
                            DirectoryElement temp0006 = new DirectoryElement(fsIO.ReadBytes(), logger);
                            temp0006.WriteToDirectory(GetRestorePath(targetDirectory, FoldersAndContent[num]));
                        }
                    for (num = 0; num < FoldersAndFiles.Count; num++)
                        if (fsIO.ReadBoolean())
                        {
                            // Last payload block. After it the stream should hold nothing more.
                            DirectoryElement temp0008 = new DirectoryElement(fsIO.ReadBytes(), logger);
                            temp0008.WriteToDirectory(GetRestorePath(targetDirectory, FoldersAndFiles[num]));
                        }
                    if (showDialogs)
                        MessageBox.Show("Container wiederhergestellt");
                    fsIO.Close();
                }
                else
                {
                    #region Existent test
                    // Disk mode joins target and stripped path by plain concatenation here.
                    // Example: rootDir C:\, target D:\out and entry C:\data are checked as
                    // D:\out\data.
                    bool existent = false;
                    foreach (string temp0001 in Folders)
                        if (Directory.Exists(targetDirectory + @"\" +
                            temp0001.Substring(this.rootDir.Length)))
                            existent = true;
                    foreach (string temp0001 in FoldersAndContent)
                        if (Directory.Exists(targetDirectory + @"\" +
                            temp0001.Substring(this.rootDir.Length)))
                            existent = true;
                    foreach (string temp0001 in FoldersAndFiles)
                        if (Directory.Exists(targetDirectory + @"\" +
                            temp0001.Substring(this.rootDir.Length)))
                            existent = true;
                    foreach (string temp0002 in Files)
                        if (File.Exists(targetDirectory + @"\" +
                            temp0002.Substring(this.rootDir.Length)))
                            existent = true;
                    // Any answer but Yes cancels before anything is copied.
                    if (existent && showDialogs)
                        if (MessageBox.Show("Mindestens ein Element existiert bereits\r\nÜberschreiben?",
                            "Überschreiben?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            if (showDialogs)
                                return;
                    #endregion
                    // Entries are used only when they start with rootDir, compared
                    // case-sensitively. An entry shorter than rootDir makes Substring throw
                    // ArgumentOutOfRangeException and ends the restore through the catch.
                    foreach (string temp0001 in Folders)
                        if (temp0001.Substring(0, rootDir.Length) == rootDir)
                        {
                            string temp0002 = GetRestorePath(targetDirectory, temp0001);
                            if (!Directory.Exists(temp0002))
                                Directory.CreateDirectory(temp0002);
                        }
                        else
                        {
                            // Outside the root: Yes stops the restore, while No or no dialogs logs
                            // the entry and skips it.
                            if (showDialogs)
                                if (MessageBox.Show("Ordner ist nicht in Stammverzeichnis: " + temp0001 +
                                    "\r\nAbbrechen?",
                                    "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "RestoreContainer(,,)",
                                "Ordner nicht in Stammverzeichnis",0);
                        }
                    foreach (string temp0001 in FoldersAndContent)
                        if (temp0001.Substring(0, rootDir.Length) == rootDir)
                        {
                            // Read from the live directory at restore time, so the copy shows its
                            // current contents, not those from when the mask was made.
                            DirectoryElement dElement = new DirectoryElement(temp0001, null, false);
                            dElement.WriteToDirectory(GetRestorePath(targetDirectory, temp0001));
                        }
                        else
                        {
                            if (showDialogs)
                                if (MessageBox.Show("Ordner mit Ihnalt ist nicht in Stammverzeichnis: "+temp0001+
                                    "\r\nAbbrechen?",
                                    "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "RestoreContainer(,,)",
                                "Ordner nicht in Stammverzeichnis",0);
                        }
                    foreach (string temp0001 in FoldersAndFiles)
                        if (temp0001.Substring(0, rootDir.Length) == rootDir)
                        {
                            DirectoryElement dElement = new DirectoryElement(temp0001, null, false);
                            // Handled like FoldersAndContent except that UseSubDirectories is
                            // switched off, matching how the save methods store these entries.
                            dElement.UseSubDirectories = false;
                            dElement.WriteToDirectory(GetRestorePath(targetDirectory, temp0001));
                        }
                        else
                        {
                            if (showDialogs)
                                if (MessageBox.Show("Ordner mit Ihnalt ist nicht in Stammverzeichnis: "+temp0001+
                                    "\r\nAbbrechen?",
                                    "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "RestoreContainer(,,)",
                                "Ordner nicht in Stammverzeichnis",0);
                        }
                    foreach (string temp0002 in Files)
                        if (temp0002.Substring(0, rootDir.Length) == rootDir)
                        {
                            // Copies the live file, as it is now, to the mapped path.
                            FileElement fElement = new FileElement(temp0002, null, false);
                            fElement.WriteToPath(GetRestorePath(targetDirectory, temp0002));
                        }
                        else
                        {
                            if (showDialogs)
                                if (MessageBox.Show("Datei ist nicht in Stammverzeichnis: "+temp0002+
                                    "\r\nAbbrechen?",
                                    "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "RestoreContainer(,,)",
                                "Datei nicht in Stammverzeichnis",0);
                        }
                    if (showDialogs)
                        MessageBox.Show("Container wiederhergestellt");
                }
            }
            catch (Exception ex)
            {
                // Logged first, then rethrown when throwExceptions is set. The finally block still
                // closes fsIO in both cases.
                if (showDialogs)
                    MessageBox.Show("Fehler beim Wiederherstellen des Containers: " + ex);
                logger.LogException(ToString(), "RestoreContainer(,,)", ex,0);
                if (throwExceptions)
                    throw ex;
            }
            finally
            {
                if (fsIO!= null) fsIO.Close();
            }
        }

        /// <summary>
        /// Maps a stored absolute path below targetDirectory by dropping its first rootDir.Length
        /// characters; the prefix itself is not compared here. Example: rootDir C:\, target D:\out
        /// and item C:\data\a.txt give D:\out\data\a.txt. Item C:\..\x becomes D:\out\..\x,
        /// resolves to D:\x and throws IOException. An item shorter than rootDir makes Substring
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetRestorePath(string targetDirectory, string itemPath)
        {
            // Normalises the target to an absolute path with exactly one trailing separator, so
            // "C:\out" and "C:\out\" compare the same and "C:\outer" cannot pass as a child of
            // "C:\out".
            string basePath = Path.GetFullPath(targetDirectory + @"\").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(targetDirectory + @"\" + itemPath.Substring(this.rootDir.Length));
            // Rejects any result that leaves the target after GetFullPath resolves ".." segments.
            // The trailing separator is appended before comparing so the target directory itself
            // also passes. The comparison ignores case, as Windows paths do.
            if (!(fullPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Pfad liegt außerhalb des Zielverzeichnisses: " + itemPath);
            return fullPath;
        }

        /// <summary>
        /// Writes to ContainerMaskDir under maskName plus .gfcd, a name that passes the extension
        /// test in LoadFromMask.
        /// </summary>
        public void SaveMask()
        {
            SaveMask(ContainerMaskDir + @"\" + maskName + ".gfcd");
        }

        /// <summary>
        /// Writes only the header: name, root and the four count-prefixed lists, in the order
        /// LoadFromMask reads them. No marker and no contents are stored.
        /// </summary>
        public void SaveMask(string maskPath)
        {
            StreamOperator fsIO = null;
            try
            {
                // Without dialogs an existing file is overwritten without asking, because
                // FileMode.Create truncates it.
                if (File.Exists(maskPath))
                    if (showDialogs)
                        if (MessageBox.Show("Datei existiert bereits - überschreiben?", "Überschreiben?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                            return;
                fsIO = new FileStreamOperator(
                    new FileStream(maskPath, FileMode.Create, FileAccess.Write),
                    false, new Logger(5, false, false), null);
                fsIO.Write(maskName);
                fsIO.Write(rootDir);
                // Each list is preceded by its Count so the reader knows how many strings follow.
                // An empty list is written as a count of 0.
                fsIO.Write(this.Folders.Count);
                foreach (string temp0001 in Folders)
                    fsIO.Write(temp0001);
                fsIO.Write(FoldersAndContent.Count);
                foreach (string temp0002 in FoldersAndContent)
                    fsIO.Write(temp0002);
                fsIO.Write(FoldersAndFiles.Count);
                foreach (string temp0002 in FoldersAndFiles)
                    fsIO.Write(temp0002);
                fsIO.Write(Files.Count);
                foreach (string temp0003 in Files)
                    fsIO.Write(temp0003);
                // Closed before the success message, so the file is complete by the time it
                // appears.
                fsIO.Close();
                if (showDialogs)
                    MessageBox.Show("Maske gespeichert");
            }
            catch (Exception ex)
            {
                // Only the message text is shown, not the stack trace as in LoadContainer.
                if (showDialogs)
                    MessageBox.Show("Fehler beim Speichern der Maske: " + ex.Message);
                logger.LogException(ToString(), "SaveMask(,)", ex,0);
                if (this.throwExceptions)
                    throw ex;
            }
            finally
            {
                if (fsIO!=null)
                    fsIO.Close();
            }
        }

        /// <summary>
        /// Writes a container to targetPath: marker, header, then the payloads. In container mode
        /// the contents are copied from the loaded working copy; in disk mode they are read from
        /// the live paths. With compress, FileHelper compresses the finished file.
        /// </summary>
        public void SaveContainer(string targetPath, bool compress)
        {
            StreamOperator fsIO = null, sOld = null;
            try
            {
                if (File.Exists(targetPath))
                    if (showDialogs)
                        if (MessageBox.Show("Datei existiert bereits - überschreiben?", "Überschreiben?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                            return;
                fsIO = new FileStreamOperator(
                    new FileStream(targetPath, FileMode.Create, FileAccess.Write), false, null, null);
                // The marker comes first in both modes. LoadContainer and RestoreContainer reject
                // a file that does not start with it.
                fsIO.Write(123456);
                if (loadedFromContainer)
                {
                    // containerDir is the temp working copy, so this refuses only a target string
                    // equal to that path. The comparison is exact and case-sensitive.
                    if (targetPath != containerDir)
                    {
                        // A decompressed copy is made beside the working copy as containerDir plus
                        // _TMP. When that file exists it is read; otherwise the working copy
                        // itself is read.
                        FileHelper.DecompressFileAtOtherPlace(this.containerDir, this.containerDir + "_TMP", false);
                        if (File.Exists(this.containerDir + "_TMP"))
                            sOld = new FileStreamOperator(
                                new FileStream(this.containerDir + "_TMP", FileMode.Open,
                                FileAccess.Read), false, null, null);
                        else
                            sOld = new FileStreamOperator(
                                new FileStream(this.containerDir, FileMode.Open, FileAccess.Read),
                                false, null, null);
                        // On a bad marker the method returns, and the finally block closes both
                        // streams.
                        if (sOld.ReadInt32() != 123456)
                        {
                            if (showDialogs)
                                MessageBox.Show("Ungültige Datei oder falsches Passwort");
                            return;
                        }
                        // The source header replaces the in-memory lists before it is written out.
                        // The new container therefore carries the loaded container's selection,
                        // not later edits to the lists.
                        maskName = sOld.ReadString();
                        rootDir = sOld.ReadString();
                        this.Folders = new List<string>();
                        int num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            Folders.Add(temp0001);
                            num--;
                        }
                        FoldersAndContent = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            FoldersAndContent.Add(temp0001);
                            num--;
                        }
                        FoldersAndFiles = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            FoldersAndFiles.Add(temp0001);
                            num--;
                        }
                        Files = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            Files.Add(temp0001);
                            num--;
                        }
                        fsIO.Write(this.maskName);
                        fsIO.Write(this.rootDir);
                        fsIO.Write(Folders.Count);
                        foreach (string temp0001 in Folders)
                            fsIO.Write(temp0001);
                        fsIO.Write(FoldersAndContent.Count);
                        foreach (string temp0001 in FoldersAndContent)
                            fsIO.Write(temp0001);
                        fsIO.Write(FoldersAndFiles.Count);
                        foreach (string temp0001 in FoldersAndFiles)
                            fsIO.Write(temp0001);
                        fsIO.Write(Files.Count);
                        foreach (string temp0002 in Files)
                            fsIO.Write(temp0002);
                        // Copies payloads entry by entry in the fixed order Files,
                        // FoldersAndContent, FoldersAndFiles, keeping each flag. A false flag is
                        // copied with no bytes. Each block read with ReadBytes is rebuilt as an
                        // element and written back through fsIO.Write.
                        for (num = 0; num < Files.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new FileElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        for (num = 0; num < FoldersAndContent.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new DirectoryElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        for (num = 0; num < FoldersAndFiles.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new DirectoryElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        // Both streams are closed here, before the compress step below.
                        sOld.Close();
                        fsIO.Close();
                    }
                    else
                    {
                        if (showDialogs)
                            MessageBox.Show("Ziel- und Quellverzeichnis sind identisch");
                        logger.LogError(ToString(), "SaveContainer(,,,)",
                            "Ziel- und Quellverzeichnis sind identisch",0);
                    }
                }
                else //if not loaded from file
                {
                    // Disk mode: the header comes from the current in-memory lists, for example as
                    // filled by LoadFromMask or set by the caller.
                    fsIO.Write(this.maskName);
                    fsIO.Write(this.rootDir);
                    fsIO.Write(Folders.Count);
                    foreach (string temp0001 in Folders)
                        fsIO.Write(temp0001);
                    fsIO.Write(FoldersAndContent.Count);
                    foreach (string temp0001 in FoldersAndContent)
                        fsIO.Write(temp0001);
                    fsIO.Write(FoldersAndFiles.Count);
                    foreach (string temp0001 in FoldersAndFiles)
                        fsIO.Write(temp0001);
                    fsIO.Write(Files.Count);
                    foreach (string temp0002 in Files)
                        fsIO.Write(temp0002);
                    // Every entry gets a flag even when missing, so in a completed save the number
                    // of flags equals Files.Count, which the index loops of the readers rely on.
                    foreach (string temp0002 in Files)
                        if (File.Exists(temp0002))
                        {
                            fsIO.Write(true);
                            fsIO.Write(new FileElement(temp0002, null, false));
                        }
                        else
                        {
                            fsIO.Write(false);
                            // Yes ends the method here. The finally block closes fsIO, and neither
                            // compression nor the success message follows.
                            if (showDialogs)
                                if (MessageBox.Show("Datei existiert nicht: " + temp0002 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Datei existiert nicht: " + temp0002,0);
                        }
                    // Same flag scheme for FoldersAndContent; each existing directory is stored as
                    // one DirectoryElement.
                    foreach (string temp0003 in FoldersAndContent)
                        if (Directory.Exists(temp0003))
                        {
                            fsIO.Write(true);
                            fsIO.Write(new DirectoryElement(temp0003, null, false));
                        }
                        else
                        {
                            fsIO.Write(false);
                            if (showDialogs)
                                if (MessageBox.Show("Verzeichnis existiert nicht: " + temp0003 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Verzeichnis existiert nicht: " + temp0003,0);
                        }
                    // UseSubDirectories is switched off before the element is written. This is the
                    // only difference from the FoldersAndContent loop.
                    foreach (string temp0003 in FoldersAndFiles)
                        if (Directory.Exists(temp0003))
                        {
                            fsIO.Write(true);
                            DirectoryElement dElement = new DirectoryElement(temp0003, null, false);
                            dElement.UseSubDirectories=false;
                            fsIO.Write(dElement);
                        }
                        else
                        {
                            fsIO.Write(false);
                            if (showDialogs)
                                if (MessageBox.Show("Verzeichnis existiert nicht: " + temp0003 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Verzeichnis existiert nicht: " + temp0003,0);
                        }
                }
                // fsIO is closed and set to null so the finally block leaves it alone and
                // CompressFile works on the finished target.
                if (compress)
                {
                    fsIO.Close();
                    fsIO = null;
                    FileHelper.CompressFile(targetPath, true, true);
                }
                if (showDialogs)
                    MessageBox.Show("Container gespeichert");
            }
            catch (Exception ex)
            {
                // Errors are shown and logged but never rethrown here, whatever throwExceptions
                // says.
                if (showDialogs)
                    MessageBox.Show("Fehler beim Speichern des Containers: " + ex.Message);
                logger.LogException(ToString(), "SaveContainer(,,,)", ex,0);
            }
            finally
            {
                if (fsIO!=null) fsIO.Close();
                if (sOld != null)
                    sOld.Close();
            }
        }

        /// <summary>
        /// Uses the same container layout and mode handling as SaveContainer, then encodes the
        /// finished file with securityLevel. With compress the file is compressed first and encoded
        /// after. LoadContainer undoes this by checking the leading bytes, decoding, then
        /// decompressing.
        /// </summary>
        public void SaveContainerWithDirectEncoding(string targetPath, bool compress, QUARAREN.Security.SecurityLevel securityLevel)
        {
            StreamOperator fsIO = null, sOld = null;
            try
            {
                if (File.Exists(targetPath))
                    if (showDialogs)
                        if (MessageBox.Show("Datei existiert bereits - überschreiben?", "Überschreiben?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                            return;
                fsIO = new FileStreamOperator(
                    new FileStream(targetPath, FileMode.Create, FileAccess.Write), false, null, null);
                // Marker first, as in SaveContainer. When loading it is checked only after
                // decoding.
                fsIO.Write(123456);
                if (loadedFromContainer)
                {
                    // Same exact comparison against the temp working copy as in SaveContainer.
                    if (targetPath != containerDir)
                    {
                        // Reads from the _TMP decompressed copy when one was made, otherwise from
                        // the working copy.
                        FileHelper.DecompressFileAtOtherPlace(this.containerDir, this.containerDir + "_TMP", false);
                        if (File.Exists(this.containerDir + "_TMP"))
                            sOld = new FileStreamOperator(
                                new FileStream(this.containerDir + "_TMP", FileMode.Open,
                                FileAccess.Read), false, null, null);
                        else
                            sOld = new FileStreamOperator(
                                new FileStream(this.containerDir, FileMode.Open, FileAccess.Read),
                                false, null, null);
                        // Bad marker: the method returns before encoding, and the finally block
                        // closes both streams.
                        if (sOld.ReadInt32() != 123456)
                        {
                            if (showDialogs)
                                MessageBox.Show("Ungültige Datei oder falsches Passwort");
                            return;
                        }
                        // The loaded container's header replaces the in-memory lists before it is
                        // written out.
                        maskName = sOld.ReadString();
                        rootDir = sOld.ReadString();
                        this.Folders = new List<string>();
                        int num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            Folders.Add(temp0001);
                            num--;
                        }
                        FoldersAndContent = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            FoldersAndContent.Add(temp0001);
                            num--;
                        }
                        FoldersAndFiles = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            FoldersAndFiles.Add(temp0001);
                            num--;
                        }
                        Files = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            Files.Add(temp0001);
                            num--;
                        }
                        fsIO.Write(this.maskName);
                        fsIO.Write(this.rootDir);
                        fsIO.Write(Folders.Count);
                        foreach (string temp0001 in Folders)
                            fsIO.Write(temp0001);
                        fsIO.Write(FoldersAndContent.Count);
                        foreach (string temp0001 in FoldersAndContent)
                            fsIO.Write(temp0001);
                        fsIO.Write(FoldersAndFiles.Count);
                        foreach (string temp0001 in FoldersAndFiles)
                            fsIO.Write(temp0001);
                        fsIO.Write(Files.Count);
                        foreach (string temp0002 in Files)
                            fsIO.Write(temp0002);
                        // Payload blocks are copied in the fixed order with their flags, so the
                        // output can be read by RestoreContainer.
                        for (num = 0; num < Files.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new FileElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        for (num = 0; num < FoldersAndContent.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new DirectoryElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        for (num = 0; num < FoldersAndFiles.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new DirectoryElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        sOld.Close();
                        fsIO.Close();
                    }
                    else
                    {
                        if (showDialogs)
                            MessageBox.Show("Ziel- und Quellverzeichnis sind identisch");
                        logger.LogError(ToString(), "SaveContainer(,,,)",
                            "Ziel- und Quellverzeichnis sind identisch",0);
                    }
                }
                else //if not loaded from file
                {
                    // Disk mode: the header and payloads come from the current lists and the live
                    // paths.
                    fsIO.Write(this.maskName);
                    fsIO.Write(this.rootDir);
                    fsIO.Write(Folders.Count);
                    foreach (string temp0001 in Folders)
                        fsIO.Write(temp0001);
                    fsIO.Write(FoldersAndContent.Count);
                    foreach (string temp0001 in FoldersAndContent)
                        fsIO.Write(temp0001);
                    fsIO.Write(FoldersAndFiles.Count);
                    foreach (string temp0001 in FoldersAndFiles)
                        fsIO.Write(temp0001);
                    fsIO.Write(Files.Count);
                    foreach (string temp0002 in Files)
                        fsIO.Write(temp0002);
                    // A missing file still gets a false flag, keeping entries and flags aligned.
                    foreach (string temp0002 in Files)
                        if (File.Exists(temp0002))
                        {
                            fsIO.Write(true);
                            fsIO.Write(new FileElement(temp0002, null, false));
                        }
                        else
                        {
                            fsIO.Write(false);
                            // Yes ends the method without encoding. The finally block closes fsIO.
                            if (showDialogs)
                                if (MessageBox.Show("Datei existiert nicht: " + temp0002 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Datei existiert nicht: " + temp0002,0);
                        }
                    foreach (string temp0003 in FoldersAndContent)
                        if (Directory.Exists(temp0003))
                        {
                            fsIO.Write(true);
                            fsIO.Write(new DirectoryElement(temp0003, null, false));
                        }
                        else
                        {
                            fsIO.Write(false);
                            if (showDialogs)
                                if (MessageBox.Show("Verzeichnis existiert nicht: " + temp0003 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Verzeichnis existiert nicht: " + temp0003,0);
                        }
                    // UseSubDirectories is switched off for these entries, as in SaveContainer.
                    foreach (string temp0003 in FoldersAndFiles)
                        if (Directory.Exists(temp0003))
                        {
                            fsIO.Write(true);
                            DirectoryElement dElement = new DirectoryElement(temp0003, null, false);
                            dElement.UseSubDirectories=false;
                            fsIO.Write(dElement);
                        }
                        else
                        {
                            fsIO.Write(false);
                            if (showDialogs)
                                if (MessageBox.Show("Verzeichnis existiert nicht: " + temp0003 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Verzeichnis existiert nicht: " + temp0003,0);
                        }
                }
                // The stream is closed before FileHelper works on targetPath. Setting it to null
                // keeps the finally block from closing it again.
                fsIO.Close();
                fsIO = null;
                // Both branches encode; compress only adds a CompressFile step before the
                // encoding.
                if (compress)
                {
                    FileHelper.CompressFile(targetPath, true, true);
                    FileHelper.EncodeFile(targetPath, securityLevel);
                }
                else
                    FileHelper.EncodeFile(targetPath, securityLevel);
                if (showDialogs)
                    MessageBox.Show("Container gespeichert");
            }
            catch (Exception ex)
            {
                if (showDialogs)
                    MessageBox.Show("Fehler beim Speichern des Containers: " + ex.Message);
                // Shown and logged but not rethrown, whatever throwExceptions says.
                logger.LogException(ToString(), "SaveContainerWithDirectEncoding(,,,)", ex,0);
            }
            finally
            {
                if (fsIO!=null) fsIO.Close();
                if (sOld != null)
                    sOld.Close();
            }
        }

        /// <summary>
        /// Same as SaveContainerWithDirectEncoding except that EncodeFile also receives keyCode.
        /// When loading, LoadContainer asks for a key, through passwordKey or the dialog, for
        /// containers whose first byte is 2 followed by the listed bytes.
        /// </summary>
        public void SaveContainerWithChainEncoding(string targetPath, bool compress,
            QUARAREN.Security.SecurityLevel securityLevel, byte[] keyCode)
        {
            StreamOperator fsIO = null, sOld = null;
            try
            {
                if (File.Exists(targetPath))
                    if (showDialogs)
                        if (MessageBox.Show("Datei existiert bereits - überschreiben?", "Überschreiben?",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                            return;
                fsIO = new FileStreamOperator(
                    new FileStream(targetPath, FileMode.Create, FileAccess.Write), false, null, null);
                // Marker first, checked by the readers after decoding.
                fsIO.Write(123456);
                if (loadedFromContainer)
                {
                    if (targetPath != containerDir)
                    {
                        // Reads from the _TMP decompressed copy when it exists, otherwise from the
                        // working copy.
                        FileHelper.DecompressFileAtOtherPlace(this.containerDir, this.containerDir + "_TMP", false);
                        if (File.Exists(this.containerDir + "_TMP"))
                            sOld = new FileStreamOperator(
                                new FileStream(this.containerDir + "_TMP", FileMode.Open,
                                FileAccess.Read), false, null, null);
                        else
                            sOld = new FileStreamOperator(
                                new FileStream(this.containerDir, FileMode.Open, FileAccess.Read),
                                false, null, null);
                        // Bad marker: the method returns before anything else is written, and both
                        // streams close in the finally block.
                        if (sOld.ReadInt32() != 123456)
                        {
                            if (showDialogs)
                                MessageBox.Show("Ungültige Datei oder falsches Passwort");
                            return;
                        }
                        // The header from the loaded container replaces the in-memory lists before
                        // it is written out.
                        maskName = sOld.ReadString();
                        rootDir = sOld.ReadString();
                        this.Folders = new List<string>();
                        int num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            Folders.Add(temp0001);
                            num--;
                        }
                        FoldersAndContent = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            FoldersAndContent.Add(temp0001);
                            num--;
                        }
                        FoldersAndFiles = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            FoldersAndFiles.Add(temp0001);
                            num--;
                        }
                        Files = new List<string>();
                        num = sOld.ReadInt32();
                        while (num > 0)
                        {
                            string temp0001 = sOld.ReadString();
                            Files.Add(temp0001);
                            num--;
                        }
                        fsIO.Write(this.maskName);
                        fsIO.Write(this.rootDir);
                        fsIO.Write(Folders.Count);
                        foreach (string temp0001 in Folders)
                            fsIO.Write(temp0001);
                        fsIO.Write(FoldersAndContent.Count);
                        foreach (string temp0001 in FoldersAndContent)
                            fsIO.Write(temp0001);
                        fsIO.Write(FoldersAndFiles.Count);
                        foreach (string temp0001 in FoldersAndFiles)
                            fsIO.Write(temp0001);
                        fsIO.Write(Files.Count);
                        foreach (string temp0002 in Files)
                            fsIO.Write(temp0002);
                        // Payload blocks are copied in the fixed order with their flags.
                        for (num = 0; num < Files.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new FileElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        for (num = 0; num < FoldersAndContent.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new DirectoryElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        for (num = 0; num < FoldersAndFiles.Count; num++)
                            if (sOld.ReadBoolean())
                            {
                                fsIO.Write(true);
                                fsIO.Write(new DirectoryElement(sOld.ReadBytes(), logger));
                            }
                            else
                                fsIO.Write(false);
                        sOld.Close();
                        fsIO.Close();
                    }
                    else
                    {
                        if (showDialogs)
                            MessageBox.Show("Ziel- und Quellverzeichnis sind identisch");
                        logger.LogError(ToString(), "SaveContainer(,,,)",
                            "Ziel- und Quellverzeichnis sind identisch",0);
                    }
                }
                else //if not loaded from file
                {
                    // Disk mode: the header and payloads come from the current lists and the live
                    // paths.
                    fsIO.Write(this.maskName);
                    fsIO.Write(this.rootDir);
                    fsIO.Write(Folders.Count);
                    foreach (string temp0001 in Folders)
                        fsIO.Write(temp0001);
                    fsIO.Write(FoldersAndContent.Count);
                    foreach (string temp0001 in FoldersAndContent)
                        fsIO.Write(temp0001);
                    fsIO.Write(FoldersAndFiles.Count);
                    foreach (string temp0001 in FoldersAndFiles)
                        fsIO.Write(temp0001);
                    fsIO.Write(Files.Count);
                    foreach (string temp0002 in Files)
                        fsIO.Write(temp0002);
                    // A missing file still gets a false flag so entries and flags stay aligned.
                    foreach (string temp0002 in Files)
                        if (File.Exists(temp0002))
                        {
                            fsIO.Write(true);
                            fsIO.Write(new FileElement(temp0002, null, false));
                        }
                        else
                        {
                            fsIO.Write(false);
                            // Yes ends the method before any compression or encoding.
                            if (showDialogs)
                                if (MessageBox.Show("Datei existiert nicht: " + temp0002 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Datei existiert nicht: " + temp0002,0);
                        }
                    foreach (string temp0003 in FoldersAndContent)
                        if (Directory.Exists(temp0003))
                        {
                            fsIO.Write(true);
                            fsIO.Write(new DirectoryElement(temp0003, null, false));
                        }
                        else
                        {
                            fsIO.Write(false);
                            if (showDialogs)
                                if (MessageBox.Show("Verzeichnis existiert nicht: " + temp0003 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Verzeichnis existiert nicht: " + temp0003,0);
                        }
                    foreach (string temp0003 in FoldersAndFiles)
                        if (Directory.Exists(temp0003))
                        {
                            fsIO.Write(true);
                            DirectoryElement dElement = new DirectoryElement(temp0003, null, false);
                            dElement.UseSubDirectories=false;
                            fsIO.Write(dElement);
                        }
                        else
                        {
                            fsIO.Write(false);
                            if (showDialogs)
                                if (MessageBox.Show("Verzeichnis existiert nicht: " + temp0003 + "\r\nAbbrechen?",
                                     "Abbrechen?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                    return;
                            logger.LogError(ToString(), "SaveContainer(,,,)",
                                "Verzeichnis existiert nicht: " + temp0003,0);
                        }
                }
                // Both streams are closed and set to null before FileHelper runs, so neither keeps
                // a handle open and the finally block skips them.
                if (fsIO != null)
                {
                    fsIO.Close();
                    fsIO = null;
                }
                if (sOld != null)
                {
                    sOld.Close();
                    sOld = null;
                }
                // keyCode goes to EncodeFile in both branches; compress only adds CompressFile
                // before it.
                if (compress)
                {
                    FileHelper.CompressFile(targetPath, true, true);
                    FileHelper.EncodeFile(targetPath, securityLevel, keyCode);
                }
                else
                    FileHelper.EncodeFile(targetPath, securityLevel, keyCode);
                if (showDialogs)
                    MessageBox.Show("Container gespeichert");
            }
            catch (Exception ex)
            {
                if (showDialogs)
                    MessageBox.Show("Fehler beim Speichern des Containers: " + ex.Message);
                // Shown and logged but not rethrown, whatever throwExceptions says.
                logger.LogException(ToString(), "SaveContainerWithChainEncoding(,,,)", ex,0);
            }
            finally
            {
                if (fsIO != null) fsIO.Close();
                if (sOld != null)
                    sOld.Close();
            }
        }

        /// <summary>
        /// Affects where the parameterless SaveMask writes and what the next save stores.
        /// LoadFromMask and LoadContainer overwrite it from the file they read.
        /// </summary>
        public string MaskName
        {
            get { return maskName; }
            set { maskName = value; }
        }

        /// <summary>
        /// Restoring requires every stored path to start with this value. Changing it after paths
        /// are chosen changes how many leading characters GetRestorePath cuts off.
        /// </summary>
        public string RootDir
        {
            get { return rootDir; }
            set { rootDir = value; }
        }

        /// <summary>
        /// Read-only. Only LoadFromMask, LoadContainer and Reset change it.
        /// </summary>
        public bool LoadedFromContainer
        {
            get { return loadedFromContainer; }
        }
    }
}
