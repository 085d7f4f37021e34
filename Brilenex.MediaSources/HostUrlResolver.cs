using System.Collections.Generic;
using System.Linq;
using Brilenex.MediaSources.Enums;

namespace Brilenex.MediaSources
{
    /// <summary>
    /// Asks each host in turn and takes the first whose CheckUrl does not reject the URL.
    /// </summary>
    public class HostUrlResolver : IHostUrlResolver
    {
        /// <summary>
        /// The check results with which hosts turn a URL down; any other result means the host
        /// handles it.
        /// </summary>
        private static readonly MediaSourceUrlCheckResult[] RejectedResults =
        {
            MediaSourceUrlCheckResult.Unknown,
            MediaSourceUrlCheckResult.Unsupported,
            MediaSourceUrlCheckResult.NotSupported,
            MediaSourceUrlCheckResult.NotValid,
            MediaSourceUrlCheckResult.Incorrect
        };

        private readonly IReadOnlyCollection<IMediaSource> _hosts;

        public HostUrlResolver(IEnumerable<IMediaSource> hosts)
        {
            _hosts = hosts.ToArray();
        }

        public IMediaSource GetHostByUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }

            return _hosts.FirstOrDefault(host => !RejectedResults.Contains(host.CheckUrl(url)));
        }
    }
}
