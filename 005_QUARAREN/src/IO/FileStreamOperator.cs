/*
 * Opens files for StreamOperator. The base class then owns the FileStream, reads and writes
 * through the optional SecurityEncoder, and receives true for its endian-sensitive flag. The
 * header is the mask name as a length-prefixed string followed by an Int32 element count, and it
 * must be read back in that same order.
 */
using System;
using System.IO;

using QUARAREN.Security;

namespace QUARAREN.IO
{
	public class FileStreamOperator : StreamOperator
	{
		/// <summary>
		/// FileMode.Open needs an existing file, so the FileStream constructor throws for a missing
		/// path before any operator is made.
		/// </summary>
		public static FileStreamOperator GetLoadStream(string filePath, Logger logger, bool throwException = true, SecurityEncoder encoder = null)
		{
			return new FileStreamOperator(new FileStream(filePath, FileMode.Open, FileAccess.Read), throwException, logger, encoder);
		}

		/// <summary>
		/// FileMode.Create truncates an existing file, so its old content is lost.
		/// </summary>
		public static FileStreamOperator GetSaveStream(string filePath, Logger logger, bool throwException = true, SecurityEncoder encoder = null)
		{
			return new FileStreamOperator(new FileStream(filePath, FileMode.Create, FileAccess.Write), throwException, logger, encoder);
		}

		public FileStreamOperator(FileStream stream, bool throwException, Logger logger, SecurityEncoder encoder = null) : base(stream, throwException, logger, true, encoder)
		{
		}

		public FileStreamOperator(string fileStreamDir, bool throwException, Logger logger, SecurityEncoder encoder = null, FileMode fileMode = FileMode.OpenOrCreate, FileAccess fileAccess = FileAccess.ReadWrite) : base(new FileStream(fileStreamDir, fileMode, fileAccess), throwException, logger, true, encoder)
		{
		}

		public bool WriteQUARARENHeader(string maskName, int elementCount)
		{
			try
			{
				if (stream.CanWrite)
				{
					// With &&, the element count is written only if the name was written first.
					return Write(maskName) && Write(elementCount);
				}
				else
					return false;
			}
			catch(Exception e)
			{
				logger.LogException(ToString(), "Write(byte[])", e);
				return false;
			}
		}

		public string ReadQUARARENHeader()
		{
			int elementCount;
			
			return ReadQUARARENHeader(out elementCount);
		}

		/// <summary>
		/// An exception from these reads is logged here and yields an empty name and a count of 0.
		/// With ThrowException off, the inner reads catch their own failures, so the name can come
		/// back null instead.
		/// </summary>
		public string ReadQUARARENHeader(out int elementCount)
		{
			try
			{
				if(stream.CanRead)
				{
					string maskName = ReadString();
					elementCount = ReadInt32();
					return maskName;	
				}
				else
				{
					elementCount = 0;
					return "";
				}
			}
			catch(Exception e)
			{
				logger.LogException(ToString(), "ReadQUARARENHeader(,)", e);
				elementCount = 0;
				return "";
			}
		}
	}
}
