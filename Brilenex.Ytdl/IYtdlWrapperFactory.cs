/*
 * Builds an IYtdlWrapper bound to the chosen ytdl variant.
 */
namespace Brilenex.Ytdl
{
    public interface IYtdlWrapperFactory
    {
        IYtdlWrapper Create(YtdlType ytdlType);
    }
}
