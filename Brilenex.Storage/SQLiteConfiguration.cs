/*
 * Registers System.Data.SQLite with Entity Framework 6 as its ADO.NET factory and as its provider
 * services.
 */
using System.Data.Entity;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace Brilenex.Storage
{
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The provider services are taken from the EF6 factory but registered under the plain
            // System.Data.SQLite invariant name.
            SetProviderServices("System.Data.SQLite", (System.Data.Entity.Core.Common.DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(System.Data.Entity.Core.Common.DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
        }
    }
}
