/*
 * Creates a new YtdlWrapper on each call, pointed at the executable path for the type. An unknown
 * type gives an empty path, for which GetTrackInfoAsync returns a not-found failure.
 */
namespace Brilenex.Ytdl
{
    public class YtdlWrapperFactory : IYtdlWrapperFactory
    {
        private readonly IYtdlBinariesProvider _ytdlBinariesProvider;

        public YtdlWrapperFactory(IYtdlBinariesProvider ytdlBinariesProvider)
        {
            _ytdlBinariesProvider = ytdlBinariesProvider;
        }

        public IYtdlWrapper Create(YtdlType ytdlType)
        {
            return new YtdlWrapper(_ytdlBinariesProvider.GetFullPath(ytdlType));
        }
    }
}
