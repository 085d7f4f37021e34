/*
 * Turns the channel entries of a parsed YouTube JSON response into YouTubeChannel objects.
 * GetChannelsFromJObject asks GetAllTokensWithName for every token with the given name, or
 * channelRenderer by default, and yields results lazily, one per token that parses.
 * ParseFromSource reads each field by JSON path and gets the channel link from the injected URL
 * builder. An entry is dropped if it has no channel id or if reading it throws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Extensions;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers;

public class YouTubeChannelParser : IYouTubeChannelParser
{
	private const string ChannelTokenName = "channelRenderer";

	private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;

	public YouTubeChannelParser(IYouTubeUrlBuilder youTubeUrlBuilder)
	{
		_youTubeUrlBuilder = youTubeUrlBuilder;
	}
	
	public IEnumerable<YouTubeChannel> GetChannelsFromJObject(JObject jObject, string? channelTokenName = null)
	{
		// A null, empty or blank name falls back to channelRenderer.
		string tokenName = channelTokenName.IsNullOrWhiteSpace() ? ChannelTokenName : channelTokenName!;
		var allChannelToken = jObject.GetAllTokensWithName(tokenName);
		foreach (var channelTryGetResult in allChannelToken
			         .Select(ParseFromSource)
			         .Where(tryGetResult => tryGetResult.IsFound))
		{
			yield return channelTryGetResult.Value!;
		}
	}
	
	private TryGetResult<YouTubeChannel> ParseFromSource(JToken jToken)
	{
		try
		{
			string? channelId = jToken.SelectToken("channelId")?.ToString();
			string? channelName = jToken.SelectToken("title.simpleText")?.ToString();
			string? thumbLink = jToken.SelectToken("thumbnail.thumbnails[0].url")?.ToString();
			if (!thumbLink.IsNullOrWhiteSpace() && thumbLink!.StartsWith("//"))
			{
				thumbLink = "https:" + thumbLink;
			}
			int videosCount = 0;
			// Removes every non-digit from each videoCountText run and keeps the first run that
			// still has text; runs "1,234" and " videos" give "1234".
			string? videosCountString = jToken.SelectTokens("videoCountText.runs[*]").Select(w => Regex.Replace(w.ToString(), @"\D", ""))
				.FirstOrDefault(w => !w.IsNullOrWhiteSpace());
			if (!videosCountString.IsNullOrWhiteSpace())
			{
				// If parsing fails, for example on overflow, TryParse sets videosCount to 0.
				int.TryParse(videosCountString, out videosCount);
			}
			
			string channelLink = _youTubeUrlBuilder.GetChannelUrl(channelId);
			string? subsCount = jToken.SelectToken("subscriberCountText.simpleText")?.ToString();
			string? description = jToken.SelectToken("descriptionSnippet.runs[0].text")?.ToString();

			// An entry without a channelId is rejected even when its other fields were read.
			return channelId.IsNullOrWhiteSpace()
				? TryGetResult.NotFound<YouTubeChannel>()
				: TryGetResult.Found(new YouTubeChannel(channelId, channelName, thumbLink, videosCount, subsCount, channelLink, description));
		}
		catch
		{
			// Any exception counts as not found, so one malformed entry does not stop the entries
			// after it.
			return TryGetResult.NotFound<YouTubeChannel>();
		}
	}
}
