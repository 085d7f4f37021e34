/*
 * Declares fetching UpdateInfo asynchronously, with success or failure carried in a TryResult.
 */
using System.Threading.Tasks;

using Brilenex.Framework;
using Brilenex.Logic.Updater.Models;

namespace Brilenex.Logic.Updater.Checkers
{
    public interface IUpdateChecker
    {
        Task<TryResult<UpdateInfo>> TryGetUpdateInfoAsync();
    }
}
