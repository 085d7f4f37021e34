/*
 * Contract for a cancellable conversion that reports integer progress through IProgress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Logic.Download
{
	public interface IConvertTrack
	{
		Task ConvertAsync(IProgress<int> progress, CancellationToken cancellationToken = default);
	}
}
