/*
 * Defines the client Customer table, paired with CustomerSyncAdapter by name. An existing client
 * table is uploaded; otherwise it is created.
 */
using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    public class CustomerSyncTable : SyncTable
    {
        public CustomerSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "Customer";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
