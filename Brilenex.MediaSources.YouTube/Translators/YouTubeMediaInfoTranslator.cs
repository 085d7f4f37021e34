/*
 * Maps a YouTubeMediaInfo onto the source-neutral SourceMediaInfo, copying its fields and adding
 * the caller's URL; a null info throws ArgumentNullException.
 */
using System;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.YouTube.Models;

namespace Brilenex.MediaSources.YouTube.Translators;

public static class YouTubeMediaInfoTranslator
{
	public static SourceMediaInfo ToSourceMediaInfo(this YouTubeMediaInfo info, string url)
	{
		if (info == null)
		{
			throw new ArgumentNullException(nameof(info));
		}
		return new SourceMediaInfo(info.Title, info.Duration, info.Uploader, info.PreviewSource, url);
	}
}
