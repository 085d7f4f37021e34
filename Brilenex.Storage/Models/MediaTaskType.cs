/*
 * Lists the kinds of task: single item, playlist or custom collection.
 */
namespace Brilenex.Storage.Models
{
    public enum MediaTaskType
    {
        Single,
        Playlist,
        CustomCollection,
    }
}
