using System;
using System.Text.RegularExpressions;
using Brilenex.Framework;

namespace Brilenex.Logic.Parsers
{
  public class SearchEngineQueryParser : ISearchEngineQueryParser
  {
    private const string GoogleSearchQueryRegex = @"google\..{1,3}\/search\?&?q=(?<query>.*?)(?:&|$)";
    private const string BingSearchQueryRegex = @"bing\..{1,3}\/.*search\?&?q=(?<query>.*?)(?:&|$)";

    /// <summary>
    /// Returns the decoded q parameter of a Google or Bing search URL, or an empty string when
    /// neither matches or decoding throws.
    /// </summary>
    public string GetSearchQuery(string url)
    {
      try
      {
        string unescapedUrl = url.UrlDecode();

        Match googleMatch = Regex.Match(unescapedUrl, GoogleSearchQueryRegex);
        if (googleMatch.Success)
        {
          // The URL is decoded before matching, so "+" for spaces is converted here by hand.
          return googleMatch.Groups["query"].Value.Replace("+", " ");
        }

        Match bingMatch = Regex.Match(unescapedUrl, BingSearchQueryRegex);
        if (bingMatch.Success)
        {
          return bingMatch.Groups["query"].Value.Replace("+", " ");
        }
      }
      catch
      {
      }

      return string.Empty;
    }
  }
}
