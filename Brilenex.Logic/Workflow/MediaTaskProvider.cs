using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.JsonStorage.Models;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources.Models;
using Brilenex.Storage;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Workflow
{
    /// <summary>
    /// The task list in memory, as decorators over the repository's tasks. Every change is stored
    /// first, then made in the list, then MediaTaskListChanged is raised.
    /// </summary>
    public class MediaTaskProvider : IMediaTaskProvider
    {
        private readonly IMediaTaskRepository _mediaTaskRepository;
        private readonly IMediaTaskDecoratorFactory _mediaTaskDecoratorFactory;
        /// <summary>
        /// Guards _tasks and the child lists that are changed through this class.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Replaced as a whole by LoadFromDbAsync and changed in place by Add and the removals.
        /// </summary>
        private List<MediaTaskDecoratorBase> _tasks = new List<MediaTaskDecoratorBase>();

        public MediaTaskProvider(IMediaTaskRepository mediaTaskRepository, IMediaTaskDecoratorFactory mediaTaskDecoratorFactory)
        {
            _mediaTaskRepository = mediaTaskRepository;
            _mediaTaskDecoratorFactory = mediaTaskDecoratorFactory;
        }

        public event EventHandler MediaTaskListChanged;

        public async Task LoadFromDbAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var mediaTasks = await _mediaTaskRepository.GetAllAsync(cancellationToken).ConfigureAwait(false);
            // Decorators are built outside the lock, and the list is swapped in one step.
            var tasks = mediaTasks.Select(_mediaTaskDecoratorFactory.Create).ToList();

            lock (_sync)
            {
                _tasks = tasks;
            }

            // Raised outside the lock, so handlers run without holding _sync.
            OnMediaTaskListChanged();
        }

        public Task<IReadOnlyCollection<MediaTaskDecoratorBase>> GetTasksAsync()
        {
            lock (_sync)
            {
                // Returns a copy, so later list changes do not affect it. The decorators
                // themselves are shared.
                return Task.FromResult<IReadOnlyCollection<MediaTaskDecoratorBase>>(_tasks.ToList());
            }
        }

        public async Task<bool> IsTaskExistAsync(string mediaId, ConversionFormat conversionFormat, bool isHd)
        {
            return await GetTaskByMediaId(mediaId, conversionFormat, isHd).ConfigureAwait(false) != null;
        }

        public Task<bool> IsCollectionExistAsync(string collectionName)
        {
            lock (_sync)
            {
                // Only top-level collections are checked, and titles are compared
                // case-sensitively.
                return Task.FromResult(_tasks.Any(task =>
                    task.MediaTask.Type == MediaTaskType.CustomCollection && task.Title == collectionName));
            }
        }

        public Task<MediaTaskDecoratorBase> GetTaskByMediaId(string mediaId, ConversionFormat conversionFormat, bool isHd)
        {
            // Only single tasks match, searched at the top level and one level of children.
            return Task.FromResult(Find(task => task is MediaTaskSingleDecorator &&
                                                task.MediaId == mediaId &&
                                                task.ConversionFormat == conversionFormat &&
                                                task.ConversionParameters.IsHd == isHd));
        }

        public Task<MediaTaskDecoratorBase> GetTaskById(long id)
        {
            // Can match a playlist or a child. The top level is searched first.
            return Task.FromResult(Find(task => task.Id == id));
        }

        public async Task AddAsync(MediaSourceInfo mediaSourceInfo, ConversionFormat conversionFormat, bool isHd = true,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Stored first, so if the repository throws, the list and event stay untouched.
            var mediaTask = await _mediaTaskRepository.AddAsync(mediaSourceInfo, conversionFormat,
                new ConversionParameters(isHd), cancellationToken).ConfigureAwait(false);
            Add(mediaTask);
        }

        public async Task AddAsync(JsonMediaSourceInfo jsonMediaSourceInfo, CancellationToken cancellationToken = default(CancellationToken))
        {
            var mediaTask = await _mediaTaskRepository.AddAsync(jsonMediaSourceInfo, jsonMediaSourceInfo.ConversionFormat,
                new ConversionParameters(jsonMediaSourceInfo.IsHd), cancellationToken).ConfigureAwait(false);
            Add(mediaTask);
        }

        public async Task AddCollectionAsync(string collectionName, string collectionPath,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var mediaTask = await _mediaTaskRepository.AddAsync(collectionName, collectionPath, cancellationToken)
                .ConfigureAwait(false);
            Add(mediaTask);
        }

        /// <summary>
        /// A playlist or collection is deleted with its children. With removeFiles the downloaded
        /// files of the deleted single tasks are removed too.
        /// </summary>
        public async Task DeleteAsync(IReadOnlyCollection<MediaTaskDecoratorBase> mediaTasks, bool removeFiles = false)
        {
            // A failure partway leaves earlier deletions done, and the event is not raised.
            foreach (var mediaTask in mediaTasks)
            {
                // Children go before their parent, and only one level deep.
                foreach (var child in mediaTask.Children ?? new MediaTaskDecoratorBase[0])
                {
                    await DeleteOneAsync(child, removeFiles).ConfigureAwait(false);
                }

                await DeleteOneAsync(mediaTask, removeFiles).ConfigureAwait(false);
            }

            // Raised once per call, not once per deleted task.
            OnMediaTaskListChanged();
        }

        public Task DeleteAsync(MediaTaskDecoratorBase mediaTask, bool removeFiles = false)
        {
            return DeleteAsync(new[] { mediaTask }, removeFiles);
        }

        public async Task MoveToCollectionAsync(MediaTaskDecoratorBase singleMediaTask, MediaTaskDecoratorBase collectionMediaTask,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The repository is updated before the cast below, so collectionMediaTask must be a
            // playlist decorator or the stored parent and the list disagree.
            await _mediaTaskRepository.UpdateParentAsync(singleMediaTask.Id, collectionMediaTask.Id, cancellationToken)
                .ConfigureAwait(false);

            lock (_sync)
            {
                RemoveFromList(singleMediaTask);
                ((MediaTaskPlaylistDecorator)collectionMediaTask).AddChild(singleMediaTask);
            }

            // Matches the rule the factory applies to the children of custom collections.
            singleMediaTask.OutputFolder = collectionMediaTask.FilePath;

            OnMediaTaskListChanged();
        }

        private async Task DeleteOneAsync(MediaTaskDecoratorBase mediaTask, bool removeFiles)
        {
            // Deleted from storage before files and list, so a repository failure leaves the task
            // visible.
            await _mediaTaskRepository.DeleteAsync(mediaTask.Id).ConfigureAwait(false);

            // Files are removed only for single tasks that have a path.
            if (removeFiles && mediaTask is MediaTaskSingleDecorator && !mediaTask.FilePath.IsNullOrWhiteSpace())
            {
                mediaTask.FilePath.RemoveFileSafe();
            }

            lock (_sync)
            {
                RemoveFromList(mediaTask);
            }
        }

        /// <summary>
        /// Builds the decorator outside the lock, then appends and raises the event.
        /// </summary>
        private void Add(MediaTask mediaTask)
        {
            var decorator = _mediaTaskDecoratorFactory.Create(mediaTask);

            lock (_sync)
            {
                _tasks.Add(decorator);
            }

            OnMediaTaskListChanged();
        }

        /// <summary>
        /// Takes the task off the top level or out of the playlist holding it.
        /// </summary>
        private void RemoveFromList(MediaTaskDecoratorBase mediaTask)
        {
            // The top level is tried first. A task found there is not searched for in playlists.
            if (_tasks.Remove(mediaTask))
            {
                return;
            }

            // Stops at the first playlist whose RemoveChild returns true. Only one level is
            // searched, and a task found nowhere is ignored.
            _tasks.OfType<MediaTaskPlaylistDecorator>().Any(playlist => playlist.RemoveChild(mediaTask));
        }

        /// <summary>
        /// Holds _sync while it walks the list and returns the first match.
        /// </summary>
        private MediaTaskDecoratorBase Find(Func<MediaTaskDecoratorBase, bool> predicate)
        {
            lock (_sync)
            {
                return _tasks
                    .Concat(_tasks.SelectMany(task => task.Children ?? new MediaTaskDecoratorBase[0]))
                    .FirstOrDefault(predicate);
            }
        }

        private void OnMediaTaskListChanged()
        {
            MediaTaskListChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
