using System.Collections.Generic;
using System.Linq;
using Brilenex.Storage;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Workflow.Models
{
    /// <summary>
    /// A playlist or a custom collection with its tasks as children.
    /// </summary>
    public class MediaTaskPlaylistDecorator : MediaTaskDecoratorBase
    {
        /// <summary>
        /// The list is its own lock; every read and change takes it.
        /// </summary>
        private readonly List<MediaTaskDecoratorBase> _children;

        public MediaTaskPlaylistDecorator(MediaTask mediaTask, IMediaTaskRepository mediaTaskRepository,
            IEnumerable<MediaTaskDecoratorBase> children)
            : base(mediaTask, mediaTaskRepository)
        {
            // The sequence is copied, so later changes to it don't show here.
            _children = children.ToList();
        }

        public override IReadOnlyCollection<MediaTaskDecoratorBase> Children
        {
            get
            {
                lock (_children)
                {
                    // A copy is returned, so callers can enumerate it while children are added or
                    // removed.
                    return _children.ToList();
                }
            }
        }

        public override void Pause()
        {
            // This loops over a snapshot; a child added during the loop is not paused.
            foreach (var child in Children)
            {
                child.Pause();
            }
        }

        internal void AddChild(MediaTaskDecoratorBase child)
        {
            lock (_children)
            {
                _children.Add(child);
            }
        }

        internal bool RemoveChild(MediaTaskDecoratorBase child)
        {
            lock (_children)
            {
                return _children.Remove(child);
            }
        }
    }
}
