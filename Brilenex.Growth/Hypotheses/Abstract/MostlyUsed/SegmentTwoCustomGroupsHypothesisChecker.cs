/*
 * Assigns the user to one of the groups described by the hypothesis's server-side JSON parameters.
 * Check blocks on the state lookup and parses Data into GrowthTestData. It validates the data,
 * turns each group into a percent interval with an upper-cased name, and asks the divider whether
 * the user falls in a group. On a hit, it sends an analytics event and sets the analytics test
 * fields before returning. The parsed data lives in a field, so concurrent Check calls on one
 * instance share it.
 */
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.Growth.Analytics;
using Brilenex.Growth.Audience;
using Brilenex.Growth.Audience.Models;
using Brilenex.Growth.Checkers;
using Brilenex.Growth.Hypotheses.Model;
using Newtonsoft.Json;
using System.Linq;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class SegmentTwoCustomGroupsHypothesisChecker : IHypothesisChecker
    {
        private const string GroupA = "A";
        private const string GroupB = "B";
        
        /// <summary>
        /// Both names must appear among the JSON groups, compared ignoring case; extra groups are
        /// allowed.
        /// </summary>
        private static readonly string[] GroupNames = { GroupA, GroupB };

        private readonly string _id;
        private readonly IAudienceGroupsDivider _audienceGroupsDivider;
        private readonly IGrowthStateChecker _growthStateChecker;
        private readonly IGrowthAnalytics _growthAnalytics;
        private GrowthTestData _growthTestData;

        public interface IFactory
        {
            SegmentTwoCustomGroupsHypothesisChecker Create(string id);
        }

        public SegmentTwoCustomGroupsHypothesisChecker(
            string id,
            IAudienceGroupsDivider audienceGroupsDivider,
            IGrowthStateChecker growthStateChecker,
            IGrowthAnalytics growthAnalytics)
        {
            _id = id;
            _audienceGroupsDivider = audienceGroupsDivider;
            _growthStateChecker = growthStateChecker;
            _growthAnalytics = growthAnalytics;
        }

        public HypothesisCheckResult Check()
        {
            // Waits synchronously, holding the caller's thread until the lookup completes.
            var growthStateAndParameter = _growthStateChecker.GetStateAndParametersAsync(_id).ConfigureAwait(false).GetAwaiter().GetResult();
            if (growthStateAndParameter.IsFaulted || !growthStateAndParameter.Value.IsActive)
            {
                return HypothesisCheckResult.Inactive();
            }

            // Bad JSON is swallowed here and caught by the validation step below; settings from
            // an earlier check are dropped first so they cannot pass in its place.
            _growthTestData = null;
            ActionHelper.SafeCall(() => _growthTestData = JsonConvert.DeserializeObject<GrowthTestData>(growthStateAndParameter.Value.Data));
            if (IsTestSettingsValid(_growthTestData) == false)
            {
                return HypothesisCheckResult.Inactive();
            }
            
            // Upper-casing lets a JSON name such as "a" compare equal to GroupA in the return
            // below.
            var groupDefinitions = _growthTestData.Groups.SelectArray(gr => new GroupDefinition(new PercentInterval(gr.From, gr.To), gr.Name.ToUpper()));
            var checkResult = _audienceGroupsDivider.CheckIsInGroup(new PercentInterval(_growthTestData.IntervalStart, _growthTestData.IntervalEnd), _id, groupDefinitions);

            if (!checkResult.IsInGroup)
            {
                return HypothesisCheckResult.Inactive();
            }
            
            _growthAnalytics.SendEvent(_id, checkResult.GroupName);
            _growthAnalytics.AddOrUpdateAmplitudeTestFields(_id, checkResult.GroupName);
            
            // A is the control group and gets Disabled; any other group name, B or an extra JSON
            // group, gets Enabled with the raw Data.
            return checkResult.GroupName == GroupA
                ? HypothesisCheckResult.DisabledForGroup(checkResult.GroupName, growthStateAndParameter.Value.Data)
                : HypothesisCheckResult.EnabledForGroup(checkResult.GroupName, growthStateAndParameter.Value.Data);
        }

        private bool IsTestSettingsValid(GrowthTestData testData)
        {
            // Missing data (bad JSON) fails. The interval must be non-empty and stay within 0..99,
            // for example 0..49 passes and 50..50 fails.
            if (testData == null || testData.IntervalEnd <= testData.IntervalStart || testData.IntervalEnd > 99)
            {
                return false;
            }

            if (testData.Groups == null)
            {
                return false;
            }

            if (GroupNames.Any(n => testData.Groups.FirstOrDefault(l => l.Name.IsMatchingIgnoreCase(n)) == null))
            {
                return false;
            }

            // Each group needs From below To and To at most 99, for example 0..49 and 50..99 pass;
            // group bounds are not compared with the overall interval.
            return testData.Groups.All(setting => setting.From < setting.To && setting.To < 100);
        }
    }
}
