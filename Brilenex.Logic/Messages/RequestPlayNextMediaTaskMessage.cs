/*
 * Messenger message asking a recipient to play the media task after the given one; it only carries
 * that task.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Brilenex.Logic.Messages
{
    public class RequestPlayNextMediaTaskMessage : MessageBase
    {
        public MediaTaskDecoratorBase MediaTask { get; }

        public RequestPlayNextMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            MediaTask = mediaTask;
        }
    }
}
