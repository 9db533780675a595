/*
 * Describes how the Vendor table is synchronized on the server. The constructor sets the table
 * name and then builds eight Sales-schema stored-procedure commands. These apply client inserts,
 * updates and deletes, fetch conflicting server rows, and select server changes to send to the
 * client. Column parameters carry row values, while the @sync_ parameters are session values the
 * sync framework fills in by name at run time. Names and types must match the procedures'
 * signatures, because each command calls its procedure by name.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;

namespace SyncGenDemo
{
    public class VendorSyncAdapter : SyncAdapter
    {
        /// <summary>
        /// InitializeCommands does not read TableName, so the two calls could run in either order.
        /// </summary>
        public VendorSyncAdapter()
        {
            this.InitializeAdapterProperties();
            this.InitializeCommands();
        }
    
        /// <summary>
        /// TableName
        /// </summary>
        private void InitializeAdapterProperties()
        {
            // The server provider pairs this adapter with the client sync table whose TableName is
            // the same, so this value must match it.
            this.TableName = "Vendor";
        }

        /// <summary>
        /// Initialize Adapter Commands
        /// </summary>
        private void InitializeCommands()
		{
            // Applies a client insert to the server. The framework reads the @sync_row_count
            // output after the call; a count of 0 means the row was not applied and is handled as
            // a conflict or error.
            this.InsertCommand = new SqlCommand();
            InsertCommand.CommandText = "Sales.sync_sp_Vendor_ApplyInsert";
            InsertCommand.CommandType = System.Data.CommandType.StoredProcedure;
            InsertCommand.Parameters.Add(new SqlParameter("@VendorId", SqlDbType.UniqueIdentifier));
            InsertCommand.Parameters.Add(new SqlParameter("@VendorName", SqlDbType.NVarChar));
            // TinyInt holds 0 to 255.
            InsertCommand.Parameters.Add(new SqlParameter("@CreditRating", SqlDbType.TinyInt));
            InsertCommand.Parameters.Add(new SqlParameter("@PreferredVendor", SqlDbType.Bit));
            InsertCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            InsertCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SqlParameter insertRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            insertRowCountParameter.Direction = ParameterDirection.Output;
            InsertCommand.Parameters.Add(insertRowCountParameter);

            // A delete needs only the key. @sync_force_write, which the insert command lacks, is
            // set when the framework retries an apply after a conflict is resolved in the client's
            // favour.
            this.DeleteCommand = new SqlCommand();
            DeleteCommand.CommandText = "Sales.sync_sp_Vendor_ApplyDelete";
            DeleteCommand.CommandType = System.Data.CommandType.StoredProcedure;
            DeleteCommand.Parameters.Add(new SqlParameter("@VendorId", SqlDbType.UniqueIdentifier));
            DeleteCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            DeleteCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            DeleteCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SqlParameter deleteRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            deleteRowCountParameter.Direction = ParameterDirection.Output;
            DeleteCommand.Parameters.Add(deleteRowCountParameter);

            // Carries every column along with the force-write, anchor and client-id values. Column
            // parameters take their values from the changed row's columns of the same name.
            this.UpdateCommand = new SqlCommand();
            UpdateCommand.CommandText = "Sales.sync_sp_Vendor_ApplyUpdate";
            UpdateCommand.CommandType = System.Data.CommandType.StoredProcedure;
            UpdateCommand.Parameters.Add(new SqlParameter("@VendorId", SqlDbType.UniqueIdentifier));
            UpdateCommand.Parameters.Add(new SqlParameter("@VendorName", SqlDbType.NVarChar));
            UpdateCommand.Parameters.Add(new SqlParameter("@CreditRating", SqlDbType.TinyInt));
            UpdateCommand.Parameters.Add(new SqlParameter("@PreferredVendor", SqlDbType.Bit));
            UpdateCommand.Parameters.Add(new SqlParameter("@sync_force_write", SqlDbType.Bit));
            UpdateCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            UpdateCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SqlParameter updateRowCountParameter = new SqlParameter("@sync_row_count", SqlDbType.Int);
            updateRowCountParameter.Direction = ParameterDirection.Output;
            UpdateCommand.Parameters.Add(updateRowCountParameter);

            // Used when a delete cannot be applied, to fetch the server's copy of the row; it
            // takes the key and the last received anchor.
            this.SelectConflictDeletedRowsCommand = new SqlCommand();
            SelectConflictDeletedRowsCommand.CommandText = "Sales.sync_sp_Vendor_GetDeleteConflict";
            SelectConflictDeletedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@VendorId", SqlDbType.UniqueIdentifier));
            
            SelectConflictDeletedRowsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            
            // The update-conflict lookup takes only the key and no anchor, unlike the
            // delete-conflict lookup.
            this.SelectConflictUpdatedRowsCommand = new SqlCommand();
            SelectConflictUpdatedRowsCommand.CommandText = "Sales.sync_sp_Vendor_GetUpdateConflict";
            SelectConflictUpdatedRowsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            SelectConflictUpdatedRowsCommand.Parameters.Add(new SqlParameter("@VendorId", SqlDbType.UniqueIdentifier));

            // All three incremental selects take the same four parameters. @sync_initialized tells
            // whether the client has synchronized this table before. The last and new received
            // anchors bound the range of changes, and the new anchor is the value
            // sync_sp_SelectNewAnchor returned for this session.
            this.SelectIncrementalInsertsCommand = new SqlCommand();
            SelectIncrementalInsertsCommand.CommandText = "Sales.sync_sp_Vendor_SelectIncrementalInserts";
            SelectIncrementalInsertsCommand.CommandType = System.Data.CommandType.StoredProcedure;
            SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SelectIncrementalInsertsCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            // Same parameters as the insert selection; only the procedure name differs.
            this.SelectIncrementalDeletesCommand = new SqlCommand();
            SelectIncrementalDeletesCommand.CommandText = "Sales.sync_sp_Vendor_SelectIncrementalDeletes";
            SelectIncrementalDeletesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SelectIncrementalDeletesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

            // Same four parameters again, with the updates procedure.
            this.SelectIncrementalUpdatesCommand = new SqlCommand();
            SelectIncrementalUpdatesCommand.CommandText = "Sales.sync_sp_Vendor_SelectIncrementalUpdates";
            SelectIncrementalUpdatesCommand.CommandType = System.Data.CommandType.StoredProcedure;
            SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_initialized", SqlDbType.Bit));
            SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_last_received_anchor", SqlDbType.BigInt));
            SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_client_id_binary", SqlDbType.VarBinary));
            SelectIncrementalUpdatesCommand.Parameters.Add(new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt));

		}
	}
}
