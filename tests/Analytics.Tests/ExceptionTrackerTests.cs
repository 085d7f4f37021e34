using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using AnalyticsTrackers;
using Brilenex.Analytics;
using Brilenex.Analytics.Models;
using Xunit;

namespace Analytics.Tests
{
    public class ExceptionTrackerTests
    {
        /// <summary>
        /// J15: the category is "exception_" plus the type's description, the action the exception
        /// type, the label the expanded message.
        /// </summary>
        [Theory]
        [InlineData(ExceptionType.Fatal, "exception_fatal")]
        [InlineData(ExceptionType.Network, "exception_network")]
        public async Task TrackAsync_SendsTheExceptionEvent(ExceptionType type, string category)
        {
            // A fresh file name per case keeps the two theory cases from sharing one log.
            var log = Path.Combine(Path.GetTempPath(), "analytics-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                var tracker = new ExceptionTracker(new LoggingAnalyticsTracker(log));

                // The message "no route" is expected to appear in the label.
                await tracker.TrackAsync(new WebException("no route"), type, false);
                // A null exception must log nothing: only the line from the call above is
                // expected.
                await tracker.TrackAsync(null, type);

                var lines = File.ReadAllLines(log);
                Assert.Single(lines);
                // Fields are tab-separated. The category is the prefix plus the type's
                // description; the action is the full type name.
                Assert.Contains($"\texception\tcategory={category}\taction=System.Net.WebException\tlabel=", lines[0]);
                Assert.Contains("no route", lines[0]);
            }
            finally
            {
                File.Delete(log);
            }
        }
    }
}
