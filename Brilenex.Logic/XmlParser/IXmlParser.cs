/*
 * Declares generic parsing of text into a reference type T, wrapped in a TryResult.
 */
using Brilenex.Framework;

namespace Brilenex.Logic.XmlParser
{
    public interface IXmlParser
    {
        TryResult<T> TryParse<T>(
            string text
        ) where T : class;
    }
}
