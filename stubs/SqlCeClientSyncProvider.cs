// Stand-in for Sync Services for ADO.NET's client provider on SQL Server Compact: the local cache
// is a SQLite file (see SqlCeConnection). Triggers record every local change of a synchronized
// table, made by any connection, in a tracking table __sync_<table>; the client id and each
// table's anchor are kept in the file too.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Microsoft.Synchronization.Data.SqlServerCe
{
    /// <summary>
    /// Unlike the library's SqlCeClientSyncProvider, which derives from ClientSyncProvider and is
    /// driven through its public members, this class has no base class and exposes only internal
    /// helpers.
    /// </summary>
    public class SqlCeClientSyncProvider
    {
        private SqlCeConnection connection;
        private SqliteTransaction transaction;

        public string ConnectionString { get; set; }

        internal void Open()
        {
            this.connection = new SqlCeConnection(this.ConnectionString);
            this.connection.Open();
            this.Execute("CREATE TABLE IF NOT EXISTS __sync_client (ClientId BLOB NOT NULL)");
            this.Execute("CREATE TABLE IF NOT EXISTS __sync_anchor (TableName TEXT PRIMARY KEY, Anchor INTEGER NOT NULL)");
        }

        internal void BeginTransaction()
        {
            this.transaction = this.connection.BeginTransaction();
        }

        internal void Commit()
        {
            this.transaction.Commit();
            this.transaction.Dispose();
        }

        internal void Close()
        {
            this.transaction = null;
            this.connection?.Dispose();
        }

        internal Guid GetClientId()
        {
            object clientId = this.Execute("SELECT ClientId FROM __sync_client");
            if (clientId is byte[] bytes)
            {
                return new Guid(bytes);
            }

            Guid newClientId = Guid.NewGuid();
            this.Execute("INSERT INTO __sync_client (ClientId) VALUES ($p0)", newClientId.ToByteArray());
            return newClientId;
        }

        internal long? GetAnchor(string tableName)
        {
            object anchor = this.Execute("SELECT Anchor FROM __sync_anchor WHERE TableName = $p0", tableName);
            return anchor == null ? (long?)null : (long)anchor;
        }

        internal bool TableExists(string tableName)
        {
            return this.Execute("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = $p0", tableName) is long count && count > 0;
        }

        internal void CreateTable(string tableName, DataColumnCollection columns, string[] keys)
        {
            string columnList = string.Join(", ", columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName) + " " + TypeName(c.DataType)));
            this.Execute($"CREATE TABLE {Quote(tableName)} ({columnList}, PRIMARY KEY ({string.Join(", ", keys.Select(Quote))}))");
            this.Track(tableName, keys);
        }

        /// <summary>
        /// The changes made since the table's last sync, each as I, U or D with its row (the key
        /// alone for D). A table met for the first time gets its triggers, and its rows count as
        /// inserts.
        /// </summary>
        internal List<KeyValuePair<string, Dictionary<string, object>>> GetChanges(string tableName, string[] keys)
        {
            List<KeyValuePair<string, Dictionary<string, object>>> changes = new List<KeyValuePair<string, Dictionary<string, object>>>();
            if (!this.TableExists(tableName))
            {
                return changes;
            }

            this.Track(tableName, keys);
            foreach (Dictionary<string, object> change in this.Read($"SELECT * FROM {Quote("__sync_" + tableName)}"))
            {
                string kind = (string)change["Change"];
                Dictionary<string, object> row = kind == "D"
                    ? change
                    : this.Read($"SELECT * FROM {Quote(tableName)} WHERE {KeyFilter(keys)}", keys.Select(k => change[k]).ToArray()).Single();
                changes.Add(new KeyValuePair<string, Dictionary<string, object>>(kind, row));
            }

            return changes;
        }

        internal void WriteRow(string tableName, IDictionary<string, object> row)
        {
            this.Execute(
                $"INSERT OR REPLACE INTO {Quote(tableName)} ({string.Join(", ", row.Keys.Select(Quote))}) VALUES ({string.Join(", ", row.Keys.Select((k, i) => "$p" + i))})",
                row.Values.ToArray());
        }

        internal void DeleteRow(string tableName, string[] keys, IDictionary<string, object> row)
        {
            this.Execute($"DELETE FROM {Quote(tableName)} WHERE {KeyFilter(keys)}", keys.Select(k => row[k]).ToArray());
        }

        /// <summary>
        /// Ends the table's sync: what was uploaded or downloaded is no longer a local change, and
        /// the table's anchor becomes the new anchor.
        /// </summary>
        internal void EndTable(string tableName, long anchor)
        {
            this.Execute($"DELETE FROM {Quote("__sync_" + tableName)}");
            this.Execute("INSERT OR REPLACE INTO __sync_anchor (TableName, Anchor) VALUES ($p0, $p1)", tableName, anchor);
        }

        private void Track(string tableName, string[] keys)
        {
            string tracking = Quote("__sync_" + tableName);
            if (this.TableExists("__sync_" + tableName))
            {
                return;
            }

            string keyList = string.Join(", ", keys.Select(Quote));
            string newKeys = string.Join(", ", keys.Select(k => "NEW." + Quote(k)));
            string oldKeys = string.Join(", ", keys.Select(k => "OLD." + Quote(k)));
            string matchOld = string.Join(" AND ", keys.Select(k => Quote(k) + " = OLD." + Quote(k)));
            string matchNew = string.Join(" AND ", keys.Select(k => Quote(k) + " = NEW." + Quote(k)));
            string table = Quote(tableName);
            this.Execute($"CREATE TABLE {tracking} ({keyList}, Change TEXT NOT NULL, PRIMARY KEY ({keyList}))");
            this.Execute($@"CREATE TRIGGER {Quote("__sync_" + tableName + "_insert")} AFTER INSERT ON {table} BEGIN
                INSERT OR REPLACE INTO {tracking} ({keyList}, Change) VALUES ({newKeys},
                    COALESCE((SELECT 'U' FROM {tracking} WHERE {matchNew} AND Change = 'D'), 'I')); END");
            this.Execute($@"CREATE TRIGGER {Quote("__sync_" + tableName + "_update")} AFTER UPDATE ON {table} BEGIN
                INSERT OR IGNORE INTO {tracking} ({keyList}, Change) VALUES ({newKeys}, 'U'); END");
            this.Execute($@"CREATE TRIGGER {Quote("__sync_" + tableName + "_delete")} AFTER DELETE ON {table} BEGIN
                INSERT OR REPLACE INTO {tracking} ({keyList}, Change) SELECT {oldKeys}, 'D'
                    WHERE NOT EXISTS (SELECT 1 FROM {tracking} WHERE {matchOld} AND Change = 'I');
                DELETE FROM {tracking} WHERE {matchOld} AND Change = 'I'; END");
            this.Execute($"INSERT INTO {tracking} ({keyList}, Change) SELECT {keyList}, 'I' FROM {table}");
        }

        private List<Dictionary<string, object>> Read(string sql, params object[] values)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (SqliteCommand command = this.Command(sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.GetValue(i);
                    }

                    rows.Add(row);
                }
            }

            return rows;
        }

        private object Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = this.Command(sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        private SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = this.connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = this.transaction;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            }

            return command;
        }

        private static string KeyFilter(string[] keys)
        {
            return string.Join(" AND ", keys.Select((k, i) => Quote(k) + " = $p" + i));
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// These names only label columns. SQLite gives a declared type an affinity and still
        /// stores values of any type, so unlike SQL Server Compact no size or type is enforced.
        /// Every type not listed, int included, is declared NUMERIC.
        /// </summary>
        private static string TypeName(Type type)
        {
            return type == typeof(Guid) ? "UNIQUEIDENTIFIER"
                : type == typeof(string) ? "NVARCHAR"
                : type == typeof(byte[]) ? "VARBINARY"
                : type == typeof(DateTime) ? "DATETIME"
                : type == typeof(bool) ? "BIT"
                : "NUMERIC";
        }
    }
}
