/*
 * Round-trip tests for FileHelper: each test writes sample bytes to a file in its own TempDir and
 * runs a step that rewrites the file in place. It then checks that the reverse step restores the
 * exact bytes, or that short, damaged or wrongly keyed input is refused.
 */
using System;
using System.IO;
using System.Text;
using QUARAREN.IO;
using QUARAREN.Security;
using Xunit;

namespace ProjectFluid.Tests.Quararen
{
    public class FileHelperTests
    {
        /// <summary>
        /// The Random seed is fixed at 7, so every call gives the same bytes. The first half is
        /// then overwritten with the repeating pattern 0,1,2,3,4. For length 10, bytes 0 to 4
        /// become 0,1,2,3,4 and bytes 5 to 9 keep their random values.
        /// </summary>
        private static byte[] SampleData(int length)
        {
            byte[] data = new byte[length];
            new Random(7).NextBytes(data);
            for (int i = 0; i < length / 2; i++) data[i] = (byte)(i % 5);
            return data;
        }

        [Fact]
        public void CompressAndDecompressFile()
        {
            using (var dir = new TempDir())
            {
                string path = dir.Sub("data.bin");
                byte[] data = SampleData(100000);
                File.WriteAllBytes(path, data);
                FileHelper.CompressFile(path, true, true);
                // This shrink check leans on the patterned first half of SampleData.
                Assert.True(new FileInfo(path).Length < data.Length);
                FileHelper.DecompressFile(path, true);
                Assert.Equal(data, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void EncodeAndDecodeFileWithPassword()
        {
            using (var dir = new TempDir())
            {
                string path = dir.Sub("data.bin");
                byte[] data = SampleData(5000);
                File.WriteAllBytes(path, data);
                Assert.True(FileHelper.EncodeFile(path, SecurityLevel.Medium, Encoding.UTF8.GetBytes("pw")));
                // The changed bytes show that the encode step really rewrote the file, so the
                // later equality proves a real round trip.
                Assert.NotEqual(data, File.ReadAllBytes(path));
                Assert.True(FileHelper.DecodeFile(path, Encoding.UTF8.GetBytes("pw"), true));
                Assert.Equal(data, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void EncodeAndDecodeFileWithDirectEncoderAtEachLevel()
        {
            using (var dir = new TempDir())
            {
                foreach (SecurityLevel level in new[] { SecurityLevel.Low, SecurityLevel.Medium, SecurityLevel.High })
                {
                    // Each level writes its own file, such as Low.bin, so one level's output never
                    // feeds the next.
                    string path = dir.Sub(level + ".bin");
                    byte[] data = SampleData(1000);
                    File.WriteAllBytes(path, data);
                    Assert.True(FileHelper.EncodeFile(path, level));
                    Assert.NotEqual(data, File.ReadAllBytes(path));
                    Assert.True(FileHelper.DecodeFile(path, true));
                    Assert.Equal(data, File.ReadAllBytes(path));
                }
            }
        }

        [Fact]
        public void EncodingAFileShorterThanFourBytesKeepsIt()
        {
            using (var dir = new TempDir())
            {
                string path = dir.Sub("short.bin");
                File.WriteAllBytes(path, new byte[] { 7, 8 });
                // Both overloads must throw on a two-byte file, and the check after them proves
                // that neither left a partial result behind.
                Assert.Throws<IOException>(() => FileHelper.EncodeFile(path, SecurityLevel.Low));
                Assert.Throws<IOException>(() => FileHelper.EncodeFile(path, SecurityLevel.Low, Encoding.UTF8.GetBytes("pw")));
                Assert.Equal(new byte[] { 7, 8 }, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndFileKept()
        {
            using (var dir = new TempDir())
            {
                string path = dir.Sub("data.bin");
                File.WriteAllBytes(path, SampleData(300));
                FileHelper.EncodeFile(path, SecurityLevel.High, Encoding.UTF8.GetBytes("right"));
                byte[] encoded = File.ReadAllBytes(path);
                // With false as the last argument, a wrong key must give false rather than an
                // exception, and the encoded bytes must stay as they were.
                Assert.False(FileHelper.DecodeFile(path, Encoding.UTF8.GetBytes("wrong"), false));
                Assert.Equal(encoded, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void DamagedFilesAreRefused()
        {
            using (var dir = new TempDir())
            {
                string path = dir.Sub("data.bin");
                File.WriteAllBytes(path, SampleData(300));
                FileHelper.EncodeFile(path, SecurityLevel.Low);
                byte[] encoded = File.ReadAllBytes(path);
                // XOR with 0x55 flips the four bytes at offsets 17 to 20, so decoding meets
                // damaged content and must throw.
                for (int i = 17; i < 21; i++) encoded[i] ^= 0x55;
                File.WriteAllBytes(path, encoded);
                Assert.Throws<IOException>(() => FileHelper.DecodeFile(path, true));

                // Text that was never compressed must raise InvalidDataException, a different type
                // from the IOException above.
                File.WriteAllText(path, "not compressed");
                Assert.Throws<InvalidDataException>(() => FileHelper.DecompressFile(path, true));
            }
        }
    }
}
