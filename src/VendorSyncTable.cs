using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    /// <summary>
    /// Client-side table settings for Vendor, paired by name with VendorSyncAdapter.
    /// </summary>
    public class VendorSyncTable : SyncTable
    {
        public VendorSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "Vendor";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
