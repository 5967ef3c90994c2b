// Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe), written from the project's calls.
// The SQL CE engine is not on this machine: opening a connection fails as it does where the
// runtime is not installed, so no command ever runs.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message) { }
    }

    public class SqlCeConnection : DbConnection
    {
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; }
        public override string Database { get { return string.Empty; } }
        public override string DataSource { get { return string.Empty; } }
        public override string ServerVersion { get { return string.Empty; } }
        public override ConnectionState State { get { return ConnectionState.Closed; } }
        public override void ChangeDatabase(string databaseName) { }
        public override void Close() { }

        public override void Open()
        {
            throw new SqlCeException("SQL Server Compact 4.0 is not installed on this machine.");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new InvalidOperationException("The connection is not open."); }
        protected override DbCommand CreateDbCommand() { throw new InvalidOperationException("The connection is not open."); }
    }

    public class SqlCeParameterCollection
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void AddWithValue(string parameterName, object value) { values[parameterName] = value; }
    }

    public class SqlCeDataReader
    {
        public bool Read() { return false; }
        public object this[string name] { get { throw new InvalidOperationException("No data exists for the row/column."); } }
    }

    public class SqlCeCommand
    {
        private readonly SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            this.connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public string CommandText { get; set; }
        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery() { throw NotOpen(); }
        public object ExecuteScalar() { throw NotOpen(); }
        public SqlCeDataReader ExecuteReader() { throw NotOpen(); }

        private InvalidOperationException NotOpen()
        {
            return new InvalidOperationException("ExecuteReader requires an open and available Connection. The connection's current state is " + connection.State + ".");
        }
    }
}
