/*
 * Immutable record of one channel's identity, display data and counts, set once by the constructor
 * and exposed through get-only properties. The subscriber count is kept as the text it was given,
 * while the video count is an int. The constructor checks and converts nothing, so null or empty
 * strings pass straight through.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Models
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerDisplay("{Id}_{Title}")]
    public class YouTubeChannel
    {
        public string Id { get; }
        public string Title { get; }
        public string ThumbnailLink { get; }
        public int VideoCount { get; }
        public string SubscriberCountText { get; }
        public string Url { get; }
        public string DescriptionSnippet { get; }


        public YouTubeChannel(string id, string title, string thumbnailLink, int videoCount, string subscriberCountText,
            string url, string descriptionSnippet)
        {
            this.Id = id;
            this.Title = title;
            this.ThumbnailLink = thumbnailLink;
            this.VideoCount = videoCount;
            this.SubscriberCountText = subscriberCountText;
            this.Url = url;
            this.DescriptionSnippet = descriptionSnippet;
        }
    }
}
