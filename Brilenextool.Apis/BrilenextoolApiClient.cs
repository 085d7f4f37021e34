/*
 * Builds one TinyRestClient for a base address, tags every request with a User-Agent of the API
 * app name and app version, and passes that client to the PaddleApi it exposes.
 */
using System.Net.Http;
using Brilenex.Framework;
using Brilenex.Framework.Providers;
using Brilenextool.Apis;
using Tiny.RestClient;

namespace Brilenextool.Apis
{
    public class BrilenextoolApiClient : IBrilenextoolApiClient
    {
        public IPaddleApi PaddleApi { get; }

        /// <summary>
        /// Uses a new HttpClient, the default base address, and the provider's version.
        /// </summary>
        public BrilenextoolApiClient(IAppVersionProvider appVersionProvider)
            : this(new HttpClient(), ConfigurationTokens.DefaultBaseUrl, appVersionProvider.GetAppVersion())
        {
        }

        public BrilenextoolApiClient(HttpClient httpClient, string baseUrl, string appVersion)
        {
            TinyRestClient client = new TinyRestClient(httpClient, baseUrl);
            client.Settings.DefaultHeaders.Add("User-Agent", Brilenex.Apis.ConfigurationTokens.ApiAppName + " " + appVersion);
            // Runs inside the constructor, before PaddleApi is assigned.
            SecurityProtocolHelper.Setup();

            PaddleApi = new PaddleApi(client);
        }
    }
}
