/*
 * Creates a new MediaContext on each Create call, using a writable SQLite connection string built
 * from the path that the repository path builder returns.
 */
using Brilenex.Storage;
using System.Data.SQLite;

namespace Brilenex.Storage
{
	public class MediaContextFactory: IMediaContextFactory
	{
		private readonly IRepositoryPathBuilder _repositoryPathBuilder;

		public MediaContextFactory( IRepositoryPathBuilder repositoryPathBuilder )
		{
			_repositoryPathBuilder = repositoryPathBuilder;
		}

		public MediaContext Create ()
		{
			return new MediaContext (GetConnectionString ());
		}

		private string GetConnectionString ()
		{
			var repositoryPath = _repositoryPathBuilder.GetPath ();
			// ForeignKeys turns on SQLite foreign key enforcement for this connection, which the
			// cascade delete on parent_id depends on.
			var connectionStringBuilder = new SQLiteConnectionStringBuilder {
				DataSource = repositoryPath,
				ReadOnly = false,
				PageSize = 65536,
				CacheSize = 16777216,
				ForeignKeys = true
			};

			return connectionStringBuilder.ToString ();
		}
	}
}
