/*
 * Immutable result of one search: the query text, its items and, optionally, the data for fetching
 * the next page, which is null when the caller omits it.
 */
using System.Collections.Generic;

namespace Brilenex.MediaSources.YouTube.Models
{
    public class YouTubeSearchResponseData
    {
        public string Query { get; }
        public IReadOnlyCollection<YouTubeSearchResultItem> Items { get; }
        public YouTubeNextLinkRequestData NextLinkData { get; }

        public YouTubeSearchResponseData(string query, IReadOnlyCollection<YouTubeSearchResultItem> items,
            YouTubeNextLinkRequestData nextLinkData = null)
        {
            this.Query = query;
            this.Items = items;
            NextLinkData = nextLinkData;
        }
    }
}
