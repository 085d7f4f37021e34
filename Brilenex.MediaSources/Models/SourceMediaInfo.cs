using System;

namespace Brilenex.MediaSources.Models
{
    /// <summary>
    /// What a host tells about one video before it is downloaded. The clear URL is taken as the
    /// hosts pass it; nothing reads it.
    /// </summary>
    public class SourceMediaInfo
    {
        public SourceMediaInfo(string title, TimeSpan duration, string authorName, string thumbnailUrl, string clearUrl)
        {
            Title = title;
            Duration = duration;
            AuthorName = authorName;
            ThumbnailUrl = thumbnailUrl;
        }

        public string Title { get; }

        public TimeSpan Duration { get; }

        public string AuthorName { get; }

        public string ThumbnailUrl { get; }
    }
}
