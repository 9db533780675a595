// Stand-in for Sync Services for ADO.NET's server side. MariaDB stands in for SQL Server here:
// each adapter command runs through MySqlConnector on a connection opened with the connection
// string of the provider's Connection, with the same command text, command type and parameters,
// and its output values are copied back into the command's own parameters.
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace Microsoft.Synchronization.Data.Server
{
    public class SyncAdapter
    {
        public string TableName { get; set; }

        public IDbCommand InsertCommand { get; set; }

        public IDbCommand UpdateCommand { get; set; }

        public IDbCommand DeleteCommand { get; set; }

        public IDbCommand SelectConflictUpdatedRowsCommand { get; set; }

        public IDbCommand SelectConflictDeletedRowsCommand { get; set; }

        public IDbCommand SelectIncrementalInsertsCommand { get; set; }

        public IDbCommand SelectIncrementalUpdatesCommand { get; set; }

        public IDbCommand SelectIncrementalDeletesCommand { get; set; }
    }

    public class DbServerSyncProvider
    {
        private MySqlConnection connection;
        private MySqlTransaction transaction;

        public IDbConnection Connection { get; set; }

        public List<SyncAdapter> SyncAdapters { get; } = new List<SyncAdapter>();

        public IDbCommand SelectNewAnchorCommand { get; set; }

        internal void Open()
        {
            this.connection = new MySqlConnection(this.Connection.ConnectionString);
            this.connection.Open();
        }

        internal void BeginTransaction()
        {
            this.transaction = this.connection.BeginTransaction();
        }

        internal void Commit()
        {
            this.transaction.Commit();
            this.transaction.Dispose();
        }

        internal void Close()
        {
            this.connection?.Dispose();
        }

        internal DataTable Execute(IDbCommand command)
        {
            using (MySqlCommand serverCommand = new MySqlCommand(command.CommandText, this.connection, this.transaction))
            {
                serverCommand.CommandType = command.CommandType;
                foreach (IDataParameter parameter in command.Parameters)
                {
                    // Only name, value and direction are carried over. The declared SqlDbType is
                    // dropped and MySqlConnector infers the type from the value, whereas the
                    // library runs the adapter's SqlCommand with its declared types.
                    MySqlParameter serverParameter = new MySqlParameter(parameter.ParameterName, parameter.Value ?? System.DBNull.Value);
                    serverParameter.Direction = parameter.Direction;
                    serverCommand.Parameters.Add(serverParameter);
                }

                DataTable rows = new DataTable();
                using (MySqlDataReader reader = serverCommand.ExecuteReader())
                {
                    rows.Load(reader);
                }

                foreach (IDataParameter parameter in command.Parameters)
                {
                    if (parameter.Direction != ParameterDirection.Input)
                    {
                        parameter.Value = serverCommand.Parameters[parameter.ParameterName].Value;
                    }
                }

                return rows;
            }
        }
    }
}
