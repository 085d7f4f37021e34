/*
 * Wraps any failure raised while saving the settings file.
 */
using System;

namespace Brilenex.Settings.Exceptions
{
    public class SaveSettingsException : Exception
    {
        public SaveSettingsException(Exception ex) : base("Can't save settings", ex)
        {
        }
    }
}
