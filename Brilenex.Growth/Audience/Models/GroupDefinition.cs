/*
 * Pairs a group name with the interval of 0..99 remainders assigned to it.
 */
namespace Brilenex.Growth.Audience.Models
{
    public class GroupDefinition
    {
        public readonly PercentInterval Interval;
        public readonly string Name;

        public GroupDefinition(PercentInterval interval, string name)
        {
            Interval = interval;
            Name = name;
        }
    }
}
