namespace Brilenex.Growth.Audience
{
    /// <summary>
    /// Decides whether the current client falls inside an audience share.
    /// </summary>
    public interface IAudienceLimiter
    {
        /// <summary>
        /// Checks is user randomly selected into audience.
        /// </summary>
        /// <param name="percentage">User probability to group inclusion. Positive value from 1 to 100.</param>
        /// <returns>True, if user is selected, otherwise false.</returns>
        bool CheckInAudience(ushort percentage);
    }
}
