// Stand-in for the Tiny.RestClient package (not served by the registry): only the types and members the
// callers use. Requests go through the given HttpClient; JSON is read with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Tiny.RestClient
{
    public class TinyRestClient
    {
        private readonly HttpClient _httpClient;
        private readonly string _serverAddress;

        public TinyRestClient(HttpClient httpClient, string serverAddress)
        {
            _httpClient = httpClient;
            _serverAddress = serverAddress.EndsWith("/") ? serverAddress : serverAddress + "/";
        }

        public RestClientSettings Settings { get; } = new RestClientSettings();

        public Request GetRequest(string route = null) => new Request(this, HttpMethod.Get, route);

        public Request PostRequest(string route) => new Request(this, HttpMethod.Post, route);

        public Request DeleteRequest(string route) => new Request(this, HttpMethod.Delete, route);

        internal async Task<HttpResponseMessage> SendAsync(Request request, CancellationToken cancellationToken)
        {
            var uri = _serverAddress + request.Route + request.QueryString();
            var message = new HttpRequestMessage(request.Method, new Uri(uri));
            foreach (var header in Settings.DefaultHeaders)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (request.FormParameters.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(request.FormParameters);
            }

            var timeout = request.Timeout ?? Settings.DefaultTimeout;
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (timeout.HasValue)
                {
                    timeoutSource.CancelAfter(timeout.Value);
                }
                try
                {
                    return await _httpClient.SendAsync(message, timeoutSource.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested && timeoutSource.IsCancellationRequested)
                {
                    throw new TimeoutException($"The request to {uri} timed out after {timeout.Value}.");
                }
            }
        }

        internal JsonSerializer Serializer => Settings.Formatters.Default?.JsonSerializer ?? JsonSerializer.CreateDefault();
    }

    public class RestClientSettings
    {
        public Headers DefaultHeaders { get; } = new Headers();

        public TimeSpan? DefaultTimeout { get; set; }

        public Formatters Formatters { get; } = new Formatters();
    }

    public class Headers : List<KeyValuePair<string, string>>
    {
        public void Add(string name, string value) => Add(new KeyValuePair<string, string>(name, value));
    }

    public class Formatters
    {
        internal JsonFormatter Default { get; private set; }

        public void Add(JsonFormatter formatter, bool isDefault)
        {
            if (isDefault || Default == null)
            {
                Default = formatter;
            }
        }
    }

    public class JsonFormatter
    {
        public JsonSerializer JsonSerializer { get; } = JsonSerializer.CreateDefault();
    }

    public interface IExecutableRequest
    {
        Task<HttpResponseMessage> ExecuteAsHttpResponseMessageAsync(CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// One request of a <see cref="TinyRestClient"/>; the Add*/With* methods change this request and return it.
    /// </summary>
    public class Request : IExecutableRequest
    {
        private readonly TinyRestClient _client;
        private readonly List<KeyValuePair<string, string>> _queryParameters = new List<KeyValuePair<string, string>>();

        internal Request(TinyRestClient client, HttpMethod method, string route)
        {
            _client = client;
            Method = method;
            Route = route ?? "";
        }

        internal HttpMethod Method { get; }

        internal string Route { get; }

        internal List<KeyValuePair<string, string>> FormParameters { get; } = new List<KeyValuePair<string, string>>();

        internal TimeSpan? Timeout { get; private set; }

        public Request AddQueryParameter(string name, string value)
        {
            _queryParameters.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public Request AddQueryParameter(string name, double value) => AddQueryParameter(name, value.ToString(CultureInfo.InvariantCulture));

        public Request AddFormParameter(string name, string value)
        {
            FormParameters.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public Request WithTimeout(TimeSpan timeout)
        {
            Timeout = timeout;
            return this;
        }

        internal string QueryString()
            => _queryParameters.Count == 0
                   ? ""
                   : "?" + string.Join("&", _queryParameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));

        public Task<HttpResponseMessage> ExecuteAsHttpResponseMessageAsync(CancellationToken cancellationToken = default(CancellationToken))
            => _client.SendAsync(this, cancellationToken);

        public async Task<string> ExecuteAsStringAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var response = await _client.SendAsync(this, cancellationToken).ConfigureAwait(false))
            {
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"{Method} {response.RequestMessage?.RequestUri} answered {(int)response.StatusCode} {response.ReasonPhrase}: {content}");
                }
                return content;
            }
        }

        public async Task<T> ExecuteAsync<T>(CancellationToken cancellationToken = default(CancellationToken))
        {
            var content = await ExecuteAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(content))
            {
                return default(T);
            }
            using (var reader = new JsonTextReader(new StringReader(content)))
            {
                return _client.Serializer.Deserialize<T>(reader);
            }
        }
    }
}
