using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.OperatingSystem.Registry;

namespace Brilenex.Logic.Analytics
{
	/// <summary>
	/// Keeps the ads click id in the registry, like the install-partner ids. The code names no
	/// server for this partner's install event, so none is sent.
	/// </summary>
	public class PropellerAdsClickIdProvider : IPropellerAdsClickIdProvider
	{
		private const string ClickIdRegistryKeyName = "PAClickId";

		private readonly IRegistryAppSettingsProvider _registryAppSettingsProvider;

		public PropellerAdsClickIdProvider(IRegistryAppSettingsProvider registryAppSettingsProvider)
		{
			_registryAppSettingsProvider = registryAppSettingsProvider;
		}

		/// <summary>
		/// A blank id never overwrites a stored one.
		/// </summary>
		public void SetClickId(string clickId)
		{
			if (clickId.IsNullOrWhiteSpace())
			{
				return;
			}

			_registryAppSettingsProvider.TrySetValue(ClickIdRegistryKeyName, clickId);
		}

		/// <summary>
		/// Empty, never null, when nothing is stored.
		/// </summary>
		public string GetClickId()
		{
			var tryResult = _registryAppSettingsProvider.TryGetValue(ClickIdRegistryKeyName);
			return tryResult.IsFound && !tryResult.Value.IsNullOrWhiteSpace() ? tryResult.Value : string.Empty;
		}

		public Task<TryResult<bool>> SendInstallEventIfRequiredAsync()
		{
			return Task.FromResult(new TryResult<bool>(false));
		}
	}
}
