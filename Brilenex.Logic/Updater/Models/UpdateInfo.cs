/*
 * Immutable result of an update check, built from the server's change list and read by the update
 * services.
 */
using System.Collections.Generic;
using Brilenex.Framework.Versions;

namespace Brilenex.Logic.Updater.Models
{
    public class UpdateInfo
    {
        public UpdateInfo(VersionInfo lastCriticalVersion, VersionInfo latestVersion, string link, string info,
            bool isCritical,
            IReadOnlyCollection<string> links, IReadOnlyCollection<ChangesInfo> changesInfo, string arguments = "")
        {
            LastCriticalVersion = lastCriticalVersion;
            LatestVersion = latestVersion;
            Link = link;
            Info = info;
            IsCritical = isCritical;
            Links = links;
            ChangesInfo = changesInfo;
            Arguments = arguments;
        }

        public VersionInfo LastCriticalVersion { get; }

        public VersionInfo LatestVersion { get; }

        /// <summary>
        /// May be null; Links falls back to it, or to an empty string, when no link list is given.
        /// </summary>
        public string Link { get; }

        public string Info { get; }

        /// <summary>
        /// True when any listed release is critical, regardless of the running version.
        /// </summary>
        public bool IsCritical { get; }

        public IReadOnlyCollection<string> Links { get; }

        public IReadOnlyCollection<ChangesInfo> ChangesInfo { get; }

        public string Arguments { get; }
    }
}
