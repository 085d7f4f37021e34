namespace Brilenex.Growth.Audience.Models
{
    /// <summary>
    /// A range of the 0..99 hash remainders; both bounds are included.
    /// </summary>
    public struct PercentInterval
    {
        private readonly uint _start;
        private readonly uint _end;

        public PercentInterval(uint start, uint end)
        {
            _start = start;
            _end = end;
        }

        public bool InRange(uint value) => value >= _start && value <= _end;
    }
}
