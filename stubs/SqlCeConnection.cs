// Stand-in for SQL Server Compact's connection: the local cache file is a SQLite database,
// opened through Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : SqliteConnection
    {
        public SqlCeConnection(string connectionString)
            : base(connectionString)
        {
        }
    }
}
