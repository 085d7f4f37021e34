/*
 * Supplies the fixed list of two configurations, one per YtdlType, built from ConfigurationTokens.
 * The array is static and built once, and every call returns that same instance. All consumers
 * therefore see the same configuration objects in the same order, and the update service walks
 * them in this order.
 */
using System.Collections.Generic;
using Brilenex.Ytdl.Model;

namespace Brilenex.Ytdl
{
    public class YtdlConfigurationProvider : IYtdlConfigurationProvider
    {
        private static readonly IReadOnlyCollection<YtdlConfiguration> YtdlConfigurations =
            new[]
            {
                new YtdlConfiguration(YtdlType.Ytdl, ConfigurationTokens.YtdlRepositoryOwner,
                    ConfigurationTokens.YtdlRepositoryName, ConfigurationTokens.YtdlExecName,
                    ConfigurationTokens.YtdlRelativePath, ConfigurationTokens.YtdlAssetExeContentType),
                new YtdlConfiguration(YtdlType.YtdlpCommunity, ConfigurationTokens.YtdlpCommunityRepositoryOwner,
                    ConfigurationTokens.YtdlpCommunityRepositoryName,
                    ConfigurationTokens.YtdlpCommunityExecName, ConfigurationTokens.YtdlpCommunityRelativePath,
                    ConfigurationTokens.YtdlpCommunityAssetExeContentType)
            };

        public IReadOnlyCollection<YtdlConfiguration> GetConfigurations()
        {
            return YtdlConfigurations;
        }
    }
}
