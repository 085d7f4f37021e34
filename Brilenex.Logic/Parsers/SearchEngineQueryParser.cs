/*
 * Pulls the q parameter out of a Google or Bing search URL whose domain ends in one to three
 * characters, up to the next "&" or the end. It returns the decoded value, or an empty string when
 * neither pattern matches or an exception is thrown.
 */
using System;
using System.Text.RegularExpressions;
using Brilenex.Framework;

namespace Brilenex.Logic.Parsers
{
  public class SearchEngineQueryParser : ISearchEngineQueryParser
  {
    private const string GoogleSearchQueryRegex = @"google\..{1,3}\/search\?&?q=(?<query>.*?)(?:&|$)";
    private const string BingSearchQueryRegex = @"bing\..{1,3}\/.*search\?&?q=(?<query>.*?)(?:&|$)";

    public string GetSearchQuery(string url)
    {
      try
      {
        Match googleMatch = Regex.Match(url, GoogleSearchQueryRegex);
        if (googleMatch.Success)
        {
          // Only the query value is decoded, "+" for spaces first, so escaped "+" and "&" stay.
          return googleMatch.Groups["query"].Value.Replace("+", " ").UrlDecode();
        }

        // Google is tested first, so a URL that matches both patterns yields the Google query.
        Match bingMatch = Regex.Match(url, BingSearchQueryRegex);
        if (bingMatch.Success)
        {
          return bingMatch.Groups["query"].Value.Replace("+", " ").UrlDecode();
        }
      }
      catch
      {
      }

      return string.Empty;
    }
  }
}
