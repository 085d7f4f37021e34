/*
 * Messenger message asking for media tasks to be deleted, carrying one or more tasks as a
 * read-only collection.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;

namespace Brilenex.Logic.Messages
{
    public class RequestDeleteMediaTasksMessage : MessageBase
    {
        public IReadOnlyCollection<MediaTaskDecoratorBase> MediaTasks { get; }

        public RequestDeleteMediaTasksMessage(MediaTaskDecoratorBase mediaTask)
        {
            // A single task is wrapped in a one-element array, so recipients handle one shape.
            MediaTasks = new[] { mediaTask };
        }

        public RequestDeleteMediaTasksMessage(IReadOnlyCollection<MediaTaskDecoratorBase> mediaTasks)
        {
            MediaTasks = mediaTasks;
        }
    }
}
