/*
 * Contract for running the search-partner check on a schedule or on demand.
 */
using System;
using System.Threading.Tasks;

namespace Brilenex.Logic.SearchPartners
{
    public interface ISearchPartnersService
    {
        event EventHandler UseSearchForActivate;

        Task StartAutomaticCheckAsync();

        Task CheckAsync();
    }
}
