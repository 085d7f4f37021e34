using System.Collections.Generic;
using System.Linq;
using Brilenex.Logic.Download;
using Brilenex.Logic.Workflow.Models;
using Brilenex.Storage;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Workflow
{
    /// <summary>
    /// Single tasks become single decorators; playlists and custom collections become playlist
    /// decorators over their children. Children of a custom collection go to its folder, which
    /// the collection keeps in FilePath.
    /// </summary>
    public class MediaTaskDecoratorFactory : IMediaTaskDecoratorFactory
    {
        private readonly IMediaTaskRepository _mediaTaskRepository;
        private readonly IDownloadProvider _downloadProvider;

        public MediaTaskDecoratorFactory(IMediaTaskRepository mediaTaskRepository, IDownloadProvider downloadProvider)
        {
            _mediaTaskRepository = mediaTaskRepository;
            _downloadProvider = downloadProvider;
        }

        public MediaTaskDecoratorBase Create(MediaTask mediaTask)
        {
            if (mediaTask.Type == MediaTaskType.Single)
            {
                return new MediaTaskSingleDecorator(mediaTask, _mediaTaskRepository, _downloadProvider);
            }

            var children = (mediaTask.Children ?? new List<MediaTask>()).Select(Create).ToList();

            if (mediaTask.Type == MediaTaskType.CustomCollection)
            {
                children.ForEach(child => child.OutputFolder = mediaTask.FilePath);
            }

            return new MediaTaskPlaylistDecorator(mediaTask, _mediaTaskRepository, children);
        }
    }
}
