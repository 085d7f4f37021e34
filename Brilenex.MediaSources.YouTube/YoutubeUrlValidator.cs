/*
 * Recognises YouTube-style URLs for videos, playlists, channels, @handles, users and searches, and
 * extracts the identifying part of each. Every Get method passes its pattern and a group reference
 * to GetIdFromUrl, and every IsValid method passes its pattern to IsValid. Both of these trim the
 * input, reject null or anything of 11 characters or fewer, and then match case-insensitively and
 * culture-invariantly. The Get methods return null when nothing matches. User lookups fall back to
 * a second pattern when the first one fails.
 */
using System.Text.RegularExpressions;

namespace Brilenex.MediaSources.YouTube;

public static class YoutubeUrlValidator
{
	/// <summary>
	/// Also serves as the length limit in CheckUrlLength, so the input must be longer than 11
	/// characters and a bare 11-character id yields false or null.
	/// </summary>
	private const int DefaultIdLength = 11;

	/// <summary>
	/// Verbose mode ignores whitespace in the pattern. Group 1 is the optional host-and-path prefix
	/// and group 2 is the 11-character id. An optional query starting with &amp; or ? may follow,
	/// and $ anchors the end. The (?!videoseries) lookahead keeps embed/videoseries links out.
	/// </summary>
	private const string UrlVideoValidationPattern = @"(?x)^
                     (
                         (?:https?://|//)?
                         (?:(?:(?:(?:\w+\.)?[yY][oO][uU][tT][uU][bB][eE](?:-nocookie|kids)?\.com/|
                            (?:www\.)?deturl\.com/www\.youtube\.com/|
                            (?:www\.)?pwnyoutube\.com/|
                            (?:www\.)?hooktube\.com/|
                            (?:www\.)?yourepeat\.com/|
                            tube\.majestyc\.net/|
                            (?:(?:www|dev)\.)?invidio\.us/|
                            (?:www\.)?invidiou\.sh/|
                            (?:www\.)?invidious\.snopyta\.org/|
                            (?:www\.)?invidious\.kabi\.tk/|
                            (?:www\.)?vid\.wxzm\.sx/|
                            youtube\.googleapis\.com/)
                         (?:.*?\#/)?
                         (?:
                             (?:(?:v|embed|e)/(?!videoseries))
                             |(?:
                                 (?:(?:watch|movie)(?:_popup)?(?:\.php)?/?)?
                                 (?:\?|\#!?)
                                 (?:.*?[&;])??
                                 v=
                             )
                             |(?:shorts/)
                         ))
                         |(?:
                            youtu\.be|
                            y2u\.be|
                            vid\.plus|
                            zwearz\.com/watch|
                         )/
                         |(?:www\.)?cleanvideosearch\.com/media/action/yt/watch\?videoId=
                         )
                     )?
                     ([0-9A-Za-z_-]{11})
                     ([\&\?].*)?
                     $";

	/// <summary>
	/// Inside the verbose pattern the # line is a pattern comment. Group 1 is the playlist id: an
	/// optional known prefix followed by ten or more id characters, the bare LL, or an MC id that
	/// may contain dots. The match is not anchored at the start.
	/// </summary>
	private const string UrlPlaylistValidationPattern = """
	                                                    (?x)(?:
	                                                            (?:https?://)?
	                                                            (?:\w+\.)?
	                                                            (?:
	                                                                (?:
	                                                                    youtube(?:kids)?\.com|
	                                                                    invidio\.us
	                                                                )
	                                                                /
	                                                                (?:
	                                                                   (?:course|view_play_list|my_playlists|artist|playlist|watch|embed/(?:videoseries|[0-9A-Za-z_-]{11}))
	                                                                   \? (?:.*?[&;])*? (?:p|a|list)=
	                                                                |  p/
	                                                                )|
	                                                                youtu\.be/[0-9A-Za-z_-]{11}\?.*?\blist=
	                                                            )
	                                                            (
	                                                                (?:PL|LL|EC|UU|FL|RD|UL|TL|PU|OLAK5uy_)?[0-9A-Za-z-_]{10,}|LL
	                                                                # Top tracks, they can also include dots
	                                                                |(?:MC)[\w\.]*
	                                                            )
	                                                            .*
	                                                         )
	                                                    """;

	/// <summary>
	/// Group 1 is the id after /channel/. The match is unanchored, so any path segments after the
	/// id are ignored.
	/// </summary>
	private const string UrlChannelValidationPattern =
		@"(?:https?://)?(?:youtu\.be|(?:\w+\.)?youtube(?:-nocookie|kids)?\.com|(?:www\.)?invidio\.us)/channel/([0-9A-Za-z_-]+)";

	private const string UrlChannelRedirectValidationPattern =
		@"(?:https?://)?(?:youtu\.be|(?:\w+\.)?youtube(?:-nocookie|kids)?\.com|(?:www\.)?invidio\.us)/(@[0-9A-Za-z_-]+)/?";

	/// <summary>
	/// Group 2 is the user name; reserved paths such as watch, results, shorts, embed, v, e and
	/// channel are excluded so they are not read as user names.
	/// </summary>
	private const string UrlUserValidationPattern =
		@"(?:(?:(?:https?://)?(?:\w+\.)?youtube(?:-nocookie|kids)?\.com/(?!embed/|channel/|playlist)(?:(user|c)/)?(?!(?:attribution_link|shorts|watch|results|search|shared|v|e)(?:$|[^a-z_A-Z0-9%-])))|ytuser:)(?!feed/|c/|user/)([A-Za-z0-9_%-]+)(?:$|/)";
				
	/// <summary>
	/// Group 1 is everything between /user/ or /c/ and a following tab segment such as /videos.
	/// Because .* is greedy, the group runs up to the last such segment.
	/// </summary>
	private const string UrlUserValidationPatternNonEnglishNames =
		@"(?:https?://)?(?:\w+\.)?youtube(?:-nocookie|kids)?\.com/(?:user|c)\/(.*)/(?:playlists|videos|featured|community|channels|about)";
	
	/// <summary>
	/// Group 1 is the whole rest of the URL after search_query= or q=. Later parameters and
	/// percent-escapes are returned as they stand.
	/// </summary>
	private const string UrlSearchQueryPattern =
		@"(?:https?://)?(?:\w+\.)?youtube(?:-nocookie|kids)?\.com/(?:results|search)\?(?:search_query|q)=(.+)";

	public static string? GetPlaylistIdFromUrl(string? url)
	{
		return GetIdFromUrl(url, UrlPlaylistValidationPattern, "$1");
	}

	public static string? GetUserIdFromUrl(string? url)
	{
		// With ??, the second pattern is tried only when the first finds no match. For example,
		// youtube.com/user/name gives name from group 2 of the first pattern.
		return GetIdFromUrl(url, UrlUserValidationPattern, "$2") ?? GetIdFromUrl(url, UrlUserValidationPatternNonEnglishNames, "$1");
	}

	public static string? GetChannelIdFromUrl(string? url)
	{
		return GetIdFromUrl(url, UrlChannelValidationPattern, "$1");
	}
	
	public static string? GetChannelRedirectNameFromUrl(string? url)
	{
		return GetIdFromUrl(url, UrlChannelRedirectValidationPattern, "$1");
	}

	public static string? GetVideoIdFromUrl(string? url)
	{
		return GetIdFromUrl(url, UrlVideoValidationPattern, "$2");
	}

	public static string? GetSearchQueryFromUrl(string? url)
	{
		return GetIdFromUrl(url, UrlSearchQueryPattern, "$1");
	}

	public static bool IsValidVideoUrl(string? url)
	{
		return IsValid(url, UrlVideoValidationPattern);
	}

	public static bool IsValidPlaylistUrl(string? url)
	{
		return IsValid(url, UrlPlaylistValidationPattern);
	}

	public static bool IsValidChannelUrl(string? url)
	{
		return IsValid(url, UrlChannelValidationPattern);
	}
	
	public static bool IsValidChannelRedirectUrl(string? url)
	{
		return IsValid(url, UrlChannelRedirectValidationPattern);
	}
	
	public static bool IsValidUserUrl(string? url)
	{
		// Accepts the same two patterns that GetUserIdFromUrl tries.
		return IsValid(url, UrlUserValidationPattern) || IsValid(url, UrlUserValidationPatternNonEnglishNames);
	}
	
	public static bool IsValidSearchQueryUrl(string? url)
	{
		return IsValid(url, UrlSearchQueryPattern);
	}

	/// <summary>
	/// Match.Result expands the group reference, so "$2" becomes the text of the second capture
	/// group.
	/// </summary>
	private static string? GetIdFromUrl(this string? url, string validationPattern, string resultReplacement)
	{
		// Trimming comes first, so surrounding whitespace neither counts towards the length check
		// nor defeats the anchored video pattern.
		url = CleanUrl(url);
		if (!CheckUrlLength(url))
		{
			return null;
		}
		// url cannot be null here because CheckUrlLength has already returned true for it.
		Match match = Regex.Match(url!, validationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		if (!match.Success)
		{
			return null;
		}

		return match.Result(resultReplacement);
	}

	private static bool IsValid(this string? url, string validationPattern)
	{
		url = CleanUrl(url);
		// Applies the same trim, length and match steps as GetIdFromUrl. It is true exactly when
		// the matching Get method would return a non-null value.
		return CheckUrlLength(url) &&
		       Regex.Match(url!, validationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Success;
	}

	private static string? CleanUrl(string? url)
	{
		return url?.Trim();
	}
	
	private static bool CheckUrlLength(string? url)
	{
		// Requiring more than 11 characters also rejects the empty string.
		return url != null && url.Length > DefaultIdLength;
	}
}
