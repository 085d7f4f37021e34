/*
 * Decides whether the drive holding the app-data folder has room for the application. It uses a
 * lower threshold when that folder already holds at least two .exe files. If the free space cannot
 * be read, the check passes.
 */
using System;
using System.Linq;
using Brilenex.OperatingSystem.Info;
using Brilenex.OperatingSystem.IO;

namespace Brilenex.Logic.Info
{
    public class FreeSpaceChecker : IFreeSpaceChecker
    {
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes (10 MiB); the threshold below works out to 30 MiB.
        /// </summary>
        private const long MinimumFreeSpaceForApplicationWithYtdl = 10 * 1024 * 1024;
        private const long MinimumFreeSpaceForApplicationWithoutYtdl = 30 * 1024 * 1024;

        private readonly IDiskFreeSpaceProvider _diskFreeSpaceProvider;
        private readonly IDirectoryProvider _directoryProvider;

        public FreeSpaceChecker(IDiskFreeSpaceProvider diskFreeSpaceProvider, IDirectoryProvider directoryProvider)
        {
            _diskFreeSpaceProvider = diskFreeSpaceProvider;
            _directoryProvider = directoryProvider;
        }

        public bool IsFreeSpaceEnoughForApp()
        {
            var folder = _directoryProvider.GetAppDataFolder();

            if (_diskFreeSpaceProvider.DriveFreeBytes(folder, out var dirFreeSpace))
            {
                // EndsWith(string) is case-sensitive and culture-sensitive, so only names ending
                // in lowercase ".exe" are counted.
                var exeFiles = _directoryProvider.GetFiles(folder).Where(w => w.EndsWith(".exe")).ToList();

                // Example: with 20 MiB free, two .exe files pass both rules, while a single .exe
                // fails the 30 MiB rule below.
                if (dirFreeSpace < MinimumFreeSpaceForApplicationWithYtdl && exeFiles.Count >= 2)
                {
                    return false;
                }

                if (dirFreeSpace < MinimumFreeSpaceForApplicationWithoutYtdl && exeFiles.Count < 2)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
