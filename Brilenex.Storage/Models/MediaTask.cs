/*
 * Builds the typed view of a stored task from a MediaTaskEntity, turning its text and nullable
 * columns into typed values. Enum columns are parsed ignoring case. When parsing fails, each of
 * these enums keeps its default value, so state becomes Ok, status Wait and type Single. Child
 * entities are converted recursively, so the whole subtree under the entity is copied.
 */
using Brilenex.Convert.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brilenex.Storage.Models
{
    public class MediaTask
    {
        public long Id { get; set; }

        public DateTime? Added { get; set; }

        public DateTime? Changed { get; set; }

        public ConversionFormat ConversionFormat { get; set; }

        public ConversionParameters ConversionParameters { get; set; }

        public TimeSpan Duration { get; set; }

        public string ErrorMessage { get; set; }

        public string FilePath { get; set; }

        public string PreviewUrl { get; set; }

        public MediaTaskState State { get; set; }

        public MediaTaskStatus Status { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public MediaTaskType Type { get; set; }

        public bool Initialized { get; set; }

        public string MediaId { get; set; }

        public string UploaderId { get; set; }

        public List<MediaTask> Children { get; set; }

        public MediaTask(
            MediaTaskEntity mediaTaskEntity
        )
        {
            Id = mediaTaskEntity.Id;
            Added = mediaTaskEntity.Added;
            Changed = mediaTaskEntity.Changed;
            // On failure TryParse sets conversionFormat to its default, so unknown or null text
            // gives the enum's zero value.
            Enum.TryParse(
                mediaTaskEntity.ConversionFormat,
                ignoreCase: true,
                out ConversionFormat conversionFormat
            );

            ConversionFormat = conversionFormat;   
            // Missing or malformed parameter JSON yields IsHd true through the string constructor.
            ConversionParameters = new ConversionParameters(mediaTaskEntity.ConversionParameters);
            // The column holds seconds, and null becomes zero. For example, 95.5 gives 1 minute
            // 35.5 seconds.
            Duration = TimeSpan.FromSeconds(mediaTaskEntity.Duration ?? 0);
            ErrorMessage = mediaTaskEntity.ErrorMessage;
            FilePath = mediaTaskEntity.FilePath;
            PreviewUrl = mediaTaskEntity.PreviewUrl;
            MediaId = mediaTaskEntity.MediaId;
            UploaderId = mediaTaskEntity.UploaderId;
            if (Enum.TryParse<MediaTaskState>(mediaTaskEntity.State, ignoreCase: true, out var state))
            {
                State = state;
            }
            if (Enum.TryParse<MediaTaskStatus>(mediaTaskEntity.Status, ignoreCase: true, out var status))
            {
                Status = status;
            }
            Title = mediaTaskEntity.Title;
            Url = mediaTaskEntity.Url;
            if (Enum.TryParse<MediaTaskType>(mediaTaskEntity.Type, ignoreCase: true, out var type))
            {
                Type = type;
            }
            // A null initialized column reads as false.
            Initialized = mediaTaskEntity.Initialized ?? false;
            // Recurses into each child. The entity starts Children as an empty list, so a leaf
            // task gets an empty list here.
            Children = mediaTaskEntity.Children.Select(s => new MediaTask(s)).ToList();
        }
    }
}
