/*
 * Runs one synchronization through the generated agent and prints its upload, failure and download
 * counts. It then opens the local cache with the configured client connection string and prints
 * the row count of each table the agent's configuration lists.
 */
using System;
using System.Data.SqlServerCe;
using Microsoft.Data.Sqlite;
using Microsoft.Synchronization.Data;

namespace SyncGenDemo
{
    /// <summary>
    /// Synchronizes the cache that the settings name, then prints the statistics and the row count
    /// of each local table.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SyncGenDemoSampleDataCacheSyncAgent agent = new SyncGenDemoSampleDataCacheSyncAgent();
            SyncStatistics statistics = agent.Synchronize();
            Console.WriteLine($"Uploaded: {statistics.UploadChangesApplied}, failed: {statistics.UploadChangesFailed}, downloaded: {statistics.DownloadChangesApplied}");

            using (SqlCeConnection connection = new SqlCeConnection(Properties.Settings.Default.SyncSampleClientConnectionString))
            {
                connection.Open();
                // The counts are read after Synchronize has returned, so they show the cache as
                // that sync left it.
                foreach (SyncTable table in agent.Configuration.SyncTables)
                {
                    SqliteCommand command = connection.CreateCommand();
                    // The table name is wrapped in double quotes so that a name with spaces, or
                    // one that is a reserved word, still parses.
                    command.CommandText = $"SELECT COUNT(*) FROM \"{table.TableName}\"";
                    Console.WriteLine($"{table.TableName}: {command.ExecuteScalar()} rows");
                }
            }
        }
    }
}
