/*
 * Holds an immutable snapshot of an audio file's text tags and numbering, passed between callers
 * and the editor as read-only fields set once in the constructor.
 */
namespace Brilenex.ID3Tags.Models
{
    public class ID3TagsInfo
    {
        public readonly string Title;

        public readonly string Performer;

        public readonly string AlbumArtist;

        public readonly string Album;

        public readonly string Genre;

        public readonly string Composer;

        public readonly string Lyrics;

        public readonly string Comment;

        /// <summary>
        /// Year, Disc and Track default to 0 when not given, and SetTags writes them to the file as
        /// they are.
        /// </summary>
        public readonly uint Year;

        public readonly uint Disc;

        public readonly uint Track;

        /// <summary>
        /// Every argument is optional, so callers can name only the fields they set. Strings left
        /// out stay null, and SetTags turns them into empty strings for the multi-valued fields.
        /// </summary>
        public ID3TagsInfo(string title = null,
            string performer = null,
            string album = null,
            string albumArtist = null,
            string composer = null,
            string genre = null,
            string lyrics = null,
            string comment = null,
            uint year = 0,
            uint disc = 0,
            uint track = 0)
        {
            this.Title = title;
            this.Performer = performer;
            this.Album = album;
            this.AlbumArtist = albumArtist;
            this.Composer = composer;
            this.Genre = genre;
            this.Lyrics = lyrics;
            this.Comment = comment;
            this.Year = year;
            this.Disc = disc;
            this.Track = track;
        }
    }
}
