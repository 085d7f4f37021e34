/*
 * Declares reading the first-run date asynchronously as a DateTime; the optional token defaults to
 * none.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Logic.RegistrySettingsProvider
{
    public interface IRegistrySettingsProvider
    {
        Task<DateTime> GetFirstRunDateAsync(
            CancellationToken cancellationToken = default(CancellationToken)
        );
    }
}
