/*
 * Selects which ytdl variant a wrapper or binaries lookup targets.
 */
namespace Brilenex.Ytdl
{
    public enum YtdlType
    {
        Ytdl,
        YtdlpCommunity
    }
}
