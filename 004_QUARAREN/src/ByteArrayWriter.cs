/*
 * Builds a byte sequence by appending encoded values to a growable list, in the layout
 * ByteArrayReader reads back in the same order. Fixed-size values are turned into bytes with
 * BitConverter and appended without a prefix through Write(byte[], int, int, bool). Byte arrays,
 * strings and the file, directory and address types built on them get a four-byte Int32 length
 * first. The Write methods log exceptions and return false instead of throwing. GetArray copies
 * the result out, while Stream and GetList expose the live list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUARAREN.IO;
using System.Net;

namespace QUARAREN
{
    public class ByteArrayWriter
    {
        #region Constructor

        /// <summary>
        /// Starts with an empty list; the logger receives every caught exception.
        /// </summary>
        public ByteArrayWriter(Logger logger)
        {
            this.logger = logger;
            Reset();
        }

        #endregion


        #region byteArray methods

        public byte[] GetArray()
        {
            // ToArray copies, so later writes or a Reset do not change an array already returned.
            return stream.ToArray() ;
        }

        public void Reset()
        {
            // Replaces the list instead of clearing it, so a list obtained earlier through Stream
            // or GetList keeps its old bytes.
            stream = new List<byte>();
        }

        #endregion

        #region Basic Write
        /// <summary>
        /// Appends one raw byte with no prefix, the same as Write(byte).
        /// </summary>
        public bool WriteByte(byte value)
        {
            try
            {
                stream.Add(value);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "WriteByte(,)", e, 0);
                return false;
            }
        }

        public bool Write(byte value)
        {
            try
            {
                stream.Add(value);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(byte)", e, 0);
                return false;
            }
        }
        
        public bool Write(bool value)
        {
            try
            {
                // Stored as a single byte, 1 or 0; ReadBoolean treats only 1 as true.
                if (value)
                    stream.Add(1);
                else
                    stream.Add(0);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(byte)", e, 0);
                return false;
            }
        }

        public bool Write(byte[] values)
        {
            try
            {
                // With asArray true the block is self-describing: {7, 8, 9} becomes the Int32 3 in
                // four bytes followed by 7, 8, 9, seven bytes in all.
                Write(values, 0, values.Length, true);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(byte[]", e, 0);
                return false;
            }
        }

        public bool Write(byte[] buffer, int offsetIndex, int length, bool asArray)
        {
            try
            {
                // Write Size first
                if (asArray) Write(length);

                // Copies length bytes starting at offsetIndex; the range must lie inside buffer,
                // and if it does not, bytes added before the exception stay in the list.
                for (int i = 0; i < length; i++)
                    stream.Add(buffer[offsetIndex + i]);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(byte[], int, int", e, 0);
                return false;
            }
        }

        public bool Write(String value)
        {
            // Encoding.Default depends on the runtime and machine, but the code page written ahead
            // of the bytes lets the reader pick the same encoding back.
            return Write(value, Encoding.Default);
        }

        public bool Write(String value, Encoding encoding)
        {
            try
            {
                // Layout is an Int32 code page, then the encoded bytes as a length-prefixed block;
                // "ab" in a one-byte-per-character encoding takes 4 + 4 + 2 = 10 bytes.
                Write(encoding.CodePage);
                return Write(encoding.GetBytes(value));
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(string", e, 0);
                return false;
            }
        }

        public bool Write(String[] values)
        {
            return Write(values, Encoding.Default);
        }

        public bool Write(String[] values, Encoding encoding)
        {
            try
            {
                // Count and code page are written once for the whole array, then each string as
                // its own length-prefixed block; success becomes false if any element's write
                // reports failure.
                Write(values.Length);
                Write(encoding.CodePage);
                bool success = true;
                foreach (String value in values)
                {
                    if (!Write(encoding.GetBytes(value))) success = false;
                }
                return success;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(string[])", e, 0);
                return false;
            }
        }

        public bool Write(sbyte value)
        {
            try
            {

                // Shifts the signed range onto a byte: -128 becomes 0, 0 becomes 128, 127 becomes
                // 255; ReadSByte subtracts 128 again.
                WriteByte((byte)(value + 128));
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int16)", e, 0);
                return false;
            }
        }

        public bool Write(char value)
        {
            try
            {
                // Two bytes, one UTF-16 code unit, in the machine's byte order and with no length
                // prefix.
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int16)", e, 0);
                return false;
            }
        }

        public bool Write(Int16 value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int16)", e, 0);
                return false;
            }
        }

        public bool Write(Int32 value)
        {
            try
            {
                // Four fixed bytes with no prefix, since the reader knows the size from the call;
                // this overload also writes every length, count and code page.
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int32)", e, 0);
                return false;
            }
        }

        public bool Write(Int64 value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int64))", e, 0);
                return false;
            }
        }

        public bool Write(UInt16 value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int16)", e, 0);
                return false;
            }
        }

        public bool Write(UInt32 value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int32)", e, 0);
                return false;
            }
        }

        public bool Write(UInt64 value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Int64)", e, 0);
                return false;
            }
        }

        public bool Write(Single value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Single)", e, 0);
                return false;
            }
        }

        public bool Write(Double value)
        {
            try
            {
                byte[] buffer = BitConverter.GetBytes(value);
                Write(buffer, 0, buffer.Length, false);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(Double)", e, 0);
                return false;
            }
        }
        #endregion

        #region additional Write

        public bool Write(FileElement file)
        {
            try
            {
                // The element's own byte form goes out as one length-prefixed block, which
                // ReadFileElement hands back to the FileElement constructor.
                Write(file.ToBytes());
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(FileElement)", e, 0);
                return false;
            }
        }

        public bool Write(DirectoryElement dir)
        {
            try
            {
                Write(dir.ToBytes());
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(DirectoryElement)", e, 0);
                return false;
            }
        }

        public bool Write(DateTime value)
        {
            try
            {
                // Only Ticks is stored, so the DateTimeKind does not survive the round trip.
                Write(value.Ticks);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(DateTime)", e, 0);
                return false;
            }
        }

        public bool Write(IPAddress value)
        {
            try
            {
                // GetAddressBytes gives four bytes for IPv4 or sixteen for IPv6, and the length
                // prefix lets the reader tell which.
                Write(value.GetAddressBytes());
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(DateTime)", e, 0);
                return false;
            }
        }

        public bool Write(IPEndPoint value)
        {
            try
            {
                // Address block first, then the port as Int32, the order ReadIPEndPoint consumes
                // them.
                Write(value.Address.GetAddressBytes());
                Write(value.Port);
                return true;
            }
            catch (Exception e)
            {
                logger.LogException(ToString(), "Write(DateTime)", e, 0);
                return false;
            }
        }
        #endregion

        #region Stream Properties

        public List<byte> Stream
        {
            get 
            { 
                // The live list, not a copy: adding or removing through it changes what GetArray
                // later returns.
                return stream; 
            }
        }

        public List<byte> GetList()
        {
            // The same live list as the Stream property.
            return stream;
        }
        #endregion

        #region Attributes

        private Logger logger;
        private List<byte> stream;

        #endregion
    }
}
