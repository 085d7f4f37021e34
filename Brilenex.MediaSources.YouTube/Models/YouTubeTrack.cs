/*
 * Immutable video entry that the track parser builds from page JSON, with the descriptive values
 * required and the view count and snippet optional. An omitted view count becomes zero and an
 * omitted snippet null. The parser also passes zero when no digits could be read.
 */
using System;

using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Models
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerDisplay("{Id}_{Title}")]
    public class YouTubeTrack
    {
        public string Id { get; }
        public TimeSpan Duration { get; }
        public string Title { get; }
        public string ThumbnailLink { get; }
        public string Uploader { get; }
        public ulong ViewCount { get; }
        public string DescriptionSnippet { get; }

        public YouTubeTrack(string id, TimeSpan duration, string title, string thumbnailLink, string uploader, ulong viewCount = default, string descriptionSnippet = default)
        {
            this.Id = id;
            this.Duration = duration;
            this.Title = title;
            this.ThumbnailLink = thumbnailLink;
            this.Uploader = uploader;
            this.ViewCount = viewCount;
            this.DescriptionSnippet = descriptionSnippet;
        }
    }
}
