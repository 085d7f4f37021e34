/*
 * Immutable holder for the title, uploader and preview image source read from an Instagram page,
 * set once through the constructor and never changed.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Instagram.Models
{
    [ExcludeFromCodeCoverage]
    public class InstagramMediaInfo
    {
        public readonly string Title;
        public readonly string Uploader;
        public readonly string PreviewSource;

        public InstagramMediaInfo(string title, string uploader, string previewSource)
        {
            this.Title = title;
            this.Uploader = uploader;
            this.PreviewSource = previewSource;
        }
    }
}
