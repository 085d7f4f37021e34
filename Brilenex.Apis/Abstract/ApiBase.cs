using Tiny.RestClient;

namespace Brilenex.Apis.Abstract
{
    /// <summary>
    /// Base for backend APIs that share one TinyRestClient.
    /// </summary>
    public abstract class ApiBase
    {
        /// <summary>
        /// Shared across all APIs built by BrilenexApiClient.
        /// </summary>
        protected TinyRestClient Client;

        protected ApiBase(TinyRestClient client)
        {
            Client = client;
        }
    }
}
