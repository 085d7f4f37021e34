/*
 * Declares the workflow's media-task store: loading tasks from the database, listing and finding
 * decorated tasks, adding single items or named collections, deleting, and moving a task into a
 * collection. Tasks are found either by a numeric id or by the triple of media id, conversion
 * format and HD flag. MediaTaskListChanged is the only change notification declared here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Brilenex.Convert.Models;
using Brilenex.MediaSources.Models;
using Brilenex.Storage.Models;

using Brilenex.Logic.Workflow.Models;
using Brilenex.JsonStorage.Models;

namespace Brilenex.Logic.Workflow
{
    public interface IMediaTaskProvider
    {
        /// <summary>
        /// The token defaults to CancellationToken.None, as it does for every cancellable member of
        /// this interface.
        /// </summary>
        Task LoadFromDbAsync(
            CancellationToken cancellationToken = default(CancellationToken)
        );

        Task<IReadOnlyCollection<MediaTaskDecoratorBase>> GetTasksAsync();

        /// <summary>
        /// Uses the same media id, format and HD triple as GetTaskByMediaId.
        /// </summary>
        Task<bool> IsTaskExistAsync(
            string mediaId,
            ConversionFormat conversionFormat,
            bool isHd
        );

        Task<bool> IsCollectionExistAsync(
            string collectionName
        );

        Task<MediaTaskDecoratorBase> GetTaskByMediaId(
            string mediaId,
            ConversionFormat conversionFormat,
            bool isHd
        );

        Task<MediaTaskDecoratorBase> GetTaskById(
            long id
        );

        /// <summary>
        /// Here isHd defaults to true, while the lookup methods require it explicitly.
        /// </summary>
        Task AddAsync(
            MediaSourceInfo mediaSourceInfo,
            ConversionFormat conversionFormat,
            bool isHd = true,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        Task AddAsync(
            JsonMediaSourceInfo jsonMediaSourceInfo,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        Task AddCollectionAsync(
            string collectionName,
            string collectionPath,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        /// <summary>
        /// removeFiles defaults to false in both delete overloads, and neither overload accepts a
        /// cancellation token.
        /// </summary>
        Task DeleteAsync(
            IReadOnlyCollection<MediaTaskDecoratorBase> mediaTasks,
            bool removeFiles = false
        );

        Task DeleteAsync(
            MediaTaskDecoratorBase mediaTask,
            bool removeFiles = false
        );

        Task MoveToCollectionAsync(
            MediaTaskDecoratorBase singleMediaTask,
            MediaTaskDecoratorBase collectionMediaTask,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        event EventHandler MediaTaskListChanged;
    }
}
