/*
 * Gives each test its own folder, named qtest_ plus a GUID, under the temp path or a given parent,
 * and removes the folder with all its contents on Dispose.
 */
using System;
using System.IO;

namespace ProjectFluid.Tests.Quararen
{
    /// <summary>
    /// A fresh folder under the temp path, deleted again on Dispose.
    /// </summary>
    sealed class TempDir : IDisposable
    {
        public readonly string Path;

        public TempDir(string under = null)
        {
            Path = System.IO.Path.Combine(under ?? System.IO.Path.GetTempPath(), "qtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Sub(string name) { return System.IO.Path.Combine(Path, name); }

        public string File(string name, string content)
        {
            string p = Sub(name);
            // Parent folders are created first, so a name such as "a/b.txt" also works.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(p));
            System.IO.File.WriteAllText(p, content);
            return p;
        }

        /// <summary>
        /// An IOException while deleting is swallowed, so cleanup never fails a test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
