/*
 * Wires up a client-side sync agent. The server provider becomes the remote side and the SQL
 * Server Compact provider the local side, each built with its settings-based connection string.
 * Seven table definitions are registered in Configuration.SyncTables, each in a sync group of its
 * own. The constructor sets the providers before the tables. The table properties keep each
 * backing field and its Configuration.SyncTables entry in step by swapping the old table for the
 * new one on assignment.
 */
using System.Collections.Generic;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
	public class SyncGenDemoSampleDataCacheSyncAgent : SyncAgent
	{
        /// <summary>
        /// These fields hold the same instances as Configuration.SyncTables. Writing a field
        /// directly, rather than through its property, would leave the registered entry unchanged.
        /// </summary>
        private ArtifactSyncTable _ArtifactSyncTable;
        private ArtifactDocumentSyncTable _ArtifactDocumentSyncTable;
        private CustomerSyncTable _CustomerSyncTable;
        private CustomerContactSyncTable _CustomerContactSyncTable;
        private OrderDetailSyncTable _OrderDetailSyncTable;
        private OrderHeaderSyncTable _OrderHeaderSyncTable;
        private VendorSyncTable _VendorSyncTable;



		public SyncGenDemoSampleDataCacheSyncAgent()
		{
			this.InitializeSyncProviders();
			this.InitializeSyncTables();
		}
		
        /// <summary>
        /// The setter removes the current table from Configuration.SyncTables, stores the value and
        /// adds it, so only one Artifact entry stays registered. The new table keeps whatever
        /// SyncGroup it already has, because the setter assigns none, unlike InitializeSyncTables.
        /// </summary>
        public ArtifactSyncTable ArtifactSyncTable 
        {
            get { return this._ArtifactSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_ArtifactSyncTable);
                this._ArtifactSyncTable = value;
                this.Configuration.SyncTables.Add(_ArtifactSyncTable);
            }
        }

        /// <summary>
        /// Follows the same remove, store, add sequence as ArtifactSyncTable, as do all seven table
        /// properties.
        /// </summary>
        public ArtifactDocumentSyncTable ArtifactDocumentSyncTable 
        {
            get { return this._ArtifactDocumentSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_ArtifactDocumentSyncTable);
                this._ArtifactDocumentSyncTable = value;
                this.Configuration.SyncTables.Add(_ArtifactDocumentSyncTable);
            }
        }

        public CustomerSyncTable CustomerSyncTable 
        {
            get { return this._CustomerSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_CustomerSyncTable);
                this._CustomerSyncTable = value;
                this.Configuration.SyncTables.Add(_CustomerSyncTable);
            }
        }

        public CustomerContactSyncTable CustomerContactSyncTable 
        {
            get { return this._CustomerContactSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_CustomerContactSyncTable);
                this._CustomerContactSyncTable = value;
                this.Configuration.SyncTables.Add(_CustomerContactSyncTable);
            }
        }

        public OrderDetailSyncTable OrderDetailSyncTable 
        {
            get { return this._OrderDetailSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_OrderDetailSyncTable);
                this._OrderDetailSyncTable = value;
                this.Configuration.SyncTables.Add(_OrderDetailSyncTable);
            }
        }

        public OrderHeaderSyncTable OrderHeaderSyncTable 
        {
            get { return this._OrderHeaderSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_OrderHeaderSyncTable);
                this._OrderHeaderSyncTable = value;
                this.Configuration.SyncTables.Add(_OrderHeaderSyncTable);
            }
        }

        public VendorSyncTable VendorSyncTable 
        {
            get { return this._VendorSyncTable; }
            set { 
                this.Configuration.SyncTables.Remove(_VendorSyncTable);
                this._VendorSyncTable = value;
                this.Configuration.SyncTables.Add(_VendorSyncTable);
            }
        }



		/// <summary>
		/// Both providers are built with their parameterless constructors. The connection strings
		/// therefore come from the ServerConnectionString and SyncSampleClientConnectionString
		/// settings.
		/// </summary>
		private void InitializeSyncProviders()
		{
			this.RemoteProvider = new SyncGenDemoSampleDataCacheCacheServerSyncProvider();
			this.LocalProvider = new SyncGenDemoSampleDataCacheCacheClientSyncProvider();
		}
		
		/// <summary>
		/// Each table gets a SyncGroup with its own name before it is added, so no two tables share
		/// a group. Two tables would share a group only if given the same SyncGroup instance.
		/// </summary>
		private void InitializeSyncTables()
		{
		    this._ArtifactSyncTable = new ArtifactSyncTable();
            this._ArtifactSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("ArtifactSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._ArtifactSyncTable);

		    this._ArtifactDocumentSyncTable = new ArtifactDocumentSyncTable();
            this._ArtifactDocumentSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("ArtifactDocumentSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._ArtifactDocumentSyncTable);

		    this._CustomerSyncTable = new CustomerSyncTable();
            this._CustomerSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("CustomerSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._CustomerSyncTable);

		    this._CustomerContactSyncTable = new CustomerContactSyncTable();
            this._CustomerContactSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("CustomerContactSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._CustomerContactSyncTable);

		    this._OrderDetailSyncTable = new OrderDetailSyncTable();
            this._OrderDetailSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("OrderDetailSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._OrderDetailSyncTable);

		    this._OrderHeaderSyncTable = new OrderHeaderSyncTable();
            this._OrderHeaderSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("OrderHeaderSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._OrderHeaderSyncTable);

		    this._VendorSyncTable = new VendorSyncTable();
            this._VendorSyncTable.SyncGroup = new Microsoft.Synchronization.Data.SyncGroup("VendorSyncTableSyncGroup");
            this.Configuration.SyncTables.Add(this._VendorSyncTable);
		}
	}
}
