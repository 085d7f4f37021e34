/*
 * Stores media tasks as a tree of rows through an Entity Framework context and maps them to
 * MediaTask objects. Every public method takes the shared async lock, creates a fresh context from
 * the factory, runs one query or one SaveChanges, and then disposes both. As a result, operations
 * on one instance run one at a time and no entity stays tracked between calls. Adds build a whole
 * tree of entities in memory by recursing over source entries, then save it at once. Updates
 * attach a stub that carries only the id and the new values and flag just those columns, so
 * nothing is read first.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.JsonStorage.Models;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.Storage.Builders;
using Brilenex.Storage.Models;
using Brilenex.Threading;
using MediaSourceInfo = Brilenex.MediaSources.Models.MediaSourceInfo;

namespace Brilenex.Storage
{
    public class MediaTaskRepository : IMediaTaskRepository
    {
        #region Class Variables

        private readonly IMediaContextFactory _mediaContextFactory;
        private readonly IMediaTaskConditionBuilder _mediaTaskConditionBuilder;
        /// <summary>
        /// Taken by every public method around its context work, so two calls on the same
        /// repository never touch the database together. ClearErrorAsync does not take it itself
        /// and leaves that to UpdateErrorAsync.
        /// </summary>
        private readonly AsyncLock _lock;

        #endregion

        #region Constructors

        /// <summary>
        /// Touches the database at once, because construction opens a context, so the store must be
        /// reachable when the repository is built.
        /// </summary>
        public MediaTaskRepository(IMediaContextFactory mediaContextFactory,
            IMediaTaskConditionBuilder mediaTaskConditionBuilder)
        {
            _mediaContextFactory = mediaContextFactory;
            _mediaTaskConditionBuilder = mediaTaskConditionBuilder;
            _lock = new AsyncLock();

            // check if db not exist, then create; the context is disposed when the constructor ends
            using var dbContext = _mediaContextFactory.Create();
            ActionHelper.SafeCall(() =>
            {
                // CreateIfNotExists returns true only when it created the database. When it
                // returns false, the database was already there and CreateTables runs on it
                // instead.
                if (!dbContext.Database.CreateIfNotExists())
                {
                    dbContext.CreateTables();
                }
                // Passing true forces the context's initializer to run even if it has already run
                // for this context type in the process.
                dbContext.Database.Initialize(true);
            });
        }

        #endregion

        #region IMediaTaskRepository Members

        public async Task<IReadOnlyCollection<MediaTask>> GetAllAsync(
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Only root tasks are returned, and Include loads one level of Children for each.
                // AsNoTracking skips change tracking because the context is discarded right after.
                // Example: a playlist with two videos yields one MediaTask whose entity carries
                // both children.
                var entries = await (dbContext.MediaTaskEntities.AsNoTracking().Include(w => w.Children)
                        .Where(w => w.Parent == null)).ToListAsync(cancellationToken)
                    .ConfigureAwait(false);
                // Rows are mapped after ToListAsync, so the MediaTask constructor runs in memory
                // and not inside the query.
                return entries.Select(w => new MediaTask(w)).ToList();
            }
        }

        public async Task<MediaTask> GetById(long id, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Matches by key and loads the direct children. The id does not have to be a
                // root's, so a child task can also be fetched this way.
                var entity = await (dbContext.MediaTaskEntities.AsNoTracking().Include(w => w.Children)
                        .Where(w => w.Id == id)).FirstOrDefaultAsync(cancellationToken)
                    .ConfigureAwait(false);
                return new MediaTask(entity);
            }
        }

        public async Task<MediaTask> AddAsync(MediaSourceInfo mediaSourceInfo, ConversionFormat conversionFormat,
            ConversionParameters conversionParameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Builds the root and every nested entry in the same context without saving. The
                // single SaveChangesAsync below writes the whole tree together, and an unsupported
                // entry type throws before that call is reached.
                var entity = AddMediaTaskEntity(dbContext, mediaSourceInfo, conversionFormat, conversionParameters);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                // Entity Framework fills in generated keys during SaveChangesAsync, so the
                // returned MediaTask carries the stored id.
                return new MediaTask(entity);
            }
        }

        /// <summary>
        /// Recursive: each entry of the source becomes a child of the entity built for its owner. A
        /// video becomes a Single task; any other source type with no matching MediaTaskType name,
        /// compared case-insensitively, aborts the whole add before anything is saved.
        /// </summary>
        private MediaTaskEntity AddMediaTaskEntity(MediaContext dbContext, MediaSourceInfo mediaSourceInfo,
            ConversionFormat conversionFormat, ConversionParameters conversionParameters,
            MediaTaskEntity parent = null)
        {
            // convert source type
            if (!Enum.TryParse(mediaSourceInfo.Type == MediaSourceType.Video ? nameof(MediaTaskType.Single) : mediaSourceInfo.Type.ToString(), true, out MediaTaskType mediaTaskType))
                throw new MediaSourceException(mediaSourceInfo.Url, "This source is not supported yet");

            // add main entoty
            var entity = new MediaTaskEntity
            {
                Added = DateTime.Now,
                ConversionFormat = conversionFormat.ToString(),
                ConversionParameters = conversionParameters.ToJson(),
                Duration = mediaSourceInfo.Duration.TotalSeconds,
                Initialized = parent == null,
                Parent = parent,
                State = MediaTaskState.Ok.ToString(),
                Status = MediaTaskStatus.Wait.ToString(),
                Title = mediaSourceInfo.Title,
                Type = mediaTaskType.ToString(),
                Url = mediaSourceInfo.Url,
                PreviewUrl = mediaSourceInfo.PreviewUrl,
                MediaId = mediaSourceInfo.Id,
                UploaderId = mediaSourceInfo.Uploader
            };
            // Added to the set before recursing, so each child's Parent refers to an entity the
            // context already tracks. On save the parent row is written first, so the children can
            // point at its key.
            dbContext.MediaTaskEntities.Add(entity);

            // add children if exist
            mediaSourceInfo.Entries.ForEach(s => { AddMediaTaskEntity(dbContext, s, conversionFormat, conversionParameters, entity); });

            // Returns the entity built at this level. Only the root's is used by callers; nested
            // calls discard theirs, since each child is already linked through Parent.
            return entity;
        }

        /// <summary>
        /// Fills in a task once its source details are known: it writes the source fields, sets
        /// Initialized to true and stamps Changed. Columns not marked below, such as State, Status,
        /// Type or MediaId, keep their stored values even though the stub leaves them at defaults.
        /// </summary>
        public async Task<DateTime?> UpdateAsync(long id, MediaSourceInfo mediaSourceInfo,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // init base info
                var entity = new MediaTaskEntity
                {
                    Id = id,
                    Url = mediaSourceInfo.Url,
                    PreviewUrl = mediaSourceInfo.PreviewUrl,
                    Duration = mediaSourceInfo.Duration.TotalSeconds,
                    Title = mediaSourceInfo.Title,
                    Initialized = true,
                    Changed = DateTime.Now,
                    UploaderId = mediaSourceInfo.Uploader
                };
                // Attach makes the context treat the stub as an existing, unchanged row with this
                // id, and no select is issued.
                dbContext.MediaTaskEntities.Attach(entity);
                // Each marked property becomes a column in the UPDATE statement. A field set on
                // the stub but not marked here is not written.
                dbContext.MarkPropertyAsModified(entity, w => w.Url);
                dbContext.MarkPropertyAsModified(entity, w => w.PreviewUrl);
                dbContext.MarkPropertyAsModified(entity, w => w.Duration);
                dbContext.MarkPropertyAsModified(entity, w => w.Title);
                dbContext.MarkPropertyAsModified(entity, w => w.Initialized);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                dbContext.MarkPropertyAsModified(entity, w => w.UploaderId);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                // Returns the local DateTime.Now put into the stub, which is the same value
                // written to the Changed column.
                return entity.Changed;
            }
        }

        public async Task DeleteAsync(long id, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Attaching a stub that holds only the key lets Remove issue a delete by id
                // without loading the row first.
                var entity = dbContext.MediaTaskEntities.Attach(new MediaTaskEntity {Id = id});
                dbContext.MediaTaskEntities.Remove(entity);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses the same attach-and-mark pattern as UpdateAsync, narrowed to State plus Changed.
        /// The enum is stored as its name, so MediaTaskState.Ok is written as "Ok".
        /// </summary>
        public async Task<DateTime?> UpdateStateAsync(long id, MediaTaskState state,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                var entity = new MediaTaskEntity {Id = id, State = state.ToString(), Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.State);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        /// <summary>
        /// Writes Status by its enum name and stamps Changed, and every other column keeps its
        /// stored value.
        /// </summary>
        public async Task<DateTime?> UpdateStatusAsync(long id, MediaTaskStatus status,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                var entity = new MediaTaskEntity {Id = id, Status = status.ToString(), Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.Status);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        /// <summary>
        /// Writes FilePath exactly as given, null included, together with a new Changed stamp.
        /// </summary>
        public async Task<DateTime?> UpdateFilePathAsync(long id, string filePath,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                var entity = new MediaTaskEntity {Id = id, FilePath = filePath, Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.FilePath);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        public async Task<DateTime?> UpdateErrorAsync(long id, string errorMessage,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Empty or whitespace messages are stored as null, so "" and "  " both clear the
                // column just as null does.
                var entity = new MediaTaskEntity {Id = id, ErrorMessage = errorMessage.IsNullOrWhiteSpace() ? null : errorMessage, Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.ErrorMessage);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        public async Task<DateTime?> ClearErrorAsync(long id, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passing null stores a null ErrorMessage with a fresh Changed stamp. The lock is
            // acquired inside UpdateErrorAsync and not here.
            return await UpdateErrorAsync(id, null, cancellationToken).ConfigureAwait(false);
        }

        public async Task<DateTime?> UpdateUrlAsync(long id, string url,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Only Url and Changed are written, and PreviewUrl and the other source fields
                // stay as stored.
                var entity = new MediaTaskEntity {Id = id, Url = url, Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.Url);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        public async Task<DateTime?> UpdateParentAsync(long id, long parentId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Moves a task under another by setting the ParentId foreign key directly instead
                // of the Parent navigation, which the stub never loads.
                var entity = new MediaTaskEntity {Id = id, ParentId = parentId, Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.ParentId);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        public async Task<DateTime?> UpdateDurationAsync(long id, TimeSpan duration,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // Duration is kept as total seconds in a double; for example, 1 minute 30.5
                // seconds is stored as 90.5.
                var entity = new MediaTaskEntity {Id = id, Duration = duration.TotalSeconds, Changed = DateTime.Now};
                dbContext.MediaTaskEntities.Attach(entity);
                dbContext.MarkPropertyAsModified(entity, w => w.Duration);
                dbContext.MarkPropertyAsModified(entity, w => w.Changed);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return entity.Changed;
            }
        }

        /// <summary>
        /// Creates a standalone CustomCollection root with no source. It has no conversion settings
        /// or URLs, starts out Initialized and Done, and uses the given collection path as its
        /// FilePath.
        /// </summary>
        public async Task<MediaTask> AddAsync(string collectionName, string collectionPath,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                // add main entry
                var customCollectionEntity = new MediaTaskEntity
                {
                    Added = DateTime.Now,
                    ConversionFormat = null,
                    ConversionParameters = null,
                    Duration = 0,
                    Initialized = true,
                    Parent = null,
                    State = MediaTaskState.Ok.ToString(),
                    Status = MediaTaskStatus.Done.ToString(),
                    Title = collectionName,
                    Type = MediaTaskType.CustomCollection.ToString(),
                    Url = null,
                    PreviewUrl = null,
                    MediaId = null,
                    UploaderId = null,
                    FilePath = collectionPath,
                    ErrorMessage = null
                };
                dbContext.MediaTaskEntities.Add(customCollectionEntity);

                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return new MediaTask(customCollectionEntity);
            }
        }
        
        /// <summary>
        /// Imports a task tree from stored JSON source info. Unlike the MediaSourceInfo overload,
        /// the saved state, status, added time, file path and last error come from the JSON rather
        /// than from fixed defaults.
        /// </summary>
        public async Task<MediaTask> AddAsync(JsonMediaSourceInfo jsonMediaSourceInfo,
            ConversionFormat conversionFormat,
            ConversionParameters conversionParameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            using (var dbContext = _mediaContextFactory.Create())
            {
                var entity = AddMediaTaskEntity(dbContext, jsonMediaSourceInfo, conversionFormat, conversionParameters);
                await dbContext.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
                return new MediaTask(entity);
            }
        }

        /// <summary>
        /// Uses the same type mapping and recursion as the MediaSourceInfo overload, with
        /// Initialized true only at the root. An empty or whitespace title becomes "Video: "
        /// followed by the entry's Id; for example, Id abc gives "Video: abc".
        /// </summary>
        private MediaTaskEntity AddMediaTaskEntity(MediaContext dbContext, JsonMediaSourceInfo jsonMediaSourceInfo,
            ConversionFormat conversionFormat, ConversionParameters conversionParameters,
            MediaTaskEntity parent = null)
        {
            // convert source type
            if (!Enum.TryParse(jsonMediaSourceInfo.Type == MediaSourceType.Video ? nameof(MediaTaskType.Single) : jsonMediaSourceInfo.Type.ToString(), true, out MediaTaskType mediaTaskType))
                throw new MediaSourceException(jsonMediaSourceInfo.Url, "This source is not supported yet");
            
            // The condition builder derives State and Status from the JSON entry, in place of the
            // fixed Ok and Wait used when adding a live source.
            _mediaTaskConditionBuilder.ConvertDownloadStatus(jsonMediaSourceInfo, out MediaTaskState state, out MediaTaskStatus status);

            // add main entoty
            var entity = new MediaTaskEntity
            {
                Added = jsonMediaSourceInfo.Added,
                ConversionFormat = conversionFormat.ToString(),
                ConversionParameters = conversionParameters.ToJson(),
                Duration = jsonMediaSourceInfo.Duration.TotalSeconds,
                Initialized = parent == null,
                Parent = parent,
                State = state.ToString(),
                Status = status.ToString(),
                Title = jsonMediaSourceInfo.Title.IsNullOrWhiteSpace() ? "Video: " + jsonMediaSourceInfo.Id : jsonMediaSourceInfo.Title,
                Type = mediaTaskType.ToString(),
                Url = jsonMediaSourceInfo.Url,
                PreviewUrl = jsonMediaSourceInfo.PreviewUrl,
                MediaId = jsonMediaSourceInfo.Id,
                UploaderId = jsonMediaSourceInfo.Uploader,
                FilePath = jsonMediaSourceInfo.ReadyPath,
                ErrorMessage = jsonMediaSourceInfo.LastError
            };
            // Added before recursing, as in the other overload, so that children link to a parent
            // the context already tracks.
            dbContext.MediaTaskEntities.Add(entity);

            // add children if exist
            jsonMediaSourceInfo.Entries.ForEach(s => { AddMediaTaskEntity(dbContext, s, conversionFormat, conversionParameters, entity); });

            return entity;
        }

        #endregion
    }
}
