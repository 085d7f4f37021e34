using System;
using System.Net;

namespace Brilenex.MediaSources.HttpProvider
{
    /// <summary>
    /// The user's site cookies, handed in by the host application.
    /// </summary>
    public interface ICookieProvider
    {
        event EventHandler CookieCollectionChanged;

        CookieCollection GetCookieCollection();

        bool IsContainCookiesWithDomain(string domain);

        /// <summary>
        /// A file with the cookies of the domain, for tools that read a cookie file.
        /// </summary>
        string GetTempFilePathForCookiesByDomain(string domain);
    }
}
