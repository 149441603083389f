/*
 * Writes values through the QUARAREN stream writers, reads them back in the same order, and checks
 * they survive unchanged. The tests cover files, byte arrays, chain-encoded streams, damaged
 * length prefixes and DataProvider's memory cache. Each reader must read values in the order and
 * kind in which they were written. A ChainEncoder and a ChainDecoder built from the same password,
 * salt and SecurityLevel have to undo each other. The DataProvider tests check that files held in
 * memory take precedence over their disk copies and are still served after those copies are
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using QUARAREN;
using QUARAREN.IO;
using QUARAREN.Security;
using Xunit;

namespace ProjectFluid.Tests.Quararen
{
    public class StreamTests
    {
        [Fact]
        public void FileStreamOperatorWritesAndReadsBackEveryValueKind()
        {
            using (var dir = new TempDir())
            {
                string path = dir.Sub("values.bin");
                var when = new DateTime(2015, 3, 4, 5, 6, 7);
                // The writer is closed by its using block before the load stream opens the same
                // path.
                using (StreamOperator w = FileStreamOperator.GetSaveStream(path, null))
                {
                    w.Write(true); w.Write((byte)200); w.Write(new byte[] { 1, 2, 3 });
                    // Non-ASCII text and an empty string test the length prefix and the text
                    // encoding.
                    w.Write("Grüße"); w.Write(""); w.Write(new[] { "a", "bc" }); w.Write(new List<string> { "x" });
                    // The values sit beyond smaller types: -70000 needs more than 16 bits,
                    // -5000000000 needs more than 32, and 18000000000000000000 is above
                    // Int64.MaxValue.
                    w.Write((sbyte)-5); w.Write('Z'); w.Write((short)-300); w.Write(-70000); w.Write(-5000000000L);
                    w.Write((ushort)60000); w.Write(4000000000u); w.Write(18000000000000000000ul);
                    w.Write(1.5f); w.Write(-2.25); w.Write(when); w.Write(TimeSpan.FromMinutes(3));
                    // A List<bool> is written here but read back with ReadBooleanArray, so the
                    // test expects a list and an array to share one format.
                    w.Write(IPAddress.Parse("10.1.2.3")); w.Write(new List<bool> { true, false }); w.Write(new[] { 4, 5 });
                    w.Write(new List<int> { 6 });
                }
                using (StreamOperator r = FileStreamOperator.GetLoadStream(path, null))
                {
                    // Every value is read back in exactly the order it was written. One read out
                    // of order would shift all the reads after it.
                    Assert.True(r.ReadBoolean()); Assert.Equal(200, r.ReadByte()); Assert.Equal(new byte[] { 1, 2, 3 }, r.ReadBytes());
                    Assert.Equal("Grüße", r.ReadString()); Assert.Equal("", r.ReadString());
                    Assert.Equal(new[] { "a", "bc" }, r.ReadStringArray()); Assert.Equal(new List<string> { "x" }, r.ReadStringList());
                    Assert.Equal(-5, r.ReadSByte()); Assert.Equal('Z', r.ReadChar()); Assert.Equal(-300, r.ReadInt16());
                    Assert.Equal(-70000, r.ReadInt32()); Assert.Equal(-5000000000L, r.ReadInt64());
                    Assert.Equal(60000, r.ReadUInt16()); Assert.Equal(4000000000u, r.ReadUInt32()); Assert.Equal(18000000000000000000ul, r.ReadUInt64());
                    Assert.Equal(1.5f, r.ReadSingle()); Assert.Equal(-2.25, r.ReadDouble()); Assert.Equal(when, r.ReadDateTime());
                    Assert.Equal(TimeSpan.FromMinutes(3), r.ReadTimeSpan()); Assert.Equal(IPAddress.Parse("10.1.2.3"), r.ReadIPAddress());
                    Assert.Equal(new[] { true, false }, r.ReadBooleanArray()); Assert.Equal(new[] { 4, 5 }, r.ReadInt32Array());
                    Assert.Equal(new List<int> { 6 }, r.ReadInt32List());
                }
            }
        }

        [Fact]
        public void ByteArrayWriterAndReaderRoundTrip()
        {
            // The writer collects its values into one array, which the reader walks in the same
            // order, including an IPEndPoint and a DateTime.
            var w = new ByteArrayWriter(new Logger());
            w.Write("name"); w.Write(true); w.Write(-12); w.Write(3.5); w.Write(new byte[] { 9, 8 });
            w.Write(new IPEndPoint(IPAddress.Loopback, 4711)); w.Write(new DateTime(2000, 1, 2));
            var r = new ByteArrayReader(w.GetArray(), new Logger());
            Assert.Equal("name", r.ReadString()); Assert.True(r.ReadBoolean()); Assert.Equal(-12, r.ReadInt32());
            Assert.Equal(3.5, r.ReadDouble()); Assert.Equal(new byte[] { 9, 8 }, r.ReadBytes());
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 4711), r.ReadIPEndPoint()); Assert.Equal(new DateTime(2000, 1, 2), r.ReadDateTime());
        }

        [Fact]
        public void StreamWithChainEncoderIsReadBackWithChainDecoder()
        {
            byte[] password = Encoding.UTF8.GetBytes("secret"), salt = new byte[20];
            new Random(3).NextBytes(salt);
            var ms = new MemoryStream();
            // The reader further down needs a decoder built from the same password, salt and level
            // as this encoder.
            var w = new StreamOperator(ms, true, null, false, new ChainEncoder(password, salt, SecurityLevel.High));
            w.Write("a level name"); w.Write(123456); w.Write(true);
            byte[] stored = ms.ToArray();
            // The stored bytes must not contain the name as UTF-8 text, which shows that the
            // writes went through the encoder.
            Assert.True(Encoding.UTF8.GetString(stored).IndexOf("a level name") < 0);

            var r = new StreamOperator(new MemoryStream(stored), true, null, false, new ChainDecoder(password, salt, SecurityLevel.High));
            Assert.Equal("a level name", r.ReadString());
            Assert.Equal(123456, r.ReadInt32());
            Assert.True(r.ReadBoolean());
        }

        [Fact]
        public void ChainEncoderRoundTripsShortBuffersUpToTheLastByte()
        {
            // buffers of 11 to 20 bytes swap each byte with a neighbour, the last one too
            byte[] password = Encoding.UTF8.GetBytes("secret"), salt = new byte[20];
            var random = new Random(5);
            foreach (SecurityLevel level in new[] { SecurityLevel.High, SecurityLevel.Medium })
            {
                var encoder = new ChainEncoder(password, salt, level);
                var decoder = new ChainDecoder(password, salt, level);
                for (int i = 0; i < 200; i++)
                {
                    // Lengths cycle from 11 to 20 over the 200 rounds, because i % 10 runs from 0
                    // to 9. For example, i = 7 gives an 18 byte buffer.
                    byte[] plain = new byte[11 + i % 10];
                    random.NextBytes(plain);
                    // The decoder's Encode method must return every byte of the encoded buffer to
                    // its original value, including the last one.
                    Assert.Equal(plain, decoder.Encode(encoder.Encode(plain)));
                }
            }
        }

        [Fact]
        public void RekeyedChainEncoderAndDecoderMatchFreshOnes()
        {
            byte[] password = Encoding.UTF8.GetBytes("secret"), salt = new byte[20];
            byte[] plain = Encoding.UTF8.GetBytes("a level name");
            var encoder = new ChainEncoder(password, salt, SecurityLevel.High);
            // After SetKeyCode with a KeyCode from the same password and salt, each side must
            // still work with a freshly made counterpart.
            encoder.SetKeyCode(new KeyCode(password, salt));
            Assert.Equal(plain, new ChainDecoder(password, salt, SecurityLevel.High).Encode(encoder.Encode(plain)));
            var decoder = new ChainDecoder(password, salt, SecurityLevel.High);
            decoder.SetKeyCode(new KeyCode(password, salt));
            Assert.Equal(plain, decoder.Encode(new ChainEncoder(password, salt, SecurityLevel.High).Encode(plain)));
        }

        [Fact]
        public void DamagedStreamWithTooLongArrayThrows()
        {
            var ms = new MemoryStream();
            new StreamOperator(ms, true, null).Write("some text");
            byte[] damaged = ms.ToArray();
            // Byte 1 lies inside the string's 4 byte array-length prefix. Setting it to 0x7F makes
            // the length far larger than the 13 or so bytes that follow, so ReadString must throw
            // EndOfStreamException.
            damaged[1] = 0x7F;
            var r = new StreamOperator(new MemoryStream(damaged), true, null);
            Assert.Throws<EndOfStreamException>(() => r.ReadString());
        }

        [Fact]
        public void DataProviderServesFilesFromMemoryBeforeDisk()
        {
            using (var dir = new TempDir())
            {
                dir.File("levels/a.dat", "disk");
                // Paths are given relative to the root folder with backslash separators, and the
                // same key is used for the memory copy and the disk copy.
                var provider = new DataProvider(dir.Path, true, new Logger());
                var ms = new MemoryStream();
                new StreamOperator(ms, true, null).Write("ram");
                // The memory copy holds a string written by StreamOperator, so it is read with
                // ReadString. The disk file holds raw text, so it is read with a StreamReader.
                provider.AddFileToRAM("levels\\a.dat", ms.ToArray());
                Assert.Equal("ram", provider.GetStream("levels\\a.dat").ReadString());

                // Once the memory copy is removed, the same path is served from the file on disk.
                provider.RemoveFileFromRAM("levels\\a.dat");
                Assert.Equal("disk", new StreamReader(provider.GetStream("levels\\a.dat").UnderlyingStream).ReadToEnd());

                provider.LoadFileToRAM("levels\\a.dat");
                // LoadFileToRAM copied the disk file into memory, so the file is still served
                // after it is deleted from disk.
                File.Delete(dir.Sub("levels/a.dat"));
                Assert.Equal("disk", new StreamReader(provider.GetStream("levels\\a.dat").UnderlyingStream).ReadToEnd());
            }
        }

        [Fact]
        public void DataProviderServesLoadedDirectoryFromMemory()
        {
            using (var dir = new TempDir())
            {
                dir.File("maps/m1.dat", "first map");
                var provider = new DataProvider(dir.Path, true, new Logger());
                provider.LoadDirectoryToRAM("maps");
                // The whole folder was loaded into memory, so its file is still served after the
                // disk copy is deleted.
                File.Delete(dir.Sub("maps/m1.dat"));
                Assert.Equal("first map", new StreamReader(provider.GetStream("maps\\m1.dat").UnderlyingStream).ReadToEnd());
            }
        }

        [Fact]
        public void DataProviderRemovesADirectoryButNotItsNamesake()
        {
            using (var dir = new TempDir())
            {
                dir.File("maps/m1.dat", "first map");
                dir.File("maps2/m2.dat", "second map");
                var provider = new DataProvider(dir.Path, true, new Logger());
                provider.LoadDirectoryToRAM("maps");
                provider.LoadDirectoryToRAM("maps2");
                File.Delete(dir.Sub("maps/m1.dat"));
                File.Delete(dir.Sub("maps2/m2.dat"));
                // "maps" is a prefix of "maps2", so the removal must match whole folder names.
                // m1.dat, now gone from both memory and disk, returns null, while m2.dat is still
                // served from memory.
                provider.RemoveDirectoryFromRAM("maps");
                Assert.Null(provider.GetStream("maps\\m1.dat"));
                Assert.Equal("second map", new StreamReader(provider.GetStream("maps2\\m2.dat").UnderlyingStream).ReadToEnd());
            }
        }
    }
}
