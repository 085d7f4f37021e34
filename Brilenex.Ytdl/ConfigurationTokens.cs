/*
 * Holds the fixed names for the two supported downloader executables: the file each is installed
 * under, the GitHub owner and repository its releases come from, and the content type expected for
 * its release asset. YtdlConfigurationProvider builds configurations from them, and the update
 * service matches release assets against them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Ytdl
{
    [ExcludeFromCodeCoverage]
    public static class ConfigurationTokens
    {
        public const string YtdlExecName = "youtube-dl.exe";
        /// <summary>
        /// The relative path is just the file name, so the executable sits directly in the
        /// application data folder.
        /// </summary>
        public static readonly string YtdlRelativePath = YtdlExecName;
        public static readonly string YtdlRepositoryOwner = "ytdl-org";
        public static readonly string YtdlRepositoryName = "youtube-dl";
        public static readonly string YtdlAssetExeContentType = "application/octet-stream";

        public const string YtdlpCommunityExecName = "yt-dlp.exe";
        public static readonly string YtdlpCommunityRelativePath = YtdlpCommunityExecName;
        public static readonly string YtdlpCommunityRepositoryOwner = "yt-dlp";
        public static readonly string YtdlpCommunityRepositoryName = "yt-dlp";
        public static readonly string YtdlpCommunityAssetExeContentType = "application/x-ms-dos-executable";

        public const string YtdlExecNameWoExt = "youtube-dl";
        public const string YtdlpCommunityExecNameWoExt = "yt-dlp";
        public static readonly string Msvcr100DllName = "msvcr100.dll";

        /// <summary>
        /// An asset whose name matches is accepted with any of these content types as well as its
        /// configured one; the second entry is the octet-stream value above.
        /// </summary>
        public static readonly IReadOnlyCollection<string> AssetExeContentTypes = new[]
        {
            "application/x-ms-dos-executable",
            YtdlAssetExeContentType,
            "application/x-msdownload",
            "application/vnd.microsoft.portable-executable"
        };
    }
}
