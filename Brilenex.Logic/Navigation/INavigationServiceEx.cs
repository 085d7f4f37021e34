/*
 * Declares frame-based navigation: a settable WPF Frame, navigating to a Type with a parameter,
 * going back with a CanGoBack check, and a request event.
 */
using System;
using System.Windows.Controls;

namespace Brilenex.Logic.Navigation
{
    public interface INavigationServiceEx
    {
        event EventHandler<NavigateRequestedEventArgs> NavigateRequested;

        Frame Frame { get; set; }

        void Navigate(Type type, object param);

        void GoBack();

        bool CanGoBack();
    }
}
