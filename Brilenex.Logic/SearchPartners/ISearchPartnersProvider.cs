/*
 * Declares the search-partner operations: registry-backed markers for the offer button, the
 * created-on date and the last details message, the install link builder, and two asynchronous
 * activity queries whose results come wrapped in TryResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;

namespace Brilenex.Logic.SearchPartners
{
    public interface ISearchPartnersProvider
    {
        bool IsCreatedOnValueExist();
        void OfferButtonPressedAddFlag();
        void OfferButtonPressedRemoveFlag();
        bool OfferButtonPressedIsFlagExist();
        void MoreDetailsMessageShowed();
        bool IsMoreDetailsMessageShowedToday();
        string BuildPluginUrl();

        Task<TryResult<bool>> IsSearchPluginUsedRecentlyAsync(CancellationToken cancellationToken = default(CancellationToken));
        Task<TryResult<SearchPartnersApiResponse>> TryGetLpnActivityAsync(int days, CancellationToken cancellationToken = default(CancellationToken));
    }
}
