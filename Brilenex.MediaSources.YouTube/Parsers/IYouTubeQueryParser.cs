/*
 * Declares turning a query string into a read-only string-to-string dictionary.
 */
using System.Collections.Generic;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public interface IYouTubeQueryParser
    {
        IReadOnlyDictionary<string, string> ParseQueryString(string queryString);
    }
}
