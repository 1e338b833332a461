using System;
using System.Threading;

namespace ixroFen
{
    // Does the calling tool's part: updates the BIOS from args[0], reporting its progress,
    // then the EC from args[1].
    class Program
    {
        static void Main(string[] args)
        {
            CUpgradeLibrary oLibrary = new CUpgradeLibrary();
            int iBiosResult = oLibrary.gibbonBiosUpdate(args[0]);

            Console.WriteLine("gibbonBiosUpdate: " + iBiosResult);

            // Poll twice a second until the update is complete, giving up after a minute.
            for (int i = 0; (iBiosResult == 1) && (i < 120); i++)
            {
                Thread.Sleep(500);
                string sProgress = oLibrary.gibbonBiosUpdateProgress();
                Console.WriteLine(sProgress);

                if (sProgress == " Upgrade complete!")
                    break;
            }

            Console.WriteLine("gibbonEcUpdate: " + oLibrary.gibbonEcUpdate(args[1]));
        }
    }
}
