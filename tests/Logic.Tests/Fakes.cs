using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Analytics.Models;
using Brilenex.Analytics.Providers;
using Brilenex.Framework;
using Brilenex.Framework.Versions;
using Brilenex.Identification;
using Brilenex.Logic.ApplicationInfo;
using Brilenex.Logic.Exceptions;
using Brilenex.Logic.Exceptions.Models;
using Brilenex.Logic.InApps;
using Brilenex.Logic.InApps.Models;
using Brilenex.Logic.Today;
using Brilenex.OperatingSystem.Process;
using Brilenex.OperatingSystem.Registry;
using Brilenex.Settings;
using Microsoft.Win32;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// The served System.Data.SQLite packages carry SQLite.Interop for x86-64 only.
    /// </summary>
    public sealed class SQLiteFactAttribute : FactAttribute
    {
        public SQLiteFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "SQLite.Interop is served for x86-64 only; this machine is " + RuntimeInformation.ProcessArchitecture;
        }
    }

    internal static class Temp
    {
        /// <summary>
        /// A new folder under the system temp path, named by a 32-hex-digit GUID, on every call;
        /// callers delete it.
        /// </summary>
        public static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "logic-" + Guid.NewGuid().ToString("N"))).FullName;

        public static void Ffmpeg(string arguments)
        {
            // "-v error" keeps output quiet and "-y" overwrites any existing file; the call blocks
            // until ffmpeg exits.
            using (var process = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }
    }

    internal sealed class Settings : IAppSettingsProvider
    {
        /// <summary>
        /// Save only counts calls and raises AppSettingsSaved; nothing is written to disk.
        /// </summary>
        public IAppSettings AppSettings { get; } = new AppSettings();
        public int Saves { get; private set; }
        public event EventHandler AppSettingsSaved;

        public void Save()
        {
            Saves++;
            AppSettingsSaved?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The licence server refuses every device, as its stand-in does.</summary>
    internal sealed class Unlicensed : ILicensingService
    {
        /// <summary>
        /// Handlers are dropped, so no licence change is ever raised.
        /// </summary>
        public event EventHandler<LicenseStatusChangedEventArgs> StatusChanged { add { } remove { } }
        public event EventHandler<LicenseInfoChangedEventArgs> LicenseInfoChanged { add { } remove { } }
        public bool GetIsLicensed() => false;
        public LicenseInfo GetLicenseInfo() => null;
        public Task<TryResult<bool>> CheckSubscriptionAvailableAsync() => Task.FromResult(new TryResult<bool>(false));
        public Task<TryResult<bool>> CheckSubscriptionLicenseKeyAsync(string licenseKey) => Task.FromResult(new TryResult<bool>(false));
    }

    internal sealed class Today : ITodayService
    {
        /// <summary>
        /// Tests set Date to move the day, for example to 2024-05-07 for a fresh quota.
        /// </summary>
        public DateTime Date = new DateTime(2024, 5, 6);
        public Task<DateTime> GetAsync(CancellationToken cancellationToken = default) => Task.FromResult(Date);
    }

    internal sealed class Clock : IClock
    {
        public DateTime UtcNow { get; set; } = new DateTime(2024, 5, 6, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Follows the process time zone, so it changes when TZ is set.
        /// </summary>
        public DateTime Now => UtcNow.ToLocalTime();
    }

    /// <summary>Registry values in memory, full key names and app value names alike.</summary>
    internal sealed class MemoryRegistry : IRegistryProvider, IRegistryAppSettingsProvider
    {
        /// <summary>
        /// Keys are "keyName|valueName"; app-level values use the key name "app".
        /// </summary>
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public TryGetResult<string> TryGetValue(string keyName, string valueName) => TryGetValue<string>(keyName, valueName);

        public TryGetResult<T> TryGetValue<T>(string keyName, string valueName) =>
            Values.TryGetValue(keyName + "|" + valueName, out var value) ? TryGetResult.Found((T)value) : TryGetResult.NotFound<T>();

        public TryResult TrySetValue(string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown)
        {
            Values[keyName + "|" + valueName] = value;
            return TryResult.Success;
        }

        public TryResult TryDeleteValue(string keyName, string valueName, bool throwOnMissingValue) =>
            Values.Remove(keyName + "|" + valueName) || !throwOnMissingValue ? TryResult.Success : new TryResult(new ArgumentException(valueName));

        public TryGetResult<string> TryGetValue(string valueName) => TryGetValue<string>("app", valueName);
        public TryResult TrySetValue(string valueName, string value) => TrySetValue("app", valueName, value);
        public TryResult TryDeleteKey(string valueName, bool throwOnMissingValue) => TryDeleteValue("app", valueName, throwOnMissingValue);
    }

    internal sealed class AppInfo : IApplicationInfoProvider
    {
        public string GetAppName() => "app";
        public string GetAppVersion() => "2.0.0.0";
        public VersionInfo GetVersionInfo() => new VersionInfo(2, 0, 0, 0);
        public string GetLocation() => Path.GetTempPath();
    }

    internal sealed class Exceptions : IExceptionHandler
    {
        public readonly List<(Exception, ExceptionType)> Handled = new List<(Exception, ExceptionType)>();

        public void HandleException(Exception ex, ExceptionType exceptionType = ExceptionType.Fatal, bool includeStackTrace = true,
            NotificationMode notificationMode = NotificationMode.Notify, TrackingMode trackingMode = TrackingMode.Enabled)
        {
            // Locked so several threads can add handled exceptions at once.
            lock (Handled)
                Handled.Add((ex, exceptionType));
        }
    }

    internal sealed class Processes : IProcessRunner
    {
        public readonly List<ProcessStartInfo> Started = new List<ProcessStartInfo>();

        public Process Start(ProcessStartInfo startInfo)
        {
            Started.Add(startInfo);
            // The start is recorded and nothing is launched; callers get a null Process.
            return null;
        }
    }

    internal sealed class ClientId : IClientIdProvider
    {
        /// <summary>
        /// A fixed id, so the raffle URL can be asserted exactly.
        /// </summary>
        public string GetClientId() => "0f8fad5b-d9cb-469f-a165-70867728950e";
    }
}
