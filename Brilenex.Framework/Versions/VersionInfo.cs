using System;

namespace Brilenex.Framework.Versions
{
    /// <summary>
    /// A four-part version number (major.minor.build.revision). Comparisons look at all four parts in order.
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// Creates the version major.minor.build.revision.
        /// </summary>
        public VersionInfo(int major, int minor, int build, int revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        /// <summary>
        /// The first part.
        /// </summary>
        public int Major { get; }

        /// <summary>
        /// The second part.
        /// </summary>
        public int Minor { get; }

        /// <summary>
        /// The third part.
        /// </summary>
        public int Build { get; }

        /// <summary>
        /// The fourth part.
        /// </summary>
        public int Revision { get; }

        /// <summary>
        /// True when this version is newer than <paramref name="other"/>, revision included; any version is newer than null.
        /// </summary>
        public bool GreaterThanWithRevision(VersionInfo other)
        {
            return Compare(this, other) > 0;
        }

        /// <summary>
        /// True when this version is the same as or newer than <paramref name="other"/>, revision included.
        /// </summary>
        public bool GreaterThanOrEqualWithRevision(VersionInfo other)
        {
            return Compare(this, other) >= 0;
        }

        /// <summary>
        /// True when all four parts equal those of <paramref name="other"/>.
        /// </summary>
        public bool EqualWithRevision(VersionInfo other)
        {
            return Compare(this, other) == 0;
        }

        /// <summary>
        /// True when <paramref name="left"/> is newer than <paramref name="right"/>; null is older than any version.
        /// </summary>
        public static bool operator >(VersionInfo left, VersionInfo right)
        {
            return Compare(left, right) > 0;
        }

        /// <summary>
        /// True when <paramref name="left"/> is older than <paramref name="right"/>; null is older than any version.
        /// </summary>
        public static bool operator <(VersionInfo left, VersionInfo right)
        {
            return Compare(left, right) < 0;
        }

        /// <summary>
        /// The version as "major.minor.build.revision".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", Major, Minor, Build, Revision);
        }

        private static int Compare(VersionInfo left, VersionInfo right)
        {
            if (ReferenceEquals(left, right))
            {
                return 0;
            }

            if (left is null)
            {
                return -1;
            }

            if (right is null)
            {
                return 1;
            }

            var result = left.Major.CompareTo(right.Major);
            if (result == 0)
            {
                result = left.Minor.CompareTo(right.Minor);
            }

            if (result == 0)
            {
                result = left.Build.CompareTo(right.Build);
            }

            if (result == 0)
            {
                result = left.Revision.CompareTo(right.Revision);
            }

            return Math.Sign(result);
        }
    }
}
