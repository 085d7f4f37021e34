using System;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.Vimeo.Models;

namespace Brilenex.MediaSources.Vimeo.Translators
{
    /// <summary>
    /// Converts provider metadata into the shared SourceMediaInfo model.
    /// </summary>
    public static class VimeoMediaInfoTranslator
    {
        /// <summary>
        /// Throws ArgumentNullException for null info; the URL is passed through as given.
        /// </summary>
        public static SourceMediaInfo ToSourceMediaInfo(this VimeoMediaInfo info, string url)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }
            
            return new SourceMediaInfo(info.Title, info.Duration, info.Uploader, info.PreviewSource, url);
        }
    }
}
