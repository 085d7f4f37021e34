using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.Logic.Dispatcher;
using Brilenex.Logic.Download;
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
        public async Task ShutdownStopsProvidersAndPausesRunningTasks()
        {
            var root = Temp.Folder();
            var repository = new MediaTaskRepository(new MediaContextFactory(new DbPath(Path.Combine(root, "d.sqlite"))), new MediaTaskConditionBuilder());
            var downloads = new Queue();
            var tasks = new MediaTaskProvider(repository, new MediaTaskDecoratorFactory(repository, downloads));
            MediaSourceInfo Video(string id) => new MediaSourceInfo(id, "t" + id, "u", TimeSpan.FromSeconds(1), null, "https://vimeo.com/" + id, MediaSourceType.Video);
            await tasks.AddAsync(Video("1"), ConversionFormat.Mp3);
            await tasks.AddAsync(new MediaSourceInfo("p", "list", "u", TimeSpan.Zero, null, "https://list", MediaSourceType.Playlist, new[] { Video("2"), Video("3") }), ConversionFormat.Mp3);
            var all = await tasks.GetTasksAsync();
            var single = (MediaTaskSingleDecorator)all.First();
            var children = all.Last().Children.Cast<MediaTaskSingleDecorator>().ToArray();
            var running = new[] { single.DownloadAsync(), children[0].DownloadAsync() };
            var dispatcher = new UiQueue();
            var shutdown = new ShutdownProvider(dispatcher, downloads, downloads, tasks, null, new Exceptions());

            shutdown.Shutdown();
            await Task.WhenAll(running);
            for (var i = 0; i < 50 && !shutdown.IsShutdownPrepared; i++)
                await Task.Delay(100);

            Assert.Equal((true, 2), (shutdown.IsShutdownPrepared, downloads.Stops));
            Assert.Equal(new[] { MediaTaskState.Pause, MediaTaskState.Pause, MediaTaskState.Ok },
                new[] { single.Id, children[0].Id, children[1].Id }.Select(id => repository.GetById(id).Result.State).ToArray());
            // Hiding the window and ending the application are left to the UI thread.
            Assert.Equal(2, dispatcher.Actions.Count);
            Directory.Delete(root, true);
        }
    }

    /// <summary>A download queue where work runs until it is cancelled; also the media info provider.</summary>
    internal sealed class Queue : IDownloadProvider, ISourceMediaInfoProvider
    {
        public int Stops;
        public void StopProvider() => Interlocked.Increment(ref Stops);

        public Task<TryResult<bool>> DownloadMediaTaskAsync(MediaTaskDecoratorBase mediaTask, CancellationToken cancellationToken = default) =>
            Task.Delay(Timeout.Infinite, cancellationToken).ContinueWith(t => (TryResult<bool>)new OperationCanceledException().ToFailedTryResult());
    }

    /// <summary>Keeps the actions meant for the UI thread; there is none here.</summary>
    internal sealed class UiQueue : IDispatcherHelper
    {
        public readonly List<Action> Actions = new List<Action>();
        public Dispatcher UIDispatcher => null;
        public void CheckBeginInvokeOnUI(Action action) => Actions.Add(action);
        public DispatcherOperation RunAsync(Action action) => throw new NotSupportedException();
        public void Reset() { }
    }
}
