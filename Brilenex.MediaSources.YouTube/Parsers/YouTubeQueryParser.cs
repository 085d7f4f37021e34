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
            
            // A value keeps any further "=" (base64 padding); a repeated name keeps its first value.
            return queryString.Split(new[] {"&"}, StringSplitOptions.None)
                .Select(parameter => parameter.Split(new[] {"="}, 2, StringSplitOptions.None))
                .GroupBy(nameAndValue => nameAndValue[0].Trim())
                .ToDictionary
                (
                    group => group.Key,
                    group => group.First().Length == 2 ? WebUtility.UrlDecode(group.First()[1]) : string.Empty
                );
        }
    }
}
