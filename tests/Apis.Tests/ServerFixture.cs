using System;
using System.IO;
using System.Linq;
using StandIn;

namespace Apis.Tests
{
    /// <summary>
    /// One stand-in server per test class over its own temp folder; tests write the answers they need.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            // A GUID-named folder gives each fixture instance its own answers, even when test
            // classes run side by side.
            Folder = Path.Combine(Path.GetTempPath(), "apis-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Server = new StandInServer(Folder);
        }

        public string Folder { get; }

        public StandInServer Server { get; }

        public void Write(string relativePath, string content)
        {
            var path = Path.Combine(Folder, relativePath);
            // Intermediate folders are created, so a nested request path can be written in one
            // call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Enumerable.Last throws when no recorded request has this path.
        /// </summary>
        public RecordedRequest Last(string path) => Server.Requests.Last(r => r.Path == path);

        public void Dispose()
        {
            // The server is stopped before its folder is deleted.
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
