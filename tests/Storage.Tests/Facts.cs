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
}
