/*
 * Outcome of a group check. InGroup carries the group name, while NotInGroup is the default value,
 * with IsInGroup false and GroupName null.
 */
namespace Brilenex.Growth.Audience.Models
{
    public readonly struct AudienceGroupCheckResult
    {
        public bool IsInGroup { get; }

        public string? GroupName { get; }

        private AudienceGroupCheckResult(bool isInGroup, string? groupName)
        {
            IsInGroup = isInGroup;
            GroupName = groupName;
        }

        public static AudienceGroupCheckResult InGroup(string groupName)
        {
            return new(true, groupName);
        }

        public static AudienceGroupCheckResult NotInGroup()
        {
            return new();
        }
    }
}
