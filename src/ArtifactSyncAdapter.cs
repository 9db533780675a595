/*
 * Configures the server-side Sync Services adapter for the Artifact table, binding each
 * synchronization operation to a dbo.sync_sp_Artifact stored procedure. Apply commands write
 * client inserts, updates and deletes and report a row count. Conflict commands read back the
 * server row for a key, and incremental commands select server changes between two anchors. The
 * constructor assigns the table name and builds the commands, which the provider runs later,
 * filling sync_ parameters from session state and the rest from the row column of the same name.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;

namespace SyncGenDemo
{
    public class ArtifactSyncAdapter : SyncAdapter
    {
        public ArtifactSyncAdapter()
        {
            this.InitializeAdapterProperties();

            this.InitializeCommands();
        }

        private void InitializeAdapterProperties()
        {
            // Pairs this adapter with the client table named Artifact, so the string must match
            // that SyncTable's TableName exactly.
            this.TableName = "Artifact";
        }

        private void InitializeCommands()
        {
            this.InsertCommand = new System.Data.SqlClient.SqlCommand();
            this.InsertCommand.CommandText = "dbo.sync_sp_Artifact_ApplyInsert";
            this.InsertCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // @ArtifactId is the row key. ArtifactName and ArtifactDescr are NVarChar without a
            // Size, so SqlClient takes the length from each value.
            this.InsertCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.InsertCommand.Parameters.Add(new SqlParameter("@ArtifactName", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@ArtifactDescr", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // Through this Output parameter the framework reads back how many rows the procedure
            // touched. A count of 0 sends the row into conflict detection instead of counting it
            // as applied.
            SqlParameter insertRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            insertRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.InsertCommand.Parameters.Add(insertRowCountParameter);

            this.DeleteCommand = new System.Data.SqlClient.SqlCommand();
            this.DeleteCommand.CommandText = "dbo.sync_sp_Artifact_ApplyDelete";
            this.DeleteCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // Only the key is sent for a delete; the framework supplies the client id, force-write
            // flag and last received anchor.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // Set when a conflict is resolved by retrying with force write, telling the procedure
            // that the framework wants the change applied despite the conflict.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SqlParameter deleteRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            deleteRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.DeleteCommand.Parameters.Add(deleteRowCountParameter);

            this.UpdateCommand = new System.Data.SqlClient.SqlCommand();
            this.UpdateCommand.CommandText = "dbo.sync_sp_Artifact_ApplyUpdate";
            this.UpdateCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.UpdateCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@ArtifactName", SqlDbType.NVarChar));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@ArtifactDescr", SqlDbType.NVarChar));
            // The parameter order here differs from the insert command. SqlClient passes
            // stored-procedure parameters by name, so only the names matter.
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SqlParameter updateRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            updateRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.UpdateCommand.Parameters.Add(updateRowCountParameter);

            // Runs after an apply returns 0 rows and fetches the server's row for @ArtifactId so
            // the framework can tell what the change collided with. It also receives the last
            // received anchor.
            this.SelectConflictDeletedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictDeletedRowsCommand.CommandText = "dbo.sync_sp_Artifact_GetDeleteConflict";
            this.SelectConflictDeletedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));

            // Reads the server's existing row for the key alongside the deleted-rows select when
            // an apply fails, but is given only the key.
            this.SelectConflictUpdatedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictUpdatedRowsCommand.CommandText = "dbo.sync_sp_Artifact_GetUpdateConflict";
            this.SelectConflictUpdatedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictUpdatedRowsCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));

            // @sync_initialized lets the procedure tell a client's first download of this table
            // from later ones. The anchor pair marks the window of changes since that client's
            // last download.
            this.SelectIncrementalInsertsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalInsertsCommand.CommandText = "dbo.sync_sp_Artifact_SelectIncrementalInserts";
            this.SelectIncrementalInsertsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            this.SelectIncrementalDeletesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalDeletesCommand.CommandText = "dbo.sync_sp_Artifact_SelectIncrementalDeletes";
            this.SelectIncrementalDeletesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            // Updates use the same parameter set as inserts and deletes, so all three procedures
            // must accept these four names.
            this.SelectIncrementalUpdatesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalUpdatesCommand.CommandText = "dbo.sync_sp_Artifact_SelectIncrementalUpdates";
            this.SelectIncrementalUpdatesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

        }
    }
}
