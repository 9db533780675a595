using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    /// <summary>
    /// Client-side table settings for OrderHeader, paired by name with OrderHeaderSyncAdapter.
    /// </summary>
    public class OrderHeaderSyncTable : SyncTable
    {
        public OrderHeaderSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "OrderHeader";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
