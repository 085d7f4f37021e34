/*
 * Reports an exception under a category. TrackAsync can be awaited, while Track returns nothing,
 * so completion is unobservable.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Analytics.Models;

namespace Brilenex.Analytics
{
    public interface IExceptionTracker
    {
        Task TrackAsync(Exception exception, ExceptionType exceptionType, bool includeStackTrace = true);
        
        void Track(Exception exception, ExceptionType exceptionType, bool includeStackTrace = true);
    }
}
