/*
 * Supplies the application's first-run date and caches it in memory after the first call. The
 * first lookup reads ticks from a FirstRun QWORD value under the current-user settings key. When
 * that value is absent, it asks ITodayService for today, stores that date's ticks and caches them.
 * An AsyncLock with checks before and inside it keeps concurrent first callers from each doing the
 * lookup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Common;
using Brilenex.Framework;
using Brilenex.Logic.Today;
using Brilenex.OperatingSystem.Registry;
using Brilenex.Threading;
using Microsoft.Win32;

namespace Brilenex.Logic.RegistrySettingsProvider
{
  public class RegistrySettingsProvider : IRegistrySettingsProvider
  {
    private static readonly string RegistryValueName = "FirstRun";
    private static readonly string RegistrySettingsKey = $"{RegistryRootTokens.HKEY_CURRENT_USER}\\{ConfigurationTokens.RegistrySettingsSubKey}";

    private readonly ITodayService _today;
    private readonly IRegistryProvider _registryProvider;
    private readonly AsyncLock _asyncLock;
    private DateTime _firstRunDate;

    public RegistrySettingsProvider(ITodayService today, IRegistryProvider registryProvider)
    {
      _today = today;
      _registryProvider = registryProvider;
      _asyncLock = new AsyncLock();
    }

    public async Task<DateTime> GetFirstRunDateAsync(CancellationToken cancellationToken = new CancellationToken())
    {
      // DateTime.MinValue marks the not-yet-loaded state, and the repeated check inside the lock
      // lets callers that waited reuse the value set by the first.
      if (_firstRunDate == DateTime.MinValue)
      {
        using (await _asyncLock.LockAsync().ConfigureAwait(false))
        {
          if (_firstRunDate == DateTime.MinValue)
          {
            TryGetResult<long> ticksResult = _registryProvider.TryGetValue<long>(RegistrySettingsKey, RegistryValueName);
            if (ticksResult.IsFound)
            {
              // Stored ticks are read back with UTC kind, whatever the kind of the date they were
              // written from.
              _firstRunDate = new DateTime(ticksResult.Value, DateTimeKind.Utc);
              return _firstRunDate;
            }

            DateTime todayUtc = await _today.GetAsync(cancellationToken).ConfigureAwait(false);

            _firstRunDate = todayUtc.Date;
            // The write result is ignored, so the cached date still serves this instance even if
            // the registry write fails.
            _registryProvider.TrySetValue(RegistrySettingsKey, RegistryValueName, _firstRunDate.Ticks, RegistryValueKind.QWord);
          }
        }
      }

      return _firstRunDate;
    }
  }
}
