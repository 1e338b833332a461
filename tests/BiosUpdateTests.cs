/*
 * Tests the BIOS side of CUpgradeLibrary against the stub afuwinx64.exe in a temporary tool
 * folder. Each update runs through UpdateToCompletion, and the first line of outfile.txt shows
 * which image and options were passed. The tests also check which image names are rejected, how
 * Argument.ini supplies or receives the options, and how progress is read from outfile.txt.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ixroFen.Tests
{
    public class BiosUpdateTests
    {
        // Updates from an image bios.V01 and polls the progress until it is complete; returns
        // the utility's first line.
        static string UpdateToCompletion(TempCurrentDirectory oDirectory)
        {
            CUpgradeLibrary oLibrary = new CUpgradeLibrary();
            string sOutfilePath = oDirectory.LibraryPath("outfile.txt");
            string sFirstLine = null;
            string sProgress = "";

            File.WriteAllBytes("bios.V01", new byte[1000]);
            Assert.Equal(1, oLibrary.gibbonBiosUpdate("bios.V01"));

            // Polls every 100 ms for at most 100 rounds, about ten seconds, and stops as soon as
            // the completion text is seen.
            for (int i = 0; (i < 100) && (sProgress != " Upgrade complete!"); i++)
            {
                Thread.Sleep(100);

                // The first line is caught while the file still exists, since the completing
                // progress call deletes outfile.txt, as ProgressReportsTheLastLineOfOutfile
                // asserts.
                if ((sFirstLine == null) && File.Exists(sOutfilePath))
                    sFirstLine = File.ReadLines(sOutfilePath).FirstOrDefault();

                sProgress = oLibrary.gibbonBiosUpdateProgress();
            }

            Assert.Equal(" Upgrade complete!", sProgress);
            return sFirstLine;
        }

        [Fact]
        public void BiosUpdateRunsTheUtilityWithTheDefaultArguments()
        {
            using (TempCurrentDirectory oDirectory = new TempCurrentDirectory())
            {
                Assert.Equal("Image bios.V01 options /p /b /n /l", UpdateToCompletion(oDirectory));
                Assert.Equal(new[] { "[BiosUpdate]", "Argument=/p /b /n /l" }, File.ReadAllLines(oDirectory.LibraryPath("Argument.ini")));

                // A utility that writes more to its console than a pipe holds must not stall.
                string sUtilityPath = oDirectory.LibraryPath("afuwinx64.exe");
                // Prepends a shell line so the stub first writes 100000 zero bytes to its output
                // and then runs as before.
                File.WriteAllText(sUtilityPath, "#!/bin/sh\nhead -c 100000 /dev/zero\n" + File.ReadAllText(sUtilityPath));
                Assert.Equal("Image bios.V01 options /p /b /n /l", UpdateToCompletion(oDirectory));
            }
        }

        [Fact]
        public void BiosUpdateChecksTheImageAndTheStoredArguments()
        {
            using (TempCurrentDirectory oDirectory = new TempCurrentDirectory())
            {
                string sArgumentPath = oDirectory.LibraryPath("Argument.ini");

                // Both bios.bin and bios. are rejected with 0, and neither call creates
                // Argument.ini.
                Assert.Equal(0, new CUpgradeLibrary().gibbonBiosUpdate("bios.bin"));
                Assert.Equal(0, new CUpgradeLibrary().gibbonBiosUpdate("bios."));
                Assert.False(File.Exists(sArgumentPath));

                // An empty stored Argument counts as missing: the defaults are used and written
                // back.
                File.WriteAllLines(sArgumentPath, new[] { "[BiosUpdate]", "Argument=" });
                Assert.Equal("Image bios.V01 options /p /b /n /l", UpdateToCompletion(oDirectory));
                Assert.Equal(new[] { "[BiosUpdate]", "Argument=/p /b /n /l" }, File.ReadAllLines(sArgumentPath));

                // A non-empty stored Argument is passed on as it stands instead of the defaults.
                File.WriteAllLines(sArgumentPath, new[] { "[BiosUpdate]", "Argument=/p /k" });
                Assert.Equal("Image bios.V01 options /p /k", UpdateToCompletion(oDirectory));
            }
        }

        [Fact]
        public void ProgressReportsTheLastLineOfOutfile()
        {
            using (TempCurrentDirectory oDirectory = new TempCurrentDirectory())
            {
                CUpgradeLibrary oLibrary = new CUpgradeLibrary();
                string sOutfilePath = oDirectory.LibraryPath("outfile.txt");

                Assert.Equal(" outfile.txt does not exist.", oLibrary.gibbonBiosUpdateProgress());

                // The last line is reported with its doubled percent sign undone, so 37%% becomes
                // 37%.
                File.WriteAllLines(sOutfilePath, new[] { "Reading", "37%%" });
                Assert.Equal("37%", oLibrary.gibbonBiosUpdateProgress());

                File.WriteAllLines(sOutfilePath, new[] { "37%%", "Verifying" });
                Assert.Equal("Verifying", oLibrary.gibbonBiosUpdateProgress());

                // A blank last line after 100%% counts as completion, and both outfile.txt and
                // copy.txt are removed.
                File.WriteAllLines(sOutfilePath, new[] { "100%%", " " });
                Assert.Equal(" Upgrade complete!", oLibrary.gibbonBiosUpdateProgress());
                Assert.False(File.Exists(sOutfilePath));
                Assert.False(File.Exists(oDirectory.LibraryPath("copy.txt")));
            }
        }
    }
}
