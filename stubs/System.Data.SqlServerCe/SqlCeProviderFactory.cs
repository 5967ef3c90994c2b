// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
// The ADO.NET factory and Entity Framework provider of "System.Data.SqlServerCe.4.0", handed on to SQLite's
// Entity Framework provider (System.Data.SQLite.Linq): its provider manifest (token "ISO8601", the store types
// the store model names) and its SQL. The database is its file, holding one table per entity set of the store model.
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection(null);
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();
        public object GetService(Type serviceType) => serviceType == typeof(DbProviderServices) ? SqlCeProviderServices.Instance : null;
    }

    sealed class SqlCeProviderServices : DbProviderServices
    {
        internal static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        // SQLite's provider services are internal to System.Data.SQLite.Linq.
        static readonly DbProviderServices SQLite = (DbProviderServices)typeof(System.Data.SQLite.Linq.SQLiteProviderFactory).Assembly
            .GetType("System.Data.SQLite.Linq.SQLiteProviderServices").GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        protected override string GetDbProviderManifestToken(DbConnection connection) => "ISO8601";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => SQLite.GetProviderManifest(manifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            new SqlCeCommandDefinition(SQLite.CreateCommandDefinition(providerManifest, commandTree));

        // A SQL Server Compact database is its file.
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) => File.Exists(connection.DataSource);

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) => File.Delete(connection.DataSource);

        // Opening the connection makes the file; each entity set is a table of its properties with their store types.
        // SQLite numbers only an integer primary key by itself: an identity column is 0 as its row is inserted and
        // takes the next number of its own AUTOINCREMENT table once the row is stored, so no number is given twice.
        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            connection.Open();
            try
            {
                foreach (var set in storeItemCollection.GetItems<EntityContainer>().SelectMany(c => c.BaseEntitySets).OfType<EntitySet>())
                {
                    var identities = set.ElementType.Properties.Where(p => p.TypeUsage.Facets.TryGetValue("StoreGeneratedPattern", false, out var pattern) && (StoreGeneratedPattern)pattern.Value == StoreGeneratedPattern.Identity).ToList();
                    var columns = set.ElementType.Properties.Select(p => "[" + p.Name + "] " + p.TypeUsage.EdmType.Name + (p.Nullable ? "" : " NOT NULL") + (identities.Contains(p) ? " DEFAULT 0" : ""));
                    var key = "PRIMARY KEY (" + string.Join(", ", set.ElementType.KeyMembers.Select(k => "[" + k.Name + "]")) + ")";
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "CREATE TABLE [" + set.Name + "] (" + string.Join(", ", columns.Concat(new[] { key })) + ")" + string.Concat(identities.Select(p =>
                            "; CREATE TABLE [" + set.Name + p.Name + "] (n INTEGER PRIMARY KEY AUTOINCREMENT); CREATE TRIGGER [" + set.Name + p.Name + "Next] AFTER INSERT ON [" + set.Name +
                            "] BEGIN INSERT INTO [" + set.Name + p.Name + "] (n) VALUES (NULL); UPDATE [" + set.Name + "] SET [" + p.Name + "] = last_insert_rowid() WHERE rowid = NEW.rowid; END"));
                        command.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                connection.Close();
            }
        }
    }

    /// <summary>SQLite's command for a command tree, run on the SqlCeConnection Entity Framework gives it.</summary>
    sealed class SqlCeCommandDefinition : DbCommandDefinition
    {
        readonly DbCommandDefinition definition;

        public SqlCeCommandDefinition(DbCommandDefinition definition)
        {
            this.definition = definition;
        }

        public override DbCommand CreateCommand() => new SqlCeCommand((SQLiteCommand)definition.CreateCommand());
    }
}
