using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    /// <summary>
    /// Client-side table settings for OrderDetail, paired by name with OrderDetailSyncAdapter.
    /// </summary>
    public class OrderDetailSyncTable : SyncTable
    {
        public OrderDetailSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "OrderDetail";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
