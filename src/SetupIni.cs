using System;
using System.Collections.Generic;
using System.IO;

namespace ixroFen
{
    /// <summary>
    /// Reads and writes the keys of an INI file ("[Section]" and "Key=Value" lines) in managed
    /// code. Section and key names are compared without regard to case.
    /// </summary>
    public class SetupIni
    {
        // Replaces the key's line, or adds it at the end of its section, or adds both. The file
        // is created when missing and every other line is kept.
        public void IniWriteValue(string sSection, string sKey, string sValue, string sIniPath)
        {
            List<string> oLines = ReadLines(sIniPath);
            int iSectionEnd;
            int iKeyIndex = FindKey(oLines, sSection, sKey, out iSectionEnd);

            if (iKeyIndex != -1)
                oLines[iKeyIndex] = sKey + "=" + sValue;
            else if (iSectionEnd != -1)
                oLines.Insert(iSectionEnd, sKey + "=" + sValue);
            else
                oLines.AddRange(new[] { "[" + sSection + "]", sKey + "=" + sValue });

            File.WriteAllLines(sIniPath, oLines);
        }

        // Returns the key's value, or "" when the file, the section or the key is missing.
        public string IniReadValue(string sSection, string sKey, string sIniPath)
        {
            List<string> oLines = ReadLines(sIniPath);
            int iSectionEnd;
            int iKeyIndex = FindKey(oLines, sSection, sKey, out iSectionEnd);

            if (iKeyIndex == -1)
                return "";

            return oLines[iKeyIndex].Substring(oLines[iKeyIndex].IndexOf('=') + 1).Trim();
        }

        List<string> ReadLines(string sIniPath)
        {
            return new List<string>(File.Exists(sIniPath) ? File.ReadAllLines(sIniPath) : new string[0]);
        }

        // Returns the index of the key's line in the first section of that name, or -1.
        // iSectionEnd is the index after the section's last non-blank line, or -1 when the
        // section is missing.
        int FindKey(List<string> oLines, string sSection, string sKey, out int iSectionEnd)
        {
            bool bInSection = false;
            iSectionEnd = -1;

            for (int i = 0; i < oLines.Count; i++)
            {
                string sLine = oLines[i].Trim();

                if (sLine.StartsWith("[") && sLine.EndsWith("]"))
                {
                    // The next section ends the one asked for.
                    if (bInSection)
                        break;

                    bInSection = string.Equals(sLine.Trim('[', ']', ' '), sSection, StringComparison.OrdinalIgnoreCase);

                    if (bInSection)
                        iSectionEnd = i + 1;
                }
                else if (bInSection && sLine != "")
                {
                    int iEqualIndex = sLine.IndexOf('=');

                    if ((iEqualIndex > 0)
                        && string.Equals(sLine.Substring(0, iEqualIndex).Trim(), sKey, StringComparison.OrdinalIgnoreCase))
                        return i;

                    iSectionEnd = i + 1;
                }
            }

            return -1;
        }
    }
}
