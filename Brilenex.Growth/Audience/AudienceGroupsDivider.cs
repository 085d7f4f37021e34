/*
 * Places the current client into an experiment deterministically from MD5 hashes of its client ID,
 * each reduced to a value from 0 to 99. An unsalted hash decides whether the client falls inside
 * the audience interval. A second hash, salted with the experiment salt, picks the group whose
 * interval contains it. The same client ID and salt always give the same answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.Growth.Audience.Models;
using Brilenex.Identification;

namespace Brilenex.Growth.Audience
{
    public class AudienceGroupsDivider : IAudienceGroupsDivider
    {
        /// <summary>
        /// One shared MD5 instance is used by every call, and every instance of this class; it is
        /// not thread-safe, so each hash is computed under its lock.
        /// </summary>
        private static readonly HashAlgorithm HashAlgorithm = MD5.Create();

        private readonly IClientIdProvider _clientIdProvider;

        public AudienceGroupsDivider(IClientIdProvider clientIdProvider)
        {
            _clientIdProvider = clientIdProvider;
        }

        public AudienceGroupCheckResult CheckIsInGroup(PercentInterval interval, string salt, IReadOnlyCollection<GroupDefinition> groups)
        {
            // Null or empty groups and an empty salt are rejected before any hashing.
            if (groups.IsNullOrEmpty())
            {
                throw new ArgumentException(nameof(groups));
            }

            if (salt.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(salt));
            }

            var clientId = _clientIdProvider.GetClientId();

            //
            // Checking audience inclusion.
            //
            var audienceRemainder = GetRemainder(clientId);

            // This check uses the unsalted hash, so a client's audience inclusion is the same
            // whatever salt is passed.
            if (!interval.InRange(audienceRemainder))
            {
                return AudienceGroupCheckResult.NotInGroup();
            }

            //
            // Getting a group.
            //
            var groupSalt = $":2hgdgf734:{salt}:98hnh97vg93:";
            // The salt text is never empty, so the hashed bytes differ from those of the audience
            // check and give a separate 0..99 value for choosing a group.
            var groupRemainder = GetRemainder(clientId, groupSalt);

            // Groups are tried in collection order, and the first interval containing the
            // remainder wins, so overlapping intervals favour the earlier group. A remainder in no
            // interval falls through to NotInGroup.
            var definition = groups.FirstOrDefault(s => s.Interval.InRange(groupRemainder));

            if (definition != default)
            {
                return AudienceGroupCheckResult.InGroup(definition.Name);
            }

            return AudienceGroupCheckResult.NotInGroup();
        }

        /// <summary>
        /// The hash bytes are read as a little-endian signed BigInteger, so % 100 yields a value
        /// from -99 to 99, which Math.Abs folds into 0..99. For example, a remainder of -37 is
        /// returned as 37.
        /// </summary>
        private static uint GetRemainder(string str, string? salt = null)
        {
            var hash = GenerateSaltedHash(
                Encoding.UTF8.GetBytes(str),
                salt == null || salt.IsNullOrEmpty() ? new byte[0] : Encoding.UTF8.GetBytes(salt));

            var number = new BigInteger(hash);

            return (uint)Math.Abs((int)(number % 100));
        }

        /// <summary>
        /// Copies the plain text and then the salt into one buffer. With an empty salt, the buffer
        /// is just the plain text.
        /// </summary>
        private static byte[] GenerateSaltedHash(IReadOnlyList<byte> plainText, IReadOnlyList<byte> salt)
        {
            var data = new byte[plainText.Count + salt.Count];
            for (var i = 0; i < plainText.Count; i++)
            {
                data[i] = plainText[i];
            }

            for (var i = 0; i < salt.Count; i++)
            {
                data[plainText.Count + i] = salt[i];
            }

            lock (HashAlgorithm)
            {
                return HashAlgorithm.ComputeHash(data);
            }
        }
    }
}
