/*
 * Contract for storing and reading a click id and sending an install event when needed.
 */
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.Logic.Analytics
{
	public interface IPropellerAdsClickIdProvider
	{
		void SetClickId(string clickId);
		string GetClickId();
		Task<TryResult<bool>> SendInstallEventIfRequiredAsync();
	}
}
