/*
 * Messenger message asking a recipient to show the error of one media task; it only carries that
 * task.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Brilenex.Logic.Messages
{
    public class RequestShowErrorMediaTaskMessage : MessageBase
    {
        public MediaTaskDecoratorBase MediaTask { get; }

        public RequestShowErrorMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            MediaTask = mediaTask;
        }
    }
}
