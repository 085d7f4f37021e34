/*
 * Lists audio types; Aac is zero and so the default, not Unknown.
 */
namespace Brilenex.MediaSources.YouTube.Models.Enums
{
    public enum AudioType
    {
        Aac,

        Mp3,

        Vorbis,

        Opus,

        Unknown
    }
}
