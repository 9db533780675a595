/*
 * Integration tests that run the generated cache sync agent against a live MySQL-protocol server
 * and a SQLite cache file. Each test seeds rows through Server() and Local(), then runs
 * Synchronize one or more times on fresh agents from Agent() that share one cache file. It then
 * checks the returned statistics and the rows on both sides. Every test uses new GUID keys,
 * because all tests share the server database and only the cache file is per test.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Microsoft.Synchronization.Data;
using MySqlConnector;
using Xunit;

namespace SyncGenDemo.Tests
{
    /// <summary>
    /// The agent's jobs against the MariaDB that stubs/mariadb.sh sets up, each on its own cache
    /// file and its own keys.
    /// </summary>
    public class SyncAgentTests
    {
        /// <summary>
        /// Database=dbo is only the default database; the tests name dbo.Artifact and
        /// Sales.Customer with a prefix, and in MySQL that prefix is a database, so this user needs
        /// rights on both.
        /// </summary>
        private const string ServerConnectionString = "Server=localhost;Database=dbo;User ID=sync;Password=sync";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own cache file, which
        /// does not exist before its first sync; Pooling=False makes disposing a connection really
        /// close the file.
        /// </summary>
        private readonly string cache = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sdf") + ";Pooling=False";

        [Fact]
        public void FirstSyncCreatesEveryTableAndDownloadsItsRows()
        {
            Guid id = Guid.NewGuid();
            byte[] file = { 0, 1, 2, 255 };
            // One row for each of the seven synchronized tables, reusing id both as key and as
            // foreign key.
            Server("INSERT INTO dbo.Artifact (ArtifactId, ArtifactName) VALUES (@p0, 'a')", id);
            Server("INSERT INTO dbo.ArtifactDocument (ArtifactId, ArtifactFile, DocumentName) VALUES (@p0, @p1, 'd')", id, file);
            Server("INSERT INTO Sales.Customer (CustomerId, ArtifactId, CustomerName) VALUES (@p0, @p0, 'c')", id);
            Server("INSERT INTO Sales.CustomerContact (CustomerId, PhoneType, PhoneNumber) VALUES (@p0, 'home', '1')", id);
            Server("INSERT INTO Sales.OrderHeader (OrderId, CustomerId, OrderDate) VALUES (@p0, @p0, NOW())", id);
            Server("INSERT INTO Sales.OrderDetail (OrderId, OrderDetailId, Quantity) VALUES (@p0, 1, 2)", id);
            Server("INSERT INTO Sales.Vendor (VendorId, VendorName, CreditRating, PreferredVendor) VALUES (@p0, 'v', 3, TRUE)", id);

            SyncStatistics statistics = this.Agent().Synchronize();

            // A first sync on an empty cache downloads every server row, including rows left by
            // other tests, so only a lower bound of 7 can be checked.
            Assert.True(statistics.DownloadChangesApplied >= 7);
            // Each entry is "Table.KeyColumn"; "OrderDetail.OrderId" splits into OrderDetail and
            // OrderId. SQLite returns COUNT(*) as a 64-bit integer, hence 1L.
            foreach (string key in new[] { "Artifact.ArtifactId", "ArtifactDocument.ArtifactId", "Customer.CustomerId", "CustomerContact.CustomerId", "OrderHeader.OrderId", "OrderDetail.OrderId", "Vendor.VendorId" })
            {
                string[] parts = key.Split('.');
                Assert.Equal(1L, this.Local($"SELECT COUNT(*) FROM {parts[0]} WHERE {parts[1]} = $p0", id));
            }

            // The blob must come back byte for byte.
            Assert.Equal(file, this.Local("SELECT ArtifactFile FROM ArtifactDocument WHERE ArtifactId = $p0", id));
        }

        [Fact]
        public void LaterSyncDownloadsServerChangesButNotItsOwnUploads()
        {
            Guid kept = Guid.NewGuid(), deleted = Guid.NewGuid(), added = Guid.NewGuid(), uploaded = Guid.NewGuid();
            Server("INSERT INTO Sales.Vendor (VendorId, VendorName) VALUES (@p0, 'old'), (@p1, 'old')", kept, deleted);
            // This first sync fixes the anchor, so the next one downloads only what changed after
            // it.
            this.Agent().Synchronize();
            Server("UPDATE Sales.Vendor SET VendorName = 'new' WHERE VendorId = @p0", kept);
            Server("DELETE FROM Sales.Vendor WHERE VendorId = @p0", deleted);
            Server("INSERT INTO Sales.Vendor (VendorId, VendorName) VALUES (@p0, 'added')", added);
            this.Local("INSERT INTO Vendor (VendorId, VendorName) VALUES ($p0, 'uploaded')", uploaded);

            SyncStatistics statistics = this.Agent().Synchronize();

            // 3 is the update of kept, the delete of deleted and the insert of added; the locally
            // inserted row is uploaded, not counted as a download.
            Assert.Equal(3, statistics.DownloadChangesApplied);
            Assert.Equal("new", this.Local("SELECT VendorName FROM Vendor WHERE VendorId = $p0", kept));
            Assert.Equal(0L, this.Local("SELECT COUNT(*) FROM Vendor WHERE VendorId = $p0", deleted));
            Assert.Equal("added", this.Local("SELECT VendorName FROM Vendor WHERE VendorId = $p0", added));
            // A third sync finds nothing new: the row uploaded by the second sync is not
            // downloaded back.
            Assert.Equal(0, this.Agent().Synchronize().DownloadChangesApplied);
        }

        [Fact]
        public void LocalInsertsUpdatesAndDeletesAreUploaded()
        {
            Guid updated = Guid.NewGuid(), deleted = Guid.NewGuid(), inserted = Guid.NewGuid();
            // The server rows get no ArtifactId, while the local insert sets ArtifactId to the
            // CustomerId; the check at the end shows that this column is uploaded too.
            Server("INSERT INTO Sales.Customer (CustomerId, CustomerName) VALUES (@p0, 'old'), (@p1, 'old')", updated, deleted);
            this.Agent().Synchronize();
            this.Local("INSERT INTO Customer (CustomerId, ArtifactId, CustomerName) VALUES ($p0, $p0, 'inserted')", inserted);
            this.Local("UPDATE Customer SET CustomerName = 'updated' WHERE CustomerId = $p0", updated);
            this.Local("DELETE FROM Customer WHERE CustomerId = $p0", deleted);

            SyncStatistics statistics = this.Agent().Synchronize();

            // 3 is one insert, one update and one delete, each affecting one server row.
            Assert.Equal(3, statistics.UploadChangesApplied);
            Assert.Equal("inserted", Server("SELECT CustomerName FROM Sales.Customer WHERE CustomerId = @p0 AND ArtifactId = @p0", inserted));
            Assert.Equal("updated", Server("SELECT CustomerName FROM Sales.Customer WHERE CustomerId = @p0", updated));
            Assert.Equal(0L, Server("SELECT COUNT(*) FROM Sales.Customer WHERE CustomerId = @p0", deleted));
        }

        [Fact]
        public void LocalChangeAgainstServerChangeIsAConflictAndTheServerVersionStays()
        {
            Guid updated = Guid.NewGuid(), deleted = Guid.NewGuid();
            Server("INSERT INTO Sales.Vendor (VendorId, VendorName) VALUES (@p0, 'old'), (@p1, 'old')", updated, deleted);
            this.Agent().Synchronize();
            Server("UPDATE Sales.Vendor SET VendorName = 'server' WHERE VendorId = @p0", updated);
            Server("DELETE FROM Sales.Vendor WHERE VendorId = @p0", deleted);
            // One local statement changes both rows, and the server changed both after the last
            // sync, so both uploads are conflicts.
            this.Local("UPDATE Vendor SET VendorName = 'local' WHERE VendorId IN ($p0, $p1)", updated, deleted);

            SyncStatistics statistics = this.Agent().Synchronize();

            // An upload that affects no server row counts as failed, not applied.
            Assert.Equal(2, statistics.UploadChangesFailed);
            Assert.Equal(0, statistics.UploadChangesApplied);
            Assert.Equal("server", Server("SELECT VendorName FROM Sales.Vendor WHERE VendorId = @p0", updated));
            // The cache takes the server's version: the updated row gets the server's name.
            Assert.Equal("server", this.Local("SELECT VendorName FROM Vendor WHERE VendorId = $p0", updated));
            Assert.Equal(0L, Server("SELECT COUNT(*) FROM Sales.Vendor WHERE VendorId = @p0", deleted));
            // The row deleted on the server is also removed from the cache.
            Assert.Equal(0L, this.Local("SELECT COUNT(*) FROM Vendor WHERE VendorId = $p0", deleted));
        }

        [Fact]
        public void LocalTableThatExistsBeforeItsFirstSyncKeepsItsRowsAndUploadsThem()
        {
            Guid id = Guid.NewGuid();
            // SQLite accepts any type name, so the SQL Server Compact names serve here. Because
            // the table already exists, the agent keeps it and its row, and does not create the
            // table from the server's columns.
            this.Local("CREATE TABLE Artifact (ArtifactId UNIQUEIDENTIFIER PRIMARY KEY, ArtifactName NVARCHAR, ArtifactDescr NVARCHAR)");
            this.Local("INSERT INTO Artifact (ArtifactId, ArtifactName) VALUES ($p0, 'local')", id);

            SyncStatistics statistics = this.Agent().Synchronize();

            // The existing row is uploaded as one insert.
            Assert.Equal(1, statistics.UploadChangesApplied);
            Assert.Equal("local", this.Local("SELECT ArtifactName FROM Artifact WHERE ArtifactId = $p0", id));
            Assert.Equal("local", Server("SELECT ArtifactName FROM dbo.Artifact WHERE ArtifactId = @p0", id));
        }

        [Fact]
        public void ReplacedTableKeepsConfigurationInStepAndIsSynchronizedWithoutASyncGroup()
        {
            Guid id = Guid.NewGuid();
            Server("INSERT INTO Sales.Vendor (VendorId, VendorName) VALUES (@p0, 'v')", id);
            SyncGenDemoSampleDataCacheSyncAgent agent = this.Agent();
            // Per the test name, the replacement table has no sync group, so it is synchronized in
            // a group of its own.
            agent.VendorSyncTable = new VendorSyncTable();

            agent.Synchronize();

            // Still 7 entries after the replacement: the old Vendor entry must be replaced, not
            // joined by a second one, and the new one must be the same instance, last in the list.
            Assert.Equal(7, agent.Configuration.SyncTables.Count);
            Assert.Same(agent.VendorSyncTable, agent.Configuration.SyncTables.Last());
            Assert.Equal("v", this.Local("SELECT VendorName FROM Vendor WHERE VendorId = $p0", id));
        }

        private SyncGenDemoSampleDataCacheSyncAgent Agent()
        {
            // Each call builds a new agent with new providers on the same cache file and server. A
            // later sync is incremental only through what the local provider stored for that file.
            SyncGenDemoSampleDataCacheSyncAgent agent = new SyncGenDemoSampleDataCacheSyncAgent();
            agent.LocalProvider = new SyncGenDemoSampleDataCacheCacheClientSyncProvider(this.cache);
            agent.RemoteProvider = new SyncGenDemoSampleDataCacheCacheServerSyncProvider(ServerConnectionString);
            return agent;
        }

        private static object Server(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(ServerConnectionString))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(sql, connection);
                command.Parameters.AddRange(values.Select((v, i) => new MySqlParameter("@p" + i, v)).ToArray());
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Same as Server, but on the cache file, with SQLite's $p0 and $p1 parameter names; a
        /// count comes back as a long, as in the 0L checks.
        /// </summary>
        private object Local(string sql, params object[] values)
        {
            using (SqlCeConnection connection = new SqlCeConnection(this.cache))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                command.Parameters.AddRange(values.Select((v, i) => new Microsoft.Data.Sqlite.SqliteParameter("$p" + i, v)).ToArray());
                return command.ExecuteScalar();
            }
        }
    }
}
