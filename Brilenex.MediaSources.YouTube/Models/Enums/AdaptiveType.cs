/*
 * Classifies a stream as Audio, Video or None; None is zero and so the default.
 */
namespace Brilenex.MediaSources.YouTube.Models.Enums
{
    public enum AdaptiveType
    {
        None,

        Audio,

        Video
    }
}
