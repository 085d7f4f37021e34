/*
 * Sends license status and activation requests through the injected client and deserializes each
 * JSON reply into ActiveStatusResponse; paths resolve against the client's base address.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenextool.Apis.Responses;
using Tiny.RestClient;

namespace Brilenextool.Apis
{
    public class PaddleApi : IPaddleApi
    {
        private readonly TinyRestClient _client;

        public PaddleApi(TinyRestClient client)
        {
            _client = client;
        }

        public Task<ActiveStatusResponse> GetUserIsActiveAsync(string userId, CancellationToken cancellationToken = default)
        {
            // A GET that sends userId as the deviceGuid query parameter.
            return _client.GetRequest("license/getStatusByDeviceGuid")
                .AddQueryParameter("deviceGuid", userId)
                .ExecuteAsync<ActiveStatusResponse>(cancellationToken);
        }

        public Task<ActiveStatusResponse> GetLicenseIsActiveAsync(string userId, string licenseKey, CancellationToken cancellationToken = default)
        {
            // Despite the name, this activates: a POST with form fields for app name, userId as
            // deviceGuid, and licenseKey.
            return _client.PostRequest("license/activateLicense")
                .AddFormParameter("app", Brilenex.Apis.ConfigurationTokens.ApiAppName)
                .AddFormParameter("deviceGuid", userId)
                .AddFormParameter("licenseKey", licenseKey)
                .ExecuteAsync<ActiveStatusResponse>(cancellationToken);
        }
    }
}
