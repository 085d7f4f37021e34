/*
 * Downloads a page over HTTP and pulls media details out of its raw HTML with regular expressions.
 * GetMediaInfoAsync reads the og:title and og:image meta tags and an uploader name from embedded
 * JSON, while GetDownloadUrlAsync reads og:video. Each call fetches the page again, and nothing is
 * cached. A tag's value is extracted by deleting the fixed tag prefix and suffix from the matched
 * text.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.MediaSources.Instagram.Models;

namespace Brilenex.MediaSources.Instagram.Providers
{
    public class InstagramMediaInfoProvider : IInstagramMediaInfoProvider
    {
        /// <summary>
        /// Each og pattern matches from the tag opening up to the first '&gt;' without crossing
        /// another '&lt;', and Regex.Match keeps only the first such tag in the page.
        /// </summary>
        private const string TitlePattern = @"<meta property=""og:title""[^<]+?>";
        private const string PreviewSourcePattern = @"<meta property=""og:image""[^<]+?>";
        private const string DownloadUrlPattern = @"<meta property=""og:video""[^<]+?>";
        private const string UploaderPattern = "\\\"alternateName\"\\s*:\\s*\"\\@(?<Uploader>.*?)\\\"";

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Without an injected client, this instance creates its own HttpClient.
        /// </summary>
        public InstagramMediaInfoProvider(HttpClient httpClient = null)
        {
            _httpClient = httpClient ?? new HttpClient();
        }

        public async Task<InstagramMediaInfo> GetMediaInfoAsync(string url)
        {
            // GetStringAsync throws on a non-success status code, so such failures reach the
            // caller rather than producing null.
            string pageSource = await this._httpClient.GetStringAsync(url)
                .ConfigureAwait(false);

            string title = ParseTitle(pageSource);
            string previewSource = ParsePreviewSource(pageSource);

            // Null is returned only when both title and preview are missing or blank. A missing
            // uploader alone just gives an empty string.
            if (title.IsNullOrWhiteSpace() && previewSource.IsNullOrWhiteSpace())
            {
                return null;
            }

            return new InstagramMediaInfo(title, GetUploader(pageSource), previewSource);
        }

        public async Task<string> GetDownloadUrlAsync(string url)
        {
            string pageSource = await this._httpClient.GetStringAsync(url)
                .ConfigureAwait(false);

            return ParseDownloadUrl(pageSource);
        }

        private static string GetUploader(string pageSource)
        {
            var uploaderMatch = Regex.Match(pageSource, UploaderPattern,
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            if (false == uploaderMatch.Success)
            {
                return string.Empty;
            }

            return uploaderMatch.Groups["Uploader"].Value;
        }

        private static string ParseDownloadUrl(string pageSource)
        {
            var downloadUrlMatch = Regex.Match(pageSource, DownloadUrlPattern, RegexOptions.CultureInvariant);
            if (!downloadUrlMatch.Success)
            {
                return null;
            }

            // Stripping only works when the tag is written exactly as property then content with "
            // />"; other attribute order or spacing leaves markup in the result. The attribute
            // value is HTML-encoded, so "&amp;" between query parameters becomes "&".
            return downloadUrlMatch.Value
                .Replace("<meta property=\"og:video\" content=\"", "")
                .Replace("\" />", "").HtmlDecode();
        }

        private static string ParsePreviewSource(string pageSource)
        {
            var previewMatch = Regex.Match(pageSource, PreviewSourcePattern, RegexOptions.CultureInvariant);
            if (!previewMatch.Success)
            {
                return null;
            }

            return previewMatch.Value.Replace("<meta property=\"og:image\" content=\"", "")
                .Replace("\" />", "").HtmlDecode();
        }

        private static string ParseTitle(string pageSource)
        {
            var titleMatch = Regex.Match(pageSource, TitlePattern, RegexOptions.CultureInvariant);

            if (!titleMatch.Success)
            {
                return null;
            }

            // The title is not HTML-decoded, so any entities stay as written in the page.
            return titleMatch.Value.Replace("<meta property=\"og:title\" content=\"", "")
                .Replace("\" />", "");

        }
    }
}
