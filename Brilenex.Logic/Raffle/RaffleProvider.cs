/*
 * Both availability checks return false. RaffleTrayPopupShown stores the current local time,
 * passed through CryptoHelper.XorWithSalt, under a fixed registry value name. OpenRaffleUrl builds
 * the base URL with the client id and hands it to the shell executor inside ActionHelper.SafeCall.
 */
using System;
using Brilenex.Common;
using Brilenex.Framework;
using Brilenex.Growth;
using Brilenex.Identification;
using Brilenex.Logic.Executor;
using Brilenex.Logic.InApps;
using Brilenex.OperatingSystem.Registry;

namespace Brilenex.Logic.Raffle
{
  public class RaffleProvider : IRaffleProvider
  {
    private const string RaffleDialogStartDateRegistryKeyName = "24857-747";
    private const string RaffleTrayPopupShowDateRegistryKeyName = "24858-747";

    private const int TrayPopupShowPeriodInDays = 3;

    /// <summary>
    /// The doubled braces leave a literal {0} in the interpolated string, and string.Format in
    /// OpenRaffleUrl fills it with the client id.
    /// </summary>
    private static readonly string RaffleBaseUrl = $"{Brilenex.Common.ConfigurationTokens.BaseUrl}roulette?deviceGuid={{0}}";

    private readonly IRegistryAppSettingsProvider _registryAppSettingsProvider;

    private readonly IClientIdProvider _clientIdProvider;
    private readonly IShellExecutor _shellExecutor;
    private readonly IGrowthProvider _growthProvider;
    private readonly ILicensingService _licensingService;

    public RaffleProvider(
      IRegistryAppSettingsProvider registryAppSettingsProvider,
      IClientIdProvider clientIdProvider, 
      IShellExecutor shellExecutor, 
      IGrowthProvider growthProvider,
      ILicensingService licensingService)
    {
      _registryAppSettingsProvider = registryAppSettingsProvider;

      _clientIdProvider = clientIdProvider;
      _shellExecutor = shellExecutor;
      _growthProvider = growthProvider;
      _licensingService = licensingService;
    }

    public bool IsRaffleDialogCanShow()
    {
      return false;
    }

    public bool IsRaffleTrayPopupCanShow()
    {
      return false;
    }

    public void RaffleTrayPopupShown()
    {
      // The "s" format writes local time as year-month-day, then T and hour:minute:second, with no
      // offset.
      string dateText = CryptoHelper.XorWithSalt(DateTime.Now.ToString("s"), null);
      _registryAppSettingsProvider.TrySetValue(RaffleTrayPopupShowDateRegistryKeyName, dateText);
    }

    public void OpenRaffleUrl()
    {
      ActionHelper.SafeCall(() =>
      {
        string url = string.Format(RaffleBaseUrl, _clientIdProvider.GetClientId());
        _shellExecutor.Execute(url);
      });
    }
  }
}
