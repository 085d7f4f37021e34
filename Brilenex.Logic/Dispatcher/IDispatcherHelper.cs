/*
 * Contract exposing the WPF UI Dispatcher, queuing actions on it, and resetting; RunAsync returns
 * a DispatcherOperation the caller can track.
 */
using System;
using System.Windows.Threading;

namespace Brilenex.Logic.Dispatcher
{
	public interface IDispatcherHelper
	{
		System.Windows.Threading.Dispatcher UIDispatcher { get; }

		void CheckBeginInvokeOnUI(Action action);

		DispatcherOperation RunAsync(Action action);

		void Reset();
	}
}
