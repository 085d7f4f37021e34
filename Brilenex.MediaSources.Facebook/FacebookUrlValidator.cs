/*
 * Recognises Facebook video URLs and short fb.watch links with regular expressions, and extracts
 * the numeric video id from full URLs. Input is trimmed first; matching is case-insensitive and
 * unanchored.
 */
using System.Text.RegularExpressions;
using Brilenex.Framework;

namespace Brilenex.MediaSources.Facebook
{
    public static class FacebookUrlValidator
    {
        /// <summary>
        /// (?x) ignores the whitespace, so the listed page forms on facebook.com subdomains or the
        /// onion host, or a facebook: prefix, must be followed by the digits captured as id.
        /// </summary>
        private const string UrlValidationPattern =
            @"(?x)
                (?:
                    https?:\/\/
                        (?:[\w-]+\.)?(?:facebook\.com|facebookcorewwwi\.onion)\/
                        (?:[^#]*?\#!\/)?
                        (?:
                            (?:
                                video\/video\.php|
                                photo\.php|
                                video\.php|
                                video\/embed|
                                story\.php|
                                watch(?:\/live)?\/?
                            )?(?:.*?)(?:v|video_id|story_fbid)=|
                            [^\/]+\/videos\/(?:[^\/]+\/)?|
                            [^\/]+\/posts\/|
                            groups\/[^\/]+\/permalink\/|
                            watchparty\/
                        )|
                     facebook:
                )
                (?<id>[0-9]+)";
        
        /// <summary>
        /// Needs at least nine word characters after fb.watch/; the scheme is optional.
        /// </summary>
        private const string UrlShortPattern = @"(?:https?:\/\/|\/\/)?fb\.watch\/(\w{9,})\/?";

        /// <summary>
        /// Named groups are numbered after unnamed ones and every other group here is
        /// non-capturing, so "$1" is the id digits, e.g. 123 from .../someone/videos/123; null when
        /// nothing matches.
        /// </summary>
        public static string GetVideoIdFromUrl(string url) => url.GetIdFromUrl(UrlValidationPattern, "$1");
        
        public static bool IsValidVideoUrl(string url) => url.IsValid(UrlValidationPattern);
        
        public static bool IsValidRedirectUrl(string url) => url.IsValid(UrlShortPattern);

        private static bool IsValid(this string url, string validationPattern)
        {
            url = url.CleanUrl();
            return !url.IsNullOrWhiteSpace() &&
                   Regex.Match(url, validationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Success;
        }
        
        private static string GetIdFromUrl(this string url, string validationPattern, string resultReplacement)
        {
            url = url.CleanUrl();
            Match match = Regex.Match(url, validationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return !match.Success ? null : match.Result(resultReplacement);
        }

        private static string CleanUrl(this string url) => url?.Trim();
    }
}
