/*
 * Declares splitting a title into an artist and a song title, and reports success as a bool.
 */
namespace Brilenex.Logic.Parsers
{
    public interface IArtistParser
    {
        bool TryParseArtistSong(
            string title,
            out string artist,
            out string songTitle
        );
    }
}
