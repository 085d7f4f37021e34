/*
 * Declares tray notifications: a setup step, showing a custom WPF balloon with a popup animation
 * and an optional timeout, and dedicated notices for convertible links, raffles and tray messages,
 * which take a timeout in seconds that defaults to zero.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

using Brilenex.Logic.UrlChecker;

namespace Brilenex.Logic.Notify
{
    public interface INotifyService
    {
        void Initialize();

        void ShowCustomBalloon(
            UIElement balloon,
            PopupAnimation animation,
            int? timeout
        );

        void NotifyConvertibleLink(
            VideoUrlCheckResult checkResult
        );

        void TrayNotifyPopup();

        void TrayMessagePopup(
            string message,
            int timeoutInSeconds = 0
        );

        void NotifyRaffle();
    }
}
