/*
 * Splits users into two fixed halves, A covering 0..49 and B covering 50..99, within a
 * caller-supplied overall interval. It follows the same flow as the custom-groups checker but
 * parses no JSON. The state's Data is only passed through into the result. On a hit, it sends the
 * analytics event and test fields and returns A as disabled and B as enabled.
 */
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Growth.Analytics;
using Brilenex.Growth.Audience;
using Brilenex.Growth.Audience.Models;
using Brilenex.Growth.Checkers;

namespace Brilenex.Growth.Hypotheses.Abstract.MostlyUsed
{
    public class SegmentTwoSameGroupsHypothesisChecker : IHypothesisChecker
    {
        public interface IFactory
        {
            SegmentTwoSameGroupsHypothesisChecker Create(string id, uint start, uint end);
        }

        private readonly string _id;
        /// <summary>
        /// The interval bounds are passed to the divider unchecked.
        /// </summary>
        private readonly uint _start;
        private readonly uint _end;
        private readonly IAudienceGroupsDivider _audienceGroupsDivider;
        private readonly IGrowthStateChecker _growthStateChecker;
        private readonly IGrowthAnalytics _growthAnalytics;

        public SegmentTwoSameGroupsHypothesisChecker(
            string id,
            uint start,
            uint end,
            IAudienceGroupsDivider audienceGroupsDivider,
            IGrowthStateChecker growthStateChecker,
            IGrowthAnalytics growthAnalytics)
        {
            _id = id;
            _start = start;
            _end = end;
            _audienceGroupsDivider = audienceGroupsDivider;
            _growthStateChecker = growthStateChecker;
            _growthAnalytics = growthAnalytics;
        }

        public HypothesisCheckResult Check()
        {
            var growthStateAndParameter = _growthStateChecker.GetStateAndParametersAsync(_id).ConfigureAwait(false).GetAwaiter().GetResult();
            if (growthStateAndParameter.IsFaulted || !growthStateAndParameter.Value.IsActive)
            {
                return HypothesisCheckResult.Inactive();
            }

            // Both halves are fixed here; only the overall interval varies between instances.
            var groupDefinitions = new[]
            {
                new GroupDefinition(new PercentInterval(0, 49), "A"),
                new GroupDefinition(new PercentInterval(50, 99), "B")
            };

            var checkResult = _audienceGroupsDivider.CheckIsInGroup(new PercentInterval(_start, _end), _id, groupDefinitions);

            if (!checkResult.IsInGroup)
            {
                return HypothesisCheckResult.Inactive();
            }
            
            _growthAnalytics.SendEvent(_id, checkResult.GroupName);
            _growthAnalytics.AddOrUpdateAmplitudeTestFields(_id, checkResult.GroupName);
            
            // A gives Disabled; any other group name is reported under the literal name "B" with
            // Enabled.
            return checkResult.GroupName == "A"
                ? HypothesisCheckResult.DisabledForGroup(checkResult.GroupName, growthStateAndParameter.Value.Data)
                : HypothesisCheckResult.EnabledForGroup("B", growthStateAndParameter.Value.Data);
        }
    }
}
