using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Vimeo.Models
{
    /// <summary>
    /// Immutable metadata for one video as read from the player config.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class VimeoMediaInfo
    {
        public readonly string Title;
        public readonly TimeSpan Duration;
        public readonly string Uploader;
        /// <summary>
        /// Preview picture URL, taken from the 640-wide thumbnail or left as an empty string.
        /// </summary>
        public readonly string PreviewSource;
        
        public VimeoMediaInfo(string title, TimeSpan duration, string uploader, string previewSource)
        {
            Title = title;
            Duration = duration;
            Uploader = uploader;
            PreviewSource = previewSource;
        }
    }
}
