/*
 * Defines the editor's operations: reading and writing text tags and cover art on an audio file by
 * its path, and setting a cover from a URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Brilenex.ID3Tags.Models;

namespace Brilenex.ID3Tags
{
    public interface IID3TagsEditor
    {
        void SetTags(string filename, ID3TagsInfo tags);

        ID3TagsInfo GetTags(string filename);

        void SetCoverImage(string filename, string coverFilename);

        BitmapImage GetCoverImage(string filename);

        Task SetCoverImageFromUrlAsync(string filename, string coverUrl);

        IEnumerable<string> GetSupportedExtensions();
    }
}
