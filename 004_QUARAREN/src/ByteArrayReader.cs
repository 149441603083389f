/*
 * Decodes values from a byte array in sequence, moving one shared cursor, index, forward on every
 * byte consumed, so values must be read in the same order the matching ByteArrayWriter calls wrote
 * them. Every multi-byte read goes through Read and ReadByte, and numbers are rebuilt with
 * BitConverter. Byte blocks, strings and string arrays carry a four-byte length or count prefix
 * that ReadLength checks against the bytes left. Most methods log a caught exception and return a
 * default (0, false or null) instead of throwing. A read past the end yields zero bytes instead of
 * an exception.
 */
using System;
using System.Text;
using QUARAREN.IO;
using System.Net;

namespace QUARAREN
{
    public class ByteArrayReader
    {
        #region Constructor

        /// <summary>
        /// Keeps a reference to the caller's array and starts reading at index 0; the logger
        /// receives every caught exception.
        /// </summary>
        public ByteArrayReader(byte[] stream, Logger logger)
        {
            this.stream = stream;
            this.logger = logger;
        }

        #endregion

        #region Basic Read
        public byte ReadByte()
        {
            try
            {
                // Past the end this returns 0 without moving the cursor, so truncated input reads
                // as zeros, which callers cannot tell from a real zero byte.
                if (index < stream.Length)
                {
                    index++;
                    return stream[index - 1];
                }
                return 0;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadByte()", e, 0);
                return 0;
            }
        }

        public bool ReadBoolean()
        {
            try
            {
                if (index < stream.Length)
                {
                    index++;
                    // Only a stored 1 counts as true; 0, 2 or any other value reads as false, as
                    // does a read past the end.
                    return (stream[index - 1] == 1);
                }
                return false;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadBoolean()", e, 0);
                return false;
            }
        }

        public byte[] ReadBytes()
        {
            try
            {
                // ReadLength throws on a negative length or one larger than the remaining bytes,
                // which lands in the catch below and returns null; a length of 0 gives an empty
                // array.
                byte[] buffer = new byte[ReadLength()];
                Read(buffer, 0, buffer.Length);
                return buffer;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadBytes()", e, 0);
                return null;
            }
        }

        public int Read(byte[] buffer, int offsetIndex, int length)
        {
            try
            {
                for (int i = 0; i < length; i++)
                {
                    // Each byte goes through ReadByte, so bytes missing at the end become 0 and
                    // the full requested length is still returned.
                    buffer[offsetIndex + i] = ReadByte();
                }
                return length;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Read(,,,)", e, 0);
                return 0;
            }
        }

        public String ReadString()
        {
            try
            {
                // Layout is a four-byte code page followed by a length-prefixed byte block, as
                // ByteArrayWriter.Write(String, Encoding) produces; a code page
                // Encoding.GetEncoding does not accept ends in the catch and a null result.
                Encoding encoding = Encoding.GetEncoding(ReadInt32());
                byte[] bytes = ReadBytes();
                // If ReadBytes returned null, bytes.Length throws here and the catch turns that
                // into a null string.
                return encoding.GetString(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadString()", e, 0);
                return null;
            }
        }

        public String[] ReadStrings()
        {
            try
            {
                // The string count goes through the same bound as a byte length, so a count larger
                // than the remaining bytes is rejected; one code page then applies to every
                // string.
                String[] reads = new String[ReadLength()];
                Encoding encoding = Encoding.GetEncoding(ReadInt32());
                for (int i = 0; i < reads.Length; i++)
                {
                    byte[] buffer = new byte[ReadLength()];
                    // A zero-length entry becomes the empty string without calling Read.
                    if (buffer.Length > 0)
                    {
                        int readLength = Read(buffer, 0, buffer.Length);
                        reads[i] = encoding.GetString(buffer, 0, readLength);
                    }
                    else
                    {
                        reads[i] = "";
                    }
                }
                return reads;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadStrings()", e, 0);
                return null;
            }
        }

        public sbyte ReadSByte()
        {
            try
            {
                // Reverses the writer's +128 offset: stored 0 gives -128, 128 gives 0, 255 gives
                // 127; a read past the end yields -128.
                return (sbyte)(ReadByte() - 128);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt16()", e, 0);
                return 0;
            }
        }

        public char ReadChar()
        {
            try
            {
                byte[] bytes = new byte[2];
                Read(bytes, 0, bytes.Length);
                // The two bytes are one UTF-16 code unit, as BitConverter.GetBytes(char) writes
                // them.
                return BitConverter.ToChar(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt16()", e, 0);
                return '0';
            }
        }

        public Int16 ReadInt16()
        {
            try
            {
                byte[] bytes = new byte[2];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToInt16(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt16()", e, 0);
                return 0;
            }
        }

        public Int32 ReadInt32()
        {
            try
            {
                byte[] bytes = new byte[4];
                Read(bytes, 0, bytes.Length);
                // BitConverter uses the machine's byte order, the same order the writer's
                // BitConverter.GetBytes used.
                return BitConverter.ToInt32(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt32()", e, 0);
                return 0;
            }
        }

        public Int64 ReadInt64()
        {
            try
            {
                byte[] bytes = new byte[8];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToInt64(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt64()", e, 0);
                return 0;
            }
        }

        public UInt16 ReadUInt16()
        {
            try
            {
                byte[] bytes = new byte[2];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToUInt16(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt16()", e, 0);
                return 0;
            }
        }

        public UInt32 ReadUInt32()
        {
            try
            {
                byte[] bytes = new byte[4];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToUInt32(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt32()", e, 0);
                return 0;
            }
        }

        public UInt64 ReadUInt64()
        {
            try
            {
                byte[] bytes = new byte[8];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToUInt64(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadInt64()", e, 0);
                return 0;
            }
        }

        public float ReadSingle()
        {
            try
            {
                byte[] bytes = new byte[4];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToSingle(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadSingle()", e, 0);
                return 0;
            }
        }

        public double ReadDouble()
        {
            try
            {
                byte[] bytes = new byte[8];
                Read(bytes, 0, bytes.Length);
                return BitConverter.ToDouble(bytes, 0);
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "ReadDouble()", e, 0);
                return 0;
            }
        }

        public FileElement ReadFileElement()
        {
            // There is no try block here, so anything the constructor throws reaches the caller;
            // the element is rebuilt from one length-prefixed byte block.
            return new FileElement(ReadBytes(), logger);
        }

        public DirectoryElement ReadDirectoryElement()
        {
            return new DirectoryElement(ReadBytes(), logger);
        }

        public DateTime ReadDateTime()
        {
            // Rebuilt from the tick count alone, so the result's DateTimeKind is Unspecified
            // whatever was written.
            return new DateTime(ReadInt64());
        }

        public IPAddress ReadIPAddress()
        {
            return new IPAddress(ReadBytes());
        }

        public IPEndPoint ReadIPEndPoint()
        {
            // C# evaluates arguments left to right, so the address block is read before the
            // four-byte port, matching the writer's order.
            return new IPEndPoint(ReadIPAddress(), ReadInt32());
        }
        #endregion

        #region Helpers

        private int ReadLength()
        {
            int length = ReadInt32();
            // Bounding by stream.Length - index keeps a bad length from allocating a huge buffer:
            // with 10 bytes left, 11 throws while 10 passes.
            if (length < 0 || length > stream.Length - index)
                throw new System.IO.InvalidDataException("Length " + length + " exceeds remaining data (" + (stream.Length - index) + " bytes).");
            return length;
        }

        #endregion

        #region Properties

        public int CurrentIndex
        {
            // Position of the next unread byte, which also equals the number of bytes consumed so
            // far.
            get { return index; }
        }

        #endregion
        #region Attributes

        byte[] stream;
        int index = 0;
        Logger logger;

        #endregion
    }
}
