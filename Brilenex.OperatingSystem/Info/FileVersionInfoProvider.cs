using System.Diagnostics;

namespace Brilenex.OperatingSystem.Info
{
    /// <summary>
    /// <see cref="IFileVersionInfoProvider"/> over <see cref="FileVersionInfo"/>.
    /// </summary>
    public class FileVersionInfoProvider : IFileVersionInfoProvider
    {
        /// <inheritdoc />
        public string GetFileVersion(string path)
        {
            return FileVersionInfo.GetVersionInfo(path).FileVersion;
        }
    }
}
