/*
 * Reads a file path stored under the application's settings key in HKEY_CURRENT_USER and
 * URL-decodes it. If the name ends with an underscore, a hypothesis token, a letter group and exe,
 * it records that hypothesis as an Amplitude user field whose value is the upper-cased group. A
 * missing, blank or non-matching value sends nothing.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Brilenex.Analytics.Amplitude;
using Brilenex.Framework;
using Brilenex.OperatingSystem.Registry;

namespace Brilenex.Growth.Analytics
{
    public class InstallerNameGrowthParametersAnalytics : IInstallerNameGrowthParametersAnalytics
    {
        private const string FilePathRegistryValue = "filepath";

        private static readonly string RegistrySettingsKey = $@"{RegistryRootTokens.HKEY_CURRENT_USER}\{Brilenex.Common.ConfigurationTokens.RegistrySettingsSubKey}";

        private readonly IAmplitudeTracker _amplitudeTracker;
        private readonly IRegistryProvider _registryProvider;

        public InstallerNameGrowthParametersAnalytics(
            IAmplitudeTracker amplitudeTracker,
            IRegistryProvider registryProvider)
        {
            _amplitudeTracker = amplitudeTracker;
            _registryProvider = registryProvider;
        }

        public void SendHypothesisIdAndUserGroup()
        {
            var getFilePathResult = _registryProvider.TryGetValue(RegistrySettingsKey, FilePathRegistryValue);

            if (!getFilePathResult.IsFound)
            {
                return;
            }

            var filePath = getFilePathResult.Value;

            if (filePath.IsNullOrWhiteSpace())
            {
                return;
            }

            // The hypothesis is optional letters followed by digits, and the group is the letters
            // right before the extension. For example, "setup_hx42ab.exe" gives hypothesis "hx42"
            // and group "ab", sent as "AB". UrlDecode turns %xx escapes and + into characters
            // before matching.
            var regexpMatch = Regex.Match(WebUtility.UrlDecode(filePath), @"_(?<hypothesis>[A-Za-z]*\d+)(?<group>[A-Za-z]+).exe$");

            if (regexpMatch.Success)
            {
                var hypothesis = regexpMatch.Groups["hypothesis"].Value;
                var group = regexpMatch.Groups["group"].Value.ToUpper();

                // The hypothesis string itself is the field name, so each hypothesis keeps its own
                // user field.
                _amplitudeTracker.AddOrUpdateUserFields(new System.Collections.Generic.Dictionary<string, object>
                {
                    [hypothesis] = group,
                });
            }
        }
    }
}
