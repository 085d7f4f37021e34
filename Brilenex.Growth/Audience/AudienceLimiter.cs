/*
 * Admits a fixed share of clients without hashing. The ASCII bytes of the client ID are read as a
 * BigInteger, reduced modulo 100 to 0..99 and compared with the requested percentage. The same ID
 * always gets the same answer.
 */
using System;
using System.Numerics;
using System.Text;
using Brilenex.Identification;

namespace Brilenex.Growth.Audience
{
    public class AudienceLimiter : IAudienceLimiter
    {
        private readonly IClientIdProvider _clientIdProvider;

        public AudienceLimiter(IClientIdProvider clientIdProvider)
        {
            _clientIdProvider = clientIdProvider;
        }

        public bool CheckInAudience(ushort percentage)
        {
            // Only 1..100 is accepted.
            if (percentage == 0 || percentage > 100)
            {
                throw new ArgumentOutOfRangeException(nameof(percentage));
            }

            var clientId = _clientIdProvider.GetClientId();
            var bigInt = new BigInteger(ToByteArray(clientId));
            var percent = Math.Abs((int)(bigInt % 100));

            // Percent 0..percentage-1 passes; 10 admits 10 of 100 values and 100 admits all.
            return percent < percentage;
        }

        /// <summary>
        /// Encoding.ASCII turns non-ASCII characters into '?', so IDs that differ only in those
        /// characters get the same percent.
        /// </summary>
        private static byte[] ToByteArray(string str) => Encoding.ASCII.GetBytes(str);
    }
}
