/*
 * Messenger message asking to edit the ID3 tags of one media task, exposed through the plural
 * MediaTasks property.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Brilenex.Logic.Messages
{
    public class RequestEditID3TagsMediaTaskMessage : MessageBase
    {
        public MediaTaskDecoratorBase MediaTasks { get; }

        public RequestEditID3TagsMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            MediaTasks = mediaTask;
        }
    }
}
