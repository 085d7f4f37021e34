/*
 * Fetches update information for the running version and builds the update model, never throwing.
 * Every exception, including its own checks on the response, is returned as a faulted result. A
 * response with an empty change list succeeds with a null value, which the caller treats as no
 * update.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.Logic.ApplicationInfo;
using Brilenex.Logic.Updater.Builders;
using Brilenex.Logic.Updater.Exceptions;

namespace Brilenex.Logic.Updater.Checkers
{
    public class UpdateChecker : IUpdateChecker
    {
        private readonly IUpdateInfoBuilder _updateInfoBuilder;
        private readonly IUpdateApi _updateApiClient;
        private readonly IApplicationInfoProvider _applicationInfoProvider;

        public UpdateChecker(IUpdateInfoBuilder updateInfoBuilder, IUpdateApi updateApiClient,
            IApplicationInfoProvider applicationInfoProvider)
        {
            _updateInfoBuilder = updateInfoBuilder;
            _updateApiClient = updateApiClient;
            _applicationInfoProvider = applicationInfoProvider;
        }

        public async Task<TryResult<Models.UpdateInfo>> TryGetUpdateInfoAsync()
        {
            try
            {
                var version = _applicationInfoProvider.GetVersionInfo().ToString();

                var response = await _updateApiClient.GetAsync(version).ConfigureAwait(false);
                // A null response or change list is turned into an exception, so it reaches the
                // caller as a fault just like a transport error.
                if (response == null)
                {
                    throw new UpdateCheckException("UpdateResponse is null");
                }

                if (response.Changes == null)
                {
                    throw new UpdateCheckException("UpdateResponse.Changes is null");
                }

                // Checking Any first keeps the builder from being called with an empty list, which
                // it cannot handle.
                var info = response.Changes.Any() ? _updateInfoBuilder.Build(response) : null;

                return new TryResult<Models.UpdateInfo>(info);
            }
            catch (Exception exception)
            {
                return new TryResult<Models.UpdateInfo>(exception);
            }
        }
    }
}
