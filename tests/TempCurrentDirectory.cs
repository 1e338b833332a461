using System;
using System.IO;
using Xunit;

// Tests that change the current directory must not run beside each other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ixroFen.Tests
{
    // Makes "run" in a new temporary folder the current directory, laid out as the calling tool's
    // folder, with stubs/ first on PATH for cmd.exe. Dispose puts both back and removes the
    // temporary folder, with the library's files such as "run\outfile.txt" beside "run".
    public sealed class TempCurrentDirectory : IDisposable
    {
        readonly string sOldDirectory = Environment.CurrentDirectory;
        readonly string sOldPath = Environment.GetEnvironmentVariable("PATH");
        readonly string sRootPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string sStubsPath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));

        public TempCurrentDirectory()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(sRootPath, "run")).FullName;
            Environment.SetEnvironmentVariable("PATH", sStubsPath + ":" + sOldPath);
            File.Copy(Path.Combine(sStubsPath, "afuwinx64.exe"), LibraryPath("afuwinx64.exe"));
            File.Copy(Path.Combine(sStubsPath, "EcUpgrade.bat"), "EcUpgrade.bat");
        }

        // The path that the library builds for sName.
        public string LibraryPath(string sName)
        {
            return Environment.CurrentDirectory + "\\" + sName;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = sOldDirectory;
            Environment.SetEnvironmentVariable("PATH", sOldPath);
            Directory.Delete(sRootPath, true);
        }
    }
}
