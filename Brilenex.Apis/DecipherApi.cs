/*
 * Talks to the backend's signature-decoder service: one call fetches decoder scripts for a video,
 * and the other reports that a given script failed. Both use the shared client and its default
 * timeout.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class DecipherApi : ApiBase, IDecipherApi
    {
        public DecipherApi(TinyRestClient client) : base(client)
        {
        }

        /// <summary>
        /// Sends the video id as the videoId query parameter. The reply holds a list of decoder
        /// scripts and the latest hash.
        /// </summary>
        public Task<DecipherResponse> GetScriptsByVideoIdAsync(string videoId, CancellationToken cancellationToken = default)
            => Client.GetRequest("ytSigDecoder/getDecoders")
                     .AddQueryParameter("videoId", videoId)
                     .ExecuteAsync<DecipherResponse>(cancellationToken);

        /// <summary>
        /// Sends a DELETE carrying videoId and the script hash, named decoderHash, as form fields.
        /// It returns true when the response body comes back null, empty or whitespace, and false
        /// when the server sends any text.
        /// </summary>
        public async Task<bool> SendDecoderFailureAsync(
            string videoId,
            string scriptHash,
            CancellationToken cancellationToken = default) => (await Client.DeleteRequest("ytSigDecoder/decoderFailure")
                                                                             .AddFormParameter("videoId", videoId)
                                                                             .AddFormParameter("decoderHash", scriptHash)
                                                                             .ExecuteAsync<string>(cancellationToken)
                                                                             .ConfigureAwait(false))
                                                             .IsNullOrWhiteSpace();
    }
}
