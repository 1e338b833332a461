using System.IO;
using Xunit;

namespace ixroFen.Tests
{
    public class BiosUpdateTests
    {
        [Fact]
        public void ProgressReportsTheLastLineOfOutfile()
        {
            using (TempCurrentDirectory oDirectory = new TempCurrentDirectory())
            {
                CUpgradeLibrary oLibrary = new CUpgradeLibrary();
                string sOutfilePath = oDirectory.LibraryPath("outfile.txt");

                Assert.Equal(" outfile.txt does not exist.", oLibrary.gibbonBiosUpdateProgress());

                File.WriteAllLines(sOutfilePath, new[] { "Reading", "37%%" });
                Assert.Equal("37%", oLibrary.gibbonBiosUpdateProgress());

                File.WriteAllLines(sOutfilePath, new[] { "37%%", "Verifying" });
                Assert.Equal("Verifying", oLibrary.gibbonBiosUpdateProgress());

                File.WriteAllLines(sOutfilePath, new[] { "100%%", " " });
                Assert.Equal(" Upgrade complete!", oLibrary.gibbonBiosUpdateProgress());
                Assert.False(File.Exists(sOutfilePath));
                Assert.False(File.Exists(oDirectory.LibraryPath("copy.txt")));
            }
        }
    }
}
