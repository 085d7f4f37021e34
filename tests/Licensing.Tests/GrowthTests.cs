using System;
using System.IO;
using System.Linq;
using Brilenex.Growth;
using Brilenex.Growth.Analytics;
using Brilenex.Growth.Audience;
using Brilenex.Growth.Audience.Models;
using Brilenex.Growth.Hypotheses.Abstract;
using Brilenex.Growth.Settings;
using Brilenex.Identification;
using Brilenex.OperatingSystem.Registry;
using Xunit;

namespace Licensing.Tests
{
    public class GrowthTests
    {
        [Fact]
        public void GrowthProvider_PutsTheUserInTheServersGroupOnceAndRestoresItNextStart()
        {
            using var rig = new Rig();
            // Both groups start at 0 and the first listed wins, so this user always lands in "b",
            // reported as "B".
            rig.Serve("experiment/byId", Rig.Experiment("b", "a"));

            var growth = rig.Growth();
            var result = growth.GetCheckResult(ConfigurationTokens.PriceHypothesisId);
            // A second check on the same provider must send no second request.
            growth.GetCheckResult(ConfigurationTokens.PriceHypothesisId);

            Assert.True(result.IsTestGroup());
            Assert.Equal("B", result.Value.Group);
            Assert.Contains("\"Name\":\"b\"", result.Value.Data);
            Assert.Equal("testId=ab_test_10112", rig.Requests("/experiment/byId").Single().Query);
            // The analytics action is the hypothesis id, and the Amplitude field is its number
            // 10112.
            Assert.Contains("ga\tevent\tcategory=GrowthHacking\taction=ab_test_10112\tlabel=B", rig.Events);
            Assert.Contains("amplitude\tuser\t10112=B", rig.Events);
            // This file is what the next start restores the group from.
            Assert.True(File.Exists(Path.Combine(rig.AppData, "ab_test_10112.json")));

            // A new provider over the same folders reads the saved group and asks the server
            // nothing.
            var restarted = rig.Growth().GetCheckResult(ConfigurationTokens.PriceHypothesisId);

            Assert.True(restarted.IsTestGroup());
            Assert.Equal("B", restarted.Value.Group);
            Assert.Single(rig.Requests("/experiment/byId"));
        }

        [Theory]
        [InlineData("ab_test_10112", "FR", true, true)]
        [InlineData("ab_test_10112", "DE", true, false)]
        [InlineData("ab_test_10112", "FR", false, false)]
        [InlineData("ab_test_9052", "de", true, true)]
        [InlineData("ab_test_9052", "FR", true, false)]
        [InlineData("ab_test_747", "DE", false, true)]
        [InlineData("ab_test_1", "FR", true, false)]
        public void HypothesisCheckers_AskTheServerOnlyForUsersTheirGateAdmits(string id, string country, bool firstRun, bool active)
        {
            using var rig = new Rig();
            rig.Serve("user/country", "{\"code\":\"" + country + "\"}");
            rig.Serve("experiment/byId", Rig.Experiment("a", "b"));
            rig.FirstRun.SetupIsFirstRun(firstRun);

            var result = rig.Growth().GetCheckResult(id);

            // The "a" group comes first, so every admitted user is in A, and users the gate turns
            // away send no request.
            Assert.Equal(active, result.IsAGroup());
            Assert.Equal(active, rig.Requests("/experiment/byId").Any());
        }

        [Theory]
        [InlineData("not json")]
        [InlineData("{\"IntervalStart\":0,\"IntervalEnd\":100,\"Groups\":[{\"Name\":\"A\",\"From\":0,\"To\":49},{\"Name\":\"B\",\"From\":50,\"To\":99}]}")]
        public void InvalidTestSettings_GiveAnInactiveResultThatIsKept(string data)
        {
            using var rig = new Rig();
            rig.Serve("experiment/byId", Newtonsoft.Json.JsonConvert.SerializeObject(new { isActive = true, data }));
            var growth = rig.Growth();

            Assert.False(growth.GetCheckResult(ConfigurationTokens.PriceHypothesisId).Value.IsActive);
            Assert.False(growth.GetCheckResult(ConfigurationTokens.PriceHypothesisId).Value.IsActive);
            // The inactive result is kept, so the repeated check sends no request.
            Assert.Single(rig.Requests("/experiment/byId"));
        }

        [Fact]
        public void BackgroundRecheck_DropsEveryHypothesisTheServerNoLongerRuns()
        {
            using var rig = new Rig();
            var live = ConfigurationTokens.RaffleHypothesisId;
            var ended = new[] { ConfigurationTokens.PriceHypothesisId, ConfigurationTokens.DiscountHypothesisId };
            foreach (var id in ended.Append(live))
            {
                // All three hypotheses start stored as group B, so only the recheck can turn them
                // off.
                new GrowthSettingsProvider().Save(id, HypothesisCheckResult.EnabledForGroup("B"));
            }
            // routes.json sends the live id's query to live.json; every other id gets the inactive
            // answer below.
            rig.Serve("routes.json", "{\"/experiment/byId?testId=" + live + "\": \"live.json\"}");
            rig.Serve("live.json", "{\"isActive\":true}");
            rig.Serve("experiment/byId", "{\"isActive\":false}");

            var growth = rig.Growth();
            // The recheck runs in the background; wait up to 6 s for both ended hypotheses to turn
            // off.
            System.Threading.SpinWait.SpinUntil(() => ended.All(id => !growth.GetCheckResult(id).Value.IsActive), 6000);

            Assert.All(ended, id => Assert.False(growth.GetCheckResult(id).Value.IsActive));
            Assert.True(growth.GetCheckResult(live).IsTestGroup());
        }

        [Fact]
        public void AudienceGroupsDivider_GivesTheSameGroupsOnManyThreads()
        {
            // One single-point group for each of 0..99, so every position has its own group name.
            var groups = Enumerable.Range(0, 100).Select(i => new GroupDefinition(new PercentInterval((uint)i, (uint)i), "G" + i)).ToArray();
            var ids = Enumerable.Range(0, 500).Select(i => "client-" + i).ToArray();
            string Group(string id) => new AudienceGroupsDivider(new FixedClientId(id)).CheckIsInGroup(new PercentInterval(0, 99), "ab_test_747", groups).GroupName;
            var expected = ids.Select(Group).ToArray();

            for (var round = 0; round < 10; round++)
            {
                // Ten parallel rounds on 4 threads must match the sequential result for every id,
                // in order.
                Assert.Equal(expected, ids.AsParallel().AsOrdered().WithDegreeOfParallelism(4).Select(Group).ToArray());
            }
        }

        [Theory]
        [InlineData("5a0e8f8e-1d4c-4bb0-9a43-0f3c2d1e7a11")]
        [InlineData("c4f1b2aa-7e3d-4f6b-8c2e-93d0a1b4e5f6")]
        [InlineData("client")]
        public void AudienceGroupsDivider_HasInclusiveBoundsAndIsStableForAnId(string clientId)
        {
            var divider = new AudienceGroupsDivider(new FixedClientId(clientId));
            // With inclusive bounds, exactly one single-point interval [i, i] holds the id's
            // position.
            var points = Enumerable.Range(0, 100).Select(i => new PercentInterval((uint)i, (uint)i)).ToArray();
            var groups = points.Select((p, i) => new GroupDefinition(p, "G" + i)).ToArray();

            var admitted = points.Where(p => divider.CheckIsInGroup(p, "ab_test_747", groups).IsInGroup);
            var group = divider.CheckIsInGroup(new PercentInterval(0, 99), "ab_test_747", groups);

            Assert.Single(admitted);
            Assert.True(group.IsInGroup);
            // A new divider for the same id gives the same group, so the result depends only on
            // the id.
            Assert.Equal(group.GroupName, new AudienceGroupsDivider(new FixedClientId(clientId))
                .CheckIsInGroup(new PercentInterval(0, 99), "ab_test_747", groups).GroupName);
        }

        [Fact]
        public void AudienceLimiter_AdmitsThePercentageOfAHundredIds()
        {
            // A one-character id reads as its character code: ids 0..99 leave remainders 0..99.
            var ids = Enumerable.Range(0, 100).Select(i => new AudienceLimiter(new FixedClientId(((char)i).ToString()))).ToArray();

            // Percentage 1 admits 1 of the 100 ids, 10 admits 10, and 100 admits all of them.
            Assert.Equal(new[] { 1, 10, 100 }, new ushort[] { 1, 10, 100 }.Select(p => ids.Count(limiter => limiter.CheckInAudience(p))));
        }

        [Theory]
        [InlineData("ab_test_10112", "10112")]
        [InlineData("ab_test_x1", "ab_test_x1")]
        [InlineData("t1", "t1")]
        public void GrowthAnalytics_SendsEventsAndTheGroupUnderTheTestNumber(string id, string field)
        {
            using var rig = new Rig();
            var analytics = new GrowthAnalytics(rig.Analytics, rig.Amplitude);

            analytics.SendEvent(id, "shown", 2);
            analytics.SendAmplitudeEvent(new { step = "offer" });
            analytics.AddOrUpdateAmplitudeTestFields(id, "A");

            Assert.Contains($"ga\tevent\tcategory=GrowthHacking\taction={id}\tlabel=shown\tvalue=2", rig.Events);
            Assert.Contains("amplitude\tGrowthHacking\tstep=offer", rig.Events);
            Assert.Contains($"amplitude\tuser\t{field}=A", rig.Events);
        }

        [Theory]
        [InlineData(@"C:\Users\me\Downloads\setup_ab747b.exe", "ab747=B")]
        [InlineData("C%3A%5CDownloads%5Csetup_test12a.exe", "test12=A")]
        [InlineData(@"C:\Downloads\setup.exe", null)]
        public void InstallerName_ReportsTheTestAndGroupInTheFileName(string filePath, string field)
        {
            using var rig = new Rig();
            rig.Registry.TrySetValue(RegistryRootTokens.HKEY_CURRENT_USER + "\\" + Brilenex.Common.ConfigurationTokens.RegistrySettingsSubKey, "filepath", filePath);

            new InstallerNameGrowthParametersAnalytics(rig.Amplitude, rig.Registry).SendHypothesisIdAndUserGroup();

            // The first tab-separated field of the first log line is dropped. An empty log gives
            // "", which matches the no-test case.
            Assert.Equal(field == null ? "" : "amplitude\tuser\t" + field, rig.Events.Split('\n')[0].Split(new[] { '\t' }, 2).Last().TrimEnd());
        }

        /// <summary>
        /// A fixed id makes the grouping repeatable across dividers and threads.
        /// </summary>
        private sealed class FixedClientId : IClientIdProvider
        {
            private readonly string _id;

            public FixedClientId(string id) => _id = id;

            public string GetClientId() => _id;
        }
    }
}
