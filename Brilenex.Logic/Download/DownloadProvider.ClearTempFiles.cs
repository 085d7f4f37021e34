using Brilenex.Framework;
using Brilenex.Logic.Download.Model;

namespace Brilenex.Logic.Download
{
    public partial class DownloadProvider
    {
        /// <summary>
        /// After a failed or cancelled download: removes the temp streams and the output file the
        /// task was writing in the target folder. Parts not reached yet are null or empty.
        /// </summary>
        private void ClearTempFiles(string targetDirectory, DownloadTrackResult downloadTrackResult, string converterOutputFileName)
        {
            downloadTrackResult?.VideoStreamTempPath?.RemoveFileSafe();
            downloadTrackResult?.AudioStreamTempPath?.RemoveFileSafe();

            // The output name is already the full path in the target directory.
            converterOutputFileName.RemoveFileSafe();
        }
    }
}
