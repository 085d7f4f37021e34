using System;
using System.IO;
using Brilenex.Framework;

namespace Brilenex.OperatingSystem.IO
{
    /// <summary>
    /// <see cref="IFileProvider"/> over <see cref="File"/>.
    /// </summary>
    public class FileProvider : IFileProvider
    {
        /// <inheritdoc />
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <inheritdoc />
        public void FileDelete(string path)
        {
            // File.Delete does not throw when the file is missing, but does when its folder is
            // missing.
            File.Delete(path);
        }

        /// <inheritdoc />
        public void FileMove(string sourceFileName, string destFileName)
        {
            // Throws when destFileName exists; this overload never overwrites.
            File.Move(sourceFileName, destFileName);
        }

        /// <inheritdoc />
        public void FileCopy(string sourceFileName, string destFileName)
        {
            File.Copy(sourceFileName, destFileName);
        }

        /// <inheritdoc />
        public TryResult<string> ReadAllText(string path)
        {
            try
            {
                // Every exception, a missing file included, is returned in the result rather than
                // thrown.
                return new TryResult<string>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                return new TryResult<string>(ex);
            }
        }

        /// <inheritdoc />
        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }
    }
}
