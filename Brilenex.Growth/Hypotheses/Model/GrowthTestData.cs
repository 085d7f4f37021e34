/*
 * Parsed form of a hypothesis's Data JSON. Properties missing from the JSON keep 0 for the
 * interval bounds and null for Groups.
 */
using System.Collections.Generic;

namespace Brilenex.Growth.Hypotheses.Model
{
    public class GrowthTestData
    {
        public GrowthTestData()
        {
            // used by Json deserializer
        }

        public uint IntervalStart
        {
            get; set;
        }

        public uint IntervalEnd
        {
            get; set;
        }

        public List<GroupSettings> Groups
        {
            get; set;
        }
    }
}
