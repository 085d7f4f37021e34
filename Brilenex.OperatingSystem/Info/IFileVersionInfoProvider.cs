namespace Brilenex.OperatingSystem.Info
{
    /// <summary>
    /// Reads the version resource of a program file.
    /// </summary>
    public interface IFileVersionInfoProvider
    {
        /// <summary>
        /// The file version text (e.g. "1.2.3.4"); null when the file has none.
        /// </summary>
        string GetFileVersion(string path);
    }
}
