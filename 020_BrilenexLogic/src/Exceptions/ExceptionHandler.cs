using System;
using Brilenex.Analytics;
using Brilenex.Analytics.Models;
using Brilenex.Logic.Exceptions.Models;
using Brilenex.Logic.Notify;

namespace Brilenex.Logic.Exceptions
{
	/// <summary>
	/// Sends the exception to analytics through the exception tracker and shows its message to
	/// the user in the tray, each unless the call turns it off.
	/// </summary>
	public class ExceptionHandler : IExceptionHandler
	{
		private readonly IExceptionTracker _exceptionTracker;
		private readonly INotifyService _notifyService;

		public ExceptionHandler(IExceptionTracker exceptionTracker, INotifyService notifyService)
		{
			_exceptionTracker = exceptionTracker;
			_notifyService = notifyService;
		}

		public void HandleException(Exception ex, ExceptionType exceptionType = ExceptionType.Fatal, bool includeStackTrace = true, NotificationMode notificationMode = NotificationMode.Notify, TrackingMode trackingMode = TrackingMode.Enabled)
		{
			if (trackingMode == TrackingMode.Enabled)
			{
				_exceptionTracker.Track(ex, exceptionType, includeStackTrace);
			}

			if (notificationMode == NotificationMode.Notify)
			{
				_notifyService.TrayMessagePopup(ex.Message);
			}
		}
	}
}
