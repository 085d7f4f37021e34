/*
 * Immutable video metadata built by DailymotionMediaInfoProvider from the API response and turned
 * into SourceMediaInfo by the translator. When the API omitted a value, its string is empty or the
 * duration is zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Dailymotion.Models
{
    [ExcludeFromCodeCoverage]
    public class DailymotionMediaInfo
    {
        public readonly string Title;
        public readonly TimeSpan Duration;
        public readonly string Uploader;
        public readonly string PreviewSource;

        public DailymotionMediaInfo(string title, TimeSpan duration, string uploader, string previewSource)
        {
            this.Title = title;
            this.Duration = duration;
            this.Uploader = uploader;
            this.PreviewSource = previewSource;
        }
    }
}
