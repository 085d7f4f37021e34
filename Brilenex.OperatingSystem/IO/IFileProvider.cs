using Brilenex.Framework;

namespace Brilenex.OperatingSystem.IO
{
    /// <summary>
    /// File operations, as <see cref="System.IO.File"/> has them.
    /// </summary>
    public interface IFileProvider
    {
        /// <summary>
        /// True when the file exists.
        /// </summary>
        bool FileExists(string path);

        /// <summary>
        /// Deletes the file; a missing file is no error.
        /// </summary>
        void FileDelete(string path);

        /// <summary>
        /// Moves a file; throws when the destination exists.
        /// </summary>
        void FileMove(string sourceFileName, string destFileName);

        /// <summary>
        /// Copies a file; throws when the destination exists.
        /// </summary>
        void FileCopy(string sourceFileName, string destFileName);

        /// <summary>
        /// The file's text, or the exception that stopped reading it.
        /// </summary>
        TryResult<string> ReadAllText(string path);

        /// <summary>
        /// Writes the text, replacing the file.
        /// </summary>
        void WriteAllText(string path, string contents);
    }
}
