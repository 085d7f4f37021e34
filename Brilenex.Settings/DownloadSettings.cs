/*
 * Download options. DownloadPath starts null and is filled by the provider's defaults or by
 * migration; MaxDownloads starts from a shared configuration constant.
 */
using Brilenex.Common;

namespace Brilenex.Settings
{
    internal class DownloadSettings : IDownloadSettings
    {
        public string DownloadPath { get; set; }

        public bool UseSubfolders { get; set; } = true;

        public bool IsTempInDownloadFolder { get; set; }

        public bool IsHDQuality { get; set; } = true;

        public int MaxDownloads { get; set; } = ConfigurationTokens.MaxDownloadsNoLicenseInitialValue;
    }
}
