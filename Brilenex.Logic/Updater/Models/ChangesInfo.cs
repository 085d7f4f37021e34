/*
 * Immutable description of one listed release: its parsed version, release notes with line breaks
 * already converted, a numeric ordering key and a critical flag.
 */
using System;
using Brilenex.Framework.Versions;

namespace Brilenex.Logic.Updater.Models
{
    public class ChangesInfo
    {
        public ChangesInfo(VersionInfo version, string info, int versionNumber, bool isCritical)
        {
            Version = version;
            Info = info;
            VersionNumber = versionNumber;
            IsCritical = isCritical;
        }

        public VersionInfo Version { get; }

        public string Info { get; }

        /// <summary>
        /// The key the builder sorts by; the release with the highest number becomes the latest
        /// version.
        /// </summary>
        public int VersionNumber { get; }

        public bool IsCritical { get; }

        /// <summary>
        /// Two entries are equal when all four values match.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ChangesInfo;

            return other != null &&
                   Version == other.Version &&
                   Info == other.Info &&
                   VersionNumber == other.VersionNumber &&
                   IsCritical == other.IsCritical;
        }

        public override int GetHashCode()
        {
            return 0 ^ (Version != null ? VersionNumber.GetHashCode() : 0) ^
                   (Info != null ? Info.GetHashCode() : 0) ^ VersionNumber.GetHashCode() ^
                   IsCritical.GetHashCode();
        }
    }
}
