// Stand-in for Sync Services for ADO.NET: the client-side table settings and the statistics of
// a sync.
namespace Microsoft.Synchronization.Data
{
    public enum TableCreationOption
    {
        UploadExistingOrCreateNewTable
    }

    public class SyncGroup
    {
        public SyncGroup(string groupName)
        {
            this.GroupName = groupName;
        }

        public string GroupName { get; }
    }

    public class SyncTable
    {
        public string TableName { get; set; }

        public TableCreationOption CreationOption { get; set; }

        public SyncGroup SyncGroup { get; set; }
    }

    public class SyncStatistics
    {
        public int UploadChangesApplied { get; internal set; }

        public int UploadChangesFailed { get; internal set; }

        public int DownloadChangesApplied { get; internal set; }
    }
}
