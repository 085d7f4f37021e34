/*
 * Stores media tasks in a SQLite file through Entity Framework. The context owns the
 * SQLiteConnection it is given, so disposing the context closes that connection. When Entity
 * Framework first builds the model, OnModelCreating creates the MediaTaskEntity table if it is
 * missing and then maps the parent/child link, so the schema exists before the first query. Two
 * helpers let callers flag a whole entity or a single property as changed before saving.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq.Expressions;
using Brilenex.Storage.Models;

namespace Brilenex.Storage
{
	public class MediaContext : DbContext
	{
		public DbSet<MediaTaskEntity> MediaTaskEntities { get; set; }
		
		public MediaContext (string connectionString)
			: base (new SQLiteConnection (connectionString), true)
		{
			// The configuration is set on every construction; once one is in use, Entity Framework
			// accepts the same configuration type again, so later contexts are made as the first.
			DbConfiguration.SetConfiguration (new SQLiteConfiguration ());

			Configuration.LazyLoadingEnabled = true;
			Configuration.ProxyCreationEnabled = false;
			Configuration.ValidateOnSaveEnabled = true;
		}

		private void LogQuery (string query)
		{
			Console.WriteLine (query);
		}
		
		public void MarkAsModified<TEntity> (TEntity entity) where TEntity : class
		{
			// Flags every property as changed, so SaveChanges updates all columns, even for an
			// entity that was attached without being loaded.
			Entry (entity).State = EntityState.Modified;
		}

		public void MarkPropertyAsModified<TEntity, TProperty> (TEntity entity, Expression<Func<TEntity, TProperty>> propertySelector) where TEntity : class
		{
			var dbEntityEntry = Entry (entity);
			
			// Entries in the Added state are inserted with all their values, so a single property
			// is only flagged on entries that are tracked as existing rows.
			if (dbEntityEntry.State != EntityState.Added) {
				dbEntityEntry.Property (propertySelector).IsModified = true;
			}
		}

		protected override void OnModelCreating (DbModelBuilder modelBuilder)
		{
			// The table is created through a separate connection that uses the same connection
			// string, before the mapping below is applied.
			CreateTables ();
			
			// Cascade delete here matches the on delete cascade in the table definition, so
			// removing a parent task also removes its children.
			modelBuilder.Entity<MediaTaskEntity> ()
			            .HasOptional (o => o.Parent)
			            .WithMany (o => o.Children)
			            .HasForeignKey (p => p.ParentId)
			            .WillCascadeOnDelete (true);
		}

		public void CreateTables ()
		{
			using (SQLiteConnection connection = new SQLiteConnection (Database.Connection.ConnectionString)) {
				connection.Open ();
				
				using (SQLiteCommand command = connection.CreateCommand ()) {
					command.CommandText = @"
create table if not exists MediaTaskEntity ( 
id integer primary key not null,
media_id text,
uploader_id text,
added datetime default current_timestamp, 
changed datetime, 
conversion_format text,
conversion_parameters text, 
duration double, 
error_message text,
file_path text,
preview_url text, 
state text,
status text, 
title text,
url text,
""type"" text, 
initialized bool, 
parent_id integer, 

foreign key (parent_id) references MediaTaskEntity(id) on delete cascade );
        ";
					command.ExecuteNonQuery ();
				}
			}
		}
	}
}
