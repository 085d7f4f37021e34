using System;
using System.IO;
using Xunit;

namespace Storage.Tests
{
    /// <summary>
    /// Points Mono's roaming and local application data folders ($XDG_CONFIG_HOME, $XDG_DATA_HOME)
    /// at a temp folder for one test; the tests that use them run one at a time.
    /// </summary>
    [Collection("AppData")]
    public abstract class AppDataTest : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
        private readonly string _config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string _data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        protected AppDataTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "local"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }
    }
}
