using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

using QUARAREN.Security;

namespace QUARAREN
{
	public class StreamOperator : IDisposable
	{
		/// <summary>
		/// Gets the underlying stream.
		/// </summary>
		public Stream UnderlyingStream
		{
			get
			{
				return stream;
			}
		}
		
		/// <summary>
		/// Gets or set the position of the underlying stream.
		/// </summary>
		public long StreamPosition
		{
			get
			{
				return stream.Position;
			}

			set
			{
				stream.Position = value;
			}
		}
		
		/// <summary>
		/// Flush the underlying stream.
		/// </summary>
		public void Flush()
		{
			stream.Flush();
		}

		/// <summary>
		/// If an exception occurs, the StreamOperator throws it if set to true.
		/// </summary>
		public bool ThrowException = false;

		/// <summary>
		/// Underlying stream.
		/// </summary>
		protected Stream stream;

		/// <summary>
		/// Underlying logger.
		/// </summary>
		protected Logger logger;

		/// <summary>
		/// Encoder for encoding and decoding data.
		/// </summary>
		protected SecurityEncoder encoder;

		private readonly bool endianSensetiveStream;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="stream">Underlying stream to use.</param>
		/// <param name="throwException">Set do throw exception if one occurs.</param>
		/// <param name="logger">Underlying logger.</param>
		/// <param name="endianSensetiveStream">Is the stream endiansensetive.</param>
		public StreamOperator(Stream stream, bool throwException, Logger logger, bool endianSensetiveStream = false, SecurityEncoder encoder = null)
		{
			this.stream = stream;
			this.endianSensetiveStream = endianSensetiveStream;
			this.ThrowException = throwException;
			if (logger != null)
			{
				this.logger = logger;
			}
			else
			{
				this.logger = new Logger(5, false, false);
			}
			this.encoder = encoder;
		}

		/// <summary>
		/// Set a secure encoder.
		/// </summary>
		/// <param name="encoder">Secure encoder.</param>
		public void SetEncoder(SecurityEncoder encoder)
		{
			this.encoder = encoder;
		}

		/// <summary>
		/// Close the underlying stream.
		/// </summary>
		public void Close()
		{
			stream.Close();
		}

		/// <summary>
		/// Dispose the underlying stream.
		/// </summary>
		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// Read a set of bytes from the underlying stream.
		/// </summary>
		/// <param name="length">Amount of bytes to read.</param>
		/// <param name="endianSensetive">Whether the content is endian sensetive.</param>
		/// <returns>Read bytes.</returns>
		protected virtual byte[] ReadFromStream(int length, bool endianSensetive)
		{
			if (encoder != null) return encoder.ReadFromStream(stream, length);
			byte[] result = new byte[length];

			int offset = 0;
			while (offset < length)
			{
				int read = stream.Read(result, offset, length - offset);
				if (read <= 0)
				{
					break;
				}
				offset += read;
			}
			return result;
		}

		/// <summary>
		/// Read a set of bytes from the underlying stream.
		/// The first byte array is the length of the byte array.
		/// </summary>
		/// <returns>Read bytes.</returns>
		protected virtual byte[] ReadByteArrayFromStream()
		{
			int length = ReadInt32();

			if (stream.CanSeek && length > stream.Length - stream.Position)
			{
				throw new EndOfStreamException("The array length exceeds the remaining length of the stream.");
			}
			if (!stream.CanSeek)
			{
				// The remaining length is unknown, so the array only grows as bytes actually arrive.
				MemoryStream received = new MemoryStream();
				byte[] part = new byte[65536];
				int read;
				while (received.Length < length && (read = stream.Read(part, 0, (int)Math.Min(part.Length, length - received.Length))) > 0)
				{
					received.Write(part, 0, read);
				}
				if (received.Length != length)
				{
					throw new EndOfStreamException("The stream ended before the whole array was read.");
				}
				return encoder != null ? encoder.Encode(received.ToArray()) : received.ToArray();
			}

			return ReadFromStream(length, false);
		}

		/// <summary>
		/// Read a byte from the underlying stream.
		/// </summary>
		/// <returns>Read byte.</returns>
		protected virtual byte ReadByteFromStream()
		{
			if (encoder != null) return encoder.Encode((byte)stream.ReadByte());
			return (byte)stream.ReadByte();
		}

		/// <summary>
		/// Read a boolean from the underlying stream.
		/// </summary>
		/// <returns>Read boolean.</returns>
		public bool ReadBoolean()
		{
			try
			{
				return ReadByteFromStream() == 1;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadBoolean()", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Read a list of boolean from the underlying stream.
		/// </summary>
		/// <returns>Read List of boolean.</returns>
		public List<bool> ReadBooleanList()
		{
			try
			{
				byte[] bytes = ReadBytes();
				List<bool> result = new List<bool>();
				int length = ReadInt32(bytes);
				int currentIndex = 4;
				for (int i = 0; i < length; i++)
				{
					result.Add(BitConverter.ToBoolean(bytes, currentIndex));
					currentIndex++;
				}

				return result;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadBooleanList()", e);
				if (ThrowException)
				{
					throw e;
				}
				return null;
			}
		}

		/// <summary>
		/// Read a Array of boolean from the underlying stream.
		/// </summary>
		/// <returns>Read Array of boolean.</returns>
		public bool[] ReadBooleanArray()
		{
			return ReadBooleanList().ToArray();
		}

		/// <summary>
		/// Read a byte from the underlying stream.
		/// </summary>
		/// <returns>Read byte.</returns>
		public byte ReadByte()
		{
			try
			{
				return ReadByteFromStream();
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadByte()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a set of bytes from the underlying stream.
		/// </summary>
		/// <returns>Read bytes.</returns>
		public byte[] ReadBytes()
		{
			try
			{
				return ReadByteArrayFromStream();
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadBytes()", e);
				if (ThrowException)
				{
					throw e;
				}
				return null;
			}
		}

		/// <summary>
		/// Read a set of bytes from the underlying stream.
		/// </summary>
		/// <param name="buffer">Buffer array to read into.</param>
		/// <param name="startIndex">Start index.</param>
		public void ReadBytes(byte[] buffer, int startIndex)
		{
			byte[] bytes = ReadBytes();

			for (int i = 0; i < bytes.Length; i++)
			{
				buffer[i + startIndex] = bytes[i];
			}
		}

		/// <summary>
		/// Read a string from the underlying stream.
		/// </summary>
		/// <returns>Read string.</returns>
		public string ReadString()
		{
			try
			{
				byte[] bytes = ReadBytes();
                if (bytes.Length > 0)
                {
                    Encoding encoding = Encoding.GetEncoding(ReadInt32(bytes));
                    return encoding.GetString(bytes, 4, bytes.Length - 4);
                }
                else
                    return "";
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadString()", e);
				if (ThrowException)
				{
					throw e;
				}
				return null;
			}
		}

		/// <summary>
		/// Read a list of string from the underlying stream.
		/// </summary>
		/// <returns>Read List of string.</returns>
		public List<string> ReadStringList()
		{
			try
			{
				byte[] bytes = ReadBytes();
				List<string> result = new List<string>();
				Encoding encoding = Encoding.GetEncoding(ReadInt32(bytes));
				int length = ReadInt32(bytes, 4);
				int currentIndex = 8;
				for (int i = 0; i < length; i++)
				{
					int stringLength = ReadInt32(bytes, currentIndex);
					currentIndex += 4;
					result.Add(encoding.GetString(bytes, currentIndex, stringLength));
					currentIndex += stringLength;
				}

				return result;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadStringList()", e);
				if (ThrowException)
				{
					throw e;
				}
				return null;
			}
		}

		/// <summary>
		/// Read a Array of string from the underlying stream.
		/// </summary>
		/// <returns>Read Array of string.</returns>
		public string[] ReadStringArray()
		{
			return ReadStringList().ToArray();
		}

		/// <summary>
		/// Read a sbyte from the underlying stream.
		/// </summary>
		/// <returns>Read sbyte.</returns>
		public sbyte ReadSByte()
		{
			try
			{
				return (sbyte)(ReadByteFromStream() - 128);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadSByte()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a char from the underlying stream.
		/// </summary>
		/// <returns>Read char.</returns>
		public char ReadChar()
		{
			try
			{
				return BitConverter.ToChar(ReadFromStream(2, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadChar()", e);
				if (ThrowException)
				{
					throw e;
				}
				return '0';
			}
		}

		/// <summary>
		/// Read a Int16 from the underlying stream.
		/// </summary>
		/// <returns>Read Int16.</returns>
		public Int16 ReadInt16()
		{
			try
			{
				return BitConverter.ToInt16(ReadFromStream(2, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadInt16()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a Int32 from the underlying stream.
		/// </summary>
		/// <returns>Read Int32.</returns>
		public Int32 ReadInt32()
		{
			try
			{
				return BitConverter.ToInt32(ReadFromStream(4, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadInt32()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a Int32 from the underlying stream.
		/// </summary>
		/// <returns>Read Int32.</returns>
		public Int32 ReadInt32(byte[] buffer, int startIndex = 0)
		{
			try
			{
				byte[] bytes = new byte[4];

				for(int i = 0; i < 4; i++)
				{
					bytes[i] = buffer[i + startIndex];
				}

				return BitConverter.ToInt32(bytes, 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadInt32(2)", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a list of Int32 from the underlying stream.
		/// </summary>
		/// <returns>Read list of Int32.</returns>
		public List<Int32> ReadInt32List()
		{
			try
			{
				byte[] bytes = ReadBytes();
				List<Int32> result = new List<Int32>();
				int length = ReadInt32(bytes);
				int currentIndex = 4;
				for (int i = 0; i < length; i++)
				{
					result.Add(ReadInt32(bytes, currentIndex));
					currentIndex += 4;
				}

				return result;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadInt32List()", e);
				if (ThrowException)
				{
					throw e;
				}
				return null;
			}
		}

		/// <summary>
		/// Read a Array of Int32 from the underlying stream.
		/// </summary>
		/// <returns>Read array of Int32.</returns>
		public Int32[] ReadInt32Array()
		{
			return ReadInt32List().ToArray();
		}

		/// <summary>
		/// Read a Int64 from the underlying stream.
		/// </summary>
		/// <returns>Read Int64.</returns>
		public Int64 ReadInt64()
		{
			try
			{
				return BitConverter.ToInt64(ReadFromStream(8, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadInt64()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a UInt16 from the underlying stream.
		/// </summary>
		/// <returns>Read UInt16.</returns>
		public UInt16 ReadUInt16()
		{
			try
			{
				return BitConverter.ToUInt16(ReadFromStream(2, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadUInt16()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a UInt32 from the underlying stream.
		/// </summary>
		/// <returns>Read UInt32.</returns>
		public UInt32 ReadUInt32()
		{
			try
			{
				return BitConverter.ToUInt32(ReadFromStream(4, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadUInt32()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a UInt64 from the underlying stream.
		/// </summary>
		/// <returns>Read UInt64.</returns>
		public UInt64 ReadUInt64()
		{
			try
			{
				return BitConverter.ToUInt64(ReadFromStream(8, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadUInt64()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a Single from the underlying stream.
		/// </summary>
		/// <returns>Read Single.</returns>
		public Single ReadSingle()
		{
			try
			{
				return BitConverter.ToSingle(ReadFromStream(4, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadSingle()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a Double from the underlying stream.
		/// </summary>
		/// <returns>Read Double.</returns>
		public Double ReadDouble()
		{
			try
			{
				return BitConverter.ToDouble(ReadFromStream(8, true), 0);
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "ReadDouble()", e);
				if (ThrowException)
				{
					throw e;
				}
				return 0;
			}
		}

		/// <summary>
		/// Read a DateTime from the underlying stream.
		/// </summary>
		/// <returns>Read DateTime.</returns>
		public DateTime ReadDateTime()
		{
			return new DateTime(ReadInt64());
		}

		/// <summary>
		/// Read a TimeSpan from the underlying stream.
		/// </summary>
		/// <returns>Read TimeSpan.</returns>
		public TimeSpan ReadTimeSpan()
		{
			return new TimeSpan(ReadInt64());
		}

		/// <summary>
		/// Read a IPAddress from the underlying stream.
		/// </summary>
		/// <returns>Read IPAddress.</returns>
		public IPAddress ReadIPAddress()
		{
			return new IPAddress(ReadBytes());
		}

		/// <summary>
		/// Write a set of byte to the underlying stream.
		/// </summary>
		/// <param name="buffer">Buffer to write.</param>
		/// <param name="endianSensetive">Whether the content is endian sensetive.</param>
		protected virtual void WriteToStream(byte[] buffer, bool endianSensetive)
		{
			if (encoder != null) encoder.WriteToStream(stream, buffer);
			else stream.Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// Write a set of byte as a array to the underlying stream.
		/// The set of byte will be preceded by the length of the set of byte that will be written.
		/// </summary>
		/// <param name="buffer">Buffer to write.</param>
		protected virtual void WriteAsArrayToStream(byte[] buffer)
		{
			Write(buffer.Length);
			WriteToStream(buffer, false);
		}

		/// <summary>
		/// Write a byte to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		protected virtual void WriteToStream(byte value)
		{
			if (encoder != null) stream.WriteByte(encoder.Encode(value));
			else stream.WriteByte(value);
		}

		private void AddBytesToList(byte[] bytes, ref List<byte> list, bool endianSensetive)
		{
			foreach (byte b in bytes)
			{
				list.Add(b);
			}
		}

		/// <summary>
		/// Write a byte to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(byte value)
		{
			try
			{
				WriteToStream(value);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(byte)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a byte to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool WriteByte(byte value)
		{
			try
			{
				WriteToStream(value);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(byte)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a boolean to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(bool value)
		{
			try
			{
				if (value)
				{
					WriteToStream(1);
				}
				else
				{
					WriteToStream(0);
				}
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(bool)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a list of boolean to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(List<bool> values)
		{
			return Write(values.ToArray());
		}

		/// <summary>
		/// Write a array of boolean to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(bool[] values)
		{
			try
			{
				List<byte> bytes = new List<byte>();
				AddBytesToList(BitConverter.GetBytes(values.Length), ref bytes, true);
				for (int i = 0; i < values.Length; i++)
				{
					AddBytesToList(BitConverter.GetBytes(values[i]), ref bytes, false);
				}
				return Write(bytes.ToArray());
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Boolean[])", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a set of byte to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(byte[] values)
		{
			try
			{
				WriteAsArrayToStream(values);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(byte[])", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a set of byte to the underlying stream.
		/// </summary>
		/// <param name="buffer">Buffer to write.</param>
		/// <param name="offsetIndex">Index of the buffer to start.</param>
		/// <param name="length">Amount of bytes to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(byte[] buffer, int offsetIndex, int length)
		{
			byte[] writeBuffer = new byte[length];
			Array.Copy(buffer, offsetIndex, writeBuffer, 0, length);
			return Write(writeBuffer);
		}

		/// <summary>
		/// Write a string to the underlying stream.
		/// Comes with Encoding info UTF8.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(string value)
		{
			return Write(value, Encoding.UTF8);
		}

		/// <summary>
		/// Write a list of string to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(List<string> values)
		{
			return Write(values.ToArray());
		}

		/// <summary>
		/// Write a array of string to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(string[] values)
		{
			try
			{
				List<byte> bytes = new List<byte>();
				Encoding encoding = Encoding.UTF8;
				AddBytesToList(BitConverter.GetBytes(encoding.CodePage), ref bytes, true);
				AddBytesToList(BitConverter.GetBytes(values.Length), ref bytes, true);
				for (int i = 0; i < values.Length; i++)
				{
					byte[] tempResult = encoding.GetBytes(values[i]);
					AddBytesToList(BitConverter.GetBytes(tempResult.Length), ref bytes, true);
					AddBytesToList(tempResult, ref bytes, true);
				}
				return Write(bytes.ToArray());
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(string[])", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a string to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <param name="encoding">Encoding to use.</param>
		/// <returns>Was successful.</returns>
		public bool Write(string value, Encoding encoding)
		{
			try
			{
				if (value.Length > 0)
				{
					byte[] valueBytes = encoding.GetBytes(value);
					byte[] buffer = new byte[valueBytes.Length + 4];
					BitConverter.GetBytes(encoding.CodePage).CopyTo(buffer, 0);
					valueBytes.CopyTo(buffer, 4);
					Write(buffer);
				}
				else
				{
					byte[] buffer = new byte[0];
					Write(buffer);
				}
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(string)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a sbyte to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(sbyte value)
		{
			try
			{
				WriteToStream((byte)(value + 128));
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(SByte)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a char to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(char value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Char)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a Int16 to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(Int16 value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Int16)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a list of Int32 to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(List<Int32> values)
		{
			return Write(values.ToArray());
		}

		/// <summary>
		/// Write a array of Int32 to the underlying stream.
		/// </summary>
		/// <param name="values">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(Int32[] values)
		{
			try
			{
				List<byte> bytes = new List<byte>();
				AddBytesToList(BitConverter.GetBytes(values.Length), ref bytes, true);
				for (int i = 0; i < values.Length; i++)
				{
					AddBytesToList(BitConverter.GetBytes(values[i]), ref bytes, true);
				}
				return Write(bytes.ToArray());
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Int32[])", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a Int32 to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(Int32 value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Int32)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a Int64 to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(Int64 value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Int64)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a UInt16 to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(UInt16 value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(IßUInt16)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a UInt32 to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(UInt32 value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(UInt32)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a UInt64 to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(UInt64 value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(UInt64)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a Single to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(Single value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Single)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a Double to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(Double value)
		{
			try
			{
				WriteToStream(BitConverter.GetBytes(value), true);
				return true;
			}
			catch (Exception e)
			{
				logger.LogException(ToString(), "Write(Double)", e);
				if (ThrowException)
				{
					throw e;
				}
				return false;
			}
		}

		/// <summary>
		/// Write a IGSerilizable to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(IGSerializable value)
		{
			return Write(value.ToBytes());
		}

		/// <summary>
		/// Write a DateTime to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(DateTime value)
		{
			return Write(value.Ticks);
		}

		/// <summary>
		/// Write a TimeSpan to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(TimeSpan value)
		{
			return Write(value.Ticks);
		}

		/// <summary>
		/// Write a IPAddress to the underlying stream.
		/// </summary>
		/// <param name="value">Value to write.</param>
		/// <returns>Was successful.</returns>
		public bool Write(IPAddress value)
		{
			return Write(value.GetAddressBytes());
		}
	}
}
