/*
 * Sets up the server-side Sync Services adapter for the ArtifactDocument table. It gives the
 * provider stored-procedure commands to apply client inserts, updates and deletes, to read the
 * server row back when an apply conflicts, and to select server changes for download. The
 * constructor only builds these commands, and nothing runs until the provider executes them. The
 * framework fills parameters prefixed sync_ from session state on each run. The rest take the
 * row's column values of the same name, so each name must match both that source and a parameter
 * of the procedure.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;

namespace SyncGenDemo
{
    public class ArtifactDocumentSyncAdapter : SyncAdapter
    {
        /// <summary>
        /// Leaves the adapter complete on construction, so callers can add it to the server
        /// provider without further setup.
        /// </summary>
        public ArtifactDocumentSyncAdapter()
        {
            this.InitializeAdapterProperties();

            this.InitializeCommands();
        }

        private void InitializeAdapterProperties()
        {
            // Must equal the name used by ArtifactDocumentSyncTable, because the framework pairs a
            // client table with its server adapter by this string. Renaming one side alone breaks
            // the pairing.
            this.TableName = "ArtifactDocument";
        }

        private void InitializeCommands()
        {
            // CommandType.StoredProcedure makes CommandText a procedure name, and SqlClient binds
            // those parameters by name. Adding, renaming or removing a parameter here must
            // therefore be matched in the procedure's signature.
            this.InsertCommand = new System.Data.SqlClient.SqlCommand();
            this.InsertCommand.CommandText = "dbo.sync_sp_ArtifactDocument_ApplyInsert";
            this.InsertCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // Column parameters are filled from the uploaded row, and @ArtifactId is the key that
            // identifies it. ArtifactFile and DocumentName have no Size, so SqlClient sizes each
            // from the value it receives.
            this.InsertCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.InsertCommand.Parameters.Add(new SqlParameter("@ArtifactFile", SqlDbType.VarBinary));
            this.InsertCommand.Parameters.Add(new SqlParameter("@DocumentName", SqlDbType.NVarChar));
            // These are not row columns: the framework supplies the anchor the client last
            // received and the client's id as bytes on every call.
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // The procedure returns the number of rows it changed here. The framework reads it
            // after the call and treats 0 as a conflict rather than a successful apply, so the
            // parameter must be Output for the count to come back.
            SqlParameter insertRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            insertRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.InsertCommand.Parameters.Add(insertRowCountParameter);

            this.DeleteCommand = new System.Data.SqlClient.SqlCommand();
            this.DeleteCommand.CommandText = "dbo.sync_sp_ArtifactDocument_ApplyDelete";
            this.DeleteCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // A delete needs only the key column, so no other column values are sent.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // The framework raises @sync_force_write when conflict resolution asks to reapply the
            // change despite the conflict.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SqlParameter deleteRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            deleteRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.DeleteCommand.Parameters.Add(deleteRowCountParameter);

            this.UpdateCommand = new System.Data.SqlClient.SqlCommand();
            this.UpdateCommand.CommandText = "dbo.sync_sp_ArtifactDocument_ApplyUpdate";
            this.UpdateCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.UpdateCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@ArtifactFile", SqlDbType.VarBinary));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@DocumentName", SqlDbType.NVarChar));
            // An update takes the same column set as an insert, plus the force-write flag used
            // when an apply is retried.
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SqlParameter updateRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            updateRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.UpdateCommand.Parameters.Add(updateRowCountParameter);

            // The two conflict selects run after an apply reports 0 rows and read the server's
            // current row for @ArtifactId so the conflict can be classified. Only the deleted-rows
            // version also receives the last received anchor.
            this.SelectConflictDeletedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictDeletedRowsCommand.CommandText = "dbo.sync_sp_ArtifactDocument_GetDeleteConflict";
            this.SelectConflictDeletedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));

            this.SelectConflictUpdatedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictUpdatedRowsCommand.CommandText = "dbo.sync_sp_ArtifactDocument_GetUpdateConflict";
            this.SelectConflictUpdatedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictUpdatedRowsCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));

            // All three incremental selects take the same four session values. @sync_initialized
            // says whether this client has synced the table before, and the last and new received
            // anchors bound the change window. For example, a last anchor of 100 and a new anchor
            // of 250 hand the procedure both numbers to pick the changes after 100 up to 250.
            this.SelectIncrementalInsertsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalInsertsCommand.CommandText = "dbo.sync_sp_ArtifactDocument_SelectIncrementalInserts";
            this.SelectIncrementalInsertsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            this.SelectIncrementalDeletesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalDeletesCommand.CommandText = "dbo.sync_sp_ArtifactDocument_SelectIncrementalDeletes";
            this.SelectIncrementalDeletesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            this.SelectIncrementalUpdatesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalUpdatesCommand.CommandText = "dbo.sync_sp_ArtifactDocument_SelectIncrementalUpdates";
            this.SelectIncrementalUpdatesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

        }
    }
}
