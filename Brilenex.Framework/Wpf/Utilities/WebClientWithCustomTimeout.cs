using System;
using System.Net;

namespace Brilenex.Framework.Wpf.Utilities
{
    /// <summary>
    /// A <see cref="WebClient"/> whose requests give up after a fixed time without an answer or data.
    /// </summary>
    public class WebClientWithCustomTimeout : WebClient
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Sets the timeouts on each request the client makes.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = (int)Timeout.TotalMilliseconds;
            }

            if (request is HttpWebRequest httpRequest)
            {
                httpRequest.ReadWriteTimeout = (int)Timeout.TotalMilliseconds;
            }

            return request;
        }
    }
}
