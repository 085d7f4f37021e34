/*
 * Works out whether the user has recently used the search plugin, and keeps the offer's local
 * state as app settings through the registry provider. Activity comes from the partner API, which
 * is called with the client id, a window in days and an encrypted token built from the current UTC
 * time. IsSearchPluginUsedRecentlyAsync turns that reply into a yes/no answer and records the
 * first CreatedOn it sees. The pressed-button flag, the created marker and the time the details
 * message was shown are separate registry values, stored as strings and read back by presence or
 * by parsing. The current time is taken from IClock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.Identification;
using Brilenex.OperatingSystem.Registry;

namespace Brilenex.Logic.SearchPartners
{
    public class SearchPartnersProvider : ISearchPartnersProvider
    {
        /// <summary>
        /// Registry value names; only whether the flag and created values exist is ever checked,
        /// not their contents.
        /// </summary>
        private const string OfferAcceptedButtonPressFlagRegistryKeyName = "SPAcceptedFlag";
        private const string OfferCreatedRegistryKeyName = "SPCreated";
        private const string OfferLastMoreDetailsMessageKeyName = "SPLastMoreDetails";

        private readonly ISearchPartnersApi _searchPartnersApi;
        private readonly IClientIdProvider _clientIdProvider;
        private readonly IRegistryAppSettingsProvider _registryAppSettingsProvider;
        private readonly IClock _clock;

        public SearchPartnersProvider(ISearchPartnersApi searchPartnersApi,
                                      IClientIdProvider clientIdProvider,
                                      IRegistryAppSettingsProvider registryAppSettingsProvider,
                                      IClock clock)
        {
            _searchPartnersApi = searchPartnersApi;
            _clientIdProvider = clientIdProvider;
            _registryAppSettingsProvider = registryAppSettingsProvider;
            _clock = clock;
        }

        /// <summary>
        /// Получение информации из API о том, что последняя дата использования поиска больше даты удаления поиска, и эта дата не старше MaxDaysForSearchLicense дней
        /// </summary>
        public async Task<TryResult<bool>> IsSearchPluginUsedRecentlyAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // The same MaxDaysForSearchLicense value sets both the API window and the recency
                // cutoff below.
                var searchPartnersActivityResult = await TryGetLpnActivityAsync(ConfigurationTokens.MaxDaysForSearchLicense, cancellationToken).ConfigureAwait(false);
                if (searchPartnersActivityResult.IsFaulted)
                    return searchPartnersActivityResult.Exception.ToFailedTryResult<bool>();

                // Not awaited, so the answer does not wait on the registry write;
                // SaveCreatedOnParameter catches its own errors because nothing observes this
                // task.
                Task.Run(() => SaveCreatedOnParameter(searchPartnersActivityResult.Value.CreatedOn));
                // True when the last use came after the uninstall, e.g. uninstalled on day 3 and
                // last used on day 5.
                var onlyUsedInstalled = searchPartnersActivityResult.Value.UninstalledOn < searchPartnersActivityResult.Value.LastEntry;
                // True when the last use falls inside the last MaxDaysForSearchLicense days,
                // counted back from the clock's UTC now.
                var is14DaysInactive = searchPartnersActivityResult.Value.LastEntry > _clock.UtcNow.AddDays(-ConfigurationTokens.MaxDaysForSearchLicense);

                // Both conditions must hold; any exception above becomes a failed result instead
                // of propagating.
                var result = onlyUsedInstalled && is14DaysInactive;
                return new TryResult<bool>(result);
            }
            catch (Exception exception)
            {
                return new TryResult<bool>(exception);
            }
        }

        /// <summary>
        /// Получение информации из API о последнеей дате использования поиска
        /// Получение информации из API о дате установки поиска
        /// Получение информации из API о дате удаления поиска
        /// </summary>
        /// <param name="days">Количество дней на которое смотрятся данные.</param>
        public async Task<TryResult<SearchPartnersApiResponse>> TryGetLpnActivityAsync(int days, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var clientId = _clientIdProvider.GetClientId();
                // The token text joins UTC time, API key, day count and client id with commas, so
                // it changes every second and is tied to this client and window.
                var authorizationTokenContent = string.Format("{0:yyyy-MM-dd HH:mm:ss},{1},{2},{3}", _clock.UtcNow, ConfigurationTokens.SearchPartnersApiKey, days, clientId);
                var authorizationTokenEncrypted = CryptoHelper.EncryptSearchPartnersTripleDes(authorizationTokenContent, ConfigurationTokens.SearchPartnersPrivateKey);

                // The API result is passed back unchanged; only exceptions thrown here, such as
                // while reading the client id or encrypting, are wrapped.
                return await _searchPartnersApi.TryGetLpnActivityAsync(clientId, days, authorizationTokenEncrypted, cancellationToken)
                                               .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                return new TryResult<SearchPartnersApiResponse>(exception);
            }
        }

        public bool IsCreatedOnValueExist()
        {
            // The value exists only after SaveCreatedOnParameter has stored a CreatedOn from a
            // successful activity query.
            return _registryAppSettingsProvider.TryGetValue(OfferCreatedRegistryKeyName).IsFound;
        }

        public void OfferButtonPressedAddFlag()
        {
            _registryAppSettingsProvider.TrySetValue(OfferAcceptedButtonPressFlagRegistryKeyName, "1");
        }

        public void OfferButtonPressedRemoveFlag()
        {
            _registryAppSettingsProvider.TryDeleteKey(OfferAcceptedButtonPressFlagRegistryKeyName, false);
        }

        public bool OfferButtonPressedIsFlagExist()
        {
            return _registryAppSettingsProvider.TryGetValue(OfferAcceptedButtonPressFlagRegistryKeyName).IsFound;
        }

        public void MoreDetailsMessageShowed()
        {
            // Stored in UTC with a literal Z so IsMoreDetailsMessageShowedToday can parse it back
            // as universal time.
            _registryAppSettingsProvider.TrySetValue(OfferLastMoreDetailsMessageKeyName, string.Format("{0:yyyy-MM-dd HH:mm:ssZ}", _clock.UtcNow));
        }

        /// <summary>
        /// Despite the name, this is a rolling 24-hour window, not a calendar day: a message stored
        /// at 10:00 counts until 10:00 the next day. A missing value or a parse failure gives
        /// false.
        /// </summary>
        public bool IsMoreDetailsMessageShowedToday()
        {
            try
            {
                var lastMessageDate = _registryAppSettingsProvider.TryGetValue(OfferLastMoreDetailsMessageKeyName);
                if (lastMessageDate.IsFound)
                {
                    // AssumeUniversal with AdjustToUniversal keeps the parsed value in UTC so it
                    // compares directly with the clock's UtcNow.
                    var date = DateTime.Parse(lastMessageDate.Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                    return date.AddDays(1) > _clock.UtcNow;
                }
            }
            catch
            {
            }

            return false;
        }

        public string BuildPluginUrl()
        {
            // A fresh GUID per call, so each generated link carries its own session id, while the
            // client id stays the same.
            var sessionId = Guid.NewGuid().ToString();
            var clientId = _clientIdProvider.GetClientId();

            return "https://install.partner-search.example/home/install?pid=YOUR_PARTNER_ID&chid=MP3StudioSearch&cid=" + sessionId + "&lpn=" + clientId;
        }

        /// <summary>
        /// Keeps the first CreatedOn ever seen: an existing value is never overwritten, and later
        /// replies are ignored.
        /// </summary>
        private void SaveCreatedOnParameter(DateTime createdOn)
        {
            try
            {
                if (_registryAppSettingsProvider.TryGetValue(OfferCreatedRegistryKeyName).IsFound)
                    return;

                // Converted to UTC first so the stored text uses the same form as the
                // details-message timestamp.
                var textDate = string.Format("{0:yyyy-MM-dd HH:mm:ssZ}", createdOn.ToUniversalTime());
                _registryAppSettingsProvider.TrySetValue(OfferCreatedRegistryKeyName, textDate);
            }
            catch (Exception)
            {
            }
        }
    }
}
