/*
 * Messenger message asking a recipient to play the media task before the given one; it only
 * carries that task.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Brilenex.Logic.Messages
{
    public class RequestPlayPreviousMediaTaskMessage : MessageBase
    {
        public MediaTaskDecoratorBase MediaTask { get; }

        public RequestPlayPreviousMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            MediaTask = mediaTask;
        }
    }
}
