/*
 * Sends exceptions to the analytics tracker as exception events. The category joins "exception_"
 * with the type's cached description, the action is the exception's runtime type name, and the
 * label is the expanded inner-exception text.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Analytics.Models;
using Brilenex.Framework;
using Brilenex.Framework.Exceptions;
using Brilenex.Framework.Tasks;
using Brilenex.Analytics.Providers;

namespace Brilenex.Analytics
{
    public class ExceptionTracker : IExceptionTracker
    {
        private readonly IAnalyticsTracker _analyticsTracker;
        
        public ExceptionTracker(IAnalyticsTracker analyticsTracker)
        {
            _analyticsTracker = analyticsTracker;
        }
        
        public Task TrackAsync(Exception exception, ExceptionType exceptionType, bool includeStackTrace = true)
        {
            // A null exception sends nothing and returns an already finished task.
            return exception == null 
                ? Completed.Task 
                : _analyticsTracker.SendExceptionAsync("exception_" + exceptionType.GetCachedDescription(), 
                    exception.GetType().ToString(), exception.ExpandInnerExceptions(includeStackTrace));
        }

        public void Track(Exception exception, ExceptionType exceptionType, bool includeStackTrace = true)
        {
            // The task is neither awaited nor returned, so send failures never reach the caller.
            Task.Run(() => TrackAsync(exception, exceptionType, includeStackTrace));
        }
    }
}
