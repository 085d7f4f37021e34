using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.Storage;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Workflow.Models
{
    /// <summary>
    /// A stored media task as the workflow sees it. Changes of status, state, file path and error
    /// message are written to the repository one after another, in the order they are made.
    /// </summary>
    public abstract class MediaTaskDecoratorBase
    {
        private readonly IMediaTaskRepository _mediaTaskRepository;
        private readonly object _saveSync = new object();
        private Task _saveTask = Task.CompletedTask;

        protected MediaTaskDecoratorBase(MediaTask mediaTask, IMediaTaskRepository mediaTaskRepository)
        {
            MediaTask = mediaTask;
            _mediaTaskRepository = mediaTaskRepository;
        }

        internal MediaTask MediaTask { get; }

        public long Id => MediaTask.Id;

        public string Url => MediaTask.Url;

        public string Title => MediaTask.Title;

        public string MediaId => MediaTask.MediaId;

        public string UploaderId => MediaTask.UploaderId;

        public string PreviewUrl => MediaTask.PreviewUrl;

        /// <summary>
        /// The folder of the custom collection the task belongs to; null means the download folder
        /// of the settings.
        /// </summary>
        public string OutputFolder { get; internal set; }

        public TimeSpan Duration => MediaTask.Duration;

        public ConversionFormat ConversionFormat => MediaTask.ConversionFormat;

        public ConversionParameters ConversionParameters => MediaTask.ConversionParameters;

        public bool IsAudio => ConversionFormat.IsAudio();

        public int Progress { get; private set; }

        public virtual IReadOnlyCollection<MediaTaskDecoratorBase> Children => null;

        public MediaTaskState State
        {
            get => MediaTask.State;
            protected set
            {
                if (MediaTask.State == value)
                {
                    return;
                }

                MediaTask.State = value;
                Save(repository => repository.UpdateStateAsync(Id, value));
            }
        }

        public MediaTaskStatus Status
        {
            get => MediaTask.Status;
            set
            {
                if (MediaTask.Status == value)
                {
                    return;
                }

                MediaTask.Status = value;
                Save(repository => repository.UpdateStatusAsync(Id, value));
            }
        }

        public string FilePath
        {
            get => MediaTask.FilePath;
            set
            {
                MediaTask.FilePath = value;
                Save(repository => repository.UpdateFilePathAsync(Id, value));
            }
        }

        public void SetProgress(MediaTaskStatus status, int progress)
        {
            Status = status;
            Progress = progress;
        }

        public abstract void Pause();

        /// <summary>
        /// Null clears the stored message.
        /// </summary>
        protected void SetErrorMessage(string errorMessage)
        {
            MediaTask.ErrorMessage = errorMessage;
            Save(repository => errorMessage == null
                ? repository.ClearErrorAsync(Id)
                : repository.UpdateErrorAsync(Id, errorMessage));
        }

        /// <summary>
        /// Completes when the changes made so far are stored; faults when the last write failed.
        /// </summary>
        protected Task SavedAsync()
        {
            lock (_saveSync)
            {
                return _saveTask;
            }
        }

        private void Save(Func<IMediaTaskRepository, Task> save)
        {
            lock (_saveSync)
            {
                // Each write starts after the one before has ended, failed or not.
                _saveTask = _saveTask
                    .ContinueWith(_ => save(_mediaTaskRepository), TaskScheduler.Default)
                    .Unwrap();
            }
        }
    }
}
