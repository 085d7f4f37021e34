/*
 * Contract for handling one exception, treated by default as fatal, with stack trace, user
 * notification and tracking enabled.
 */
using System;
using Brilenex.Analytics.Models;
using Brilenex.Logic.Exceptions.Models;

namespace Brilenex.Logic.Exceptions
{
	public interface IExceptionHandler
	{
		void HandleException(Exception ex, ExceptionType exceptionType = ExceptionType.Fatal, bool includeStackTrace = true, NotificationMode notificationMode = NotificationMode.Notify, TrackingMode trackingMode = TrackingMode.Enabled);
	}
}
