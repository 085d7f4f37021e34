namespace Brilenex.Framework.Providers
{
    /// <summary>
    /// Gives the running application's version text; the host application implements it.
    /// </summary>
    public interface IAppVersionProvider
    {
        /// <summary>
        /// The application's version, e.g. "1.2.3.4".
        /// </summary>
        string GetAppVersion();
    }
}
