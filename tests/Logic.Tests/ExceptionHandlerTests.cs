using System;
using System.IO;
using System.Threading;
using AnalyticsTrackers;
using Brilenex.Analytics;
using Brilenex.Analytics.Models;
using Brilenex.Logic.Exceptions;
using Brilenex.Logic.Exceptions.Models;
using Xunit;

namespace Logic.Tests
{
    public class ExceptionHandlerTests
    {
        [Fact]
        public void TracksUnlessTrackingIsDisabled()
        {
            var log = Path.Combine(Temp.Folder(), "analytics.log");
            // The tray is the WPF application's; these calls don't notify.
            var handler = new ExceptionHandler(new ExceptionTracker(new LoggingAnalyticsTracker(log)), null);

            handler.HandleException(new InvalidOperationException("not sent"), ExceptionType.User, notificationMode: NotificationMode.Suppress, trackingMode: TrackingMode.Disabled);
            handler.HandleException(new TimeoutException("no answer"), ExceptionType.Network, false, NotificationMode.Suppress);

            for (var i = 0; i < 50 && !File.Exists(log); i++)
            {
                Thread.Sleep(100);
            }
            var text = File.ReadAllText(log);
            Assert.Contains("exception_network", text);
            Assert.Contains("System.TimeoutException", text);
            Assert.DoesNotContain("not sent", text);
        }
    }
}
