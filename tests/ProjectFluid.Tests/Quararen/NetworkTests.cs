/*
 * Connects two NetworkStreamOperator instances over a loopback socket pair and checks file
 * transfer, directory synchronisation, arrays split across packets, refused array lengths and
 * encoded traffic. SocketPair connects a client socket to a listener on a free loopback port and
 * returns both ends. RunBothSides runs two sides on pool threads, because each side blocks on
 * reads the other side writes, and fails the test after 60 seconds instead of hanging. Tests that
 * need exact wire bytes first write them through a StreamOperator over a MemoryStream, then send
 * them by hand.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QUARAREN;
using QUARAREN.Net;
using QUARAREN.Security;
using Xunit;

namespace ProjectFluid.Tests.Quararen
{
    public class NetworkTests
    {
        /// <summary>
        /// Two connected sockets on the loopback interface.
        /// </summary>
        private static void SocketPair(out Socket a, out Socket b)
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            a = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            a.Connect((IPEndPoint)listener.LocalEndpoint);
            // Connect completes against the listener's backlog, so AcceptSocket returns the server
            // end at once. The listener is then stopped, as only one pair is needed.
            b = listener.AcceptSocket();
            listener.Stop();
        }

        private static void RunBothSides(Action side1, Action side2)
        {
            // WaitAll returns false on timeout, which fails the assertion. An exception on either
            // side surfaces from WaitAll as an AggregateException.
            Task t1 = Task.Run(side1), t2 = Task.Run(side2);
            Assert.True(Task.WaitAll(new[] { t1, t2 }, 60000), "network job timed out");
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SendsAFileOverSocketPair(bool encoded)
        {
            using (var dir = new TempDir())
            {
                byte[] data = new byte[5000];
                // A fixed seed makes the 5000 bytes the same on every run.
                new Random(1).NextBytes(data);
                File.WriteAllBytes(dir.Sub("big.bin"), data);
                // A set write time lets the test check that the time travels with the file.
                File.SetLastWriteTime(dir.Sub("big.bin"), new DateTime(2014, 5, 6, 7, 8, 9));
                Socket a, b;
                SocketPair(out a, out b);
                byte[] password = Encoding.UTF8.GetBytes("secret"), salt = new byte[20];
                // In the encoded case the sender needs the encoder and the receiver a decoder
                // built from the same password, salt and level. With null, both sides send plain
                // data.
                var sender = new NetworkStreamOperator(a, true, new Logger(), encoded ? new ChainEncoder(password, salt, SecurityLevel.High) : null);
                var receiver = new NetworkStreamOperator(b, true, new Logger(), encoded ? new ChainDecoder(password, salt, SecurityLevel.High) : null);
                bool sent = false, received = false;
                // RecieveFile is the receiver's method name as it stands. Both results are
                // captured so the test can assert on them after both tasks finish.
                RunBothSides(() => sent = sender.SendFile(dir.Sub("big.bin")),
                             () => received = receiver.RecieveFile(dir.Sub("copy.bin")));
                Assert.True(sent && received);
                Assert.Equal(data, File.ReadAllBytes(dir.Sub("copy.bin")));
                // The copy must match the source in both content and last write time.
                Assert.Equal(new DateTime(2014, 5, 6, 7, 8, 9), File.GetLastWriteTime(dir.Sub("copy.bin")));
                a.Close(); b.Close();
            }
        }

        [Fact]
        public void SynchronisesDirectoryAsMasterAndSlave()
        {
            using (var dir = new TempDir())
            {
                // The master has three levels of folders, and the slave has a file the master
                // lacks. After sync the slave must mirror the master, and old.txt must be gone.
                dir.File("master/one.txt", "1");
                dir.File("master/sub/two.txt", "2");
                dir.File("master/sub/deep/three.txt", "3");
                dir.File("slave/old.txt", "old");
                Sync(dir);
                Assert.Equal("1", File.ReadAllText(dir.Sub("slave/one.txt")));
                Assert.Equal("2", File.ReadAllText(dir.Sub("slave/sub/two.txt")));
                Assert.Equal("3", File.ReadAllText(dir.Sub("slave/sub/deep/three.txt")));
                Assert.False(File.Exists(dir.Sub("slave/old.txt")));
            }
        }

        [Fact]
        public void SynchronisesEachFolderIntoTheFolderOfTheSameName()
        {
            // A tmpfs lists folders newest first, so the slave, which makes the master's folders in the
            // order the master lists them, lists them in the other order.
            using (var dir = new TempDir(Directory.Exists("/dev/shm") ? "/dev/shm" : null))
            {
                // Each name gets its own nested folder holding a file that contains the name, so a
                // file that lands in the wrong folder shows in the read-back.
                foreach (string name in new[] { "alpha", "beta", "gamma", "delta" })
                    dir.File("master/" + name + "/deep/" + name + ".txt", name);
                // The slave's folder is created here, since no file is placed in it.
                Directory.CreateDirectory(dir.Sub("slave"));
                Sync(dir);
                foreach (string name in new[] { "alpha", "beta", "gamma", "delta" })
                    Assert.Equal(name, File.ReadAllText(dir.Sub("slave/" + name + "/deep/" + name + ".txt")));
            }
        }

        /// <summary>
        /// Synchronises dir's "slave" folder with its "master" folder over a loopback socket pair.
        /// </summary>
        private static void Sync(TempDir dir)
        {
            Socket a, b;
            SocketPair(out a, out b);
            var master = new NetworkStreamOperator(a, true, new Logger());
            var slave = new NetworkStreamOperator(b, true, new Logger());
            // The master is told to copy its own side and to select all files. The slave gets only
            // its target folder and takes the rest from what the master sends.
            RunBothSides(() => master.SynchroniseDirectoryAsMaster(dir.Sub("master"), true,
                                   NetworkStreamOperator.SynchroniseFileOptions.CopyThisSide, NetworkStreamOperator.FileSelectOptions.All),
                         () => slave.SynchroniseDirectoryAsSlave(dir.Sub("slave")));
            a.Close(); b.Close();
        }

        [Fact]
        public void SlaveRefusesFolderNameThatEscapesTarget()
        {
            using (var dir = new TempDir())
            {
                Directory.CreateDirectory(dir.Sub("slave"));
                Socket a, b;
                SocketPair(out a, out b);
                // A master with no files of its own offering one subfolder, named to leave the slave's folder.
                var master = new NetworkStreamOperator(a, true, new Logger());
                // The values are written in the order the slave reads them: a leading 1, the
                // option, a flag, zero files, one folder, then its name "..\x". They are written
                // before the slave starts; the few bytes fit in the socket's buffer.
                master.WriteByte(1); master.Write((int)NetworkStreamOperator.SynchroniseFileOptions.CopyThisSide);
                master.Write(true); master.Write(0); master.Write(1); master.Write("..\\x");
                var slave = new NetworkStreamOperator(b, true, new Logger());
                // The slave must throw IOException for a folder name that resolves outside its own
                // folder, and must not create x beside it.
                Assert.Throws<IOException>(() => slave.SynchroniseDirectoryAsSlave(dir.Sub("slave")));
                Assert.False(Directory.Exists(dir.Sub("x")));
                a.Close(); b.Close();
            }
        }

        [Fact]
        public void ReadsAnArrayThatArrivesInTwoParts()
        {
            Socket a, b;
            SocketPair(out a, out b);
            var ms = new MemoryStream();
            // The written array has a 4 byte length prefix, so the wire holds 12 bytes: the
            // length, then the eight values.
            new StreamOperator(ms, true, null).Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            byte[] wire = ms.ToArray();
            a.Send(wire, 0, 8, SocketFlags.None); // array length and the first half
            // Waiting until all 8 bytes are buffered on b ensures the first part has arrived
            // before the read starts.
            Assert.True(SpinWait.SpinUntil(() => b.Available == 8, 60000));
            var receiver = new NetworkStreamOperator(b, true, new Logger());
            Task<byte[]> read = Task.Run(() => receiver.ReadBytes());
            // Available falling to 0 shows the reader has taken the first part. The rest is sent
            // only while the reader waits, and the read must join it onto the first half.
            Assert.True(SpinWait.SpinUntil(() => b.Available == 0, 60000));
            a.Send(wire, 8, wire.Length - 8, SocketFlags.None);
            Assert.True(read.Wait(60000), "read timed out");
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, read.Result);
            a.Close(); b.Close();
        }

        [Fact]
        public void OperatorsOnASocketRefuseAnArrayLongerThanWhatArrives()
        {
            // the plain operator on a network stream, and the network operator with its own socket reads
            foreach (Func<Socket, StreamOperator> receiverOn in new Func<Socket, StreamOperator>[] {
                s => new StreamOperator(new NetworkStream(s), true, null), s => new NetworkStreamOperator(s, true, new Logger()) })
            {
                Socket a, b;
                SocketPair(out a, out b);
                var ms = new MemoryStream();
                new StreamOperator(ms, true, null).Write(200000000); // a 200 MB array length, then only three bytes
                a.Send(ms.ToArray()); a.Send(new byte[] { 1, 2, 3 });
                // Shutting down the send side makes the receiver see end of stream after the three
                // bytes. A read of the announced length must then end in EndOfStreamException
                // rather than wait.
                a.Shutdown(SocketShutdown.Send);
                StreamOperator receiver = receiverOn(b);
                Assert.Throws<EndOfStreamException>(() => receiver.ReadBytes());
                a.Close(); b.Close();
            }
        }

        [Fact]
        public void EncodedOperatorKeepsPlainTextOffTheWire()
        {
            Socket a, b;
            SocketPair(out a, out b);
            var encoder = new ChainEncoder(Encoding.UTF8.GetBytes("secret"), new byte[20], SecurityLevel.High);
            new NetworkStreamOperator(a, true, new Logger(), encoder).Write("PLAINTEXT-SECRET");
            byte[] wire = new byte[4 + 4 + 16]; // array length, code page, text
            // Receive can return fewer bytes than asked for, so the loop keeps reading until all
            // 24 have arrived.
            for (int n = 0; n < wire.Length; ) n += b.Receive(wire, n, wire.Length - n, SocketFlags.None);
            // The bytes taken from the wire, decoded as UTF-8, must not contain the plain text.
            Assert.True(Encoding.UTF8.GetString(wire).IndexOf("PLAINTEXT-SECRET") < 0);
            a.Close(); b.Close();
        }
    }
}
