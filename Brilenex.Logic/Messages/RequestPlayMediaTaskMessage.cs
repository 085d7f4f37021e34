/*
 * Messenger message asking a recipient to start playing one media task; it only carries that task.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Brilenex.Logic.Messages
{
    public class RequestPlayMediaTaskMessage : MessageBase
    {
        public MediaTaskDecoratorBase MediaTask { get; }

        public RequestPlayMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            MediaTask = mediaTask;
        }
    }
}
