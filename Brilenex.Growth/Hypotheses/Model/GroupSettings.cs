/*
 * One named group in a test's JSON, with From and To percent bounds validated by the segment
 * checker.
 */
namespace Brilenex.Growth.Hypotheses.Model
{
    public class GroupSettings
    {
        public GroupSettings()
        {
            // used by Json deserializer
        }

        public string Name
        {
            get; set;
        }

        public uint From
        {
            get; set;
        }

        public uint To
        {
            get; set;
        }
    }
}
