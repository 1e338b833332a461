/*
 * Tests the EC update against the stub EcUpgrade.bat: the image must arrive as EC16.BIN in the efi
 * folder, and drive W: must be gone again after both a successful and a failed call.
 */
using System.IO;
using System.Threading;
using Xunit;

namespace ixroFen.Tests
{
    public class EcUpdateTests
    {
        // Waits until EcUpgrade.bat Delete has taken the drive W: away again.
        static void AssertDriveRemoved()
        {
            // Waits at most 50 rounds of 100 ms, about five seconds.
            for (int i = 0; (i < 50) && Directory.Exists("W:\\"); i++)
                Thread.Sleep(100);

            Assert.False(Directory.Exists("W:\\"));
        }

        [Fact]
        public void EcUpdateCopiesTheImageToTheEfiPartition()
        {
            using (TempCurrentDirectory oDirectory = new TempCurrentDirectory())
            {
                CUpgradeLibrary oLibrary = new CUpgradeLibrary();
                File.WriteAllBytes("ec.bin", new byte[] { 1, 2, 3 });

                Assert.Equal(1, oLibrary.gibbonEcUpdate("ec.bin"));
                AssertDriveRemoved();
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine("efi", "EC16.BIN")));

                Assert.Equal(0, oLibrary.gibbonEcUpdate("missing.bin"));
                AssertDriveRemoved();
            }
        }
    }
}
