/*
 * Builds the server-side sync provider on a SQL Server connection. It creates a SqlConnection from
 * a settings-based or supplied connection string but does not open it. It then registers seven
 * per-table sync adapters in SyncAdapters and sets up the stored-procedure command that produces
 * the new anchor. Both constructors run the same three steps in the same order. Adapter and anchor
 * setup do not read the connection, so the two constructors differ only in where the connection
 * string comes from.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;



namespace SyncGenDemo
{
  public class SyncGenDemoSampleDataCacheCacheServerSyncProvider : DbServerSyncProvider
    {
        /// <summary>
        /// Backing fields for the adapters; after InitializeSyncAdapters runs, each holds the same
        /// instance that sits in SyncAdapters.
        /// </summary>
        private ArtifactSyncAdapter _ArtifactSyncAdapter;
        private ArtifactDocumentSyncAdapter _ArtifactDocumentSyncAdapter;
        private CustomerSyncAdapter _CustomerSyncAdapter;
        private CustomerContactSyncAdapter _CustomerContactSyncAdapter;
        private OrderDetailSyncAdapter _OrderDetailSyncAdapter;
        private OrderHeaderSyncAdapter _OrderHeaderSyncAdapter;
        private VendorSyncAdapter _VendorSyncAdapter;



        public SyncGenDemoSampleDataCacheCacheServerSyncProvider()
        {
            // The parameterless form takes its connection string from the ServerConnectionString
            // application setting.
            this.InitializeConnection(SyncGenDemo.Properties.Settings.Default.ServerConnectionString);

            this.InitializeSyncAdapters();
            this.InitializeNewAnchorCommand();

        }

        public SyncGenDemoSampleDataCacheCacheServerSyncProvider(String connectionString)
        {
            this.InitializeConnection(connectionString);

            this.InitializeSyncAdapters();
            this.InitializeNewAnchorCommand();
        }


        /// <summary>
        /// Each setter only changes the backing field. The adapter added to SyncAdapters during
        /// construction stays registered, and the new value is not added there.
        /// </summary>
        public ArtifactSyncAdapter ArtifactSyncAdapter
        {
            get { return this._ArtifactSyncAdapter; }
            set { this._ArtifactSyncAdapter = value; }
        }

        public ArtifactDocumentSyncAdapter ArtifactDocumentSyncAdapter
        {
            get { return this._ArtifactDocumentSyncAdapter; }
            set { this._ArtifactDocumentSyncAdapter = value; }
        }

        public CustomerSyncAdapter CustomerSyncAdapter
        {
            get { return this._CustomerSyncAdapter; }
            set { this._CustomerSyncAdapter = value; }
        }

        public CustomerContactSyncAdapter CustomerContactSyncAdapter
        {
            get { return this._CustomerContactSyncAdapter; }
            set { this._CustomerContactSyncAdapter = value; }
        }

        public OrderDetailSyncAdapter OrderDetailSyncAdapter
        {
            get { return this._OrderDetailSyncAdapter; }
            set { this._OrderDetailSyncAdapter = value; }
        }

        public OrderHeaderSyncAdapter OrderHeaderSyncAdapter
        {
            get { return this._OrderHeaderSyncAdapter; }
            set { this._OrderHeaderSyncAdapter = value; }
        }

        public VendorSyncAdapter VendorSyncAdapter
        {
            get { return this._VendorSyncAdapter; }
            set { this._VendorSyncAdapter = value; }
        }

        private void InitializeConnection(String connectionString)
        {
            this.Connection = new SqlConnection(connectionString);
        }

        /// <summary>
        /// Each field is assigned before the next line reads it back through its property, so the
        /// field and the SyncAdapters entry refer to one object. If the Add came first, it would
        /// add null.
        /// </summary>
        private void InitializeSyncAdapters()
        {
            this._ArtifactSyncAdapter = new ArtifactSyncAdapter();
            this.SyncAdapters.Add(this.ArtifactSyncAdapter);

            this._ArtifactDocumentSyncAdapter = new ArtifactDocumentSyncAdapter();
            this.SyncAdapters.Add(this.ArtifactDocumentSyncAdapter);

            this._CustomerSyncAdapter = new CustomerSyncAdapter();
            this.SyncAdapters.Add(this.CustomerSyncAdapter);

            this._CustomerContactSyncAdapter = new CustomerContactSyncAdapter();
            this.SyncAdapters.Add(this.CustomerContactSyncAdapter);

            this._OrderDetailSyncAdapter = new OrderDetailSyncAdapter();
            this.SyncAdapters.Add(this.OrderDetailSyncAdapter);

            this._OrderHeaderSyncAdapter = new OrderHeaderSyncAdapter();
            this.SyncAdapters.Add(this.OrderHeaderSyncAdapter);

            this._VendorSyncAdapter = new VendorSyncAdapter();
            this.SyncAdapters.Add(this.VendorSyncAdapter);

        }
        
        private void InitializeNewAnchorCommand()
        {
            this.SelectNewAnchorCommand = new SqlCommand();
            this.SelectNewAnchorCommand.CommandText = "sync_sp_SelectNewAnchor";
            this.SelectNewAnchorCommand.CommandType = System.Data.CommandType.StoredProcedure;
            SqlParameter newAnchorParameter = new SqlParameter("@sync_new_received_anchor", SqlDbType.BigInt);
			newAnchorParameter.Direction = ParameterDirection.Output;
            this.SelectNewAnchorCommand.Parameters.Add(newAnchorParameter);
        }
    }

}
