/*
 * Reports whether the app is licensed, and raises StatusChanged when that state changes.
 */
using System;
using Brilenex.Analytics.Models;

namespace Brilenex.Analytics.Providers
{
    public interface ILicenseStatusProvider
    {
        event EventHandler<LicenseStatusChangedEventArgs> StatusChanged;

        bool GetIsLicensed();
    }
}
