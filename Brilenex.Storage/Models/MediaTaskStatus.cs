/*
 * Lists the stages of a task from Wait to Done, stored by name.
 */
namespace Brilenex.Storage.Models
{
    public enum MediaTaskStatus
    {
        Wait,
        Prepare,
        Download,
        Convert,
        Done,
    }
}
