using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace Brilenex.Storage
{
    /// <summary>
    /// Gives Entity Framework the SQLite factory for a SQLite connection, which reports no
    /// provider factory of its own; other connections are resolved as usual.
    /// </summary>
    public class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
    {
        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            if (connection is SQLiteConnection)
            {
                return SQLiteFactory.Instance;
            }

            return DbProviderFactories.GetFactory(connection);
        }
    }
}
