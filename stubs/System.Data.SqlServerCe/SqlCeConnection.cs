// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
// A connection to the database file named by "Data Source", handed on to SQLite (System.Data.SQLite).
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        string connectionString;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal SQLiteConnection Connection { get; } = new SQLiteConnection();

        // Guids are kept as text, the form in which the SQL of SQLite's Entity Framework provider compares them.
        public override string ConnectionString
        {
            get => connectionString;
            set { connectionString = value; Connection.ConnectionString = value + ";BinaryGUID=False"; }
        }

        public override string Database => Connection.Database;
        public override string DataSource => new DbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty }.TryGetValue("Data Source", out var source) ? (string)source : string.Empty;
        public override string ServerVersion => Connection.ServerVersion;
        public override ConnectionState State => Connection.State;

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;
        public override void Open() => Connection.Open();
        public override void Close() => Connection.Close();
        public override void ChangeDatabase(string databaseName) => Connection.ChangeDatabase(databaseName);
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Connection.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new SqlCeCommand(null, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Connection.Dispose();
            base.Dispose(disposing);
        }
    }
}
