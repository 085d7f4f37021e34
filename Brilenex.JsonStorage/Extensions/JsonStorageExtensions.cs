/*
 * Flattens the deserialized storage tree into JsonMediaSourceInfo records, recursing into each
 * item's Children storage to build nested entries. An item whose children span several (Hd,
 * Format) pairs is split into one record per pair, and each of those records holds only the
 * children of its pair through a filtered recursive call. Any other item yields a single record
 * with all its children.
 */
using System.Collections.Generic;
using System.Linq;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.JsonStorage.Models;
using Brilenex.MediaSources.Enums;

namespace Brilenex.JsonStorage.Extensions
{
    public static class JsonStorageExtensions
    {
        /// <summary>
        /// Returns null rather than an empty list when the storage or its Values is null or empty.
        /// The recursion relies on this for leaf items, and the record constructor turns that null
        /// into an empty Entries array. Filtering happens only when both isHd and conversionFormat
        /// have values.
        /// </summary>
        public static IReadOnlyCollection<JsonMediaSourceInfo>? ToJsonMediaSourceInfo(
            this Models.JsonStorage jsonStorage,
            bool? isHd = null,
            ConversionFormat? conversionFormat = null)
        {
            if (jsonStorage?.Values == null || jsonStorage.Values.Count == 0)
                return null;

            var mediaSources = new List<JsonMediaSourceInfo>();
            var values = jsonStorage.Values;

            if (isHd.HasValue && conversionFormat.HasValue)
            {
                values = values.Where(w => w.Hd == isHd && w.Format == conversionFormat.Value)
                    .ToList();
            }

            foreach (var item in values)
            {
                // An item counts as a playlist when its Children holds at least one value; a null
                // Children or null Values gives Video.
                var mediaSourceType = item.Children?.Values?.Count > 0 ? MediaSourceType.Playlist : MediaSourceType.Video;
                var childGroups = item.Children?.Values?.GroupBy(w => new { w.Hd, w.Format }).ToList();
                var childGroupCount = childGroups?.Count;

                // childGroupCount is null for items without children, and null > 1 is false, so
                // those items take the single-record path. Example: children in two distinct (Hd,
                // Format) pairs give two records that share the item's Id, each carrying its
                // pair's Hd and Format.
                if (childGroupCount > 1)
                {
                    foreach (var playlistGroup in childGroups!)
                    {
                        ActionHelper.SafeCall(() => mediaSources.Add(new JsonMediaSourceInfo(
                            item.Id!,
                            item.Name ?? item.Description?.Title ?? item.Id!,
                            item.Description?.Artist,
                            item.Description?.Duration,
                            item.Description?.PreviewUrl?.ToString(),
                            item.DownloadUrl?.ToString(),
                            mediaSourceType,
                            ToJsonMediaSourceInfo(item.Children!, playlistGroup.Key.Hd, playlistGroup.Key.Format),
                            playlistGroup.Key.Hd,
                            item.Status,
                            item.ReadyPath,
                            item.LastErrorMessage,
                            item.Description?.Date,
                            playlistGroup.Key.Format)));
                    }

                    continue;
                }

                // As in the split branch, Id stands in when both Name and Title are missing.
                ActionHelper.SafeCall(() => mediaSources.Add(new JsonMediaSourceInfo(
                    item.Id!,
                    item.Name ?? item.Description?.Title ?? item.Id!,
                    item.Description?.Artist,
                    item.Description?.Duration,
                    item.Description?.PreviewUrl?.ToString(),
                    item.DownloadUrl?.ToString(),
                    mediaSourceType,
                    ToJsonMediaSourceInfo(item.Children!),
                    item.Hd,
                    item.Status,
                    item.ReadyPath,
                    item.LastErrorMessage,
                    item.Description?.Date,
                    item.Format)));
            }

            return mediaSources;
        }
    }
}
