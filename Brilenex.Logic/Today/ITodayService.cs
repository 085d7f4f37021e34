/*
 * Declares getting a DateTime asynchronously; the optional cancellation token defaults to none.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Logic.Today
{
    public interface ITodayService
    {
        Task<DateTime> GetAsync(
            CancellationToken cancellationToken = default(CancellationToken)
        );
    }
}
