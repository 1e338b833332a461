using System;
using System.IO;
using Xunit;

// Tests that change the current directory must not run beside each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixroFen.Tests
{
    // Makes "run" in a new temporary folder the current directory; Dispose puts the old one back
    // and removes the folder, with the library's files such as "run\outfile.txt" beside "run".
    public sealed class TempCurrentDirectory : IDisposable
    {
        readonly string sOldDirectory = Environment.CurrentDirectory;
        readonly string sRootPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TempCurrentDirectory()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(sRootPath, "run")).FullName;
        }

        // The path that the library builds for sName.
        public string LibraryPath(string sName)
        {
            return Environment.CurrentDirectory + "\\" + sName;
        }

        public static string StubPath(string sName)
        {
            return Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", sName);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = sOldDirectory;
            Directory.Delete(sRootPath, true);
        }
    }
}
