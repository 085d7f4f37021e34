/*
 * Manages file locations for downloads: where temporary files live, how temp and final file names
 * are built, and how finished files move into the target folder. The temp folder is chosen on each
 * call by IDownloadSettings.IsTempInDownloadFolder: either a subfolder of the download path or the
 * default temp downloads folder. Names are made unique by probing IFileProvider.FileExists and
 * appending a counter. Final names are shortened to keep the full path within 259 characters. When
 * a move fails, the file is copied instead and the source is deleted in the background.
 */
namespace Brilenex.Logic.Download
{
    using Brilenex.Convert.Models;
    using Brilenex.Framework;
    using Brilenex.Framework.Collections;
    using Brilenex.OperatingSystem.IO;
    using Brilenex.Settings;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    public class DownloadFileHelper : IDownloadFileHelper
    {
        #region Fields

        private readonly IDirectoryProvider _directoryProvider;
        private readonly IFileProvider _fileProvider;
        private readonly IDownloadSettings _downloadSettings;

        #endregion Fields

        public DownloadFileHelper(IDirectoryProvider directoryProvider, IFileProvider fileProvider, IDownloadSettings downloadSettings)
        {
            _directoryProvider = directoryProvider;
            _fileProvider = fileProvider;
            _downloadSettings = downloadSettings;
        }

        public void RemoveTempFilesSafe()
        {
            ActionHelper.SafeCall(() =>
            {
                // The default temp folder is cleared in every case, whatever the current setting.
                Directory.GetFiles(_directoryProvider.GetDefaultTempDownloadsFolder()).ForEach(filePath => filePath.RemoveFileSafe());
            });

            // Passes false so cleanup does not create the download-folder temp directory just to
            // empty it.
            string tempInDownloadFolder = GetTempFolder(false);

            // When that subfolder is the active temp folder, only its files are removed. When it
            // is not, the whole leftover subfolder is deleted recursively.
            if (_downloadSettings.IsTempInDownloadFolder)
            {
                ActionHelper.SafeCall(() =>
                {
                    Directory.GetFiles(tempInDownloadFolder).ForEach(filePath => filePath.RemoveFileSafe());
                });
            }
            else
            {
                ActionHelper.SafeCall(() =>
                {
                    string path = Path.Combine(_downloadSettings.DownloadPath, _directoryProvider.DownloadTempDirectoryName);

                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                });
            }
        }

        public string BuildTempFilePath(string id, bool hd, ConversionFormat format, bool unique = true, bool isVideoStream = true)
        {
            string tempPath = GetTempFolder();
            string correctTitle = GetCorrectTitle(id);

            // For id "abc", hd true, a video stream and a format named Mp3, this gives
            // abc_192_V_Mp3.tmp. If that file exists and unique is true, the loop tries
            // abc_192_V_Mp3_1.tmp, then _2, until a free name is found.
            string fileName = Path.Combine(tempPath, $"{correctTitle}_{(hd ? "192" : "128")}_{(isVideoStream ? "V" : "A")}_{format}.tmp");

            int i = 1;

            while (unique && _fileProvider.FileExists(fileName))
            {
                fileName = Path.Combine(tempPath, $"{correctTitle}_{(hd ? "192" : "128")}_{(isVideoStream ? "V" : "A")}_{format}_{i}.tmp");
                i++;
            }

            return fileName;
        }

        public string MoveFile(string title, string videoId, string oldPath, string targetDirectory, ConversionFormat extension)
        {
            try
            {
                // The target folder is created first so the name probe and the move both work on
                // an existing directory.
                targetDirectory.CreateDirectoryIfMissing();

                string newFullName = GetCopyFilename(title, videoId, targetDirectory, extension);

                // Nothing is moved if the computed path exists by now or equals the source path.
                // The path is returned either way.
                if (!_fileProvider.FileExists(newFullName) && oldPath != newFullName)
                {
                    try
                    {
                        _fileProvider.FileMove(oldPath, newFullName);
                    }
                    catch
                    {
                        // If the move throws, the file is copied instead and the source is deleted
                        // in the background, so the method can return before the source is gone.
                        _fileProvider.FileCopy(oldPath, newFullName);
                        WaitRemoveFile(oldPath);
                    }
                }

                return newFullName;
            }
            catch (Exception ex)
            {
                // Any failure, including one in the fallback copy, is wrapped with the original
                // exception as the inner exception.
                throw new Exception("Can't move file", ex);
            }
        }

        public string GetCorrectTitle(string title, string videoId = null)
        {
            // Trailing dots are trimmed from both the cleaned title and the cleaned id. An empty
            // or whitespace title falls back to NO TITLE_ followed by the cleaned id.
            string cleanTitle = title.CleanFileName().TrimEnd('.');
            string cleanId = videoId.CleanFileName().TrimEnd('.');

            if (cleanTitle.IsNullOrWhiteSpace())
            {
                return "NO TITLE_" + cleanId;
            }

            return cleanTitle;
        }

        /// <summary>
        /// Path builders pass createIfMissing as true (the default); cleanup passes false.
        /// </summary>
        private string GetTempFolder(bool createIfMissing = true)
        {
            if (_downloadSettings.IsTempInDownloadFolder)
            {
                string path = Path.Combine(_downloadSettings.DownloadPath, _directoryProvider.DownloadTempDirectoryName);

                if (createIfMissing)
                {
                    path.CreateDirectoryIfMissing();
                }

                return path;
            }
            else
            {
                return _directoryProvider.GetDefaultTempDownloadsFolder();
            }
        }

        private void WaitRemoveFile(string filename)
        {
            if (filename.IsNullOrEmpty())
            {
                return;
            }

            // Runs without being awaited. While the file exists it keeps trying to delete it,
            // awaiting a 200 ms TimeSpan after each failed attempt, so a file that is still locked
            // is removed once it can be.
            _ = Task.Run(async () =>
            {
                while (_fileProvider.FileExists(filename))
                {
                    try
                    {
                        _fileProvider.FileDelete(filename);
                    }
                    catch
                    {
                        await TimeSpan.FromMilliseconds(200);
                    }
                }
            });
        }

        public string GetCopyFilename(string title, string videoId, string directory, ConversionFormat extension, string copySuffixText = " - Copy ")
        {
            title = GetCorrectTitle(title, videoId);
            string format = extension.ToString();
            string target = Path.Combine(directory, title + "." + format);

            // Keeps the full path at 259 characters. If the path is 270 long, over is 11, so the
            // title loses 14 characters and gains the three-character "...", leaving exactly 259.
            if (target.Length > 259)
            {
                int over = target.Length - 259;
                title = title.Substring(0, title.Length - over - 3) + "...";
                target = Path.Combine(directory, title + "." + format);
            }

            int i = 1;

            // Each taken name is replaced by title plus copySuffixText plus a counter, such as
            // "Song - Copy (1)" with the enum name as extension, then (2), and so on.
            while (_fileProvider.FileExists(target))
            {
                string mid = $"{copySuffixText}({i})";
                target = Path.Combine(directory, title + mid + "." + format);

                if (target.Length > 259)
                {
                    int over = target.Length - 259;
                    // This shortens title itself, so later rounds start from the already shortened
                    // title.
                    title = title.Substring(0, title.Length - over - 3) + "...";
                    target = Path.Combine(directory, title + mid + "." + format);
                }

                i++;
            }

            return target;
        }
    }
}
