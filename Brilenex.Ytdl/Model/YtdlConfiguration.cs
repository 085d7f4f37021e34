/*
 * Immutable description of one downloader variant, set once through the constructor: the YtdlType
 * it serves, the GitHub repository its releases come from, and the executable name, app-folder
 * relative path and asset content type used to find, store and update it.
 */
namespace Brilenex.Ytdl.Model
{
    public class YtdlConfiguration
    {
        public YtdlType YtdlType { get; }
        public string RepositoryOwner { get; }
        public string RepositoryName { get; }
        
        public string YtdlExecName { get; }
        public string YtdlRelativePath { get; }
        public string YtdlAssetExeContentType { get; }
        
        public YtdlConfiguration(YtdlType ytdlType, string repositoryOwner, string repositoryName, string ytdlExecName, string ytdlRelativePath, string ytdlAssetExeContentType)
        {
            YtdlType = ytdlType;
            RepositoryOwner = repositoryOwner;
            RepositoryName = repositoryName;
            YtdlExecName = ytdlExecName;
            YtdlRelativePath = ytdlRelativePath;
            YtdlAssetExeContentType = ytdlAssetExeContentType;
        }
    }
}
