/*
 * Declares the asynchronous persistence contract for media tasks: loading all of them or one by
 * id, adding, deleting and changing single fields. A task can be added from a live
 * MediaSourceInfo, from a stored JsonMediaSourceInfo, or from only a collection name and path.
 * Each update method takes the task id and one new value and returns a nullable DateTime. Every
 * method accepts an optional cancellation token.
 */
using Brilenex.Convert.Models;
using Brilenex.JsonStorage.Models;
using Brilenex.MediaSources.Models;
using Brilenex.Storage.Builders;
using Brilenex.Storage.Models;
using Brilenex.Framework;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Storage
{
    public interface IMediaTaskRepository
    {
        Task<IReadOnlyCollection<MediaTask>> GetAllAsync(
            CancellationToken cancellationToken = default
        );

        Task<MediaTask> GetById(
            long id,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Both source-based overloads also take the conversion format and parameters to store with
        /// the task.
        /// </summary>
        Task<MediaTask> AddAsync(
            MediaSourceInfo mediaSourceInfo,
            ConversionFormat conversionFormat,
            ConversionParameters conversionParameters,
            CancellationToken cancellationToken = default
        );

        Task<MediaTask> AddAsync(
            JsonMediaSourceInfo jsonMediaSourceInfo,
            ConversionFormat conversionFormat,
            ConversionParameters conversionParameters,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// This overload takes no conversion format or parameters, only a collection name and path.
        /// </summary>
        Task<MediaTask> AddAsync(
            string collectionName,
            string collectionPath,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Unlike the other update methods, this one takes a whole MediaSourceInfo rather than a
        /// single field.
        /// </summary>
        Task<DateTime?> UpdateAsync(
            long id,
            MediaSourceInfo mediaSourceInfo,
            CancellationToken cancellationToken = default
        );

        Task DeleteAsync(
            long id,
            CancellationToken cancellationToken = default
        );

        Task<DateTime?> UpdateStateAsync(
            long id,
            MediaTaskState state,
            CancellationToken cancellationToken = default
        );

        Task<DateTime?> UpdateStatusAsync(
            long id,
            MediaTaskStatus status,
            CancellationToken cancellationToken = default
        );

        Task<DateTime?> UpdateFilePathAsync(
            long id,
            string filePath,
            CancellationToken cancellationToken = default
        );

        Task<DateTime?> UpdateErrorAsync(
            long id,
            string errorMessage,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Takes no value, unlike UpdateErrorAsync, which stores a message.
        /// </summary>
        Task<DateTime?> ClearErrorAsync(
            long id,
            CancellationToken cancellationToken = default
        );

        Task<DateTime?> UpdateUrlAsync(
            long id,
            string url,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// Links the task under another task, which the entity stores in its parent_id column.
        /// </summary>
        Task<DateTime?> UpdateParentAsync(
            long id,
            long parentId,
            CancellationToken cancellationToken = default
        );

        /// <summary>
        /// The entity stores this TimeSpan in its duration column as seconds.
        /// </summary>
        Task<DateTime?> UpdateDurationAsync(
            long id,
            TimeSpan duration,
            CancellationToken cancellationToken = default
        );
    }
}
