using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using StandIn;

namespace TestSupport
{
    /// <summary>
    /// Sends fixed https (and http) URLs to the stand-in server: Mono's default HttpClient handler reads https_proxy,
    /// http_proxy and no_proxy when it sends its first request (not when it is created) and keeps them. The variables
    /// are process-wide, so its users run alone (a collection with DisableParallelization); Dispose restores them.
    /// </summary>
    public sealed class HttpsProxy : IDisposable
    {
        private static readonly string[] Names = { "no_proxy", "http_proxy", "https_proxy" };

        private static readonly HashSet<string> Trusted = new HashSet<string>();

        private readonly string[] _old = Names.Select(Environment.GetEnvironmentVariable).ToArray();

        public HttpsProxy(StandInServer server)
        {
            // The server makes its certificate on first need; made here before any request, no handshake races the script.
            // Mono's trust store lies under ApplicationData (XDG_CONFIG_HOME, which some tests move): trust the CA there too.
            var folder = Environment.GetEnvironmentVariable("STANDIN_CERT_DIR");
            folder = string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".standin") : folder;
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "make-cert.sh");
            lock (Trusted)
            {
                if (Trusted.Add(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)))
                {
                    Run("bash", $"\"{script}\" \"{folder}\"");
                    Run("cert-sync", $"--user \"{Path.Combine(folder, "ca.crt")}\"");
                }
            }
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
            Environment.SetEnvironmentVariable("http_proxy", server.BaseUrl);
            Environment.SetEnvironmentVariable("https_proxy", server.BaseUrl);
        }

        private static void Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " failed");
            }
        }

        public void Dispose()
        {
            for (var i = Names.Length - 1; i >= 0; i--)
                Environment.SetEnvironmentVariable(Names[i], _old[i]);
        }
    }
}
