/*
 * Immutable outcome of one hypothesis check: IsActive marks participation, Group names the
 * assigned group, IsEnabled tells whether the tested behavior applies, and Data carries the raw
 * parameter string. Inactive is all false and null, the same as default(HypothesisCheckResult). An
 * uninitialized or missing value therefore reads as inactive.
 */
namespace Brilenex.Growth.Hypotheses.Abstract
{
    public readonly struct HypothesisCheckResult
    {
        public HypothesisCheckResult(bool isActive, string group, bool isEnabled, string data)
        {
            IsActive = isActive;
            Group = group;
            IsEnabled = isEnabled;
            Data = data;
        }

        public static HypothesisCheckResult Inactive()
        {
            return new HypothesisCheckResult(false, null, false, null);
        }

        public static HypothesisCheckResult EnabledForGroup(string group, string data = null)
        {
            return new HypothesisCheckResult(true, group, true, data);
        }

        public static HypothesisCheckResult DisabledForGroup(string group, string data = null)
        {
            return new HypothesisCheckResult(true, group, false, data);
        }

        public readonly bool IsActive;

        public readonly string Group;

        public readonly bool IsEnabled;

        public readonly string Data;
    }
}
