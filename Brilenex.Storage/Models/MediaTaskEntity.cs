/*
 * Maps one row of the MediaTaskEntity table. Enums and parameters are stored as text, and tasks
 * form a tree through the self-referencing parent_id column. MediaTask turns the nullable columns
 * into defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brilenex.Storage.Models
{
    [Table("MediaTaskEntity")]
    public class MediaTaskEntity
    {
        [Key]
        [Column("id")]
        public long Id { get; set; }

        [Column("added")]
        public DateTime? Added { get; set; }

        [Column("changed")]
        public DateTime? Changed { get; set; }

        [Column("conversion_format")]
        public string ConversionFormat { get; set; }

        /// <summary>
        /// JSON text that the ConversionParameters string constructor reads.
        /// </summary>
        [Column("conversion_parameters")]
        public string ConversionParameters { get; set; }

        /// <summary>
        /// Seconds, which MediaTask turns into a TimeSpan.
        /// </summary>
        [Column("duration")]
        public double? Duration { get; set; }

        [Column("error_message")]
        public string ErrorMessage { get; set; }

        [Column("file_path")]
        public string FilePath { get; set; }

        [Column("preview_url")]
        public string PreviewUrl { get; set; }

        /// <summary>
        /// Holds a MediaTaskState name as text, which MediaTask parses ignoring case.
        /// </summary>
        [Column("state")]
        public string State { get; set; }

        [Column("status")]
        public string Status { get; set; }

        [Column("title")]
        public string Title { get; set; }

        [Column("url")]
        public string Url { get; set; }

        [Column("type")]
        public string Type { get; set; }

        [Column("initialized")]
        public bool? Initialized { get; set; }

        [Column("media_id")]
        public string MediaId { get; set; }

        [Column("uploader_id")]
        public string UploaderId { get; set; }

        /// <summary>
        /// Null when the task has no parent.
        /// </summary>
        [Column("parent_id")]
        public long? ParentId { get; set; }

        public MediaTaskEntity Parent { get; set; }

        /// <summary>
        /// Starts empty, so MediaTask can walk Children without a null check. Being virtual lets
        /// Entity Framework load it lazily.
        /// </summary>
        public virtual ICollection<MediaTaskEntity> Children { get; set; } = new List<MediaTaskEntity>();
    }
}
