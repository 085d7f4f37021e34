/*
 * Fixed header names and values that a YouTube request sends to identify its client name and
 * client version.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.YouTube;

[ExcludeFromCodeCoverage]
public static class ConfigurationTokens
{
	public static readonly string RequestHeaderClientName = "x-youtube-client-name";
	public static readonly string RequestHeaderClientNameValue = "1";
	public static readonly string RequestHeaderVersion = "x-youtube-client-version";
	public static readonly string RequestHeaderVersionValue = "2.20240726.00.00";
}
