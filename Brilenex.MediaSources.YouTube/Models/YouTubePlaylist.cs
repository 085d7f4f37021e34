/*
 * Immutable playlist description built through one of two constructors. The first takes only a
 * title, a header track count and a ready track list, leaving the identifier, thumbnail, URL and
 * snippet null. The second takes those descriptive values and sets the track list to a new empty
 * list, so on that path TrackList is never null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube.Models
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerDisplay("{Id}_{Title}")]
    public class YouTubePlayList
    {
        public string Id { get; }
        public string Title { get; }
        public string ThumbnailLink { get; }
        public int HeaderTrackCount { get; }
        public string Url { get; }
        public string DescriptionSnippet { get; }
        public IReadOnlyCollection<YouTubeTrack> TrackList { get; }

        public YouTubePlayList(string title, int headerTrackCount, IReadOnlyCollection<YouTubeTrack> trackList)
        {

            this.Title = title;
            this.HeaderTrackCount = headerTrackCount;
            this.TrackList = trackList;
        }

        public YouTubePlayList(string id, string title, string thumbnailLink, int headerTrackCount, string url, string descriptionSnippet)
        {
            this.Id = id;
            this.Title = title;
            this.ThumbnailLink = thumbnailLink;
            this.HeaderTrackCount = headerTrackCount;
            this.Url = url;
            this.DescriptionSnippet = descriptionSnippet;
            this.TrackList = new List<YouTubeTrack>(0);
        }
    }
}
