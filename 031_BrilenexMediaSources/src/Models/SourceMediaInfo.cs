using System;

namespace Brilenex.MediaSources.Models
{
    /// <summary>
    /// What a host tells about one video before it is downloaded.
    /// </summary>
    public class SourceMediaInfo
    {
        public SourceMediaInfo(string title, TimeSpan duration, string authorName, string thumbnailUrl, string clearUrl)
        {
            Title = title;
            Duration = duration;
            AuthorName = authorName;
            ThumbnailUrl = thumbnailUrl;
            ClearUrl = clearUrl;
        }

        public string Title { get; }

        public TimeSpan Duration { get; }

        public string AuthorName { get; }

        public string ThumbnailUrl { get; }

        /// <summary>
        /// The video's URL without extra parameters.
        /// </summary>
        public string ClearUrl { get; }
    }
}
