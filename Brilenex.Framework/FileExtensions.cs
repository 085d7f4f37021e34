using System.IO;

namespace Brilenex.Framework
{
    /// <summary>
    /// File system helpers on path strings.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Deletes the file if it exists; failures are swallowed.
        /// </summary>
        public static void RemoveFileSafe(this string path)
        {
            ActionHelper.SafeCall(() =>
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            });
        }

        /// <summary>
        /// Creates the directory (and its parents) if it does not exist yet.
        /// </summary>
        public static void CreateDirectoryIfMissing(this string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
