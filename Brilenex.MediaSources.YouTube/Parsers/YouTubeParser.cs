using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Extensions;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    [UsedImplicitly]
    public class YouTubeParser : IYouTubeParser
    {
        [NotNull] private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;
        private const string NextPageJTokenName = "continuationItemRenderer";
        private const string InnerTubeContextJTokenName = "INNERTUBE_CONTEXT";

        private const string YtConfigSetPattern = @"ytcfg\.set\((?<config>{.*?})\)";
        private const string YtInitialPlayerResponsePattern = @"var\s*ytInitialPlayerResponse\s*=\s*(?<ytInitialPlayerResponse>{.*});";

        private const string InitialDataPattern = @"(?:window\[""ytInitialData""\]|ytInitialData)\W?=\W?(?<InitialData>{.*?});";

        private const string InnerTubeApiKeyPattern = "\"INNERTUBE_API_KEY\"\\s?:\\s?\"(?<ApiKey>.*?)\"";

        //SignatureCipher decryption
        private const string NFuncNamePattern = @"\.get\(""n""\)\)&&\(b=(?<nfunc>[a-zA-Z0-9$]+)(?:\[(?<idx>\d+)\])?\([a-zA-Z0-9]\)";
        private const string NFunctionNamesArrayPatternStringFormat = @"var {0}\s*=\s*\[(?<funcNamesArray>.+?)\][,;]";
        private const string NFunctionBodyPatternStringFormat = @"(?:function\s+%funcName%|[{;,]\s*%funcName%\s*=\s*function|var\s+%funcName%\s*=\s*function)\s*\((?<args>[^)]*)\)\s*(?<code>(?!\};)\{[\w\W]*?\});";
        private const string NFunctionBodyPattern2StringFormat = @"(?xs)%funcName%\s*=\s*function\s*\((?<args>[\w$]+)\)\s*{(?<code>.+?}\s*return\ [\w$]+.join\(""""\))};";
        
        private const string JsUrlPattern = @"(?:(""assets"":.+?""js""|""jsUrl"")\s*:\s*""(?<relativeUrl>[^""]+)"")";

        // ReSharper disable once InconsistentNaming
        private const RegexOptions RegexOptionsMlCiIc = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant;
        private static readonly IReadOnlyCollection<string> YtPlayerConfigJsonParsePatterns = new[] { @"ytplayer\.config\s*=\s*({.*})" };
        private static readonly IReadOnlyCollection<string> YtPlayerWebPlayerContextConfigJsonParsePatterns = new[]
        {
            @"ytplayer\.web_player_context_config\s*=\s*({.*})",
            @"""WEB_PLAYER_CONTEXT_CONFIGS""\s*:\s*({.*})"
        };

        private static readonly char[] NFunctionNamesSplitCharArray = { ',' };

        public YouTubeParser([NotNull] IYouTubeUrlBuilder youTubeUrlBuilder)
        {
            _youTubeUrlBuilder = youTubeUrlBuilder;
        }

        public string GetInnerTubeApiKey(string page)
        {
            Match regexMatch = Regex.Match(page, InnerTubeApiKeyPattern, RegexOptions.IgnoreCase);
            if (!regexMatch.Success)
            {
                return string.Empty;
            }

            return regexMatch.Groups["ApiKey"].Value;
        }

        public JToken GetInnerTubeContext(string page)
        {
            JToken innerTubeContext = null;

            MatchCollection configMatches = Regex.Matches(page, YtConfigSetPattern, RegexOptions.IgnoreCase);

            foreach (Match configMatch in configMatches)
            {
                try
                {
                    JToken tempInnerTubeContext = JObject.Parse(configMatch.Groups["config"].Value).GetAllTokensWithName(InnerTubeContextJTokenName).FirstOrDefault();
                    if (tempInnerTubeContext == null)
                    {
                        continue;
                    }

                    innerTubeContext = tempInnerTubeContext;
                    break;
                }
                catch
                {
                    // ignored
                }
            }

            return innerTubeContext;
        }

        public YouTubeNextLinkRequestData GetLinkToNextContent(JToken initialDataJObject, string innerTubeApiKey, JToken innerTubeContext)
        {
            JToken nextContentJToken = initialDataJObject.GetAllTokensWithName(NextPageJTokenName).FirstOrDefault();
            if (nextContentJToken == null)
            {
                return null;
            }

            string apiUrl = nextContentJToken.SelectToken("$.continuationEndpoint..webCommandMetadata.apiUrl")?.ToString();
            string token = nextContentJToken.SelectToken("$.continuationEndpoint..continuationCommand.token")?.ToString();
            string clickTrackingParams = nextContentJToken.SelectToken("$.continuationEndpoint.clickTrackingParams")?.ToString();

            if (apiUrl.IsNullOrWhiteSpace() || token.IsNullOrWhiteSpace())
            {
                return null;
            }

            return new YouTubeNextLinkRequestData(_youTubeUrlBuilder.GetUrlFromRelativePath(apiUrl + "?key=" + innerTubeApiKey), token, innerTubeApiKey, innerTubeContext, clickTrackingParams);
        }

        #region YtPlayerConfig

        public TryResult<JObject> GetYtPlayerConfig(string pageSource)
        {
            if (pageSource.IsNullOrWhiteSpace())
            {
                return new TryResult<JObject>(new ArgumentNullException(nameof(pageSource)));
            }

            try
            {
                var ytPlayerConfigObject = YtPlayerConfigJsonParsePatterns
                    .Select(pattern => Regex.Match(pageSource, pattern, RegexOptionsMlCiIc))
                    .Where(match => match.Success)
                    .Select(match => match.Result("$1"))
                    .Select(ExtractJson)
                    .Select(GetJObjectWithYtInitialPlayerResponse)
                    .FirstOrDefault(w => w != null);

                if (ytPlayerConfigObject != null)
                {
                    return ytPlayerConfigObject;
                }

                TryResult<JObject> ytInitialPlayerResponse = GetYtInitialPlayerResponse(pageSource);
                if (ytInitialPlayerResponse.IsFaulted)
                {
                    return ytInitialPlayerResponse;
                }

                return JObject.Parse($"{{args:{{raw_player_response:{ytInitialPlayerResponse.Value}}}}}");
            }
            catch (Exception exception)
            {
                return exception.ToFailedTryResult();
            }
        }

        #endregion

        #region YtPlayerWebPlayerContextConfig

        public TryResult<JObject> GetYtPlayerWebPlayerContextConfig(string pageSource)
        {
            if (pageSource.IsNullOrWhiteSpace())
            {
                return new TryResult<JObject>(new ArgumentNullException(nameof(pageSource)));
            }

            try
            {
                var webPlayerContextConfigObject = YtPlayerWebPlayerContextConfigJsonParsePatterns
                    .Select(pattern => Regex.Match(pageSource, pattern, RegexOptionsMlCiIc))
                    .Where(w => w.Success)
                    .Select(w => w.Result("$1"))
                    .Select(ExtractJson)
                    .Select(GetJObjectWithYtPlayerWebPlayerContextConfig)
                    .FirstOrDefault(w => w != null);

                return webPlayerContextConfigObject;
            }
            catch (Exception exception)
            {
                return new TryResult<JObject>(exception);
            }
        }

        #endregion

        #region NFunction

        public string GetNFunctionName(string jsPlayerSource)
        {
            try
            {
                Match nFuncMatch = Regex.Match(jsPlayerSource, NFuncNamePattern);
                if (!nFuncMatch.Success)
                {
                    return string.Empty;
                }

                string idxStr = nFuncMatch.Groups["idx"].Value;
                string nFuncName = nFuncMatch.Groups["nfunc"].Value;
                if (idxStr.IsNullOrWhiteSpace() || !int.TryParse(idxStr, out var idx))
                {
                    return nFuncName;
                }

                string nFunctionNamesArrayPattern = string.Format(NFunctionNamesArrayPatternStringFormat, Regex.Escape(nFuncName));
                var nFunctionNamesArrayMatch = Regex.Match(jsPlayerSource, nFunctionNamesArrayPattern);
                if (!nFunctionNamesArrayMatch.Success)
                {
                    return string.Empty;
                }

                string[] nFunctionNames = nFunctionNamesArrayMatch.Groups["funcNamesArray"].Value.Split(NFunctionNamesSplitCharArray, StringSplitOptions.RemoveEmptyEntries);
                return nFunctionNames.Length > idx ? nFunctionNames[idx] : string.Empty;
            }
            catch (Exception)
            {
                // ignored
            }

            return string.Empty;
        }

        public NFunctionParams GetNFunctionParams(string jsPlayerSource, string functionName)
        {
            if (jsPlayerSource.IsNullOrWhiteSpace()
                || functionName.IsNullOrWhiteSpace())
            {
                return null;
            }

            string escapedNFunctionName = Regex.Escape(functionName);

            string functionBody1Pattern = NFunctionBodyPatternStringFormat.Replace("%funcName%", escapedNFunctionName);
            string functionBody2Pattern = NFunctionBodyPattern2StringFormat.Replace("%funcName%", escapedNFunctionName);

            string functionBody;
            var nFunctionBodyMatch = Regex.Match(jsPlayerSource, functionBody2Pattern);
            if (nFunctionBodyMatch.Success)
            {
                functionBody = "{" + nFunctionBodyMatch.Groups["code"].Value + "}";
            }
            else
            {
                nFunctionBodyMatch = Regex.Match(jsPlayerSource, functionBody1Pattern);
                if (!nFunctionBodyMatch.Success)
                {
                    return null;
                }

                functionBody = nFunctionBodyMatch.Groups["code"].Value;
            }

            string argsValue = nFunctionBodyMatch.Groups["args"].Value;
            if (argsValue.IsNullOrWhiteSpace() || functionBody.IsNullOrWhiteSpace())
            {
                return null;
            }

            return new NFunctionParams(argsValue, functionBody);
        }
        #endregion

        public TryResult<JObject> GetYtInitialPlayerResponse(string pageSource)
        {
            if (pageSource.IsNullOrWhiteSpace())
            {
                return new ArgumentNullException(nameof(pageSource)).ToFailedTryResult();
            }

            var match = Regex.Match(pageSource, YtInitialPlayerResponsePattern, RegexOptionsMlCiIc);
            if (!match.Success)
            {
                return new Exception("YtInitialPlayerResponsePattern not found").ToFailedTryResult();
            }

            var ytInitialPlayerResponseString = match.Groups["ytInitialPlayerResponse"].Value;

            try
            {
                return JObject.Parse(ytInitialPlayerResponseString);
            }
            catch (JsonReaderException readerException)
            {
                try
                {
                    return JObject.Parse(ytInitialPlayerResponseString.Substring(0, readerException.LinePosition));
                }
                catch
                {
                    // ignored
                }

                return readerException.ToFailedTryResult();
            }
        }

        public JObject GetInitialDataJObject(string page)
        {
            Match regexMatch = Regex.Match(page, InitialDataPattern, RegexOptions.IgnoreCase);
            if (!regexMatch.Success)
            {
                return null;
            }

            try
            {
                return JObject.Parse(regexMatch.Groups["InitialData"].Value);
            }
            catch
            {
                return null;
            }
        }

        public string GetRelativeJsUrl(string source)
        {
            if (source.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            Match regexMatch = Regex.Match(source, JsUrlPattern, RegexOptions.IgnoreCase);
            if (!regexMatch.Success)
            {
                return string.Empty;
            }

            return regexMatch.Groups["relativeUrl"].Value;
        }

        private string ExtractJson
        (
            [NotNull] string source
        )
        {
            // Extracting sub-string composited with '{' and '}' in source string... 
            StringBuilder sb = new StringBuilder();
            var braceCount = 0;
            for (int i = 0; i < source.Length; i++)
            {
                char currentChar = source[i];
                char previousChar = i > 0 ? source[i - 1] : '\0';

                sb.Append(currentChar);

                if (currentChar == '{' && previousChar != '\\')
                {
                    braceCount++;
                }
                else if (currentChar == '}' && previousChar != '\\')
                {
                    braceCount--;
                }

                if (braceCount == 0)
                {
                    break;
                }
            }

            return sb.ToString();
        }

        private JObject GetJObjectWithYtInitialPlayerResponse(string ytPlayerConfigString)
        {
            JObject jObject = null;

            ActionHelper.SafeCall
            (
                () =>
                {
                    var originalJObject = JObject.Parse(ytPlayerConfigString);

                    if (originalJObject.GetAllTokensWithName("ytInitialPlayerResponse").Any())
                    {
                        jObject = originalJObject;
                    }
                }
            );

            return jObject;
        }

        private JObject GetJObjectWithYtPlayerWebPlayerContextConfig(string jsonString)
        {
            JObject jObject = null;

            ActionHelper.SafeCall
            (
                () =>
                {
                    var originalJObject = JObject.Parse(jsonString);

                    if (originalJObject.GetAllTokensWithName("jsUrl").Any(w => !w.Value<string>().IsNullOrWhiteSpace()))
                    {
                        jObject = originalJObject;
                    }
                }
            );

            return jObject;
        }
    }
}
