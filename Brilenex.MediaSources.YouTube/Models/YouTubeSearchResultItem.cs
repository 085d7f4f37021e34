/*
 * Immutable search hit whose constructor requires the identifier, duration, title, thumbnail,
 * uploader, URL and URL check result, while the remaining values are optional. Omitted counts
 * become zero and omitted strings null, so a zero count cannot be told apart from one that was
 * never supplied. The debugger display combines the identifier, check result and title.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brilenex.MediaSources.Enums;

namespace Brilenex.MediaSources.YouTube.Models
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerDisplay("{Id}_{UrlCheckResult}_{Title}")]
    public class YouTubeSearchResultItem
    {
        public string Id { get; }
        public TimeSpan Duration { get; }
        public string Title { get; }
        public string ThumbnailLink { get; }
        public string Uploader { get; }
        public ulong ViewCount { get; }
        public string DescriptionSnippet { get; }
        public string Url { get; }

        public int VideoCount { get; }
        public string SubscriberCountText { get; }

        public MediaSourceUrlCheckResult UrlCheckResult { get; }


        public YouTubeSearchResultItem(string id, TimeSpan duration, string title, string thumbnailLink, string uploader,
            string url, MediaSourceUrlCheckResult urlCheckResult, ulong viewCount = default, int videoCount = default,
            string subscriberCountText = default, string descriptionSnippet = default)
        {
            this.Id = id;
            this.Duration = duration;
            this.Title = title;
            this.ThumbnailLink = thumbnailLink;
            this.Uploader = uploader;
            this.Url = url;
            this.UrlCheckResult = urlCheckResult;
            this.ViewCount = viewCount;
            this.VideoCount = videoCount;
            this.SubscriberCountText = subscriberCountText;
            this.DescriptionSnippet = descriptionSnippet;
        }
    }
}
