/*
 * Path-string helpers, plus in-place or copy-to-target compression, password-less and
 * password-based encoding of whole files, byte comparison and directory clearing. Each compress,
 * encode and decode routine reads the whole file into memory, checks or writes an eight-byte
 * marker, and rewrites the file. The compressed format is the marker, a four-byte original length,
 * then Deflate data. Both encoded formats are a marker, a level byte, a four-byte length, four
 * check bytes, then encoder output; the password form also stores 20 random bytes. Decoders accept
 * only the marker their matching encoder writes, and most routines restore the source's last-write
 * time afterwards.
 */
using System;
using System.Management;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Security.Cryptography;
using QUARAREN.Security;

namespace QUARAREN.IO
{
    public static class FileHelper
    {
        /// <summary>
        /// Scans backwards for the last backslash and returns everything before it, e.g.
        /// "C:\a\b.txt" gives "C:\a" and "C:\a\" gives "C:\a". Only '\\' counts as a separator, and
        /// a path without one yields "".
        /// </summary>
        public static string GetUpperDirectoryFromPath(string path)
        {
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (path[i] == '\\')
                {
                    return path.Substring(0, i);
                }
            }
            return "";
        }
        /// <summary>
        /// Returns the path cut just after the last occurrence of dirName, e.g.
        /// "C:\x\data\y\data\z" with "data" gives "C:\x\data\y\data". Matching is plain substring
        /// comparison, so "data" also matches inside "mydata". An empty dirName or no occurrence
        /// yields "".
        /// </summary>
        public static string GetDirectoryFromPath(string path, string dirName)
        {
            if (dirName.Length > 0 && path.Contains(dirName))
            {
                for (int i = path.Length - dirName.Length; i >= 0; i--)
                {
                    if (path.Substring(i, dirName.Length) == dirName)
                    {
                        return path.Substring(0, i + dirName.Length);
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Returns the text after the last backslash, e.g. "C:\a\b.txt" gives "b.txt". A bare name
        /// with no backslash yields "", not the name itself.
        /// </summary>
        public static string ExtractFileNameFromPath(string path)
        {
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (path[i] == '\\')
                {
                    return path.Substring(i + 1);
                }
            }
            return "";
        }
        /// <summary>
        /// Returns the text after the last dot in the whole string, e.g. "a.tar.gz" gives "gz". The
        /// search does not stop at a backslash, so "C:\v1.2\file" gives "2\file"; no dot yields "".
        /// </summary>
        public static string ExtractFileExtension(string path)
        {
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (path[i] == '.')
                {
                    return path.Substring(i + 1);
                }
            }
            return "";
        }


        /// <summary>
        /// Compresses a file in place unless it already starts with the compression marker. With
        /// writeHeader the result carries the marker and original length so DecompressFile can
        /// recognise it. Without it, plain Deflate data is written, which DecompressFile will not
        /// recognise.
        /// </summary>
        public static void CompressFile(string filePath, bool writeHeader, bool throwExceptionIfCompressed)
        {
            FileInfo fi = new FileInfo(filePath);
            // The last-write time is captured before the file is rewritten, because the rewrite
            // changes it; it is set back at the end.
            DateTime d = fi.LastWriteTime;
            long originalSize = fi.Length;
            Stream s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            byte[] b = new byte[s.Length];
            int checkSize = b.Length;

            s.Read(b, 0, b.Length);
            s.Close();

            // A file starting with the eight marker bytes counts as already compressed. It is then
            // either rejected with InvalidDataException or left untouched; no data is written
            // either way.
            if (b.Length >= 8 && b[0] == 22 && b[1] == 1 && b[2] == 100 && b[3] == 53 && b[4] == 222 && b[5] == 233 && b[6] == 0 && b[7] == 150)
            {
                if (throwExceptionIfCompressed)
                {
                    throw new InvalidDataException("Datei ist bereits komprimiert");
                }
            }
            else
            {
                if (writeHeader)
                {
                    MemoryStream ms = new MemoryStream();
                    // leaveOpen is true so that closing the DeflateStream flushes its final block
                    // into ms while ms stays readable for copying out below.
                    s = new DeflateStream(ms, CompressionMode.Compress, true);
                    s.Write(b, 0, b.Length);
                    s.Close();

                    // The memory stream is rewound because writing left its position at the end,
                    // and reading from there would yield nothing.
                    ms.Position = 0;

                    b = new byte[ms.Length];
                    ms.Read(b, 0, b.Length);

                    s = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                    s.WriteByte(22);
                    s.WriteByte(1);
                    s.WriteByte(100);
                    s.WriteByte(53);
                    s.WriteByte(222);
                    s.WriteByte(233);
                    s.WriteByte(0);
                    s.WriteByte(150);
                    // The original size goes in as a four-byte Int32 from BitConverter, in the
                    // machine's byte order. A 1000-byte file becomes 8 + 4 + compressed bytes, and
                    // DecompressFile uses the stored 1000 to size its output buffer.
                    byte[] origSizeByte = BitConverter.GetBytes(checkSize);
                    s.Write(origSizeByte, 0, origSizeByte.Length);
                    s.Write(b, 0, b.Length);
                    s.Close();
                    ms.Close();
                }
                else
                {
                    // Without a header, the Deflate data streams straight into the truncated file,
                    // and closing the DeflateStream also closes the FileStream.
                    s = new DeflateStream(new FileStream(filePath, FileMode.Create, FileAccess.Write), CompressionMode.Compress);
                    s.Write(b, 0, b.Length);
                    s.Close();
                }
                fi = new FileInfo(filePath);
                fi.LastWriteTime = d;
            }

        }
        /// <summary>
        /// Same format and marker rules as CompressFile, but the source is left unchanged and the
        /// output goes to targetPath. If the source already carries the marker and no exception is
        /// requested, nothing is written to the target.
        /// </summary>
        public static void CompressFileAtOtherPlace(string sourcePath, string targetPath, bool writeHeader, bool throwExceptionIfCompressed)
        {
            FileInfo fi = new FileInfo(sourcePath);
            DateTime d = fi.LastWriteTime;
            long originalSize = fi.Length;
            Stream s = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
            byte[] b = new byte[s.Length];
            int checkSize = b.Length;

            s.Read(b, 0, b.Length);
            s.Close();

            if (b.Length >= 8 && b[0] == 22 && b[1] == 1 && b[2] == 100 && b[3] == 53 && b[4] == 222 && b[5] == 233 && b[6] == 0 && b[7] == 150)
            {
                if (throwExceptionIfCompressed)
                {
                    throw new InvalidDataException("Datei ist bereits komprimiert");
                }
            }
            else if (writeHeader)
            {
                MemoryStream ms = new MemoryStream();
                s = new DeflateStream(ms, CompressionMode.Compress, true);
                s.Write(b, 0, b.Length);
                s.Close();

                ms.Position = 0;

                b = new byte[ms.Length];
                ms.Read(b, 0, b.Length);

                s = new FileStream(targetPath, FileMode.Create, FileAccess.Write);
                s.WriteByte(22);
                s.WriteByte(1);
                s.WriteByte(100);
                s.WriteByte(53);
                s.WriteByte(222);
                s.WriteByte(233);
                s.WriteByte(0);
                s.WriteByte(150);
                byte[] origSizeByte = BitConverter.GetBytes(checkSize);
                s.Write(origSizeByte, 0, origSizeByte.Length);
                s.Write(b, 0, b.Length);
                s.Close();
                ms.Close();
                // Only this header branch copies the source's last-write time to the target; the
                // headerless branch leaves the target with the time of its creation.
                fi = new FileInfo(targetPath);
                fi.LastWriteTime = d;
            }
            else
            {
                s = new DeflateStream(new FileStream(targetPath, FileMode.Create, FileAccess.Write), CompressionMode.Compress);
                s.Write(b, 0, b.Length);
                s.Close();
            }


        }

        /// <summary>
        /// Unpacks a file written by CompressFile with a header, replacing its content in place. A
        /// file without the marker is left unchanged, or InvalidDataException is thrown when the
        /// flag asks for it.
        /// </summary>
        public static void DecompressFile(string filePath, bool throwExceptionIfNotCompressd)
        {
            Stream s = null;
            try
            {
                FileInfo fi = new FileInfo(filePath);
                DateTime d = fi.LastWriteTime;
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // The && chain stops reading at the first mismatching byte. A file shorter than
                // eight bytes fails the check because ReadByte returns -1 at the end, which never
                // matches.
                if (s.ReadByte() == 22 && s.ReadByte() == 1 && s.ReadByte() == 100 && s.ReadByte() == 53 && s.ReadByte() == 222 && s.ReadByte() == 233 && s.ReadByte() == 0 && s.ReadByte() == 150)
                {

                    byte[] header = new byte[4];
                    s.Read(header, 0, header.Length);
                    // These four bytes are the original length that CompressFile stored, and they
                    // size the output buffer exactly.
                    int originalLength = BitConverter.ToInt32(header, 0);
                    header = new byte[s.Length - (header.Length + 1)];
                    s.Read(header, 0, header.Length);
                    s.Close();
                    // The compressed bytes are copied into a memory stream and rewound so
                    // DeflateStream can inflate them after the file handle is closed.
                    Stream out1 = new MemoryStream();
                    out1.Write(header, 0, header.Length);
                    out1.Position = 0;
                    s = new DeflateStream(out1, CompressionMode.Decompress);
                    header = new byte[originalLength];

                    // A single Read may return fewer bytes than asked, so reading repeats until
                    // the buffer is full or the stream reports no more data.
                    int read = 0, n;
                    while (read < header.Length && (n = s.Read(header, read, header.Length - read)) > 0) read += n;
                    s.Close();

                    // FileMode.Create truncates the file, and only the inflated bytes are written
                    // back.
                    s = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                    s.Write(header, 0, header.Length);
                    s.Close();
                    fi = new FileInfo(filePath);
                    fi.LastWriteTime = d;

                }
                else
                {
                    // The stream is closed before the optional throw, so the file is released on
                    // the non-compressed path too.
                    s.Close();
                    if (throwExceptionIfNotCompressd)
                    {
                        throw new InvalidDataException("Ungültiger Dateiheader oder Datei nicht komprimiert");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This covers exceptions raised while a stream is still open; Close on a stream
                // that is already closed has no further effect.
                if (s != null)
                {
                    s.Close();
                }
            }
        }
        /// <summary>
        /// Same logic as DecompressFile, but the inflated bytes go to targetPath and the source
        /// keeps its compressed content. The target receives the source's last-write time.
        /// </summary>
        public static void DecompressFileAtOtherPlace(string sourcePath, string targetPath, bool throwExceptionIfNotCompressd)
        {
            Stream s = null;
            try
            {
                FileInfo fi = new FileInfo(sourcePath);
                DateTime d = fi.LastWriteTime;
                s = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
                if (s.ReadByte() == 22 && s.ReadByte() == 1 && s.ReadByte() == 100 && s.ReadByte() == 53 && s.ReadByte() == 222 && s.ReadByte() == 233 && s.ReadByte() == 0 && s.ReadByte() == 150)
                {

                    byte[] header = new byte[4];
                    s.Read(header, 0, header.Length);
                    int originalLength = BitConverter.ToInt32(header, 0);
                    header = new byte[s.Length - (header.Length + 1)];
                    s.Read(header, 0, header.Length);
                    s.Close();
                    Stream out1 = new MemoryStream();
                    out1.Write(header, 0, header.Length);
                    out1.Position = 0;
                    s = new DeflateStream(out1, CompressionMode.Decompress);
                    header = new byte[originalLength];

                    int read = 0, n;
                    while (read < header.Length && (n = s.Read(header, read, header.Length - read)) > 0) read += n;
                    s.Close();

                    s = new FileStream(targetPath, FileMode.Create, FileAccess.Write);
                    s.Write(header, 0, header.Length);
                    s.Close();
                    fi = new FileInfo(targetPath);
                    fi.LastWriteTime = d;

                }
                else
                {
                    s.Close();
                    if (throwExceptionIfNotCompressd)
                    {
                        throw new InvalidDataException("Ungültiger Dateiheader oder Datei nicht komprimiert");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }
        }

        /// <summary>
        /// Encodes a file in place with a DirectEncoder for the given level, writing a header that
        /// DecodeFile(string, bool) reads back. Returns true on success; failures surface as
        /// exceptions.
        /// </summary>
        public static bool EncodeFile(string filePath, SecurityLevel securityLevel)
        {
            Stream s = null;
            try
            {
                FileInfo fi = new FileInfo(filePath);
                DateTime d = fi.LastWriteTime;
                Random rNum = new Random();
                DirectEncoder en = new DirectEncoder(securityLevel);
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                byte[] b = new byte[s.Length];
                int checkSize = b.Length;
                s.Read(b, 0, b.Length);
                s.Close();
                // The length check runs after reading but before the file is reopened with
                // FileMode.Create, so a file of fewer than four bytes is rejected with its content
                // intact.
                if (b.Length < 4) throw new IOException("Datei zu kurz");
                s = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                // The marker starts with 1, which tells this format apart from the password form,
                // whose marker starts with 2.
                s.WriteByte(1);
                s.WriteByte(134);
                s.WriteByte(150);
                s.WriteByte(42);
                s.WriteByte(203);
                s.WriteByte(200);
                s.WriteByte(180);
                s.WriteByte(20);
                // The level is stored as 30, 20 or 10 so the decoder can build a matching
                // DirectDecoder.
                switch (securityLevel)
                {
                    case SecurityLevel.High:
                        s.WriteByte(30);
                        break;
                    case SecurityLevel.Medium:
                        s.WriteByte(20);
                        break;
                    case SecurityLevel.Low:
                        s.WriteByte(10);
                        break;
                }
                // After the original length come the first four plaintext bytes copied unchanged;
                // DecodeFile compares them with its output to confirm that decoding worked.
                byte[] plD = BitConverter.GetBytes(checkSize);
                s.Write(plD, 0, plD.Length);
                s.WriteByte(b[0]);
                s.WriteByte(b[1]);
                s.WriteByte(b[2]);
                s.WriteByte(b[3]);
                // The encoder appends its output after the 17 header bytes (8 marker, 1 level, 4
                // length, 4 check).
                en.WriteToStream(s, b);
                s.Close();
                fi = new FileInfo(filePath);
                fi.LastWriteTime = d;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }
        }
        /// <summary>
        /// Reverses EncodeFile(string, SecurityLevel) in place. A wrong marker or a check-byte
        /// mismatch leaves the file unchanged and either returns false or throws IOException,
        /// depending on throwExceptions.
        /// </summary>
        public static bool DecodeFile(string filePath, bool throwExceptions)
        {
            Stream s = null;
            try
            {
                FileInfo fi = new FileInfo(filePath);
                DateTime d = fi.LastWriteTime;
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // Only the marker starting with 1 is accepted, so files from the password form are
                // rejected here.
                if (s.ReadByte() == 1 && s.ReadByte() == 134 && s.ReadByte() == 150 && s.ReadByte() == 42 && s.ReadByte() == 203 && s.ReadByte() == 200 && s.ReadByte() == 180 && s.ReadByte() == 20)
                {
                    byte[] b;
                    // Low is the starting value, so a level byte other than 30, 20 or 10 decodes
                    // as Low.
                    SecurityLevel sl = SecurityLevel.Low;
                    switch (s.ReadByte())
                    {
                        case 30:
                            sl = SecurityLevel.High;
                            break;
                        case 20:
                            sl = SecurityLevel.Medium;
                            break;
                        case 10:
                            sl = SecurityLevel.Low;
                            break;
                    }
                    b = new byte[4];
                    s.Read(b, 0, b.Length);
                    // The stored length tells the decoder how many plain bytes to produce.
                    int byteLen = BitConverter.ToInt32(b, 0);
                    byte[] header = new byte[4];
                    s.Read(header, 0, header.Length);
                    DirectDecoder dD = new DirectDecoder(sl);
                    // The input stream is closed right after decoding, before any rewrite, so the
                    // file can be reopened for writing.
                    b = dD.ReadFromStream(s, byteLen);
                    s.Close();
                    // The file is rewritten only when the first four decoded bytes match the
                    // stored check bytes.
                    if (b[0] == header[0] && b[1] == header[1] && b[2] == header[2] && b[3] == header[3])
                    {
                        s = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        s.Write(b, 0, b.Length);
                        s.Close();
                    }
                    else
                    {
                        if (throwExceptions)
                        {
                            throw new IOException("Decodieren nicht erfolgreich");
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (throwExceptions)
                    {
                        throw new IOException("Ungültige Datei");
                    }
                    else
                    {
                        return false;
                    }
                }
                // The original last-write time is restored only after a successful rewrite; the
                // failure paths return earlier.
                fi = new FileInfo(filePath);
                fi.LastWriteTime = d;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (s != null) s.Close();
            }
        }

        /// <summary>
        /// Password form of EncodeFile: it uses a ChainEncoder built from the password, 20 fresh
        /// random bytes and the level. The layout matches the password-less form with the random
        /// bytes inserted before the payload, so the header is 37 bytes.
        /// </summary>
        public static bool EncodeFile(string filePath, SecurityLevel securityLevel, byte[] passwordKey)
        {
            Stream s = null;
            try
            {
                FileInfo fi = new FileInfo(filePath);
                DateTime d = fi.LastWriteTime;
                // The 20 bytes come from the cryptographic generator, so encoding the same file
                // twice with the same password yields different output. They are stored in the
                // file so the decoder can rebuild the same key.
                RNGCryptoServiceProvider rNum = new RNGCryptoServiceProvider();
                byte[] addKeyByte = new byte[20];
                rNum.GetBytes(addKeyByte);
                ChainEncoder en = new ChainEncoder(passwordKey, addKeyByte, securityLevel);
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                byte[] b = new byte[s.Length];
                int checkSize = b.Length;
                s.Read(b, 0, b.Length);
                s.Close();
                if (b.Length < 4) throw new IOException("Datei zu kurz");
                s = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                // The leading 2 in the marker keeps this format apart from the password-less one
                // and from the compression marker.
                s.WriteByte(2);
                s.WriteByte(134);
                s.WriteByte(150);
                s.WriteByte(42);
                s.WriteByte(203);
                s.WriteByte(200);
                s.WriteByte(180);
                s.WriteByte(20);
                switch (securityLevel)
                {
                    case SecurityLevel.High:
                        s.WriteByte(30);
                        break;
                    case SecurityLevel.Medium:
                        s.WriteByte(20);
                        break;
                    case SecurityLevel.Low:
                        s.WriteByte(10);
                        break;
                }
                byte[] plD = BitConverter.GetBytes(checkSize);
                s.Write(plD, 0, plD.Length);
                s.WriteByte(b[0]);
                s.WriteByte(b[1]);
                s.WriteByte(b[2]);
                s.WriteByte(b[3]);
                // The random bytes follow the check bytes, the order in which DecodeFile(string,
                // byte[], bool) reads them back.
                s.Write(addKeyByte, 0, addKeyByte.Length);
                en.WriteToStream(s, b);
                s.Close();
                fi = new FileInfo(filePath);
                fi.LastWriteTime = d;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }
        }
        /// <summary>
        /// Reverses the password EncodeFile in place. It reads the level, length, check bytes and
        /// the 20 stored random bytes, then builds a ChainDecoder from them and the given password.
        /// </summary>
        public static bool DecodeFile(string filePath, byte[] passwordKey, bool throwExceptions)
        {
            Stream s = null;
            try
            {
                FileInfo fi = new FileInfo(filePath);
                DateTime d = fi.LastWriteTime;
                s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                if (s.ReadByte() == 2 && s.ReadByte() == 134 && s.ReadByte() == 150 && s.ReadByte() == 42 && s.ReadByte() == 203 && s.ReadByte() == 200 && s.ReadByte() == 180 && s.ReadByte() == 20)
                {
                    byte[] b;
                    SecurityLevel sl = SecurityLevel.Low;
                    switch (s.ReadByte())
                    {
                        case 30:
                            sl = SecurityLevel.High;
                            break;
                        case 20:
                            sl = SecurityLevel.Medium;
                            break;
                        case 10:
                            sl = SecurityLevel.Low;
                            break;
                    }
                    b = new byte[4];
                    s.Read(b, 0, b.Length);
                    int byteLen = BitConverter.ToInt32(b, 0);
                    byte[] header = new byte[4];
                    s.Read(header, 0, header.Length);
                    byte[] addKeyByte = new byte[20];
                    // These must be the same 20 bytes the encoder used, so they are read from the
                    // header rather than generated.
                    s.Read(addKeyByte, 0, addKeyByte.Length);
                    ChainDecoder dD = new ChainDecoder(passwordKey, addKeyByte, sl);
                    b = dD.ReadFromStream(s, byteLen);
                    s.Close();
                    // A mismatch of the four check bytes, as from a wrong password, leaves the
                    // file unchanged and returns false or throws, depending on the flag.
                    if (b[0] == header[0] && b[1] == header[1] && b[2] == header[2] && b[3] == header[3])
                    {
                        s = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                        s.Write(b, 0, b.Length);
                        s.Close();
                    }
                    else
                    {
                        if (throwExceptions)
                        {
                            throw new IOException("Decodieren nicht erfolgreich, Passwort evtl. falsch");
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if (throwExceptions)
                    {
                        throw new IOException("Ungültige Datei");
                    }
                    else
                    {
                        return false;
                    }
                }
                fi = new FileInfo(filePath);
                fi.LastWriteTime = d;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (s != null) s.Close();
            }
        }

        /// <summary>
        /// For files of equal length, returns the number of byte positions that differ, so 0 means
        /// identical content. Files of different length return 1, the same value as one differing
        /// byte.
        /// </summary>
        public static long CompareFiles(string path1, string path2)
        {
            FileStream sw1 = null;
            FileStream sw2 = null;
            try
            {
                sw1 = new FileStream(path1, FileMode.Open, FileAccess.Read);
                sw2 = new FileStream(path2, FileMode.Open, FileAccess.Read);
                // Both files are read one byte per call in lockstep, position by position.
                if (sw1.Length == sw2.Length)
                {
                    long miss = 0;
                    for (int i = 0; i < sw1.Length; i++)
                    {
                        if (sw1.ReadByte() != sw2.ReadByte())
                        {
                            miss += 1;
                        }
                    }
                    return miss;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sw1 != null)
                {
                    sw1.Close();
                }
                if (sw2 != null)
                {
                    sw2.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the files directly inside the directory. GetFiles() without options lists only
        /// the top level, so subdirectories and their contents stay. The first failing delete
        /// throws and stops the loop.
        /// </summary>
        public static void DeleteAllFiles(string directoryPaht)
        {
            DirectoryInfo di = new DirectoryInfo(directoryPaht);
            FileInfo[] fia = di.GetFiles();
            foreach (FileInfo fi in fia)
            {
                fi.Delete();
            }

        }
    }
}
