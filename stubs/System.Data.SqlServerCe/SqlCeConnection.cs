// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
// The engine is not on this machine: a connection never opens.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database => string.Empty;
        public override string DataSource => new DbConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty }.TryGetValue("Data Source", out var source) ? (string)source : string.Empty;
        public override string ServerVersion => throw new InvalidOperationException("The connection is closed.");
        public override ConnectionState State => ConnectionState.Closed;

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;
        public override void Open() => throw SqlCeException.NotInstalled();
        public override void Close() { }
        public override void ChangeDatabase(string databaseName) => throw SqlCeException.NotInstalled();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw SqlCeException.NotInstalled();
        protected override DbCommand CreateDbCommand() => throw SqlCeException.NotInstalled();
    }
}
