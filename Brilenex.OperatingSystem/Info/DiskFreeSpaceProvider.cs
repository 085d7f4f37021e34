using System;
using System.IO;
using System.Linq;

namespace Brilenex.OperatingSystem.Info
{
    /// <summary>
    /// <see cref="IDiskFreeSpaceProvider"/> over <see cref="DriveInfo"/>.
    /// </summary>
    public class DiskFreeSpaceProvider : IDiskFreeSpaceProvider
    {
        /// <summary>
        /// The drive is the ready one whose root is the longest prefix of the folder's full path,
        /// so a mount point inside another drive's tree wins over that drive.
        /// </summary>
        public bool DriveFreeBytes(string folderName, out ulong freeBytes)
        {
            freeBytes = 0;

            try
            {
                var fullPath = Path.GetFullPath(folderName);
                var drive = DriveInfo.GetDrives()
                    .Where(d => d.IsReady && fullPath.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(d => d.RootDirectory.FullName.Length)
                    .FirstOrDefault();

                if (drive == null)
                {
                    return false;
                }

                freeBytes = (ulong)drive.AvailableFreeSpace;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
