/*
 * Keeps the subscription status in app settings as the encryptor's digest instead of a plain flag,
 * and compares digests to read it back.
 */
using Brilenex.Settings;

namespace Brilenex.Logic.InApps.Checkers
{
    public class UserSettingsCryptoProductsCache : IProductsLocalCache
    {
        private readonly IStatusEncryptor _statusEncryptor;
        private readonly IAppSettingsProvider _appSettingsProvider;

        public UserSettingsCryptoProductsCache(IStatusEncryptor statusEncryptor, IAppSettingsProvider appSettingsProvider)
        {
            _statusEncryptor = statusEncryptor;
            _appSettingsProvider = appSettingsProvider;
        }

        public bool GetSubscriptionStatus()
        {
            var activeStatus = _statusEncryptor.Encrypt(true);
            // The status counts as active only when the stored value equals the digest of true; an
            // empty, foreign or inactive value reads as false.
            return _appSettingsProvider.AppSettings.Subscription.LicenseStatus == activeStatus;
        }

        public void SetSubscriptionStatus(bool status)
        {
            var encryptedStatus = _statusEncryptor.Encrypt(status);
            // Settings are saved only when the digest differs, so repeated identical results cause
            // no write.
            if (_appSettingsProvider.AppSettings.Subscription.LicenseStatus != encryptedStatus)
            {
                _appSettingsProvider.AppSettings.Subscription.LicenseStatus = encryptedStatus;
                _appSettingsProvider.Save();
            }
        }
    }
}
