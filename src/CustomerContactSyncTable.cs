/*
 * Defines the client CustomerContact table. An existing client copy has its rows uploaded;
 * otherwise the table is created.
 */
using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    public class CustomerContactSyncTable : SyncTable
    {
        public CustomerContactSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "CustomerContact";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
