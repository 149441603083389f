/*
 * Checks that DirectoryElement, FileElement and FileContainer turn a folder tree into bytes or a
 * file and bring it back, and that names or paths leading out of the target folder are refused.
 * MakeTree builds a small tree under src, and Selection puts a different part of it into each of
 * FileContainer's four lists. AssertRestored checks the result, where the skipped and empty
 * folders show how much of a folder each list keeps. Each test works inside a TempDir that a using
 * block disposes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QUARAREN;
using QUARAREN.IO;
using QUARAREN.Security;
using Xunit;

namespace ProjectFluid.Tests.Quararen
{
    /// <summary>
    /// Each FileContainer decodes a loaded container into its own working copy in the temp folder.
    /// </summary>
    public class ContainerTests
    {
        private static void MakeTree(TempDir dir)
        {
            dir.File("src/a.txt", "file a");
            dir.File("src/sub/b.txt", "file b");
            dir.File("src/sub/deeper/c.txt", "file c");
            dir.File("src/flat/d.txt", "file d");
            // The file one folder below flat shows whether a list keeps only a folder's direct
            // files.
            dir.File("src/flat/skipped/e.txt", "file e");
            // An empty folder holds no files, so only a list that stores folders themselves can
            // bring it back.
            Directory.CreateDirectory(dir.Sub("src/empty"));
        }

        private static FileContainer Selection(TempDir dir)
        {
            var fc = new FileContainer(false, new Logger(), true);
            // Restored paths are relative to RootDir: src/a.txt comes back as target/a.txt, as
            // AssertRestored expects.
            fc.RootDir = dir.Sub("src") + Path.DirectorySeparatorChar;
            fc.Files.Add(dir.Sub("src/a.txt"));
            // FoldersAndContent keeps the whole subtree, including deeper/c.txt.
            fc.FoldersAndContent.Add(dir.Sub("src/sub"));
            // FoldersAndFiles keeps only flat's direct files: d.txt comes back but skipped does
            // not.
            fc.FoldersAndFiles.Add(dir.Sub("src/flat"));
            // Folders keeps only the folder itself, so empty comes back empty.
            fc.Folders.Add(dir.Sub("src/empty"));
            return fc;
        }

        private static void AssertRestored(string target)
        {
            Assert.Equal("file a", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("file b", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            Assert.Equal("file c", File.ReadAllText(Path.Combine(target, "sub", "deeper", "c.txt")));
            Assert.Equal("file d", File.ReadAllText(Path.Combine(target, "flat", "d.txt")));
            Assert.False(Directory.Exists(Path.Combine(target, "flat", "skipped")));
            Assert.True(Directory.Exists(Path.Combine(target, "empty")));
        }

        [Fact]
        public void DirectoryElementCapturesAndRestoresFolderTree()
        {
            using (var dir = new TempDir())
            {
                MakeTree(dir);
                // A DirectoryElement captures the full tree, so unlike the FoldersAndFiles
                // selection it also restores skipped/e.txt.
                byte[] bytes = new DirectoryElement(dir.Sub("src"), null, true).ToBytes();
                var restored = new DirectoryElement(bytes, new Logger());
                restored.WriteToDirectory(dir.Sub("out"));
                Assert.Equal("file c", File.ReadAllText(dir.Sub("out/sub/deeper/c.txt")));
                Assert.Equal("file e", File.ReadAllText(dir.Sub("out/flat/skipped/e.txt")));
            }
        }

        [Theory]
        [InlineData("..")]
        [InlineData("..\\x")]
        public void DirectoryElementRefusesNameThatEscapesTarget(string name)
        {
            // The bytes are built by hand and nest one entry, named by the theory data, under a
            // root entry. That name then reaches WriteToDirectory exactly as given.
            var inner = new ByteArrayWriter(new Logger());
            inner.Write(name); inner.Write(false); inner.Write(0);
            var outer = new ByteArrayWriter(new Logger());
            outer.Write("root"); outer.Write(true); outer.Write(0); outer.Write(1); outer.Write(inner.GetArray());
            using (var dir = new TempDir())
            {
                var element = new DirectoryElement(outer.GetArray(), new Logger());
                // The InvalidDataException comes back wrapped in another exception, so the outer
                // type can be anything and the inner one is checked.
                Exception e = Assert.ThrowsAny<Exception>(() => element.WriteToDirectory(dir.Sub("out")));
                Assert.IsType<InvalidDataException>(e.InnerException);
            }
        }

        [Fact]
        public void FileElementRefusesNameThatEscapesTarget()
        {
            var w = new ByteArrayWriter(new Logger());
            // The bytes are a file name, a time stamp and one byte of content. Written from out,
            // the name would land at out/../x.txt, which is dir/x.txt.
            w.Write("..\\x.txt"); w.Write(DateTime.Now); w.Write(new byte[] { 1 });
            using (var dir = new TempDir())
            {
                var element = new FileElement(w.GetArray(), new Logger());
                Assert.Throws<InvalidDataException>(() => element.WriteToDirectory(dir.Sub("out")));
                // Nothing was written one folder above out, where that name would have pointed.
                Assert.False(File.Exists(dir.Sub("x.txt")));
            }
        }

        [Fact]
        public void MaskIsSavedLoadedAndRestoredFromDisk()
        {
            using (var dir = new TempDir())
            {
                MakeTree(dir);
                // The mask keeps the selection's paths, and the restore reads the files from disk,
                // so src must still exist here.
                Selection(dir).SaveMask(dir.Sub("sel.gfcd"));
                var fc = new FileContainer(false, new Logger(), true);
                fc.LoadFromMask(dir.Sub("sel.gfcd"));
                // The loaded mask holds the same full path that Selection added for a.txt.
                Assert.Equal(dir.Sub("src/a.txt"), Assert.Single(fc.Files));
                fc.RestoreContainer(dir.Sub("out"), null);
                AssertRestored(dir.Sub("out"));
            }
        }

        [Fact]
        public void ContainerIsSavedLoadedAndRestored()
        {
            using (var dir = new TempDir())
            {
                MakeTree(dir);
                Selection(dir).SaveContainer(dir.Sub("plain.gfc"), true);
                Selection(dir).SaveContainerWithDirectEncoding(dir.Sub("direct.gfc"), true, SecurityLevel.High);
                byte[] key = Encoding.UTF8.GetBytes("container password");
                Selection(dir).SaveContainerWithChainEncoding(dir.Sub("chain.gfc"), true, SecurityLevel.High, key);
                // Deleting src shows that each restore below comes from the container file alone.
                Directory.Delete(dir.Sub("src"), true);
                foreach (string name in new[] { "plain", "direct", "chain" })
                {
                    var fc = new FileContainer(false, new Logger(), true);
                    // Only the chain-encoded container was saved with the key; the other two are
                    // loaded with null.
                    fc.LoadContainer(dir.Sub(name + ".gfc"), name == "chain" ? key : null);
                    Assert.True(fc.LoadedFromContainer);
                    fc.RestoreContainer(dir.Sub(name), null);
                    AssertRestored(dir.Sub(name));
                }
            }
        }

        [Fact]
        public void ResetDeletesTheDecodedWorkingCopy()
        {
            using (var dir = new TempDir())
            {
                MakeTree(dir);
                byte[] key = Encoding.UTF8.GetBytes("container password");
                Selection(dir).SaveContainerWithChainEncoding(dir.Sub("chain.gfc"), true, SecurityLevel.High, key);
                string[] before = Directory.GetFiles(Path.GetTempPath(), "GFCTMP*");
                var fc = new FileContainer(false, new Logger(), true);
                fc.LoadContainer(dir.Sub("chain.gfc"), key);
                // Only files that were not there before this load count, so other GFCTMP files in
                // the temp folder do not affect the test.
                string[] added = Directory.GetFiles(Path.GetTempPath(), "GFCTMP*").Except(before).ToArray();
                Assert.NotEmpty(added);
                fc.Reset();
                // Reset must remove every working copy file that this load created.
                Assert.DoesNotContain(added, File.Exists);
            }
        }

        [Fact]
        public void RestoreRefusesPathThatEscapesTarget()
        {
            using (var dir = new TempDir())
            {
                MakeTree(dir);
                dir.File("outside.txt", "x");
                var fc = new FileContainer(false, new Logger(), true);
                fc.RootDir = dir.Sub("src") + Path.DirectorySeparatorChar;
                // The path climbs out of RootDir to dir/outside.txt, which would restore outside
                // the target folder.
                fc.Files.Add(fc.RootDir + ".." + Path.DirectorySeparatorChar + "outside.txt");
                Assert.Throws<IOException>(() => fc.RestoreContainer(dir.Sub("out"), null));
            }
        }
    }
}
