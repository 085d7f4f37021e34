/*
 * Messenger message asking a recipient to stop playback of one media task; it only carries that
 * task.
 */
using Brilenex.Logic.Workflow.Models;
using GalaSoft.MvvmLight.Messaging;

namespace Brilenex.Logic.Messages
{
    public class RequestStopPlaybackMediaTaskMessage : MessageBase
    {
        public MediaTaskDecoratorBase MediaTask { get; }

        public RequestStopPlaybackMediaTaskMessage(MediaTaskDecoratorBase mediaTask)
        {
            MediaTask = mediaTask;
        }
    }
}
