using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Exceptions;
using Brilenex.MediaSources.YouTube.Logic;
using Brilenex.MediaSources.YouTube.Models;
using Brilenex.MediaSources.YouTube.Models.Enums;
using Brilenex.MediaSources.YouTube.Translators;
using Brilenex.Convert.Models;
using Brilenex.Framework;

namespace Brilenex.MediaSources.YouTube;

public class YoutubeHost : IMediaSource
{
	private const int DefaultIdLength = 11;

	private readonly IYouTubeMediaInfoProvider _mediaInfoProvider;
	private readonly IVideoDownloadInfoSelector _videoDownloadInfoSelector;
	private readonly IYouTubePlaylistProvider _youTubePlaylistProvider;
	private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;
	private readonly IYouTubeChannelProvider _youTubeChannelProvider;

	public MediaSourceHostType HostType => MediaSourceHostType.YouTube;

	public YoutubeHost(
		IYouTubeMediaInfoProvider youTubeMediaInfoProvider,
		IVideoDownloadInfoSelector videoDownloadInfoSelector,
		IYouTubePlaylistProvider youTubePlaylistProvider,
		IYouTubeUrlBuilder youTubeUrlBuilder,
		IYouTubeChannelProvider youTubeChannelProvider)
	{
		_mediaInfoProvider = youTubeMediaInfoProvider;
		_videoDownloadInfoSelector = videoDownloadInfoSelector;
		_youTubePlaylistProvider = youTubePlaylistProvider;
		_youTubeUrlBuilder = youTubeUrlBuilder;
		_youTubeChannelProvider = youTubeChannelProvider;
	}
	
	/// <summary>
	/// Order matters: playlist is checked before video, so a watch link carrying a list id is
	/// treated as a playlist only when the playlist can be parsed, otherwise as a single video.
	/// </summary>
	public MediaSourceUrlCheckResult CheckUrl(string url)
	{
		if (YoutubeUrlValidator.IsValidPlaylistUrl(url))
		{
			string? playlistId = YoutubeUrlValidator.GetPlaylistIdFromUrl(url);
			if (!playlistId.IsNullOrWhiteSpace())
			{
				if (!YoutubeUrlValidator.IsValidVideoUrl(url))
				{
					return MediaSourceUrlCheckResult.IsPlaylist;
				}

				// Blocks synchronously on the async playlist check, so this call waits on a
				// network round trip.
				if (!_youTubePlaylistProvider.PlaylistCanBeParsedAsync(playlistId).ConfigureAwait(false).GetAwaiter()
					    .GetResult())
				{
					return MediaSourceUrlCheckResult.Supported;
				}

				return MediaSourceUrlCheckResult.IsPlaylist;
			}
		}

		if (YoutubeUrlValidator.IsValidChannelUrl(url))
		{
			string? channelId = YoutubeUrlValidator.GetChannelIdFromUrl(url);
			if (!channelId.IsNullOrWhiteSpace())
			{
				return MediaSourceUrlCheckResult.IsChannel;
			}
		}

		if (YoutubeUrlValidator.IsValidUserUrl(url))
		{
			string? userId = YoutubeUrlValidator.GetUserIdFromUrl(url);
			if (!userId.IsNullOrWhiteSpace())
			{
				return MediaSourceUrlCheckResult.IsUser;
			}
		}

		// Video is checked after channel and user, so those links never fall through to Supported
		// here.
		if (YoutubeUrlValidator.IsValidVideoUrl(url))
		{
			return MediaSourceUrlCheckResult.Supported;
		}

		if (YoutubeUrlValidator.IsValidSearchQueryUrl(url))
		{
			return MediaSourceUrlCheckResult.IsSearchQuery;
		}

		// Short handle links (@name) are last; they resolve only through GetRedirectedUrlAsync.
		if (YoutubeUrlValidator.IsValidChannelRedirectUrl(url))
		{
			return MediaSourceUrlCheckResult.Redirect;
		}

		return MediaSourceUrlCheckResult.NotSupported;
	}
	
	/// <summary>
	/// Only a plain video link yields an id; every other check result throws, including search and
	/// redirect, which reach the default branch.
	/// </summary>
	public string GetIdFromUrl(string url)
	{
		MediaSourceUrlCheckResult urlCheckResult = CheckUrl(url);
		switch (urlCheckResult)
		{
			case MediaSourceUrlCheckResult.Supported:
			{
				return YoutubeUrlValidator.GetVideoIdFromUrl(url);
			}
			case MediaSourceUrlCheckResult.NotSupported:
				throw new YouTubeException("Wrong URL");
			case MediaSourceUrlCheckResult.IsPlaylist:
				throw new YouTubeException("playlist url doesn't supported");
			case MediaSourceUrlCheckResult.IsChannel:
				throw new YouTubeException("channel url doesn't supported");
			case MediaSourceUrlCheckResult.IsUser:
				throw new YouTubeException("user url doesn't supported");
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public string GetUrlById(string id)
	{
		// Video ids are exactly 11 characters; any other length is rejected before building a
		// link.
		if (id.IsNullOrWhiteSpace() || id.Length != DefaultIdLength)
		{
			throw new YouTubeException("Wrong id");
		}

		return _youTubeUrlBuilder.GetVideoUrl(id);
	}

	public string GetPlaylistUrlById(string id)
	{
		if (id.IsNullOrWhiteSpace())
		{
			throw new YouTubeException("Wrong id");
		}

		return _youTubeUrlBuilder.GetPlaylistUrl(id, null);
	}

	/// <summary>
	/// Cancellation passes through untouched; network failures and any other error are wrapped with
	/// the url so callers see one exception type.
	/// </summary>
	public async Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default)
	{
		try
		{
			string id = GetIdFromUrl(url);
			return (await _mediaInfoProvider.GetMediaInfoAsync(id, cancellationToken).ConfigureAwait(false)).ToSourceMediaInfo(url);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (System.Net.Http.HttpRequestException requestException)
		{
			throw new MediaSourceException(url,
				$"{HostType.ToString()} error: {requestException.Message}",
				requestException);
		}
		catch (Exception exception)
		{
			throw new MediaSourceException(url,
				$"{HostType.ToString()} info parsing exception",
				exception);
		}
	}

	/// <summary>
	/// Picks a video stream unless the format is audio-only, then a separate audio stream when the
	/// format is audio or the chosen video carries no audio (bitrate 0).
	/// </summary>
	public async Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate, 
		ConversionFormat format, CancellationToken cancellationToken = default)
	{
		try
		{
			string id = GetIdFromUrl(url);
			string validVideoUrl = GetUrlById(id);
			var downloadInfos = await _mediaInfoProvider.GetDownloadInfosAsync(id, validVideoUrl, cancellationToken).ConfigureAwait(false);
			if (downloadInfos == null || downloadInfos.Count == 0)
			{
				throw new YouTubeException("Cannot get video download info");
			}
			
			// HD means a combined audio+video stream above 480 lines exists, regardless of which
			// stream is picked.
			bool isHd = downloadInfos.Any(s => s.AdaptiveType == AdaptiveType.None && s.Resolution > 480);

			YouTubeVideoDownloadInfo? videoDownloadInfo = null;
			if (!format.IsAudio())
			{
				videoDownloadInfo = _videoDownloadInfoSelector.Select(downloadInfos, resolution, audioBitrate, format);
				if (videoDownloadInfo == null)
				{
					throw new YouTubeException("Cannot select video source for download");
				}
			}

			YouTubeVideoDownloadInfo? audioDownloadInfo = null;
			if (format.IsAudio() || (videoDownloadInfo != null && videoDownloadInfo.AudioBitrate == 0))
			{
				// For video downloads the audio pick is narrowed to audio-only streams when any
				// exist, so a combined stream is not chosen twice.
				if (videoDownloadInfo != null && downloadInfos.Any(w => w.AdaptiveType == AdaptiveType.Audio))
				{
					downloadInfos = downloadInfos.Where(w => w.AdaptiveType == AdaptiveType.Audio).ToArray();
				}
				// Resolution 0 asks for audio only; an Mp3 target prefers an M4A source, other
				// formats leave the container open.
				audioDownloadInfo = _videoDownloadInfoSelector.Select(downloadInfos, 0, audioBitrate, 
					format == ConversionFormat.Mp3 ? ConversionFormat.M4A : ConversionFormat.Unknown);
				if (audioDownloadInfo == null)
				{
					throw new YouTubeException("Cannot select audio source for download");
				}
			}

			return new CombinedDownloadMediaInfo(url,
				ToDownloadMediaInfo(url, videoDownloadInfo, isHd),
				ToDownloadMediaInfo(url, audioDownloadInfo, isHd));
		}
		catch (YouTubeException exception)
		{
			throw new MediaSourceException(url,
				$"Can't resolve {HostType.ToString()} URL: {exception.Message}",
				exception);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			throw new MediaSourceException(url,
				$"Can't resolve {HostType.ToString()} URL",
				exception);
		}
	}

	/// <summary>
	/// Returns an empty string, not null, when the link is not a handle link or the handle resolves
	/// to no id.
	/// </summary>
	public async Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default)
	{
		if (YoutubeUrlValidator.IsValidChannelRedirectUrl(url))
		{
			string channelName = YoutubeUrlValidator.GetChannelRedirectNameFromUrl(url);
			string channelId = await _youTubeChannelProvider.GetChannelIdAsync(channelName).ConfigureAwait(false);
			if (channelId.IsSignificant())
			{
				return _youTubeUrlBuilder.GetChannelUrl(channelId);
			}
		}

		return string.Empty;
	}

	private DownloadMediaInfo? ToDownloadMediaInfo(string url, YouTubeVideoDownloadInfo? downloadInfo, bool isHd)
	{
		if (downloadInfo != null)
		{
			return new DownloadMediaInfo(url, downloadInfo.DownloadUrl, downloadInfo.SourceMediaType,
				downloadInfo.AudioBitrate, downloadInfo.Resolution, isHd, null);
		}
		return null;
	}
}
