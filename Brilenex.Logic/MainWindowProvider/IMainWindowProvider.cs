/*
 * Exposes the WPF main Window and declares methods to hide and show it.
 */
using System.Windows;

namespace Brilenex.Logic.MainWindowProvider
{
    public interface IMainWindowProvider
    {
        Window MainWindow { get; }

        void HideWindow();

        void ShowWindow();
    }
}
