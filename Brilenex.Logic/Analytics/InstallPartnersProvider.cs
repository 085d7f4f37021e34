/*
 * Persists an install-partners click id and pid in registry app settings, copies each into
 * Amplitude user properties, and uses them to send a first-run event once. SetClickId and SetPid
 * must run before SendInstallEventIfRequiredAsync, which reads both back through GetClickId and
 * GetPid and stops if either is blank. A registry flag records that a send got an answer, so later
 * calls return false. The offer methods pass straight through to the install partners API.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.Analytics.Amplitude;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Logic.Analytics.Exceptions;
using Brilenex.OperatingSystem.Registry;

namespace Brilenex.Logic.Analytics
{
	public class InstallPartnersProvider : IInstallPartnersProvider
	{
		/// <summary>
		/// Registry value names; GetClickId and GetPid read the same names that SetClickId and
		/// SetPid write.
		/// </summary>
		private const string InstallPartnersClickIdRegistryKeyName = "IPClickId";
		private const string InstallPartnersPidRegistryKeyName = "IPPid";

		private const string AmplitudeClickIdUserPropertyName = "installPartnersClickId";
		private const string AmplitudePidUserPropertyName = "installPartnersPid";
		/// <summary>
		/// Amplitude property set to whether the first-run send succeeded, or false when it threw.
		/// </summary>
		private const string AmplitudeIsInstallEventSendPropertyName = "InstallPartnersInstallEventSend";
		/// <summary>
		/// Registry flag whose presence alone, whatever its value, stops
		/// SendInstallEventIfRequiredAsync from sending again.
		/// </summary>
		private const string InstallEventSendKeyName = "IPEventSend";

		private readonly IRegistryAppSettingsProvider _registryAppSettingsProvider;
		private readonly IAmplitudeTracker _amplitudeTracker;
		private readonly IInstallPartnersApi _installPartnersApi;

		public InstallPartnersProvider(IRegistryAppSettingsProvider registryAppSettingsProvider,
			IAmplitudeTracker amplitudeTracker,
			IInstallPartnersApi installPartnersApi)
		{
			_registryAppSettingsProvider = registryAppSettingsProvider;
			_amplitudeTracker = amplitudeTracker;
			_installPartnersApi = installPartnersApi;
		}

		public void SetClickId(string clickId)
		{
			// Blank or whitespace ids are ignored, so a blank argument never overwrites a stored
			// click id.
			if (clickId.IsNullOrWhiteSpace())
			{
				return;
			}

			_amplitudeTracker.AddOrUpdateUserField(AmplitudeClickIdUserPropertyName, clickId);
			_registryAppSettingsProvider.TrySetValue(InstallPartnersClickIdRegistryKeyName, clickId);
		}

		public string GetClickId()
		{
			var tryResult = _registryAppSettingsProvider.TryGetValue(InstallPartnersClickIdRegistryKeyName);
			// A missing value and a stored blank value both yield string.Empty, which callers test
			// with IsNullOrWhiteSpace.
			if (!tryResult.IsFound || tryResult.Value.IsNullOrWhiteSpace())
			{
				return string.Empty;
			}

			// Each successful read also pushes the stored value to Amplitude, which keeps the user
			// property in step with the registry.
			_amplitudeTracker.AddOrUpdateUserField(AmplitudeClickIdUserPropertyName, tryResult.Value);
			return tryResult.Value;
		}
		
		public void SetPid(string pid)
		{
			// Same rule as SetClickId: a blank pid is ignored and the stored one kept.
			if (pid.IsNullOrWhiteSpace())
			{
				return;
			}
			
			_amplitudeTracker.AddOrUpdateUserField(AmplitudePidUserPropertyName, pid);
			_registryAppSettingsProvider.TrySetValue(InstallPartnersPidRegistryKeyName, pid);
		}

		public string GetPid()
		{
			var tryResult = _registryAppSettingsProvider.TryGetValue(InstallPartnersPidRegistryKeyName);
			if (!tryResult.IsFound || tryResult.Value.IsNullOrWhiteSpace())
			{
				return string.Empty;
			}

			_amplitudeTracker.AddOrUpdateUserField(AmplitudePidUserPropertyName, tryResult.Value);
			return tryResult.Value;
		}

		/// <summary>
		/// Returns false when the flag exists, when the click id or pid is missing, or when the API
		/// reports a fault. An exception comes back as a faulted result that wraps
		/// InstallPartnersException.
		/// </summary>
		public async Task<TryResult<bool>> SendInstallEventIfRequiredAsync()
		{
			//  ist bereits ein InstallEvent versendet worden dann abbrechen 
			var isSendTryResult = _registryAppSettingsProvider.TryGetValue(InstallEventSendKeyName);
			if (isSendTryResult.IsFound)
			{
				return false;
			}

			// ist keine clickId vorhanden dann abbrechen 
			var clickId = GetClickId();
			if (clickId.IsNullOrWhiteSpace())
			{
				return false;
			}

			// ist keine pid vorhanden dann abbrechen 
			var pid = GetPid();
			if (pid.IsNullOrWhiteSpace())
			{
				return false;
			}

			try
			{
				// ConfigureAwait(false) lets the following Amplitude and registry updates run
				// without returning to the caller's context.
				var trySend = await _installPartnersApi
					.SendFirstRunEventAsync(pid, clickId)
					.ConfigureAwait(false);

				_amplitudeTracker.AddOrUpdateUserField(AmplitudeIsInstallEventSendPropertyName,
					!trySend.IsFaulted);
				
				// The flag is written as "1" on success and "0" on a reported fault; both values
				// block later sends, since only presence is checked.
				_registryAppSettingsProvider.TrySetValue(InstallEventSendKeyName, trySend.IsFaulted ? "0" : "1");
				return !trySend.IsFaulted;
			}
			catch (Exception ex)
			{
				// This path writes no flag, so a later call tries the send again.
				_amplitudeTracker.AddOrUpdateUserField(AmplitudeIsInstallEventSendPropertyName, false);

				return new TryResult<bool>(new InstallPartnersException("Send install event exception", ex));
			}
		}

		/// <summary>
		/// The offer methods forward their arguments unchanged and never use the stored click id or
		/// pid.
		/// </summary>
		public Task<TryResult> SendOfferRejectedEventAsync(string genericId, string clickId, string reason)
		{
			return _installPartnersApi.SendOfferRejectedEventAsync(genericId, clickId, reason);
		}

		public Task<TryResult> SendOfferImpressionEventAsync(string genericId, string clickId)
		{
			return _installPartnersApi.SendOfferImpressionEventAsync(genericId, clickId);
		}

		public Task<TryResult> SendOfferAcceptedEventAsync(string genericId, string clickId)
		{
			return _installPartnersApi.SendOfferAcceptedEventAsync(genericId, clickId);
		}

		public Task<TryResult> SendOfferInstallFinishEventAsync(string genericId, string clickId)
		{
			return _installPartnersApi.SendOfferInstallFinishEventAsync(genericId, clickId);
		}

		public Task<TryResult<List<InstallPartnersOfferResponse>>> GetOffersAsync(string pid, string clickId)
		{
			return _installPartnersApi.GetOffersAsync(pid, clickId);
		}
	}
}
