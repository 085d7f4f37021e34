using System.Net;

namespace Brilenex.Framework
{
    /// <summary>
    /// Sets up the TLS versions used for HTTPS requests.
    /// </summary>
    public static class SecurityProtocolHelper
    {
        /// <summary>
        /// Enables TLS 1.0, 1.1 and 1.2 besides what is already enabled.
        /// </summary>
        public static void Setup()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}
