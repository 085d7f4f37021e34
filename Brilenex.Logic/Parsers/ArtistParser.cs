/*
 * Splits a title such as "Artist - Song (Official Video)" into artist and song title. It first
 * strips featuring credits, pipe and lyrics tails, and bracketed, braced or starred parts, then
 * tries a dash split and a colon split and prefers the dash. The song part is cleaned by
 * ParseSongTitle.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Brilenex.Framework;

namespace Brilenex.Logic.Parsers
{
  public class ArtistParser : IArtistParser
  {
    public bool TryParseArtistSong(string title, out string artist, out string songTitle)
    {
      // Remove remixes
      string newTitle = Regex.Replace(title, @"ft\.(.+?){1,}|(f|F)(ea|)t\.(.+?){1,}|\|(.+?){1,}|lyrics(.+?){1,}|Lyrics(.+?){1,}|\((.+?)\)|\{(.+?)\}|\[(.+?)\]|\*(.+?)\*", "");

      // The artist part may hold only ASCII letters, digits, whitespace and a few punctuation
      // marks, so a title with any other character before the dash does not split.
      string[] dashSongMatchArray = Regex.Split(
        newTitle, 
        @"^([a-zA-Z0-9!\'\`\+\(\)\[\]\s.,]+)\s?-\s?(.+)$",
        RegexOptions.IgnorePatternWhitespace);

      string[] colonSongMatchArray = Regex.Split(
        newTitle,
        @"^([a-zA-Z0-9!\'\`\+\(\)\[\]\s.,]+)\s?:\s?(.+)$",
        RegexOptions.IgnorePatternWhitespace);

      // Regex.Split with capture groups returns the groups between empty strings: "Artist - Song "
      // gives ["", "Artist ", "Song ", ""], filtered to two parts and trimmed to "Artist" and
      // "Song"; with no match Split returns only the title.
      if (dashSongMatchArray.Length > 1 || colonSongMatchArray.Length > 1)
      {
        string[] songMatchArrayFinal = 
          (dashSongMatchArray.Length > 1 ? dashSongMatchArray : colonSongMatchArray)
          .Where(x => !x.IsNullOrEmpty())
          .ToArray();//remove all empty and null strings from array

        if (songMatchArrayFinal.Length > 1)
        {
          artist = songMatchArrayFinal[0].IsNullOrEmpty() ? string.Empty : songMatchArrayFinal[0].Trim();
          songTitle = ParseSongTitle(songMatchArrayFinal[1]).Trim();

          return !artist.IsNullOrWhiteSpace() && !songTitle.IsNullOrWhiteSpace();
        }
      }

      artist = string.Empty;
      songTitle = string.Empty;

      return false;
    }

    private static string ParseSongTitle(string title)
    {
      string newTitle = Regex.Replace(title, @"ft\.(.+?){1,}|\((.+?)\)|\[(.+?)\]", "");
      // These removals are case-sensitive, unlike the first pass, which also matched "Lyrics".
      newTitle = newTitle.Replace("lyrics", "").Replace("official video", "").Replace("\"", "");
      newTitle = Regex.Replace(newTitle, @"\s-$", "");

      if (!newTitle.IsNullOrWhiteSpace())
      {
        return newTitle;
      }

      return string.Empty;
    }
  }
}
