/*
 * Contract for one call that reports a hypothesis ID and user group.
 */
namespace Brilenex.Growth.Analytics
{
    public interface IInstallerNameGrowthParametersAnalytics
    {
        void SendHypothesisIdAndUserGroup();
    }
}
