// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
// A command on a SqlCeConnection, handed on to SQLite's command on that connection's SQLite connection.
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        readonly SQLiteCommand command;
        SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this(new SQLiteCommand(commandText))
        {
            Connection = connection;
        }

        // The commands Entity Framework builds are SQLite's.
        internal SqlCeCommand(SQLiteCommand command)
        {
            this.command = command;
            Parameters = new SqlCeParameterCollection(command.Parameters);
        }

        public new SqlCeParameterCollection Parameters { get; }
        public new SqlCeDataReader ExecuteReader() => new SqlCeDataReader(command.ExecuteReader());

        public override string CommandText { get => command.CommandText; set => command.CommandText = value; }
        public override int CommandTimeout { get => command.CommandTimeout; set => command.CommandTimeout = value; }
        public override CommandType CommandType { get => command.CommandType; set => command.CommandType = value; }
        public override bool DesignTimeVisible { get => command.DesignTimeVisible; set => command.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => command.UpdatedRowSource; set => command.UpdatedRowSource = value; }
        protected override DbParameterCollection DbParameterCollection => command.Parameters;
        protected override DbTransaction DbTransaction { get => command.Transaction; set => command.Transaction = (SQLiteTransaction)value; }

        protected override DbConnection DbConnection
        {
            get => connection;
            set { connection = (SqlCeConnection)value; command.Connection = connection?.Connection; }
        }

        public override int ExecuteNonQuery() => command.ExecuteNonQuery();
        public override object ExecuteScalar() => command.ExecuteScalar();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => command.ExecuteReader(behavior);
        protected override DbParameter CreateDbParameter() => command.CreateParameter();
        public override void Prepare() => command.Prepare();
        public override void Cancel() => command.Cancel();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                command.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Unlike SQL Server Compact's SqlCeParameterCollection, a DbParameterCollection whose
    /// AddWithValue returns a SqlCeParameter, this one offers only AddWithValue, and that returns
    /// SQLite's parameter.
    /// </summary>
    public sealed class SqlCeParameterCollection
    {
        readonly SQLiteParameterCollection parameters;

        internal SqlCeParameterCollection(SQLiteParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public DbParameter AddWithValue(string parameterName, object value) => parameters.AddWithValue(parameterName, value);
    }

    /// <summary>The rows of a query, read from SQLite's reader.</summary>
    public sealed class SqlCeDataReader
    {
        readonly SQLiteDataReader reader;

        internal SqlCeDataReader(SQLiteDataReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Unlike SQL Server Compact's SqlCeDataReader, a DbDataReader that can be closed and
        /// disposed, this one offers only Read and the by-name indexer.
        /// </summary>
        public bool Read() => reader.Read();
        public object this[string name] => reader[name];
    }
}
