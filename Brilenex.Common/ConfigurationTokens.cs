/*
 * Gathers application-wide settings as static read-only values: names, site addresses, registry
 * locations, timings, license-key format and download limits. Static initializers run in textual
 * order, so each derived value must stay below the fields it uses.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Common
{
    [ExcludeFromCodeCoverage]
    public static class ConfigurationTokens
    {
        public static readonly string ApplicationName = "MP3Studio YouTube Downloader";

        public static readonly string ApplicationAppDataRoamingName = "MP3Studio";

        public static readonly bool IsRedesign = true;
        public static readonly string BaseUrl = "https://downloader.example/";

        /// <summary>
        /// Each site address below is appended to BaseUrl, so changing the base moves all of them;
        /// since BaseUrl ends in a slash, the suffixes carry none.
        /// </summary>
        public static readonly string SupportUrl = BaseUrl + "feedback";

        public static readonly string TermsOfUseUrl = BaseUrl + "terms-of-use";

        public static readonly string PrivacyPolicyUrl = BaseUrl + "privacy-policy";

        public static readonly string FaqUrl = BaseUrl + "faq";

        public static readonly string HowToUninstallUrl = BaseUrl + "faq/how-to-delete-mp3-studio-application";

        public static readonly string HowToUseCookiesUrl = BaseUrl + "faq/how-to-download-youtube-files-that-require-cookies";

        /// <summary>
        /// The settings key is named after ApplicationName, so renaming the application also moves
        /// where settings are stored.
        /// </summary>
        public static readonly string RegistrySettingsSubKey = "SOFTWARE\\" + ApplicationName;

        public static readonly string RegistryLastUpdateCheckKeyName = "LastUpdateCheck";

        public static readonly string LicenseAgreementRegistryKey = "21579-816";

        public static readonly int ManuallyUpdateDialogAfterSuccessInDays = 7;

        public static readonly int ManuallyUpdateRemindAfterDays = 30;

        public static readonly TimeSpan ClipboardCheckInterval = TimeSpan.FromSeconds(1);

        public static readonly TimeSpan ClipboardCheckBaloonTimeout = TimeSpan.FromSeconds(10);

        public static readonly TimeSpan ItemDownloadedBaloonTimeout = TimeSpan.FromSeconds(15);

        public static readonly TimeSpan VideoStatusCheckInterval = TimeSpan.FromSeconds(20);

        /// <summary>
        /// The pattern is five hyphen-joined groups of eight ASCII letters or digits, so a matching
        /// key is 5 × 8 + 4 = 44 characters long.
        /// </summary>
        public static readonly string LicenseKeyValidationRegex = "[a-zA-Z0-9]{8}-[a-zA-Z0-9]{8}-[a-zA-Z0-9]{8}-[a-zA-Z0-9]{8}-[a-zA-Z0-9]{8}";

        public static readonly int FreeDownloadsLeftInitialValue = 3;

        /// <summary>
        /// These are minimum and maximum speed pairs in kilobits per second, one pair for audio and
        /// one for other downloads.
        /// </summary>
        public static readonly int MinimumFakedAudioSpeedInKbps = 60;
        public static readonly int MaximumFakedAudioSpeedInKbps = 80;
        public static readonly int MinimumFakedSpeedInKbps = 150;
        public static readonly int MaximumFakedSpeedInKbps = 250;
        public static readonly int DefaultSpeedInKbps = 9001;

        public static readonly int SlowDownloadsBeforeNotify = 0;

        /// <summary>
        /// These are the initial download caps, one without a license and a higher one with a
        /// license.
        /// </summary>
        public static readonly int MaxDownloadsNoLicenseInitialValue = 3;
        public static readonly int MaxDownloadsWithLicenseInitialValue = 5;

        public static readonly TimeSpan AutomaticUpdateCheckInterval = TimeSpan.FromHours(2);
    }
}
