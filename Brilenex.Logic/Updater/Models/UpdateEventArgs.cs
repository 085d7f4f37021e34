/*
 * Tells UpdateFound handlers whether the found update is critical for the running version.
 */
using System;

namespace Brilenex.Logic.Updater.Models
{
    public class UpdateEventArgs : EventArgs
    {
        public UpdateEventArgs(bool isCritical)
        {
            IsCritical = isCritical;
        }

        public bool IsCritical { get; }
    }
}
