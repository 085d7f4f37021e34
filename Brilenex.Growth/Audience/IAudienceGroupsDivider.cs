/*
 * Contract for deciding audience inclusion and the named group of the current client.
 */
using System.Collections.Generic;
using Brilenex.Growth.Audience.Models;

namespace Brilenex.Growth.Audience
{
    public interface IAudienceGroupsDivider
    {
        AudienceGroupCheckResult CheckIsInGroup(PercentInterval interval, string salt, IReadOnlyCollection<GroupDefinition> groups);
    }
}
