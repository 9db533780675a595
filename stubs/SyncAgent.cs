// Stand-in for Sync Services for ADO.NET's SyncAgent: synchronizes each sync group, in the order
// its tables were added, in one transaction on each side. For each table it uploads the cache's
// changes through the adapter's Apply commands, then downloads the server's changes through the
// SelectIncremental commands.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;
using Microsoft.Synchronization.Data.SqlServerCe;

namespace Microsoft.Synchronization
{
    /// <summary>
    /// Every table in this stub is both uploaded and downloaded, since SyncTable here has no
    /// SyncDirection; in Sync Services for ADO.NET the agent follows each table's SyncDirection,
    /// which defaults to DownloadOnly, so a table there uploads nothing unless it is set to
    /// Bidirectional or UploadOnly.
    /// </summary>
    public class SyncConfiguration
    {
        public List<SyncTable> SyncTables { get; } = new List<SyncTable>();
    }

    public class SyncAgent
    {
        public SqlCeClientSyncProvider LocalProvider { get; set; }

        public DbServerSyncProvider RemoteProvider { get; set; }

        public SyncConfiguration Configuration { get; } = new SyncConfiguration();

        public SyncStatistics Synchronize()
        {
            SyncStatistics statistics = new SyncStatistics();
            try
            {
                this.RemoteProvider.Open();
                this.LocalProvider.Open();
                byte[] clientId = this.LocalProvider.GetClientId().ToByteArray();
                // A table without a sync group is synchronized on its own.
                foreach (IGrouping<object, SyncTable> group in this.Configuration.SyncTables.GroupBy(t => t.SyncGroup == null ? (object)t : t.SyncGroup.GroupName))
                {
                    this.RemoteProvider.BeginTransaction();
                    this.LocalProvider.BeginTransaction();
                    this.RemoteProvider.Execute(this.RemoteProvider.SelectNewAnchorCommand);
                    long newAnchor = Convert.ToInt64(((IDataParameter)this.RemoteProvider.SelectNewAnchorCommand.Parameters["@sync_new_received_anchor"]).Value);
                    foreach (SyncTable table in group)
                    {
                        SyncAdapter adapter = this.RemoteProvider.SyncAdapters.Single(a => a.TableName == table.TableName);
                        this.SynchronizeTable(table.TableName, adapter, newAnchor, clientId, statistics);
                    }

                    this.RemoteProvider.Commit();
                    this.LocalProvider.Commit();
                }
            }
            finally
            {
                this.LocalProvider.Close();
                this.RemoteProvider.Close();
            }

            return statistics;
        }

        private void SynchronizeTable(string tableName, SyncAdapter adapter, long newAnchor, byte[] clientId, SyncStatistics statistics)
        {
            long? lastAnchor = this.LocalProvider.GetAnchor(tableName);
            string[] keys = adapter.DeleteCommand.Parameters.Cast<IDataParameter>()
                .Select(p => p.ParameterName.TrimStart('@'))
                .Where(name => !name.StartsWith("sync_"))
                .ToArray();

            foreach (KeyValuePair<string, Dictionary<string, object>> change in this.LocalProvider.GetChanges(tableName, keys))
            {
                IDbCommand command = change.Key == "I" ? adapter.InsertCommand : change.Key == "U" ? adapter.UpdateCommand : adapter.DeleteCommand;
                this.Run(command, change.Value, lastAnchor, newAnchor, clientId);
                if (Convert.ToInt32(((IDataParameter)command.Parameters["@sync_row_count"]).Value) > 0)
                {
                    statistics.UploadChangesApplied++;
                    continue;
                }

                // A conflict: the cache takes the server's version of the row.
                statistics.UploadChangesFailed++;
                DataTable serverRows = this.Run(adapter.SelectConflictUpdatedRowsCommand, change.Value, lastAnchor, newAnchor, clientId);
                if (serverRows.Rows.Count > 0)
                {
                    this.LocalProvider.WriteRow(tableName, Values(serverRows.Rows[0]));
                }
                else if (this.Run(adapter.SelectConflictDeletedRowsCommand, change.Value, lastAnchor, newAnchor, clientId).Rows.Count > 0)
                {
                    this.LocalProvider.DeleteRow(tableName, keys, change.Value);
                }
            }

            Dictionary<string, object> none = new Dictionary<string, object>();
            DataTable inserts = this.Run(adapter.SelectIncrementalInsertsCommand, none, lastAnchor, newAnchor, clientId);
            DataTable updates = this.Run(adapter.SelectIncrementalUpdatesCommand, none, lastAnchor, newAnchor, clientId);
            DataTable deletes = this.Run(adapter.SelectIncrementalDeletesCommand, none, lastAnchor, newAnchor, clientId);
            if (!this.LocalProvider.TableExists(tableName))
            {
                this.LocalProvider.CreateTable(tableName, inserts.Columns, keys);
            }

            foreach (DataRow row in inserts.Rows.Cast<DataRow>().Concat(updates.Rows.Cast<DataRow>()))
            {
                this.LocalProvider.WriteRow(tableName, Values(row));
                statistics.DownloadChangesApplied++;
            }

            foreach (DataRow row in deletes.Rows)
            {
                this.LocalProvider.DeleteRow(tableName, keys, Values(row));
                statistics.DownloadChangesApplied++;
            }

            this.LocalProvider.EndTable(tableName, newAnchor);
        }

        /// <summary>
        /// Binds the command's parameters by name, from the row's columns and the sync session,
        /// and runs it on the server.
        /// </summary>
        private DataTable Run(IDbCommand command, IDictionary<string, object> row, long? lastAnchor, long newAnchor, byte[] clientId)
        {
            foreach (IDataParameter parameter in command.Parameters)
            {
                string name = parameter.ParameterName.TrimStart('@');
                object value = name == "sync_last_received_anchor" ? lastAnchor
                    : name == "sync_new_received_anchor" ? newAnchor
                    : name == "sync_initialized" ? lastAnchor.HasValue
                    : name == "sync_client_id_binary" ? clientId
                    : name == "sync_force_write" ? false
                    : row.TryGetValue(name, out object column) ? column
                    : null;
                if (parameter.DbType == DbType.Guid && value is byte[] bytes)
                {
                    value = new Guid(bytes);
                }
                else if (parameter.DbType == DbType.Guid && value is string text)
                {
                    value = Guid.Parse(text);
                }

                parameter.Value = value ?? DBNull.Value;
            }

            return this.RemoteProvider.Execute(command);
        }

        private static Dictionary<string, object> Values(DataRow row)
        {
            return row.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => row[c], StringComparer.OrdinalIgnoreCase);
        }
    }
}
