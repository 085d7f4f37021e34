/*
 * Sends a JavaScript snippet as the script form field of a POST to utils/executeJsCode. The raw
 * response body comes back as a string without deserialization, so the caller must interpret
 * whatever text the server returns.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class JsExecuteApi : ApiBase, IJsExecuteApi
    {
        private const string JsExecuteRoute = "utils/executeJsCode";

        public JsExecuteApi(TinyRestClient client) : base(client)
        {
        }

        public Task<string> ExecuteJsAsync(string jsScript, CancellationToken cancellationToken = default) => Client.PostRequest(JsExecuteRoute)
                                                                                                                    .AddFormParameter("script", jsScript)
                                                                                                                    .ExecuteAsStringAsync(cancellationToken);
    }
}
