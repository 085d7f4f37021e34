/*
 * Contract for storing and reading a click id and pid, sending an install event once, sending
 * offer events and fetching offers by pid and click id; the async members return TryResult values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;

namespace Brilenex.Logic.Analytics
{
	public interface IInstallPartnersProvider
	{
		void SetClickId(string clickId);
		string GetClickId();

		void SetPid(string pid);
		string GetPid();

		/// <summary>
		/// The bool is true only when this call sent the event without a fault.
		/// </summary>
		Task<TryResult<bool>> SendInstallEventIfRequiredAsync();
		Task<TryResult> SendOfferRejectedEventAsync(string genericId, string clickId, string reason);
		Task<TryResult> SendOfferImpressionEventAsync(string genericId, string clickId);
		Task<TryResult> SendOfferAcceptedEventAsync(string genericId, string clickId);
		Task<TryResult> SendOfferInstallFinishEventAsync(string genericId, string clickId);
		Task<TryResult<List<InstallPartnersOfferResponse>>> GetOffersAsync(string pid, string clickId);
	}
}
