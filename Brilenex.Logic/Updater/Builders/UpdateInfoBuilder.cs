/*
 * Turns a server update response into the update model. Changes are sorted by version number, the
 * highest becomes the latest version, and the highest critical one becomes the last critical
 * version. Each `<br>` in release notes becomes a newline.
 */
using System.Linq;
using Brilenex.Apis.Responses;
using Brilenex.Framework.Collections;
using Brilenex.Framework.Versions;

namespace Brilenex.Logic.Updater.Builders
{
    public class UpdateInfoBuilder : IUpdateInfoBuilder
    {
        private readonly IVersionInfoBuilder _versionInfoBuilder;

        public UpdateInfoBuilder(IVersionInfoBuilder versionInfoBuilder)
        {
            _versionInfoBuilder = versionInfoBuilder;
        }

        public Models.UpdateInfo Build(UpdateResponse updateResponse)
        {
            var changesResponseCollection = updateResponse.Changes.ToArray();

            var hasCriticalChanges = changesResponseCollection.Any(w => w.IsCriticalVersion);

            var changesApiResult = changesResponseCollection
                .OrderBy(o => o.VersionNumber)
                .ToArray();

            // Needs at least one change, because Last throws on an empty list; the caller checks
            // Changes.Any() before building.
            var latestVersion = changesApiResult.Last();

            var changesInfo = changesApiResult
                .SelectArray(w => new Models.ChangesInfo(_versionInfoBuilder.Build(w.Version),
                    w.Info.Replace("<br>", "\n"), w.VersionNumber, w.IsCriticalVersion));

            // When no link list is given, the single link (or an empty string if it is null) is
            // used, so Links always holds at least one entry.
            var links = latestVersion.Links.IsNullOrEmpty()
                ? new[] {latestVersion.Link ?? string.Empty}
                : latestVersion.Links;

            // hasCriticalChanges looks at every listed release, not only ones newer than the
            // running version.
            return new Models.UpdateInfo(
                _versionInfoBuilder.Build(hasCriticalChanges
                    ? changesApiResult.Last(w => w.IsCriticalVersion).Version
                    : "0.0.0.0"),
                _versionInfoBuilder.Build(latestVersion.Version),
                latestVersion.Link,
                latestVersion.Info.Replace("<br>", "\n"),
                hasCriticalChanges, links, changesInfo, latestVersion.Arguments);
        }
    }
}
