// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeException : DbException
    {
        SqlCeException(string message) : base(message) { }

        internal static SqlCeException NotInstalled() => new SqlCeException("SQL Server Compact is not installed on this machine.");
    }
}
