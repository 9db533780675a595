using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    /// <summary>
    /// Client-side table settings for Artifact, paired by name with ArtifactSyncAdapter.
    /// </summary>
    public class ArtifactSyncTable : SyncTable
    {
        public ArtifactSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "Artifact";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
