/*
 * Declares creating an HttpClient; default headers are optional and null by default, and cookies
 * default to on.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public interface IYouTubeHttpClientFactory
    {
        HttpClient Create(
            IReadOnlyDictionary<string, string> defaultHeaderDictionary = null,
            bool useCookies = true);
    }
}
