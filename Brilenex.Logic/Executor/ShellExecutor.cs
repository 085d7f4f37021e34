/*
 * Starts external processes through the injected process runner, either without waiting or
 * blocking until the process exits. Both paths build a ProcessStartInfo and pass any exception
 * from starting or waiting to the exception handler as a platform error with notification and
 * tracking, so the exception does not reach callers. The waiting path sets the working directory
 * to the executable's folder. When given a cancellable token, it polls every 100 ms so it can kill
 * the process once cancellation is requested.
 */
using Brilenex.Analytics.Models;
using Brilenex.Logic.Exceptions;
using Brilenex.OperatingSystem.Process;
using System;
using Brilenex.Logic.Exceptions.Models;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Brilenex.Framework;

namespace Brilenex.Logic.Executor
{
    public class ShellExecutor : IShellExecutor
    {
        private readonly IProcessRunner _processRunner;
        private readonly IExceptionHandler _exceptionHandler;

        public ShellExecutor(IProcessRunner processRunner, IExceptionHandler exceptionHandler)
        {
            _processRunner = processRunner;
            _exceptionHandler = exceptionHandler;
        }

        public void Execute(string uri)
        {
            // The single string becomes the start info's file name, with no arguments.
            SafeExecute(new ProcessStartInfo(uri));
        }

        public void Execute(string filename, string arguments)
        {
            SafeExecute(new ProcessStartInfo { FileName = filename, Arguments = arguments });
        }

        public void ExecuteAndWait(string filename, string arguments, CancellationToken cancellationToken = default)
        {
            var startInfo = new ProcessStartInfo { FileName = filename, Arguments = arguments };
            // A bare name such as "tool.exe" gives an empty folder, so the working directory is
            // left unset; "C:\apps\tool.exe" gives "C:\apps".
            var folder = Path.GetDirectoryName(filename);
            if (folder.IsNullOrWhiteSpace() == false)
            {
                startInfo.WorkingDirectory = folder;
            }

            SafeExecuteAndWait(startInfo, cancellationToken);
        }

        private void SafeExecute(ProcessStartInfo startInfo)
        {
            try
            {
                _processRunner.Start(startInfo);
            }
            catch (Exception e)
            {
                _exceptionHandler.HandleException(e, ExceptionType.Platform, true, NotificationMode.Notify, TrackingMode.Enabled);
            }
        }

        private void SafeExecuteAndWait(ProcessStartInfo startInfo, CancellationToken cancellationToken = default)
        {
            try
            {
                var process = _processRunner.Start(startInfo);
                // A null process leaves nothing to wait on, so the method returns without
                // reporting anything.
                if (process == null)
                {
                    return;
                }

                // Only a token that came from a source is polled; the default token cannot be
                // cancelled, so a plain blocking wait is used.
                if (cancellationToken != default)
                {
                    // Each pass waits up to 100 ms; after Kill the loop keeps going until the
                    // process has actually exited.
                    while (!process.HasExited && !process.WaitForExit(100))
                    {
                        if (!process.HasExited && cancellationToken.IsCancellationRequested)
                        {
                            process.Kill();
                        }
                    }
                }
                else
                {
                    process.WaitForExit();
                }
            }
            catch (Exception e)
            {
                _exceptionHandler.HandleException(e, ExceptionType.Platform, true, NotificationMode.Notify, TrackingMode.Enabled);
            }
        }
    }
}
