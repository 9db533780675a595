/*
 * Defines the client ArtifactDocument table, paired with the server adapter by name. An existing
 * client table has its rows uploaded; otherwise the table is created.
 */
using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    public class ArtifactDocumentSyncTable : SyncTable
    {
        public ArtifactDocumentSyncTable()
        {
            this.InitializeTableOptions();
        }

        private void InitializeTableOptions()
        {
            this.TableName = "ArtifactDocument";
            this.CreationOption = TableCreationOption.UploadExistingOrCreateNewTable;
        }
    }
}
