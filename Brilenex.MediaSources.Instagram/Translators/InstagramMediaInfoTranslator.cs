/*
 * Extension that maps an Instagram media record onto the shared SourceMediaInfo. It passes the
 * title, uploader and preview through, along with TimeSpan.Zero and the caller's url. A null
 * record throws ArgumentNullException.
 */
using System;
using Brilenex.MediaSources.Instagram.Models;
using Brilenex.MediaSources.Models;

namespace Brilenex.MediaSources.Instagram.Translators
{
    public static class InstagramMediaInfoTranslator
    {
        public static SourceMediaInfo ToSourceMediaInfo(this InstagramMediaInfo info, string url)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            return new SourceMediaInfo(
                info.Title,
                TimeSpan.Zero,
                info.Uploader,
                info.PreviewSource,
                url);
        }
    }
}
