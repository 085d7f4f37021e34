/*
 * Turns a subscription status into a lowercase hex SHA-256 digest of the status text, fixed text
 * parts and the client id. A stored value therefore matches only for the same status on the same
 * client.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using Brilenex.Framework;
using Brilenex.Identification;

namespace Brilenex.Logic.InApps.Checkers
{
    [ExcludeFromCodeCoverage]
    public class StatusEncryptor : IStatusEncryptor
    {
        private readonly IClientIdProvider _clientIdProvider;

        public StatusEncryptor(IClientIdProvider clientIdProvider)
        {
            _clientIdProvider = clientIdProvider;
        }

        public string Encrypt(bool status)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes($"{status}:STATUS_SALT_PLACEHOLDER_1:{_clientIdProvider.GetClientId()}:STATUS_SALT_PLACEHOLDER_2:"));
                // BitConverter gives pairs like "AB-CD"; removing the dashes and lowering gives
                // "abcd", so 32 hash bytes become 64 characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
