using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Brilenex.Convert.Models;
using Brilenex.Logic.Dispatcher;
using Brilenex.Logic.Shutdown;
using Brilenex.Logic.Workflow;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Models;
using Brilenex.Storage;
using Brilenex.Storage.Builders;
using Brilenex.Storage.Models;
using Xunit;

namespace Logic.Tests
{
    public class ShutdownTests
    {
        [SQLiteFact]
        public async Task ShutdownStopsProvidersAndPausesQueuedTasks()
        {
            using (var downloads = new Downloads())
            {
                // Unlicensed with no free download left, queued tasks wait in the provider's queue.
                downloads.Parameters.Downloaded();
                downloads.Parameters.Downloaded();
                downloads.Parameters.Downloaded();
                var repository = new MediaTaskRepository(new MediaContextFactory(new DbPath(Path.Combine(downloads.Root, "d.sqlite"))), new MediaTaskConditionBuilder());
                var tasks = new MediaTaskProvider(repository, new MediaTaskDecoratorFactory(repository, downloads.Provider));
                MediaSourceInfo Video(string id) => new MediaSourceInfo(id, "t" + id, "u", TimeSpan.FromSeconds(1), null, "https://vimeo.com/" + id, MediaSourceType.Video);
                await tasks.AddAsync(Video("1"), ConversionFormat.Mp3);
                await tasks.AddAsync(new MediaSourceInfo("p", "list", "u", TimeSpan.Zero, null, "https://list", MediaSourceType.Playlist, new[] { Video("2"), Video("3") }), ConversionFormat.Mp3);
                var all = await tasks.GetTasksAsync();
                var single = (MediaTaskSingleDecorator)all.First();
                var children = all.Last().Children.Cast<MediaTaskSingleDecorator>().ToArray();
                // Both downloads block in the queue. Neither can finish until shutdown releases
                // them.
                var queued = Task.WhenAll(single.DownloadAsync(), children[0].DownloadAsync());
                var sourceMediaInfo = new SourceMediaInfo();
                var dispatcher = new UiQueue();
                var shutdown = new ShutdownProvider(dispatcher, downloads.Provider, sourceMediaInfo, tasks, null, new Exceptions());

                shutdown.Shutdown();
                // Shutdown has to release the queued downloads within 5 s. WhenAny returns the
                // delay when the downloads are slower, and Same then fails.
                Assert.Same(queued, await Task.WhenAny(queued, Task.Delay(5000)));
                // Shutdown is prepared asynchronously, so the test polls for at most 50 × 100 ms =
                // 5 s.
                for (var i = 0; i < 50 && !shutdown.IsShutdownPrepared; i++)
                    await Task.Delay(100);

                Assert.Equal((true, 1, 0), (shutdown.IsShutdownPrepared, sourceMediaInfo.Stops, downloads.Provider.GetTotalDownloadsCount()));
                // Only the two queued tasks are paused. The third child was never started, so it
                // keeps its Ok state.
                Assert.Equal(new[] { MediaTaskState.Pause, MediaTaskState.Pause, MediaTaskState.Ok },
                    new[] { single.Id, children[0].Id, children[1].Id }.Select(id => repository.GetById(id).Result.State).ToArray());
                // Hiding the window and ending the application are left to the UI thread.
                Assert.Equal(2, dispatcher.Actions.Count);
            }
        }
    }

    /// <summary>The background media info provider, which only counts its stops.</summary>
    internal sealed class SourceMediaInfo : ISourceMediaInfoProvider
    {
        public int Stops;
        /// <summary>
        /// Interlocked keeps the count exact if StopProvider is called from a thread other than the
        /// test's.
        /// </summary>
        public void StopProvider() => Interlocked.Increment(ref Stops);
    }

    /// <summary>Keeps the actions meant for the UI thread; there is none here.</summary>
    internal sealed class UiQueue : IDispatcherHelper
    {
        public readonly List<Action> Actions = new List<Action>();
        /// <summary>
        /// The test has no UI dispatcher, so this property returns null.
        /// </summary>
        public Dispatcher UIDispatcher => null;
        /// <summary>
        /// Actions are recorded but never run. Their count shows what shutdown hands to the UI
        /// thread without ending the test process.
        /// </summary>
        public void CheckBeginInvokeOnUI(Action action) => Actions.Add(action);
        public DispatcherOperation RunAsync(Action action) => throw new NotSupportedException();
        public void Reset() { }
    }
}
