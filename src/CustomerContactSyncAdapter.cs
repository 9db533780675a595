/*
 * Maps the CustomerContact table to stored procedures for the sync runtime. Three commands apply
 * client inserts, updates and deletes to the server. Two fetch the server's row when an apply
 * conflicts, and three select server changes for download. The runtime reads TableName and these
 * command properties, fills each @sync_ parameter by name, and fills the column parameters from
 * the changed row's same-named columns. The constructor must therefore finish before the adapter
 * is added to a provider. A row is identified by CustomerId together with PhoneType; PhoneNumber
 * is the only other column.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;

namespace SyncGenDemo
{
    /// <summary>
    /// Sync adapter for CustomerContact, whose procedures live in the Sales schema.
    /// </summary>
    public class CustomerContactSyncAdapter : SyncAdapter
    {
        /// <summary>
        /// The two steps set different properties, so their order does not change the resulting
        /// adapter.
        /// </summary>
        public CustomerContactSyncAdapter()
        {
            this.InitializeAdapterProperties();

            this.InitializeCommands();
        }

        private void InitializeAdapterProperties()
        {
            // Every procedure name below repeats this table name, so a rename has to change both.
            this.TableName = "CustomerContact";
        }

        private void InitializeCommands()
        {
            // SqlClient binds stored-procedure parameters by name, so the order in which they are
            // added here need not follow the procedure's signature.
            this.InsertCommand = new System.Data.SqlClient.SqlCommand();
            this.InsertCommand.CommandText = "Sales.sync_sp_CustomerContact_ApplyInsert";
            this.InsertCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.InsertCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.InsertCommand.Parameters.Add(new SqlParameter("@PhoneType", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@PhoneNumber", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // Declared Output so the procedure's count is read back after the call. The library
            // takes 1 as the row being applied and 0 as the row not being applied, and handles 0
            // as a conflict.
            SqlParameter insertRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            insertRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.InsertCommand.Parameters.Add(insertRowCountParameter);

            this.DeleteCommand = new System.Data.SqlClient.SqlCommand();
            this.DeleteCommand.CommandText = "Sales.sync_sp_CustomerContact_ApplyDelete";
            this.DeleteCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // A delete needs only the key, CustomerId and PhoneType, so PhoneNumber is not sent.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@PhoneType", SqlDbType.NVarChar));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // The runtime passes 1 here when a conflict was resolved by retrying with force write.
            // This tells the procedure to apply the change anyway.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SqlParameter deleteRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            deleteRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.DeleteCommand.Parameters.Add(deleteRowCountParameter);

            this.UpdateCommand = new System.Data.SqlClient.SqlCommand();
            this.UpdateCommand.CommandText = "Sales.sync_sp_CustomerContact_ApplyUpdate";
            this.UpdateCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.UpdateCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@PhoneType", SqlDbType.NVarChar));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@PhoneNumber", SqlDbType.NVarChar));
            // Updates send the key and PhoneNumber and use the same force-write flag and row-count
            // output as the delete above.
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SqlParameter updateRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            updateRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.UpdateCommand.Parameters.Add(updateRowCountParameter);

            // These two lookups run after an apply reports 0 rows. They read the server's current
            // row for the key so that the conflict can carry the server's version. Only the
            // deleted-rows lookup also takes the last received anchor.
            this.SelectConflictDeletedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictDeletedRowsCommand.CommandText = "Sales.sync_sp_CustomerContact_GetDeleteConflict";
            this.SelectConflictDeletedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@PhoneType", SqlDbType.NVarChar));
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));

            this.SelectConflictUpdatedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictUpdatedRowsCommand.CommandText = "Sales.sync_sp_CustomerContact_GetUpdateConflict";
            this.SelectConflictUpdatedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictUpdatedRowsCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.SelectConflictUpdatedRowsCommand.Parameters.Add(new SqlParameter("@PhoneType", SqlDbType.NVarChar));

            // The runtime supplies the anchor range of this download. Changes after
            // @sync_last_received_anchor and up to @sync_new_received_anchor belong to it, and
            // @sync_initialized is 0 until the client has synchronized this table once. The client
            // id lets a procedure recognize changes this client uploaded.
            this.SelectIncrementalInsertsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalInsertsCommand.CommandText = "Sales.sync_sp_CustomerContact_SelectIncrementalInserts";
            this.SelectIncrementalInsertsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            // This select takes the same four runtime parameters as the insert select and no
            // column parameters.
            this.SelectIncrementalDeletesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalDeletesCommand.CommandText = "Sales.sync_sp_CustomerContact_SelectIncrementalDeletes";
            this.SelectIncrementalDeletesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            this.SelectIncrementalUpdatesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalUpdatesCommand.CommandText = "Sales.sync_sp_CustomerContact_SelectIncrementalUpdates";
            this.SelectIncrementalUpdatesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

        }
    }
}
