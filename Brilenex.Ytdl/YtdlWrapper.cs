/*
 * Runs one downloader executable as a hidden child process with redirected output.
 * GetTrackInfoAsync asks for JSON metadata under a per-instance async lock, polls the process and
 * parses every stdout line into a YtdlTrackInfo, reporting failures through TryResult. Run
 * launches the tool with caller-given arguments and blocks until it ends or is cancelled. Both
 * build their ProcessStartInfo through GenerateStartInfo, which sets the executable path and uses
 * its folder as the working directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Framework.Tasks;
using Brilenex.Ytdl.Exceptions;
using Brilenex.Ytdl.Model;
using Brilenex.Threading;
using Newtonsoft.Json;

namespace Brilenex.Ytdl
{
    public class YtdlWrapper : IYtdlWrapper, IDisposable
    {
        private static readonly string StandardArguments = "";
        private readonly string _ytdlFullPath;
        /// <summary>
        /// Folder of the executable, used as the child process's working directory; empty when no
        /// path is given.
        /// </summary>
        private readonly string _ytdlWorkDirectory;
        /// <summary>
        /// Serialises GetTrackInfoAsync calls on one instance; Run does not take it.
        /// </summary>
        private readonly AsyncLock _asyncLock;

        public YtdlWrapper(string ytdlFullPath)
        {
            _ytdlFullPath = ytdlFullPath;
            _ytdlWorkDirectory = _ytdlFullPath.IsNullOrWhiteSpace() ? string.Empty : Path.GetDirectoryName(_ytdlFullPath);
            _asyncLock = new AsyncLock();
        }

        /// <summary>
        /// Parses one YtdlTrackInfo per stdout line, e.g. one per playlist entry. A blank url
        /// throws straight out of the method. A missing executable, a non-zero exit, empty output,
        /// cancellation or a JSON error comes back as a faulted TryResult instead.
        /// </summary>
        public async Task<TryResult<IReadOnlyCollection<YtdlTrackInfo>>> GetTrackInfoAsync(string url, CancellationToken cancellationToken = default, string? arguments = null)
        {
            using (await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (url.IsNullOrWhiteSpace()) throw new ArgumentNullException(nameof(url));

                if (!File.Exists(_ytdlFullPath))
                {
                    return new TryResult<IReadOnlyCollection<YtdlTrackInfo>>(new YtdlNotFoundException(_ytdlFullPath));
                }

                var consoleOutput = new List<string>();
                var errorOutput = new List<string>();
                var resultTrackInfos = new List<YtdlTrackInfo>();

                // -j asks for one JSON object per result line; the caller's arguments are appended
                // after these as a single string.
                var allArguments = new List<string>()
                {
                    "-j",
                    "--youtube-skip-dash-manifest"
                };

                if (!arguments.IsNullOrWhiteSpace())
                {
                    allArguments.Add(arguments!);
                }

                // The url goes before the options, quoted, with any embedded quote turned into
                // %22; e.g. a"b becomes "a%22b".
                var startInfo = GenerateStartInfo("\"" + url.Replace("\"", "%22") + "\"",
                    string.Join(" ", allArguments));

                var process = new Process
                {
                    StartInfo = startInfo
                };
                // Set our event handler to asynchronously read the output.
                DataReceivedEventHandler outputDataReceived = (sender, args) =>
                {
                    // A null Data marks the end of the stream and is not stored.
                    if (args.Data != null)
                    {
                        consoleOutput!.Add(args.Data);
                    }
                };

                DataReceivedEventHandler errorDataReceived = (sender, args) =>
                {
                    if (args.Data != null)
                    {
                        errorOutput!.Add(args.Data);
                    }
                };

                // Set true once the process starts and cleared by the polling loop when HasExited
                // turns true.
                var inProcess = false;
                EventHandler exited = (_, _) => inProcess = false;

                process.OutputDataReceived += outputDataReceived;
                process.ErrorDataReceived += errorDataReceived;
                process.Exited += exited;

                try
                {
                    var processStarted = process.Start();
                    if (!processStarted)
                        throw new Exception($"Ytdl not started, exit code: {process.ExitCode}");

                    inProcess = true;

                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // Polls every 100 ms instead of blocking, so the token is checked between
                    // polls. A cancel either throws here or ends the delay, and both go to the
                    // catch below, which stops the process.
                    while (inProcess)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        process.Refresh();
                        await Task.Delay(100, cancellationToken).ConfigureAwait(false);
                        if (process.HasExited)
                        {
                            inProcess = false;
                        }
                    }

                    // Lets the asynchronous readers deliver the last lines.
                    process.WaitForExit();

                    // Exit code 0 with no output at all still goes to the error branch below.
                    if (process.ExitCode == 0 && consoleOutput!.Count > 0)
                    {
                        foreach (var jsonData in consoleOutput)
                        {
                            var track = JsonConvert.DeserializeObject<YtdlTrackInfo>(jsonData);
                            if (track != null)
                            {
                                resultTrackInfos.Add(track);
                            }
                        }
                    }
                    else
                    {
                        // Keeps at most the last three stderr lines for the message; five lines
                        // skip two, and one line skips none.
                        var lastErrors = string.Join(" ", errorOutput!.Skip(Math.Max(0, errorOutput.Count - 3)));
                        throw new YtdlException(
                            $"GetTrackInfoAsync ytdl exit code:{process.ExitCode}, last errors: {lastErrors}");
                    }
                }
                catch (Exception exc)
                {
                    // A cancelled or failed query stops the process it started.
                    if (inProcess && !process.HasExited) process.Kill();
                    return new TryResult<IReadOnlyCollection<YtdlTrackInfo>>(exc);
                }
                finally
                {
                    // Handlers are detached and the process disposed on every path, including the
                    // return from the catch.
                    process.OutputDataReceived -= outputDataReceived;
                    process.ErrorDataReceived -= errorDataReceived;
                    process.Exited -= exited;
                    process.Dispose();
                }

                return new TryResult<IReadOnlyCollection<YtdlTrackInfo>>(resultTrackInfos);
            }
        }

        /// <summary>
        /// Runs the tool synchronously with the caller's command line and collects output
        /// asynchronously into local lists. A failed start returns silently.
        /// </summary>
        public void Run(string url, string commandLineArguments, CancellationToken cancellationToken = default)
        {
            if (url.IsNullOrWhiteSpace()) throw new ArgumentNullException(nameof(url));

            var consoleOutput = new List<string>();
            var errorOutput = new List<string>();

            // The address comes last, quoted and after "--", so it stays one argument and is never
            // read as an option.
            var startInfo = GenerateStartInfo(string.Empty, commandLineArguments + " -- \"" + url.Replace("\"", "%22") + "\"");
            var process = new Process
            {
                StartInfo = startInfo
            };

            // Set our event handler to asynchronously read the output.
            process.OutputDataReceived += (_, args) => Process_OnOutputDataReceived(args, consoleOutput);

            process.ErrorDataReceived += (_, args) => Process_OnErrorDataReceived(args, errorOutput);

            if (!process.Start()) return;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // A default token can never be cancelled, so the plain blocking wait is used.
            // Otherwise the process is polled every 100 ms and killed on cancellation, and the
            // loop then waits for it to exit.
            if (cancellationToken != default)
            {
                while (!process.WaitForExit(100))
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            process.Kill();
                        }
#pragma warning disable CA1031 // Do not catch general exception types
                        catch
#pragma warning restore CA1031 // Do not catch general exception types
                        {
                            // If Kill throws, the process handle is closed and Run returns without
                            // waiting for an exit.
                            process.Close();
                            return;
                        }
                    }
                }
            }
            else
            {
                process.WaitForExit();
            }

            var exitCode = process.ExitCode;
            process.Dispose();
        }

        private void Process_OnErrorDataReceived(DataReceivedEventArgs e, List<string> errorOutput)
        {
            // The null that ends the stream is ignored; every other stderr line is kept.
            if (e.Data == null) return;
            errorOutput.Add(e.Data);
        }

        private void Process_OnOutputDataReceived(DataReceivedEventArgs received, List<string> consoleOutput)
        {
            // Same as the error handler, for stdout lines.
            if (received.Data == null) return;
            consoleOutput.Add(received.Data);
        }

        private ProcessStartInfo GenerateStartInfo(string url, string arguments)
        {
            // Redirecting output needs UseShellExecute set to false; CreateNoWindow and Hidden
            // keep a console window from showing.
            var startInfo = new ProcessStartInfo();
            // Joined with spaces in this order: standard arguments, the url slot, then the other
            // arguments. Run passes an empty url slot and puts the url inside its own arguments.
            startInfo.Arguments = $"{StandardArguments} {url} {arguments}";
            startInfo.FileName = _ytdlFullPath;
            startInfo.WorkingDirectory = _ytdlWorkDirectory;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            return startInfo;
        }

        public void Dispose()
        {
            // do nothing atm
        }
    }
}
