/*
 * Builds a price client and a product client that share one HttpClient but each use their own base
 * address. The parameterless constructor supplies a new HttpClient and the built-in addresses. The
 * price client gets the first address and the product client the second, so swapping the
 * constructor arguments sends each call to the other service.
 */
using System.Net;
using System.Net.Http;
using Tiny.RestClient;

namespace Paddle.Apis
{
    public class PaddleApiClient : IPaddleApiClient
    {
        private const string ApiUrlV2 = "https://checkout.paddle.com/api/2.0/";
        private const string ApiUrlV3 = "https://v3.paddleapi.com/3.2/";

        public IPriceApi PriceApi { get; }

        public IProductApi ProductApi { get; }

        public PaddleApiClient()
            : this(new HttpClient(), ApiUrlV2, ApiUrlV3)
        {
        }

        public PaddleApiClient(HttpClient httpClient, string baseUrlV2, string baseUrlV3)
        {
            // OR-ing adds TLS 1.1 and 1.2 to the process-wide protocol set without removing any
            // protocol already enabled, and this runs on every construction.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            PriceApi = new PriceApi(new TinyRestClient(httpClient, baseUrlV2));

            ProductApi = new ProductApi(new TinyRestClient(httpClient, baseUrlV3));
        }
    }
}
