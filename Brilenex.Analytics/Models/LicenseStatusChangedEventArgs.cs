/*
 * Event data telling whether the app is now licensed, with the value fixed at construction.
 */
using System;

namespace Brilenex.Analytics.Models
{
    public class LicenseStatusChangedEventArgs : EventArgs
    {
        public LicenseStatusChangedEventArgs(bool isLicensed)
        {
            IsLicensed = isLicensed;
        }
        
        public bool IsLicensed { get; }
    }
}
