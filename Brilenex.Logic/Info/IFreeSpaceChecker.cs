/*
 * Declares a yes-or-no check of whether free space is enough for the app.
 */
namespace Brilenex.Logic.Info
{
    public interface IFreeSpaceChecker
    {
        bool IsFreeSpaceEnoughForApp();
    }
}
