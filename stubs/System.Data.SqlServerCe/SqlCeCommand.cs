// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
// A command runs only on an open connection, and a SqlCeConnection never opens here.
using System.Collections.ObjectModel;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand
    {
        readonly SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.connection = connection;
        }

        public SqlCeParameterCollection Parameters { get; } = new SqlCeParameterCollection();

        public int ExecuteNonQuery() => throw NotOpen(nameof(ExecuteNonQuery));
        public object ExecuteScalar() => throw NotOpen(nameof(ExecuteScalar));
        public SqlCeDataReader ExecuteReader() => throw NotOpen(nameof(ExecuteReader));

        Exception NotOpen(string method) => new InvalidOperationException(
            $"{method} requires an open and available Connection. The connection's current state is {connection?.State ?? ConnectionState.Closed}.");
    }

    public sealed class SqlCeParameter
    {
    }

    public sealed class SqlCeParameterCollection : Collection<SqlCeParameter>
    {
        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlCeParameter();
            Add(parameter);
            return parameter;
        }
    }

    /// <summary>Rows of a query; none is ever read, since no command runs without the engine.</summary>
    public sealed class SqlCeDataReader
    {
        SqlCeDataReader() { }

        public bool Read() => throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
        public object this[string name] => throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
    }
}
