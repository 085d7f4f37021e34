/*
 * Downloads a URL to a local file, and asks a server for a file's size, reporting failures as
 * results instead of exceptions. TryDownloadFileAsync can delete an existing target first, creates
 * the target folder, streams the file through WebClientWithCustomTimeout and relays progress
 * events to an optional callback. GetFileSizeAsync sends a HEAD request and reads Content-Length.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.Framework.Wpf.Utilities;

namespace Brilenex.Logic.Network
{
  public class FileDownloader : IFileDownloader
  {
    public async Task<TryResult> TryDownloadFileAsync(
      string address, 
      string fileName, 
      bool replaceFile = true,
      Action<DownloadProgressChangedEventArgs> progressChangedCallback = null,
      CancellationToken cancellationToken = new CancellationToken())
    {
      try
      {
        if (replaceFile && File.Exists(fileName))
        {
          File.Delete(fileName);
        }

        string directoryPath = Path.GetDirectoryName(fileName);
        if (!Directory.Exists(directoryPath))
        {
          Directory.CreateDirectory(directoryPath);
        }

        using (var client = new WebClientWithCustomTimeout())
        using (cancellationToken.Register(client.CancelAsync))
        {
          client.DownloadProgressChanged += (_, args) => progressChangedCallback?.Invoke(args);

          await client.DownloadFileTaskAsync(address, fileName).ConfigureAwait(false);

          return TryResult.Success;
        }
      }
      catch (TaskCanceledException)
      {
        // A cancelled download is reported as Success, as is a RequestCanceled WebException below,
        // so a Success result alone does not show that the file is complete.
        return TryResult.Success;
      }
      catch (WebException e) when (e.Status == WebExceptionStatus.RequestCanceled)
      {
        return TryResult.Success;
      }
      catch (Exception ex)
      {
        return ex.ToFailedTryResult();
      }
    }

    public async Task<long> GetFileSizeAsync(string url)
    {
      // -1 stands for an unknown size: the request failed, or Content-Length was missing or not a
      // number.
      long result = -1;

      try
      {
        var req = System.Net.WebRequest.Create(url);
        req.Method = "HEAD";

        using (System.Net.WebResponse resp = await req.GetResponseAsync().ConfigureAwait(false))
        {
          if (long.TryParse(resp.Headers.Get("Content-Length"), out var contentLength))
          {
            result = contentLength;
          }
        }
      }
      catch
      {
      }

      return result;
    }
  }
}
