using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.YouTube;
using Brilenex.MediaSources.YouTube.Api;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Logic;
using Brilenex.MediaSources.YouTube.Logic.Decipherers;
using Brilenex.MediaSources.YouTube.Parsers;
using Brilenex.OperatingSystem.Registry;
using StandIn;

namespace YouTube.Tests
{
    /// <summary>
    /// The YouTube classes wired as the app wires them, with every site request sent to the
    /// stand-in server (input: Data/) and the backend at the same server.
    /// </summary>
    internal sealed class YouTubeSite : IDisposable
    {
        public YouTubeSite()
        {
            // The Data folder is read from beside the test binaries.
            Server = new StandInServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
            var urlBuilder = new YouTubeUrlBuilder();
            // One factory for every provider, so no site request leaves the machine.
            var factory = new RedirectingClientFactory(Server.Port);
            var parser = new YouTubeParser(urlBuilder);
            var queryParser = new YouTubeQueryParser();
            var backend = new BrilenexApiClient(new HttpClient(), "1.0", Server.BaseUrl, 10);
            var clock = new SystemClock();
            var cookies = new NoCookies();

            // Kept as a property so tests can call it directly.
            Decipherer = new Decipherer(new DeciphererAlgorithmProvider(
                backend.DecipherApi,
                new DeciphererAlgorithmCache(),
                new DeciphererAlgorithmExtractor(factory, urlBuilder),
                clock));
            MediaInfoProvider = new YouTubeMediaInfoProvider(
                factory,
                urlBuilder,
                parser,
                queryParser,
                new YouTubeTrackParser(),
                new YouTubeClientVersionProvider(Registry),
                new YouTubeApiProvider(factory, urlBuilder),
                Decipherer,
                new NSigDecoder(queryParser, parser, new JsAlgorithmProvider(backend.JsExecuteApi, clock)));
            PlaylistProvider = new YouTubePlaylistProvider(cookies, factory, urlBuilder, parser);
            ChannelProvider = new YouTubeChannelProvider(parser, cookies, factory, urlBuilder);
            SearchProvider = new YouTubeSearchProvider(
                factory,
                urlBuilder,
                parser,
                new YouTubeSearchResultParser(new YouTubeTrackParser(), new YouTubePlaylistParser(urlBuilder), new YouTubeChannelParser(urlBuilder), urlBuilder));
            Host = new YoutubeHost(MediaInfoProvider, new VideoDownloadInfoSelector(), PlaylistProvider, urlBuilder, ChannelProvider);
        }

        public StandInServer Server { get; }
        public MemoryRegistry Registry { get; } = new MemoryRegistry();
        public Decipherer Decipherer { get; }
        public YouTubeMediaInfoProvider MediaInfoProvider { get; }
        public YouTubePlaylistProvider PlaylistProvider { get; }
        public IYouTubeChannelProvider ChannelProvider { get; }
        public YouTubeSearchProvider SearchProvider { get; }
        public YoutubeHost Host { get; }

        public void Dispose()
        {
            // Of the providers, only PlaylistProvider is disposed here.
            PlaylistProvider.Dispose();
            Server.Dispose();
        }

        /// <summary>
        /// Test seam: clients whose requests go to the stand-in server, path and query kept.
        /// </summary>
        private sealed class RedirectingClientFactory : IYouTubeHttpClientFactory
        {
            private readonly int _port;

            public RedirectingClientFactory(int port)
            {
                _port = port;
            }

            /// <summary>
            /// useCookies is not read; a null header dictionary adds no headers.
            /// </summary>
            public HttpClient Create(IReadOnlyDictionary<string, string> defaultHeaderDictionary = null, bool useCookies = true)
            {
                var client = new HttpClient(new RedirectingHandler(_port));
                foreach (var header in defaultHeaderDictionary ?? new Dictionary<string, string>())
                {
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }

                return client;
            }
        }

        private sealed class RedirectingHandler : DelegatingHandler
        {
            private readonly int _port;

            public RedirectingHandler(int port) : base(new HttpClientHandler())
            {
                _port = port;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Host = "127.0.0.1", Port = _port }.Uri;
                return base.SendAsync(request, cancellationToken);
            }
        }

        private sealed class NoCookies : ICookieProvider
        {
            /// <summary>
            /// Never raised.
            /// </summary>
            public event EventHandler CookieCollectionChanged;

            /// <summary>
            /// A new empty collection on every call.
            /// </summary>
            public CookieCollection GetCookieCollection() => new CookieCollection();

            public bool IsContainCookiesWithDomain(string domain) => false;

            public string GetTempFilePathForCookiesByDomain(string domain) => null;
        }
    }

    internal sealed class MemoryRegistry : IRegistryAppSettingsProvider
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public TryGetResult<string> TryGetValue(string valueName)
            => Values.TryGetValue(valueName, out var value) ? TryGetResult.Found(value) : TryGetResult.NotFound<string>();

        /// <summary>
        /// Overwrites any earlier value and always succeeds.
        /// </summary>
        public TryResult TrySetValue(string valueName, string value)
        {
            Values[valueName] = value;
            return TryResult.Success;
        }

        /// <summary>
        /// throwOnMissingValue is not read; removing a missing name also returns Success.
        /// </summary>
        public TryResult TryDeleteKey(string valueName, bool throwOnMissingValue)
        {
            Values.Remove(valueName);
            return TryResult.Success;
        }
    }
}
