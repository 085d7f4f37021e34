using System.IO;

namespace Brilenex.OperatingSystem.IO
{
    /// <summary>
    /// Gives the application's folders and lists or creates directories.
    /// </summary>
    public interface IDirectoryProvider
    {
        /// <summary>
        /// Name of the temp subfolder kept inside the download folder.
        /// </summary>
        string DownloadTempDirectoryName { get; }

        /// <summary>
        /// The application's folder in the roaming application data folder; it is not created.
        /// </summary>
        string GetAppDataFolder();

        /// <summary>
        /// The folder downloads go to when the settings name none.
        /// </summary>
        string GetDefaultDownloadFolder();

        /// <summary>
        /// The folder for temp download files when they are not kept in the download folder;
        /// created if missing.
        /// </summary>
        string GetDefaultTempDownloadsFolder();

        /// <summary>
        /// Creates <paramref name="path"/> with its parents if missing and returns it.
        /// </summary>
        DirectoryInfo CreateDirectoryIfMissing(string path);

        /// <summary>
        /// Full paths of the files in <paramref name="path"/>.
        /// </summary>
        string[] GetFiles(string path);

        /// <summary>
        /// Full paths of the files in <paramref name="path"/> whose names match <paramref name="searchPattern"/>.
        /// </summary>
        string[] GetFiles(string path, string searchPattern);
    }
}
