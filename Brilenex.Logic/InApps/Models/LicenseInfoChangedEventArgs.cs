/*
 * Carries the new license info, which can be null, to LicenseInfoChanged subscribers.
 */
using System;

namespace Brilenex.Logic.InApps.Models
{
    public class LicenseInfoChangedEventArgs : EventArgs
    {
        public LicenseInfo LicenseInfo { get; }

        public LicenseInfoChangedEventArgs(LicenseInfo licenseInfo)
        {
            LicenseInfo = licenseInfo;
        }
    }
}
