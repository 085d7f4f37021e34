using System;
using System.Runtime.InteropServices;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// The served System.Data.SQLite packages carry SQLite.Interop for x86-64 only, so tests that
    /// open a database are skipped elsewhere, with the reason printed.
    /// </summary>
    public sealed class SQLiteFactAttribute : FactAttribute
    {
        public SQLiteFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
                Skip = "SQLite.Interop is served for x86-64 only; this machine is " + RuntimeInformation.ProcessArchitecture;
        }
    }

    /// <summary>
    /// ID3TagsEditor returns a WPF BitmapImage, so the class loads only where WPF's
    /// PresentationCore exists (.NET Framework on Windows), not under Mono.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("System.Windows.Media.Imaging.BitmapImage, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Skip = "ID3TagsEditor needs WPF's PresentationCore, which this runtime lacks";
        }
    }
}
