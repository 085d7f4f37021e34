/*
 * Lists the conditions a task can be in, stored by name.
 */
namespace Brilenex.Storage.Models
{
    public enum MediaTaskState
    {
        Ok,
        Pause,
        Error,
    }
}
