using System;
using System.IO;
using Brilenex.Common;

namespace Brilenex.OperatingSystem.IO
{
    /// <summary>
    /// Folders under the user's profile: roaming application data, Downloads and the temp folder.
    /// </summary>
    public class DirectoryProvider : IDirectoryProvider
    {
        /// <inheritdoc />
        public string DownloadTempDirectoryName => "temp";

        /// <inheritdoc />
        public string GetAppDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ConfigurationTokens.ApplicationAppDataRoamingName);
        }

        /// <summary>
        /// The Downloads folder in the user's profile.
        /// </summary>
        public string GetDefaultDownloadFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }

        /// <summary>
        /// The application's folder in the system temp folder, created if missing.
        /// </summary>
        public string GetDefaultTempDownloadsFolder()
        {
            return CreateDirectoryIfMissing(Path.Combine(Path.GetTempPath(), ConfigurationTokens.ApplicationAppDataRoamingName)).FullName;
        }

        /// <inheritdoc />
        public DirectoryInfo CreateDirectoryIfMissing(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <inheritdoc />
        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        /// <inheritdoc />
        public string[] GetFiles(string path, string searchPattern)
        {
            return Directory.GetFiles(path, searchPattern);
        }
    }
}
