/*
 * Wraps stream and array reads and writes so every byte passes through the subclass's Encode,
 * which is applied the same way whether reading or writing; the single-byte overload also goes
 * through the array form.
 */
using System.IO;

namespace QUARAREN.Security
{
    public abstract class SecurityEncoder
    {
        public readonly SecurityLevel SecurityLevel;

        public SecurityEncoder(SecurityLevel securityLevel)
        {
            this.SecurityLevel = securityLevel;
        }

        public void WriteToStream(Stream stream, byte[] bytes)
        {
            stream.Write(Encode(bytes), 0, bytes.Length);
        }

        public void WriteToArray(byte[] array, int arrayOffsetIndex, byte[] bytes)
        {
            // Encoded bytes are copied into the array starting at arrayOffsetIndex, so offset 4
            // fills array[4], array[5] and onward.
            bytes = Encode(bytes);
            for (int i = 0; i < bytes.Length; i++)
                array[i+arrayOffsetIndex] = bytes[i];
        }

        public byte[] ReadFromStream(Stream stream, int length)
        {
            byte[] bytes = new byte[length];
            int read = 0;
            // Read may return fewer bytes than requested, so the loop keeps reading; at end of
            // stream it stops early, and the unfilled tail stays zero before encoding.
            while (read < length)
            {
                int n = stream.Read(bytes, read, length - read);
                if (n <= 0)
                    break;
                read += n;
            }
            return Encode(bytes);
        }

        public byte[] ReadFromArray(byte[] array, int arrayOffsetIndex, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
                bytes[i] = array[i + arrayOffsetIndex];
            return Encode(bytes);
        }

        public byte Encode(byte byteToEncode)
        {
            byte[] bytes = new byte[1];
            bytes[0] = byteToEncode;
            return Encode(bytes)[0];
        }

        /// <summary>
        /// Subclasses supply the transform, and every other member here depends on it.
        /// </summary>
        public abstract byte[] Encode(byte[] bytesToEncode);
    }
}
