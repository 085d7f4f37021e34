/*
 * Shuts the WPF application down after a best-effort preparation. The preparation stops the media
 * info and download providers, hides the main window, and pauses unfinished single media tasks,
 * including playlist children. Shutdown hands the work to a thread-pool task and returns at once.
 * A static lock around _isShutdownInProcess lets only one preparation run at a time.
 * IsShutdownPrepared is set once preparation ends, even after an exception, and makes later calls
 * return without work. Application.Current.Shutdown with the given exit code is then dispatched to
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Brilenex.Analytics.Models;
using Brilenex.Framework;
using Brilenex.Logic.Dispatcher;
using Brilenex.Logic.Download;
using Brilenex.Logic.Exceptions;
using Brilenex.Logic.MainWindowProvider;
using Brilenex.Logic.Workflow;
using Brilenex.Logic.Workflow.Models;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Shutdown
{
  public class ShutdownProvider : IShutdownProvider
  {
    private static readonly object LockObject = new object();

    public bool IsShutdownPrepared { get; private set; }

    private readonly IDispatcherHelper _dispatcherHelper;
    private readonly IDownloadProvider _downloadProvider;
    private readonly ISourceMediaInfoProvider _sourceMediaInfoProvider;
    private readonly IMediaTaskProvider _mediaTaskProvider;
    private readonly IMainWindowProvider _mainWindowProvider;
    private readonly IExceptionHandler _exceptionHandler;

    private bool _isShutdownInProcess;

    public ShutdownProvider(
      IDispatcherHelper dispatcherHelper,
      IDownloadProvider downloadProvider, 
      ISourceMediaInfoProvider sourceMediaInfoProvider,
      IMediaTaskProvider mediaTaskProvider,
      IMainWindowProvider mainWindowProvider,
      IExceptionHandler exceptionHandler)
    {
      _dispatcherHelper = dispatcherHelper;
      _downloadProvider = downloadProvider;
      _sourceMediaInfoProvider = sourceMediaInfoProvider;
      _mediaTaskProvider = mediaTaskProvider;
      _mainWindowProvider = mainWindowProvider;
      _exceptionHandler = exceptionHandler;
    }

    public void Shutdown(int exitCode = 0)
    {
      // This is only a quick exit, and the in-process flag inside ShutdownInternalAsync is what
      // keeps overlapping calls from preparing twice.
      if (IsShutdownPrepared)
      {
        return;
      }

      Task.Run(() => ShutdownInternalAsync(exitCode));
    }

    private async Task ShutdownInternalAsync(int exitCode = 0)
    {
      lock (LockObject)
      {
        if (_isShutdownInProcess)
        {
          return;
        }

        _isShutdownInProcess = true;
      }

      // A run that gets the lock after an earlier run has finished preparing clears its own flag
      // and leaves without repeating the work.
      if (IsShutdownPrepared)
      {
        lock (LockObject)
        {
          _isShutdownInProcess = false;
        }

        return;
      }

      try
      {
        _sourceMediaInfoProvider.StopProvider();
        _downloadProvider.StopProvider();

        // Hide mainwindow:
        _dispatcherHelper.CheckBeginInvokeOnUI(() =>
        {
          ActionHelper.SafeCall(_mainWindowProvider.HideWindow);
        });

        // Try to pause tasks for 1 sec:
        IReadOnlyCollection<MediaTaskDecoratorBase> tasks = await _mediaTaskProvider.GetTasksAsync().ConfigureAwait(false);

        // Top-level single tasks are joined with the children of playlists that have any, then
        // kept only if they are single tasks that are not Done, not already paused and report
        // CanPause.
        List<MediaTaskDecoratorBase> tasksToCancel = tasks
            .Where(w => w is MediaTaskSingleDecorator)
            .Concat(
              tasks
                .Where(w => w is MediaTaskPlaylistDecorator && w.Children?.Count > 0)
                .SelectMany(w => w.Children)
              )
            .Where(w => w is MediaTaskSingleDecorator && w.Status != MediaTaskStatus.Done &&
                        w.State != MediaTaskState.Pause &&
                        ((MediaTaskSingleDecorator) w).CanPause())
            .ToList();

        tasksToCancel.ForEach(w => w.Pause());

        // Five polls of 200 ms give the paused tasks at most one second to reach Pause before
        // shutdown continues anyway.
        const int maxRetry = 5;
        if (tasksToCancel.Any())
        {
          for (int retry = maxRetry; retry > 0; retry--)
          {
            await Task.Delay(200).ConfigureAwait(false);
            if (tasksToCancel.All(w => w.State == MediaTaskState.Pause))
            {
              break;
            }
          }
        }
      }
      catch (Exception e)
      {
        // Errors are passed to the exception handler, and shutdown goes on regardless.
        _exceptionHandler.HandleException(e, ExceptionType.App);
      }

      IsShutdownPrepared = true;
      await Task.Delay(100).ConfigureAwait(false);

      _dispatcherHelper.CheckBeginInvokeOnUI(() =>
      {
        Application.Current.Shutdown(exitCode);
      });

      // The flag is cleared once the shutdown call has been queued, and later calls still stop at
      // IsShutdownPrepared.
      lock (LockObject)
      {
        _isShutdownInProcess = false;
      }
    }
  }
}
