/*
 * Configures the server-side Sync Services adapter for the Customer table, whose procedures live
 * in the Sales schema rather than dbo. Each row is keyed by @CustomerId and also carries
 * @ArtifactId as an ordinary column value, alongside name, sales person and type. Apply commands
 * write client changes and report a row count, conflict selects fetch the server row by key, and
 * incremental selects return server changes for download. On each run the framework fills the
 * sync_ session parameters, and the column parameters come from the row.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;

namespace SyncGenDemo
{
    public class CustomerSyncAdapter : SyncAdapter
    {
        public CustomerSyncAdapter()
        {
            this.InitializeAdapterProperties();

            this.InitializeCommands();
        }

        private void InitializeAdapterProperties()
        {
            // Matches CustomerSyncTable's name, which is how the framework links the client table
            // to this adapter.
            this.TableName = "Customer";
        }

        private void InitializeCommands()
        {
            this.InsertCommand = new System.Data.SqlClient.SqlCommand();
            // The Sales prefix is part of the procedure name. Without it, SQL Server would resolve
            // the name against the caller's default schema instead.
            this.InsertCommand.CommandText = "Sales.sync_sp_Customer_ApplyInsert";
            this.InsertCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.InsertCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            // Here and in the update, @ArtifactId is sent as a column value, not as a key; deletes
            // and conflict selects use only @CustomerId.
            this.InsertCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.InsertCommand.Parameters.Add(new SqlParameter("@CustomerName", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@SalesPerson", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@CustomerType", SqlDbType.NVarChar));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.InsertCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // The count written by the procedure comes back through this Output parameter. A value
            // of 0 tells the framework the insert did not apply, which starts conflict handling.
            SqlParameter insertRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            insertRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.InsertCommand.Parameters.Add(insertRowCountParameter);

            this.DeleteCommand = new System.Data.SqlClient.SqlCommand();
            this.DeleteCommand.CommandText = "Sales.sync_sp_Customer_ApplyDelete";
            this.DeleteCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // A delete identifies the row by @CustomerId alone.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            // The framework raises this flag when it retries after a conflict resolved as force
            // write.
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.DeleteCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SqlParameter deleteRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            deleteRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.DeleteCommand.Parameters.Add(deleteRowCountParameter);

            this.UpdateCommand = new System.Data.SqlClient.SqlCommand();
            this.UpdateCommand.CommandText = "Sales.sync_sp_Customer_ApplyUpdate";
            this.UpdateCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // An update resends every column from the row, including @ArtifactId, so a changed
            // @ArtifactId value travels with the rest of the row.
            this.UpdateCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@ArtifactId", SqlDbType.UniqueIdentifier));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@CustomerName", SqlDbType.NVarChar));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@SalesPerson", SqlDbType.NVarChar));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@CustomerType", SqlDbType.NVarChar));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.UpdateCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SqlParameter updateRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            updateRowCountParameter.Direction = System.Data.ParameterDirection.Output;
            this.UpdateCommand.Parameters.Add(updateRowCountParameter);

            // Used after an apply reports 0 rows to fetch the server's row for @CustomerId so the
            // conflict can be classified. The deleted-rows variant also gets the last received
            // anchor; the updated-rows variant gets only the key.
            this.SelectConflictDeletedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictDeletedRowsCommand.CommandText = "Sales.sync_sp_Customer_GetDeleteConflict";
            this.SelectConflictDeletedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));
            this.SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));

            this.SelectConflictUpdatedRowsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectConflictUpdatedRowsCommand.CommandText = "Sales.sync_sp_Customer_GetUpdateConflict";
            this.SelectConflictUpdatedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectConflictUpdatedRowsCommand.Parameters.Add(new SqlParameter("@CustomerId", SqlDbType.UniqueIdentifier));

            // Consider a client that last received anchor 100 when the new anchor is 250. Each
            // incremental procedure receives both numbers and the client id, and @sync_initialized
            // tells it whether this is the client's first sync of Customer.
            this.SelectIncrementalInsertsCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalInsertsCommand.CommandText = "Sales.sync_sp_Customer_SelectIncrementalInserts";
            this.SelectIncrementalInsertsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            this.SelectIncrementalDeletesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalDeletesCommand.CommandText = "Sales.sync_sp_Customer_SelectIncrementalDeletes";
            this.SelectIncrementalDeletesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            // All three incremental procedures must accept the same four parameter names, because
            // SqlClient passes stored-procedure parameters by name.
            this.SelectIncrementalUpdatesCommand = new System.Data.SqlClient.SqlCommand();
            this.SelectIncrementalUpdatesCommand.CommandText = "Sales.sync_sp_Customer_SelectIncrementalUpdates";
            this.SelectIncrementalUpdatesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            this.SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

        }
    }
}
