// Stand-in for the Toqe.Downloader package (not served by the NuGet registry here): a real
// multi-part HTTP download. It asks the server for the size with a one-byte Range request, splits
// the bytes still missing into parts, fetches each part with its own Range request on its own
// thread and hands every block to DataReceived. Already downloaded ranges given to the
// constructor are skipped, so a stopped download can be resumed by a new instance. Like the
// package, it saves nothing: the subscribers write the data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Toqe.Downloader.Business.Contract;
using Toqe.Downloader.Business.Contract.Events;

namespace Toqe.Downloader.Business.Download
{
    public class MultiPartDownload : IDisposable
    {
        /// <summary>
        /// Set on the threads of every download, so a Stop called from a handler does not wait
        /// for the thread it runs on.
        /// </summary>
        [ThreadStatic]
        private static bool _isDownloadThread;

        private readonly Uri _url;
        private readonly int _bufferSize;
        private readonly int _numberOfParts;
        private readonly Action<HttpWebRequest> _prepareRequest;
        private readonly bool _throwOnResumeNotSupported;
        private readonly object _sync = new object();
        private readonly object _eventSync = new object();
        private readonly List<DownloadRange> _downloadedRanges;
        private readonly List<HttpWebRequest> _activeRequests = new List<HttpWebRequest>();

        private Thread _mainThread;
        private volatile bool _stopRequested;
        private long _sessionBytes;
        private DateTime _sessionStart;

        public MultiPartDownload(Uri url, int bufferSize, int numberOfParts, Action<HttpWebRequest> prepareRequest,
            List<DownloadRange> alreadyDownloadedRanges, bool throwOnResumeNotSupported = true)
        {
            _url = url;
            _bufferSize = bufferSize;
            _numberOfParts = numberOfParts;
            _prepareRequest = prepareRequest;
            _throwOnResumeNotSupported = throwOnResumeNotSupported;
            _downloadedRanges = (alreadyDownloadedRanges ?? new List<DownloadRange>())
                .Select(r => new DownloadRange(r.Start, r.Length)).ToList();
        }

        public event DownloadDelegates.DownloadDataReceivedHandler DataReceived;

        public event DownloadDelegates.DownloadStartedHandler DownloadStarted;

        public event DownloadDelegates.DownloadCompletedHandler DownloadCompleted;

        public event DownloadDelegates.DownloadStoppedHandler DownloadStopped;

        public event DownloadDelegates.DownloadCancelledHandler DownloadCancelled;

        /// <summary>
        /// Limit for all parts together; 0 means no limit.
        /// </summary>
        public long MaxBytesPerSecond { get; set; }

        /// <summary>
        /// A copy of the ranges received so far, merged and sorted.
        /// </summary>
        public List<DownloadRange> AlreadyDownloadedRanges
        {
            get
            {
                lock (_sync)
                {
                    return _downloadedRanges.Select(r => new DownloadRange(r.Start, r.Length)).ToList();
                }
            }
        }

        public void Start()
        {
            lock (_sync)
            {
                _mainThread = new Thread(Run) { IsBackground = true, Name = "MultiPartDownload" };
                _mainThread.Start();
            }
        }

        /// <summary>
        /// Stops all parts. Called from outside the download threads, it returns once they have
        /// ended and DownloadStopped was raised.
        /// </summary>
        public void Stop()
        {
            Thread mainThread;
            lock (_sync)
            {
                _stopRequested = true;
                _activeRequests.ForEach(r => r.Abort());
                mainThread = _mainThread;
            }

            if (mainThread != null && !_isDownloadThread)
            {
                mainThread.Join();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            _isDownloadThread = true;
            try
            {
                var supportsRanges = CheckSizeAndRangeSupport(out var size);
                if (!supportsRanges)
                {
                    lock (_sync)
                    {
                        if (_downloadedRanges.Count > 0 && _throwOnResumeNotSupported)
                        {
                            throw new NotSupportedException("The server does not support resuming: " + _url);
                        }

                        _downloadedRanges.Clear();
                    }
                }

                var alreadyDownloaded = AlreadyDownloadedRanges.Sum(r => r.Length);
                DownloadStarted?.Invoke(new DownloadStartedEventArgs(size, alreadyDownloaded));

                var parts = supportsRanges
                    ? SplitIntoParts(GetMissingRanges(size))
                    : new List<DownloadRange> { new DownloadRange(0, -1) };

                _sessionBytes = 0;
                _sessionStart = DateTime.UtcNow;

                Exception partException = null;
                var threads = parts.Select(part => new Thread(() =>
                {
                    _isDownloadThread = true;
                    try
                    {
                        DownloadPart(part, supportsRanges);
                    }
                    catch (Exception ex)
                    {
                        partException = partException ?? ex;
                    }
                }) { IsBackground = true }).ToList();

                threads.ForEach(t => t.Start());
                threads.ForEach(t => t.Join());

                if (_stopRequested)
                {
                    DownloadStopped?.Invoke(EventArgs.Empty);
                }
                else if (partException != null)
                {
                    DownloadCancelled?.Invoke(new DownloadCancelledEventArgs(partException));
                }
                else if (size >= 0 && AlreadyDownloadedRanges.Sum(r => r.Length) != size)
                {
                    DownloadCancelled?.Invoke(new DownloadCancelledEventArgs(new IOException("The download ended before all bytes arrived: " + _url)));
                }
                else
                {
                    DownloadCompleted?.Invoke(EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                if (_stopRequested)
                {
                    DownloadStopped?.Invoke(EventArgs.Empty);
                }
                else
                {
                    DownloadCancelled?.Invoke(new DownloadCancelledEventArgs(ex));
                }
            }
        }

        /// <summary>
        /// A 206 answer to "Range: bytes=0-0" gives the size from Content-Range; any other success
        /// means the server sends the whole file only, with its Content-Length if any.
        /// </summary>
        private bool CheckSizeAndRangeSupport(out long size)
        {
            var request = CreateRequest();
            request.AddRange(0L, 0L);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var contentRange = response.Headers[HttpResponseHeader.ContentRange];
                    var slash = contentRange?.LastIndexOf('/') ?? -1;
                    if (response.StatusCode == HttpStatusCode.PartialContent && slash >= 0 &&
                        long.TryParse(contentRange.Substring(slash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out size))
                    {
                        return true;
                    }

                    size = response.ContentLength;
                    request.Abort();
                    return false;
                }
            }
            finally
            {
                Untrack(request);
            }
        }

        private List<DownloadRange> GetMissingRanges(long size)
        {
            var missing = new List<DownloadRange>();
            long position = 0;
            foreach (var range in AlreadyDownloadedRanges)
            {
                if (range.Start > position)
                {
                    missing.Add(new DownloadRange(position, range.Start - position));
                }

                position = Math.Max(position, range.End + 1);
            }

            if (position < size)
            {
                missing.Add(new DownloadRange(position, size - position));
            }

            return missing;
        }

        /// <summary>
        /// Halves the largest range until there are as many ranges as parts (or ranges of 1 byte).
        /// </summary>
        private List<DownloadRange> SplitIntoParts(List<DownloadRange> ranges)
        {
            while (ranges.Count > 0 && ranges.Count < _numberOfParts)
            {
                var largest = ranges.OrderByDescending(r => r.Length).First();
                if (largest.Length < 2)
                {
                    break;
                }

                var firstHalf = largest.Length / 2;
                ranges.Remove(largest);
                ranges.Add(new DownloadRange(largest.Start, firstHalf));
                ranges.Add(new DownloadRange(largest.Start + firstHalf, largest.Length - firstHalf));
            }

            return ranges;
        }

        /// <summary>
        /// A part of length -1 is the whole file without a Range header.
        /// </summary>
        private void DownloadPart(DownloadRange part, bool useRange)
        {
            var request = CreateRequest();
            if (useRange)
            {
                request.AddRange(part.Start, part.End);
            }

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    if (useRange && response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        throw new WebException("The server ignored the range request: " + _url);
                    }

                    var buffer = new byte[_bufferSize];
                    var offset = part.Start;
                    var remaining = part.Length < 0 ? long.MaxValue : part.Length;

                    while (remaining > 0 && !_stopRequested)
                    {
                        var read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining));
                        if (read <= 0)
                        {
                            break;
                        }

                        lock (_eventSync)
                        {
                            if (_stopRequested)
                            {
                                break;
                            }

                            DataReceived?.Invoke(new DownloadDataReceivedEventArgs(buffer, offset, read));
                            AddDownloadedRange(offset, read);
                        }

                        offset += read;
                        remaining -= read;
                        Throttle(read);
                    }

                    if (!_stopRequested && part.Length >= 0 && remaining > 0)
                    {
                        throw new IOException("The server closed the connection before the part ended: " + _url);
                    }
                }
            }
            catch (Exception) when (_stopRequested)
            {
            }
            finally
            {
                Untrack(request);
            }
        }

        private HttpWebRequest CreateRequest()
        {
            var request = (HttpWebRequest)WebRequest.Create(_url);
            request.Method = "GET";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            // The parts and the size check run side by side, over more than the default two connections.
            request.ServicePoint.ConnectionLimit = Math.Max(request.ServicePoint.ConnectionLimit, _numberOfParts + 1);
            _prepareRequest?.Invoke(request);

            lock (_sync)
            {
                if (_stopRequested)
                {
                    throw new OperationCanceledException("The download was stopped.");
                }

                _activeRequests.Add(request);
            }

            return request;
        }

        private void Untrack(HttpWebRequest request)
        {
            lock (_sync)
            {
                _activeRequests.Remove(request);
            }
        }

        private void AddDownloadedRange(long offset, int count)
        {
            lock (_sync)
            {
                _downloadedRanges.Add(new DownloadRange(offset, count));
                var merged = new List<DownloadRange>();
                foreach (var range in _downloadedRanges.OrderBy(r => r.Start))
                {
                    var last = merged.LastOrDefault();
                    if (last != null && range.Start <= last.End + 1)
                    {
                        last.Length = Math.Max(last.End, range.End) - last.Start + 1;
                    }
                    else
                    {
                        merged.Add(new DownloadRange(range.Start, range.Length));
                    }
                }

                _downloadedRanges.Clear();
                _downloadedRanges.AddRange(merged);
            }
        }

        /// <summary>
        /// Sleeps while the bytes of this session run ahead of MaxBytesPerSecond.
        /// </summary>
        private void Throttle(int read)
        {
            var limit = MaxBytesPerSecond;
            var total = Interlocked.Add(ref _sessionBytes, read);
            if (limit <= 0)
            {
                return;
            }

            var due = _sessionStart.AddSeconds((double)total / limit);
            while (!_stopRequested && DateTime.UtcNow < due)
            {
                Thread.Sleep(Math.Min(100, Math.Max(1, (int)(due - DateTime.UtcNow).TotalMilliseconds)));
            }
        }
    }
}
