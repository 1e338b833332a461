/*
 * Checks SetupIni on a file with a comment line, two sections sharing a key name, and a blank line
 * between them.
 */
using System.IO;
using Xunit;

namespace ixroFen.Tests
{
    public class SetupIniTests
    {
        [Fact]
        public void ReadsFromTheSectionAskedForAndRewritesInPlace()
        {
            string sIniPath = Path.GetTempFileName();
            File.WriteAllLines(sIniPath, new[] { "; options", "[BiosUpdate]", "Argument=/p /b", "Keep=1", "", "[Other]", "Argument=/x" });
            SetupIni oIniFile = new SetupIni();

            Assert.Equal("/p /b", oIniFile.IniReadValue("BiosUpdate", "Argument", sIniPath));
            // The same key name in [Other] is read from its own section.
            Assert.Equal("/x", oIniFile.IniReadValue("Other", "Argument", sIniPath));
            Assert.Equal("", oIniFile.IniReadValue("BiosUpdate", "Missing", sIniPath));

            oIniFile.IniWriteValue("BiosUpdate", "Argument", "/p /k", sIniPath);
            // A new key goes after the section's last non-blank line, so Added=2 lands before the
            // blank line rather than just before [Other].
            oIniFile.IniWriteValue("BiosUpdate", "Added", "2", sIniPath);

            Assert.Equal(new[] { "; options", "[BiosUpdate]", "Argument=/p /k", "Keep=1", "Added=2", "", "[Other]", "Argument=/x" }, File.ReadAllLines(sIniPath));
            File.Delete(sIniPath);
        }
    }
}
