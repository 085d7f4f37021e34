/*
 * Contract for getting the cached settings, saving them, and being told of saves.
 */
using System;

namespace Brilenex.Settings
{
    public interface IAppSettingsProvider
    {
        IAppSettings AppSettings { get; }

        void Save();

        event EventHandler AppSettingsSaved; 
    }
}
