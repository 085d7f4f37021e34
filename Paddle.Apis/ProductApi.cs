/*
 * Posts a form to product/data carrying two fixed values and one product id, then deserializes the
 * JSON reply into a ProductDataResponse. The base address comes from the TinyRestClient passed in.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Paddle.Apis.Responses.V3;
using Tiny.RestClient;

namespace Paddle.Apis
{
    public interface IProductApi
    {
        Task<ProductDataResponse> GetAsync(
            string productId,
            CancellationToken cancellationToken = default(CancellationToken));
    }

    public class ProductApi : IProductApi
    {
        private readonly TinyRestClient _client;

        /// <summary>
        /// Static fields shared by every instance; both values go into every request's form.
        /// </summary>
        private static readonly string VendorId = "YOUR_VENDOR_ID";
        private static readonly string ApiKey = "YOUR_API_KEY";
        public ProductApi(TinyRestClient client)
        {
            _client = client;
        }

        public Task<ProductDataResponse> GetAsync(string productId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both null and empty ids throw ArgumentNullException, while an id made only of
            // whitespace is sent as it stands.
            if (string.IsNullOrEmpty(productId))
            {
                throw new ArgumentNullException(nameof(productId));
            }

            var request = _client.PostRequest("product/data")
                .AddFormParameter("api_key", ApiKey)
                .AddFormParameter("vendor_id", VendorId)
                .AddFormParameter("product_id", productId);

            return request.ExecuteAsync<ProductDataResponse>(cancellationToken);
        }
    }
}
