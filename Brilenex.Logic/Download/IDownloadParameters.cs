/*
 * Contract exposing download counts, free downloads left and fake-speed settings, with events for
 * their changes.
 */
using System;

namespace Brilenex.Logic.Download
{
	public interface IDownloadParameters
	{
		bool IsSpeedFaked { get; }
		int FreeDownloadsLeft { get; }
		ulong DownloadsCount { get; }

		event EventHandler FreeDownloadsLeftChanged;
		event EventHandler SlowDownloadsCountReached;
		void Downloaded();
		int GetFakeSpeedInKbps();
	}
}
