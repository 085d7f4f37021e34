/*
 * Declares extracting a search query string from a URL string.
 */
namespace Brilenex.Logic.Parsers
{
    public interface ISearchEngineQueryParser
    {
        string GetSearchQuery(
            string url
        );
    }
}
