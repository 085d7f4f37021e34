/*
 * Builds a new HttpClient, with its own handler, for each request to the service. Cookies from the
 * cookie provider are attached only when the caller asks for them and the collection is not empty;
 * otherwise the handler turns cookie handling off. Headers given by the caller replace the default
 * client-name and client-version pair. The version is read from the version provider when each
 * client is created, so a version learned later reaches only clients built afterwards. An Origin
 * header is added last unless the caller already supplied one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Brilenex.Framework;
using Brilenex.MediaSources.HttpProvider;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public class YouTubeHttpClientFactory : IYouTubeHttpClientFactory
    {
        private readonly ICookieProvider _cookieProvider;
        private readonly IYouTubeClientVersionProvider _clientVersionProvider;

        public YouTubeHttpClientFactory(
            ICookieProvider cookieProvider,
            IYouTubeClientVersionProvider clientVersionProvider
            )
        {
            _cookieProvider = cookieProvider;
            _clientVersionProvider = clientVersionProvider;
        }

        public HttpClient Create(
            IReadOnlyDictionary<string, string>? defaultHeaderDictionary = null,
            bool useCookies = true
            )
        {
            HttpClient httpClient;
            
            var cookieCollection = _cookieProvider.GetCookieCollection();

            if (useCookies && cookieCollection.Count > 0)
            {
                var cookieContainer = new CookieContainer();

                ActionHelper
                    .SafeCall(() => { cookieContainer.Add(cookieCollection); });

                httpClient = new HttpClient(new HttpClientHandler
                {
                    CookieContainer = cookieContainer,
                    UseCookies = true,
                });
            }
            else
            {
                // With UseCookies false the handler neither sends cookies nor keeps any that
                // responses set.
                httpClient = new HttpClient(new HttpClientHandler { UseCookies = false });
            }

            // Any non-null dictionary, even an empty one, suppresses both default headers.
            if (defaultHeaderDictionary != null)
            {
                foreach (var keyValuePair in defaultHeaderDictionary)
                {
                    httpClient.DefaultRequestHeaders.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            else
            {
                httpClient.DefaultRequestHeaders
                    .Add(ConfigurationTokens.RequestHeaderClientName, ConfigurationTokens.RequestHeaderClientNameValue);

                httpClient.DefaultRequestHeaders
                    .Add(ConfigurationTokens.RequestHeaderVersion, _clientVersionProvider.GetClientVersion());
            }

            // Checked after the caller's headers are applied so that a supplied Origin is kept
            // rather than duplicated.
            if (!httpClient.DefaultRequestHeaders.Contains("Origin"))
            {
                httpClient.DefaultRequestHeaders
                    .Add("Origin", "https://www.youtube.com");
            }

            return httpClient;
        }
    }
}
