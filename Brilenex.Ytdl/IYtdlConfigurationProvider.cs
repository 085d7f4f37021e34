/*
 * Supplies the available ytdl configurations as a read-only collection.
 */
using System.Collections.Generic;
using Brilenex.Ytdl.Model;

namespace Brilenex.Ytdl
{
    public interface IYtdlConfigurationProvider
    {
        IReadOnlyCollection<YtdlConfiguration> GetConfigurations();
    }
}
