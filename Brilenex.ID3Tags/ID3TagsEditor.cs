/*
 * Reads and writes the text tags and embedded cover art of audio files through TagLib. Each method
 * opens the file anew with File.Create and saves it before the using block disposes it. Text
 * fields go in and come out as an ID3TagsInfo; covers are written from a file path and read back
 * as a frozen BitmapImage. The URL-based setter downloads through the injected IPreviewDownloader
 * into the temp folder and then passes that path to SetCoverImage, so both ways of setting a cover
 * share one write routine. No state is kept between calls except the downloader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.ID3Tags.Models;
using Brilenex.ID3Tags.PreviewDownloader;
using TagLib;
using File = TagLib.File;

namespace Brilenex.ID3Tags
{
    public class ID3TagsEditor : IID3TagsEditor
    {
        /// <summary>
        /// Only SetCoverImageFromUrlAsync uses this.
        /// </summary>
        private readonly IPreviewDownloader _previewDownloader;

        public ID3TagsEditor(IPreviewDownloader previewDownloader)
        {
            _previewDownloader = previewDownloader;
        }

        public void SetCoverImage(string filename, string coverFilename)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new FileNotFoundException("File not found: " + filename);
            }

            if (!string.IsNullOrEmpty(coverFilename) && !System.IO.File.Exists(coverFilename))
            {
                throw new FileNotFoundException("Cover file not found: " + coverFilename);
            }

            using (var file = File.Create(filename))
            {
                // Replaces every existing picture with the single cover; a null or empty
                // coverFilename gives an empty array instead, which removes all embedded art.
                file.Tag.Pictures = !string.IsNullOrEmpty(coverFilename) ? ((IPicture)new Picture(coverFilename)).AsArray() : new IPicture[0];
                file.Save();
            }
        }

        public void SetTags(string filename, ID3TagsInfo tagsInfo)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new FileNotFoundException("File not found: " + filename);
            }

            if (tagsInfo == null)
            {
                throw new ArgumentNullException(nameof(tagsInfo));
            }

            using (var file = File.Create(filename))
            {
                file.Tag.Title = tagsInfo.Title;
                // A null performer becomes an empty string before AsArray. GetTags reads back only
                // the first entry, so a multi-valued field ends up with one value after a round
                // trip.
                file.Tag.Performers = (tagsInfo.Performer ?? string.Empty).AsArray();
                file.Tag.AlbumArtists = (tagsInfo.AlbumArtist ?? string.Empty).AsArray();
                file.Tag.Album = tagsInfo.Album;
                file.Tag.Composers = (tagsInfo.Composer ?? string.Empty).AsArray();
                file.Tag.Lyrics = tagsInfo.Lyrics;
                file.Tag.Comment = tagsInfo.Comment;
                file.Tag.Genres = (tagsInfo.Genre ?? string.Empty).AsArray();
                // Zero values, the ID3TagsInfo defaults, are passed to TagLib unchanged.
                file.Tag.Disc = tagsInfo.Disc;
                file.Tag.Year = tagsInfo.Year;
                file.Tag.Track = tagsInfo.Track;
                file.Save();
            }
        }

        public BitmapImage GetCoverImage(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new FileNotFoundException("File not found: " + filename);
            }

            BitmapImage bitmap = null;

            using (var file = File.Create(filename))
            {
                // Only the first embedded picture is decoded; if the file has none, the method
                // returns null.
                if (file.Tag.Pictures.Any())
                {
                    var stream = new MemoryStream(file.Tag.Pictures[0].Data.Data);
                    bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = stream;
                    // OnLoad decodes the whole image during EndInit, so the bitmap does not need
                    // the stream once the file is closed. Freeze then lets the bitmap be used from
                    // threads other than the one that created it.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze();
                }
                return bitmap;
            }
        }

        public ID3TagsInfo GetTags(string filename)
        {
            if (!System.IO.File.Exists(filename))
            {
                throw new FileNotFoundException("File not found: " + filename);
            }

            using (var file = File.Create(filename))
            {

                return new ID3TagsInfo(
                    title: file.Tag.Title,
                    performer: file.Tag.FirstPerformer,
                    album: file.Tag.Album,
                    albumArtist: file.Tag.FirstAlbumArtist,
                    composer: file.Tag.FirstComposer,
                    genre: file.Tag.FirstGenre,
                    lyrics: file.Tag.Lyrics,
                    comment: file.Tag.Comment,
                    year: file.Tag.Year,
                    disc: file.Tag.Disc,
                    track: file.Tag.Track);
            }
        }

        public async Task SetCoverImageFromUrlAsync(string filename, string coverUrl)
        {
            if (filename.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(filename));
            }

            if (!System.IO.File.Exists(filename))
            {
                throw new FileNotFoundException("File not found: " + filename);
            }

            // For example, C:\Music\song.mp3 becomes song.jpg in the temp folder.
            var coverPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(filename) + ".jpg");

            // The cover is fetched every time, overwriting a file left there by an earlier call.
            var result = await this._previewDownloader.TryDownloadImageToFileAsync(coverUrl, coverPath).ConfigureAwait(false);

            // If the download failed, clearing coverPath skips SetCoverImage, so the file's
            // existing cover is left as it was.
            if (result.IsFaulted)
            {
                coverPath = null;
            }

            if (!coverPath.IsNullOrEmpty())
            {
                // This runs after ConfigureAwait(false), so the synchronous tag write may run on a
                // thread-pool thread rather than in the caller's context.
                this.SetCoverImage(filename, coverPath);
            }
        }

        public IEnumerable<string> GetSupportedExtensions()
        {
            // The extensions come from TagLib's own registry of supported types, not from a list
            // kept here.
            return SupportedMimeType.AllExtensions;
        }
    }
}
