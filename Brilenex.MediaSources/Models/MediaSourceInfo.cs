using System;
using System.Collections.Generic;
using Brilenex.MediaSources.Enums;

namespace Brilenex.MediaSources.Models
{
    /// <summary>
    /// A video or a playlist to add as a download task; a playlist holds its videos in Entries,
    /// a video has an empty Entries.
    /// </summary>
    public class MediaSourceInfo
    {
        public MediaSourceInfo(string id, string title, string uploader, TimeSpan duration, string previewUrl,
            string url, MediaSourceType type, IReadOnlyCollection<MediaSourceInfo> entries = null)
        {
            Id = id;
            Title = title;
            Uploader = uploader;
            Duration = duration;
            PreviewUrl = previewUrl;
            Url = url;
            Type = type;
            Entries = entries ?? new MediaSourceInfo[0];
        }

        public string Id { get; }

        public string Title { get; }

        public string Uploader { get; }

        public TimeSpan Duration { get; }

        public string PreviewUrl { get; }

        public string Url { get; }

        public MediaSourceType Type { get; }

        public IReadOnlyCollection<MediaSourceInfo> Entries { get; }
    }
}
