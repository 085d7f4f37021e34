using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using JetBrains.Annotations;
using Brilenex.Framework;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    [UsedImplicitly]
    public class YouTubeQueryParser : IYouTubeQueryParser
    {
        public IReadOnlyDictionary<string, string> ParseQueryString(string queryString)
        {
            if (queryString.IsNullOrWhiteSpace())
            {
                return new Dictionary<string, string>();
            }

            if (queryString.Contains("?"))
            {
                queryString = queryString.Substring(queryString.IndexOf('?') + 1);
            }
            
            return queryString.Split(new[] {"&"}, StringSplitOptions.None)
                .Select(h => h.Split(new[] {"="}, StringSplitOptions.None))
                .ToDictionary
                (
                    strings => strings[0].Trim(),
                    strings => strings.Length == 2 ? WebUtility.UrlDecode(strings[1]) : string.Empty
                );
        }
    }
}
