/*
 * Immutable bundle of a media item's descriptive values and an error message, held in public
 * readonly fields. The constructor copies every argument as given and checks nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Models
{
    [ExcludeFromCodeCoverage]
    public class YouTubeMediaInfo
    {
        public readonly string Title;
        public readonly TimeSpan Duration;
        public readonly string Uploader;
        public readonly string PreviewSource;
        public readonly string ErrorMessage;

        public YouTubeMediaInfo(string title, TimeSpan duration, string uploader, string previewSource, string errorMessage)
        {
            Title = title;
            Duration = duration;
            Uploader = uploader;
            PreviewSource = previewSource;
            ErrorMessage = errorMessage;
        }
    }
}
