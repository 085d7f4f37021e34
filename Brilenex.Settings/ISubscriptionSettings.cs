/*
 * Contract for subscription state: a license status, a date and a remaining-download count.
 */
using System;

namespace Brilenex.Settings
{
    public interface ISubscriptionSettings
    {
        string LicenseStatus { get; set; }

        DateTime Today { get; set; }

        int FreeDownloadsLeft { get; set; }
    }
}
