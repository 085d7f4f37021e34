namespace Brilenex.Framework.Versions
{
    /// <summary>
    /// Makes <see cref="VersionInfo"/> from version text.
    /// </summary>
    public interface IVersionInfoBuilder
    {
        /// <summary>
        /// Reads "1.2", "1.2.3" or "1.2.3.4" (missing parts are 0).
        /// </summary>
        VersionInfo Build(string version);
    }
}
