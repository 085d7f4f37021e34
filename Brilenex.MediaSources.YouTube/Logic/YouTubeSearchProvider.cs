using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Exceptions;
using Brilenex.MediaSources.YouTube.Models;
using Brilenex.MediaSources.YouTube.Parsers;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Logic
{
    /// <summary>
    /// The first page is the results page of the query; later pages are continuation requests to
    /// the search API with the key, context and token taken from the page before.
    /// </summary>
    public class YouTubeSearchProvider : IYouTubeSearchProvider
    {
        private readonly IYouTubeHttpClientFactory _youTubeHttpClientFactory;
        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;
        private readonly IYouTubeParser _youTubeParser;
        private readonly IYouTubeSearchResultParser _youTubeSearchResultParser;

        public YouTubeSearchProvider(
            IYouTubeHttpClientFactory youTubeHttpClientFactory,
            IYouTubeUrlBuilder youTubeUrlBuilder,
            IYouTubeParser youTubeParser,
            IYouTubeSearchResultParser youTubeSearchResultParser)
        {
            _youTubeHttpClientFactory = youTubeHttpClientFactory;
            _youTubeUrlBuilder = youTubeUrlBuilder;
            _youTubeParser = youTubeParser;
            _youTubeSearchResultParser = youTubeSearchResultParser;
        }

        /// <summary>
        /// Creates a new client for each call and disposes it. Throws HttpRequestException on a
        /// non-success status, and YouTubeException when the page holds no initial data. The query
        /// is URL-encoded before the URL is built.
        /// </summary>
        public async Task<YouTubeSearchResponseData> GetSearchResultAsync(string query, CancellationToken cancellationToken = default(CancellationToken))
        {
            string page;
            using (HttpClient client = _youTubeHttpClientFactory.Create())
            using (HttpResponseMessage response = await client
                       .GetAsync(_youTubeUrlBuilder.GetYoutubeSearchQueryUrl(WebUtility.UrlEncode(query)), cancellationToken)
                       .ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                page = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            JObject initialData = _youTubeParser.GetInitialDataJObject(page);
            if (initialData == null)
            {
                throw new YouTubeException("Search results not found");
            }

            // GetSearchNextResultAsync reads the key and context back from the returned data, so
            // later pages need only that data.
            YouTubeNextLinkRequestData nextLinkData = _youTubeParser.GetLinkToNextContent(
                initialData,
                _youTubeParser.GetInnerTubeApiKey(page),
                _youTubeParser.GetInnerTubeContext(page));

            return new YouTubeSearchResponseData(query, _youTubeSearchResultParser.GetYouTubeItems(initialData), nextLinkData);
        }

        /// <summary>
        /// The answer carries no query text, so Query is empty on later pages.
        /// </summary>
        public async Task<YouTubeSearchResponseData> GetSearchNextResultAsync(YouTubeNextLinkRequestData nextLinkRequestData)
        {
            // Same body shape as the playlist continuation requests; clickTrackingParams is sent
            // only when present.
            var body = new JObject
            {
                new JProperty("context", nextLinkRequestData.InnerTubeContext),
                new JProperty("continuation", nextLinkRequestData.NextRequestToken)
            };

            if (!nextLinkRequestData.ClickTrackingParams.IsNullOrWhiteSpace())
            {
                body.Add(new JProperty("clickTrackingParams", nextLinkRequestData.ClickTrackingParams));
            }

            string json;
            using (HttpClient client = _youTubeHttpClientFactory.Create())
            using (var content = new StringContent(body.ToString(), Encoding.UTF8, "application/json"))
            using (HttpResponseMessage response = await client
                       .PostAsync(_youTubeUrlBuilder.GetYoutubeSearchApiUrl(nextLinkRequestData.InnerTubeApiKey), content)
                       .ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            // A body that is not a JSON object makes JObject.Parse throw, and nothing here catches
            // it.
            JObject nextPage = JObject.Parse(json);
            YouTubeNextLinkRequestData nextLinkData = _youTubeParser.GetLinkToNextContent(
                nextPage,
                nextLinkRequestData.InnerTubeApiKey,
                nextLinkRequestData.InnerTubeContext);

            return new YouTubeSearchResponseData(string.Empty, _youTubeSearchResultParser.GetYouTubeItems(nextPage), nextLinkData);
        }
    }
}
