/*
 * Sets up a SQL Server Compact client sync provider with a connection string from the application
 * settings or from the caller, then runs the OnInitialized hook.
 */
using System.Data.SqlServerCe;

using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization.Data.Server;
using Microsoft.Synchronization.Data.SqlServerCe;
using System.Data.SqlClient;

namespace SyncGenDemo
{
	public partial class SyncGenDemoSampleDataCacheCacheClientSyncProvider : SqlCeClientSyncProvider
	{
		public SyncGenDemoSampleDataCacheCacheClientSyncProvider()
		{
            this.ConnectionString = SyncGenDemo.Properties.Settings.Default.SyncSampleClientConnectionString;
            this.OnInitialized();
		}


        public SyncGenDemoSampleDataCacheCacheClientSyncProvider(string connectionString)
        {
            this.ConnectionString = connectionString;
            this.OnInitialized();
        }

        /// <summary>
        /// Has no body here; if no other part of the class implements it, the compiler drops the
        /// calls in both constructors.
        /// </summary>
        partial void OnInitialized();
    }

}
