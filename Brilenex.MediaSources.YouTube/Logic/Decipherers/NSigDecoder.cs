namespace Brilenex.MediaSources.YouTube.Logic.Decipherers
{
    using global::Brilenex.Framework;
    using global::Brilenex.Framework.Extensions;
    using global::Brilenex.MediaSources.YouTube.Logic.Decipherers.Exceptions;
    using global::Brilenex.MediaSources.YouTube.Parsers;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Decodes the "n" query value of a download URL with the player script's n-function. It tries
    /// local execution first and then the remote service, and caches decoded values by their input.
    /// </summary>
    public class NSigDecoder : INSigDecoder
    {
        private readonly IYouTubeQueryParser _youTubeQueryParser;
        private readonly IYouTubeParser _youTubeParser;
        private readonly IJsAlgorithmProvider _jsAlgorithmProvider;
        private readonly YouTubePageSourceCache _nSigCache;

        public NSigDecoder(
            IYouTubeQueryParser youTubeQueryParser, 
            IYouTubeParser youTubeParser, 
            IJsAlgorithmProvider jsAlgorithmProvider)
        {
            _youTubeQueryParser = youTubeQueryParser;
            _youTubeParser = youTubeParser;
            _jsAlgorithmProvider = jsAlgorithmProvider;
            _nSigCache = new YouTubePageSourceCache();
        }

        public async Task<TryResult<string>> DecodeNSigAsync(string videoId, string downloadUrl, string jsPlayerPageSource)
        {
            if (videoId.IsNullOrWhiteSpace() || downloadUrl.IsNullOrWhiteSpace() || jsPlayerPageSource.IsNullOrWhiteSpace())
            {
                return new NSigDecoderException($"Video {videoId}: DecodeNSig with empty parameters").ToFailedTryResult<string>();
            }

            try
            {
                // The TryGetValue result is ignored. A missing key leaves nSigId null, which the
                // next check catches.
                _youTubeQueryParser.ParseQueryString(downloadUrl).TryGetValue("n", out string nSigId);
                if (nSigId.IsNullOrWhiteSpace())
                {
                    return new NSigDecoderException($"Video {videoId}: Can't extract nSigId from download url: {downloadUrl}").ToFailedTryResult<string>();
                }

                // Blank cached values are ignored, so that input is decoded again.
                if (_nSigCache.Contains(nSigId) && !_nSigCache.Get(nSigId).IsNullOrWhiteSpace())
                {
                    return _nSigCache.Get(nSigId);
                }

                var nSigValue = await DecodeNSigByIdAsync(nSigId, jsPlayerPageSource).ConfigureAwait(false);
                if (nSigValue.IsNullOrWhiteSpace())
                {
                    return new NSigDecoderException($"Video {videoId}: Can't decode n function").ToFailedTryResult<string>();
                }

                // Only non-blank values reach the cache.
                _nSigCache.Add(nSigId, nSigValue);
                return nSigValue;
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or decoding are wrapped and returned as a failed result,
                // never thrown to the caller.
                return new NSigDecoderException($"Video {videoId}: decode n sig failed", ex).ToFailedTryResult<string>();
            }
        }

        /// <summary>
        /// Throws when the function name or parameters cannot be found. Throws an
        /// AggregateException when both local and remote execution fail.
        /// </summary>
        private async Task<string> DecodeNSigByIdAsync(string nSigId, string jsPlayerPageSource)
        {
            var nFunctionName = _youTubeParser.GetNFunctionName(jsPlayerPageSource);
            if (nFunctionName.IsNullOrWhiteSpace())
            {
                throw new Exception("getNFunctionName return empty value");
            }

            var nFunctionParams = _youTubeParser.GetNFunctionParams(jsPlayerPageSource, nFunctionName);
            if (nFunctionParams == null)
            {
                throw new Exception("extractNFunctionCode return null");
            }

            var jsTryResult = _jsAlgorithmProvider.ExecuteNFunction(
                nFunctionParams.ArgumentName,
                nSigId,
                nFunctionParams.FunctionBody);

            // The remote service is only used when local Jint execution fails.
            if (!jsTryResult.IsFaulted) return jsTryResult.Value;

            var remoteJsTryResult = await _jsAlgorithmProvider.ExecuteNFunctionRemoteAsync(
                nFunctionParams.ArgumentName,
                nSigId,
                nFunctionParams.FunctionBody).ConfigureAwait(false);

            if (!remoteJsTryResult.IsFaulted) return remoteJsTryResult.Value;

            throw new AggregateException(jsTryResult.Exception, remoteJsTryResult.Exception);
        }
    }
}
