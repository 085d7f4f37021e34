/*
 * Subscription state. Today starts as the local date at creation, FreeDownloadsLeft starts from a
 * shared constant, and LicenseStatus starts null.
 */
using System;
using Brilenex.Common;

namespace Brilenex.Settings
{
    internal class SubscriptionSettings : ISubscriptionSettings
    {
        public string LicenseStatus { get; set; }

        public DateTime Today { get; set; } = DateTime.Today;

        public int FreeDownloadsLeft { get; set; } = ConfigurationTokens.FreeDownloadsLeftInitialValue;
    }
}
