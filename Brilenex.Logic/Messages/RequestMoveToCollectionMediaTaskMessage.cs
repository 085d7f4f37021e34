/*
 * Messenger message asking to move media tasks into a collection, carrying one or more tasks as a
 * read-only collection.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Brilenex.Logic.Workflow.Models;

namespace Brilenex.Logic.Messages
{
    public class RequestMoveToCollectionMediaTaskMessage: MessageBase
    {
        public IReadOnlyCollection<MediaTaskDecoratorBase> MediaTasks { get; }

        public RequestMoveToCollectionMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            // A single task is wrapped in a one-element array, so recipients read the same
            // collection property either way.
            MediaTasks = new[] { mediaTask };
        }

        public RequestMoveToCollectionMediaTaskMessage(IReadOnlyCollection<MediaTaskDecoratorBase> mediaTasks)
        {
            MediaTasks = mediaTasks;
        }

    }
}
