using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Timers;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using Microsoft.Win32.SafeHandles;


namespace ixroFen
{
    public class CUpgradeLibrary
    {
        // Storage progress percent index.
        int iPercentIndex;

        public int gibbonBiosUpdate(string sUpgradeFileAndPath)
        {
            SetupIni oIniFile = new SetupIni();
            string AppPath = System.Environment.CurrentDirectory;
            string sArgumentPath = AppPath + "\\Argument.ini";
            string sInputData;

            // Get the bios format number index from file path.
            int iFormatNumberIndex = sUpgradeFileAndPath.LastIndexOf(".");
            // Only the first character after the last dot is checked, so any extension starting
            // with "v" or "V" is accepted. A path with no dot makes the index -1, so the first
            // character of the whole path is tested instead. An empty path or one ending in a dot
            // has no such character and is refused.
            string sBiosFormatNumber = ((iFormatNumberIndex + 1) < sUpgradeFileAndPath.Length) ? sUpgradeFileAndPath.Substring((iFormatNumberIndex + 1), 1) : "";

            // Has bios file selected , start to update bios.
            // Bios file not selected. return 0.
            if ((sBiosFormatNumber == "v")
                || (sBiosFormatNumber == "V"))
            {
                // Is Argument.ini exist?
                if (!File.Exists(sArgumentPath))
                {
                    // Create "Argument.ini" file.
                    oIniFile.IniWriteValue("BiosUpdate", "Argument", "/p /b /n /l", sArgumentPath);
                    // Short pause after creating the settings file, before it is read back.
                    System.Threading.Thread.Sleep(500);
                }

                // Get the /Argument.ini value.
                sInputData = oIniFile.IniReadValue("BiosUpdate", "Argument", sArgumentPath);

                // An existing file with an empty or missing key falls back to the same default
                // arguments and rewrites them, so the utility never starts with only the file
                // path.
                if (sInputData == "")
                {
                    oIniFile.IniWriteValue("BiosUpdate", "Argument", "/p /b /n /l", sArgumentPath);
                    sInputData = "/p /b /n /l";
                }

                // Call & execute "afuwinx64.exe".
                Process p = new Process();
                p.StartInfo.FileName = System.Environment.CurrentDirectory + "\\afuwinx64.exe";
                // The image path is quoted so that paths with spaces stay one argument; the stored
                // arguments are appended unquoted after it.
                p.StartInfo.Arguments = "\"" + sUpgradeFileAndPath + "\" " + sInputData;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                // Dispose once it has exited.
                p.EnableRaisingEvents = true;
                p.Exited += (oSender, oArgs) => p.Dispose();
                p.Start();
                // Read and drop its output so that a full pipe never stalls it.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();

                // Success only means the utility was started; this method does not wait for it to
                // exit, so progress must be polled through gibbonBiosUpdateProgress.
                return 1;
            }

            return 0;
        }

        public string gibbonBiosUpdateProgress( )
        {
            string sReadUpdateProgress = " Loading";
            FileInfo fileCheck = new FileInfo(System.Environment.CurrentDirectory+"\\outfile.txt");
            FileInfo fCopy = new FileInfo(System.Environment.CurrentDirectory + "\\copy.txt");

            // outfile.txt is exist? , if not return " outfile.txt does not exist.".
            if (fileCheck.Exists)
            {
                try
                {
                    // The output file is copied before it is read so that reading does not hold
                    // the file the utility is writing to.
                    fileCheck.CopyTo(System.Environment.CurrentDirectory + "\\copy.txt" , true);

                    // copy.txt is exist ? , if not return " copy.txt does not exist.".
                    if ( fCopy.Exists )
                    {
                        try
                        {
                            // Reads the last line from copy.txt.
                            StreamReader sr1 = fCopy.OpenText();
                            // Only the last line is kept. An empty copy leaves the initial "
                            // Loading" text.
                            while (!sr1.EndOfStream)
                            {
                                sReadUpdateProgress = sr1.ReadLine();
                            }

                            sr1.Close();

                            // A last line of a single space is taken as the finished state; both
                            // files are then deleted, so the next poll reports that outfile.txt
                            // does not exist.
                            if( sReadUpdateProgress == " " )
                            {
                                // Delete copy.txt & outfile.txt.
                                fCopy.Delete();
                                fileCheck.Delete();

                                return (" Upgrade complete!");
                            }
                            else
                            {
                                iPercentIndex = sReadUpdateProgress.IndexOf("%");

                                if (iPercentIndex == -1)
                                {
                                    return (sReadUpdateProgress);
                                }
                                else
                                {
                                    // Return text is "xx%".
                                    return (sReadUpdateProgress.Replace("%%", "%"));
                                }
                            }
                             
                        }
                        catch (Exception )
                        {
                            return (" Loading fCopy");
                        }
                    }
                    else
                    {
                        return (" copy.txt does not exist.");
                    }
                }
                catch (Exception)
                {
                    return (" Loading f");
                }
            }
            else
            {
                return (" outfile.txt does not exist.");
            }
        }

        /// <summary>
        /// Starts EcUpgrade.bat through cmd.exe from the current directory and returns at once
        /// without waiting for the script to finish.
        /// </summary>
        void EfiPartition( bool bCreate )
        {
            string StrCmd;

            if (bCreate)
                StrCmd = "/c EcUpgrade.bat Create";
            else
                StrCmd = "/c EcUpgrade.bat Delete";

            // Call & execute "EcUpgrade.bat".
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.Arguments = StrCmd;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;
            p.EnableRaisingEvents = true;
            p.Exited += (oSender, oArgs) => p.Dispose();
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        public int gibbonEcUpdate(string sUpgradeFileAndPath)
        {
            int iCreateCode = 0;

            EfiPartition( true );
            // The partition script is started without waiting, so this fixed six-second delay is
            // all that lets the W: drive appear before the copy.
            System.Threading.Thread.Sleep(6000);

            string targetPath = "W:\\";
            string destFile = "EC16.BIN";
            string destFilePath = System.IO.Path.Combine(targetPath, destFile);

            try
            {
                System.IO.File.Copy(sUpgradeFileAndPath, destFilePath, true);

                iCreateCode = 1;
            }
            catch (Exception)
            {
                // Any copy failure, including W: not being there yet, gives 0, but the partition
                // is still removed below.
                iCreateCode = 0;
            }

            // Wait before removing the partition.
            System.Threading.Thread.Sleep(1000);

            EfiPartition(false);

            return iCreateCode;
        }
    }

}
