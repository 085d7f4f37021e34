/*
 * Declares the callbacks a view model receives on forward and on backward navigation, each with
 * extra data.
 */
namespace Brilenex.Logic.Navigation
{
    public interface INavigableViewModel
    {
        void OnNavigated(object extraData);
        void OnNavigatedBack(object extraData);
    }
}
