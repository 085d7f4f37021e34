/*
 * Extracts a license key from user text by matching it against the configured validation regex.
 */
using ApplicationConfiguration = Brilenex.Common.ConfigurationTokens;
using Brilenex.Framework;
using System.Text.RegularExpressions;

namespace Brilenex.Logic.License
{
    public class LicenseParser : ILicenseParser
    {
        public TryGetResult<string> TryParse(string licenseKey)
        {
            // Null, empty or whitespace input is reported as not found without running the regex.
            if (licenseKey.IsNullOrWhiteSpace())
            {
                return TryGetResult.NotFound<string>();
            }

            var match = Regex.Match(licenseKey, ApplicationConfiguration.LicenseKeyValidationRegex, RegexOptions.CultureInvariant);
            if (!match.Success)
            {
                return TryGetResult.NotFound<string>();
            }

            // Group 0 is the whole match, so any text outside the matched key is dropped.
            return TryGetResult.Found(match.Groups[0].Value);
        }
    }
}
