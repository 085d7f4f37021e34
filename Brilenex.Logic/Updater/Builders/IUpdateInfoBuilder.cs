/*
 * Declares mapping an API UpdateResponse into the updater's UpdateInfo model.
 */
using Brilenex.Apis.Responses;
using Brilenex.Logic.Updater.Models;

namespace Brilenex.Logic.Updater.Builders
{
    public interface IUpdateInfoBuilder
    {
        UpdateInfo Build(UpdateResponse updateResponse);
    }
}
