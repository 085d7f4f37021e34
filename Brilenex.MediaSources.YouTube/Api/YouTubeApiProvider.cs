/*
 * Fetches a video's player data by POSTing a JSON body that describes an Android client, then
 * parsing the reply into a JObject. The URL comes from the injected URL builder, given the
 * InnerTube key. One HttpClient is built once in the constructor with fixed headers and serves
 * every call. Dispose releases it, so an instance should outlive many requests and be disposed
 * after the last one. Any exception raised inside the call, including the one made for a
 * non-success status, is returned as a failed TryResult instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Exceptions;
using Brilenex.MediaSources.YouTube.Logic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Api
{
    public class YouTubeApiProvider : IYouTubeApiProvider , IDisposable
    {
        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;
        /// <summary>
        /// Owned by this instance: it is created in the constructor, reused by every call and
        /// disposed only in Dispose.
        /// </summary>
        private readonly HttpClient         _androidHttpClient;

        /// <summary>
        /// The static header dictionary is initialized before any instance constructor runs, so it
        /// is populated when handed to the factory here, and these headers stay fixed for the
        /// client's lifetime.
        /// </summary>
        public YouTubeApiProvider ( IYouTubeHttpClientFactory youTubeHttpClientFactory , IYouTubeUrlBuilder youTubeUrlBuilder )
        {
            _youTubeUrlBuilder  = youTubeUrlBuilder;
            _androidHttpClient  = youTubeHttpClientFactory.Create ( AndroidApiHeaderDictionary , false );
        }

        /// <summary>
        /// On success the parsed JObject is returned directly and converted implicitly to a
        /// successful TryResult. Cancellation through the token ends in the catch below as well, so
        /// callers see a failed result rather than an OperationCanceledException.
        /// </summary>
        public async Task < TryResult < JObject > > GetPlayerInfoAsAndroidAsync ( string videoId , string innerTubeApiKey , CancellationToken cancellationToken = default )
        {
            try
            {
                // JSON.NET serializes the anonymous type's property names exactly as written, so
                // each name here is a wire key such as context.client.clientName. Renaming a
                // property changes the request body.
                var bodyJson = new
                                   {
                                           context =
                                                   new
                                                   {
                                                           client =
                                                                   new
                                                                   {
                                                                           clientName       = "ANDROID" ,
                                                                           clientVersion    = "19.09.37" ,
                                                                           hl               = "en" ,
                                                                           androidSdkVersion    = 30,
                                                                           userAgent        = "com.google.android.youtube/19.09.37 (Linux; U; Android 11) gzip"
                                                                   }
                                                   } ,
                                           videoId      = videoId ,
                                           additionalProperties = new
                                                                  {
                                                                          HTML5_PREF_WANTS = new
                                                                                             {
                                                                                                     hl           = "HTML5_PREF_WANTS"
                                                                                             }
                                                                  } ,
                                           contentCheckOk = true,
                                           racyCheckOk    = true
                                   };
                string               bodyString   = JsonConvert.SerializeObject ( bodyJson );
                // The body is sent as raw UTF-8 bytes, and ByteArrayContent adds no Content-Type
                // header of its own.
                ByteArrayContent     data         = new ByteArrayContent ( Encoding.UTF8.GetBytes ( bodyString ) );
                // new Uri throws if the builder returns a relative or malformed string; that
                // exception is caught below and becomes a failed result.
                Uri                  requestUrl   = new Uri ( _youTubeUrlBuilder.GetYoutubePlayerApiUrl ( innerTubeApiKey ) );
                using HttpResponseMessage response = await _androidHttpClient.PostAsync ( requestUrl , data , cancellationToken ).ConfigureAwait(false);

                // A non-success status is turned into an exception so that one catch handles it
                // the same way as transport errors. For example, a 403 yields "Post request
                // failed: Forbidden - " followed by the reason phrase.
                if ( !response.IsSuccessStatusCode )
                {
                    throw new Exception ( $"Post request failed: {response.StatusCode} - {response.ReasonPhrase}" );
                }

                // JObject.Parse throws when the body is not a JSON object, for example when it is
                // an array or is empty. That also ends up as a failed result.
                return JObject.Parse ( await response.Content.ReadAsStringAsync().ConfigureAwait(false) );
            }
            catch ( Exception ex )
            {
                // The original exception is kept as the inner exception, so the status text or
                // parse error stays available to whoever inspects the failure.
                return new YoutubePlayerApiException ( "Youtube api call youtubei/v1/player failed:" , ex ).ToFailedTryResult ();
            }
        }

        public void Dispose()
        {
            // The null-conditional guards against the field never having been set. After this call
            // the instance cannot send further requests.
            _androidHttpClient?.Dispose ();
        }

        #region ApiHeaders

        #region WebHeaders

        /// <summary>
        /// Passed to the client factory once per instance, so every request from that client
        /// carries these two headers.
        /// </summary>
        private static readonly IReadOnlyDictionary < string , string > AndroidApiHeaderDictionary = new Dictionary < string , string >
                                                                                                     {
                                                                                                             { "X-YouTube-Client-Name" , "3" } ,
                                                                                                             { "X-YouTube-Client-Version" , "16.20" }
                                                                                                     };

        #endregion
        #endregion
    }
}
