/*
 * Declares checks for showing the raffle dialog and tray popup, marking a popup shown, and opening
 * the raffle URL.
 */
namespace Brilenex.Logic.Raffle
{
    public interface IRaffleProvider
    {
        bool IsRaffleDialogCanShow();

        bool IsRaffleTrayPopupCanShow();

        void RaffleTrayPopupShown();

        void OpenRaffleUrl();
    }
}
