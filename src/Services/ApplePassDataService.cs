/*
 * Keeps the Apple pass fetched from the back end in a local SQLite table. DatabaseValidation opens
 * a connection at the path ISQLiteDb reports and creates the ApplePassRoot table from the model
 * type, found by reflection. It then replaces the stored row with the new pass, but only when that
 * pass has file contents. Helpers also compare per-table row counts with counts derived from the
 * pass and rewrite the differing tables in one transaction. Errors are logged through ILogService,
 * and DatabaseValidation reports them by returning false.
 */
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using SQLite;
using System.Reflection;

namespace RENVIREL.Services
{
    public class ApplePassDataService : IApplePassDataService
    {
        #region Initializing Objects
        private readonly ISQLiteDb _sqliteDb;
        private readonly ILogService _errorLog;
        public ApplePassDataService(ISQLiteDb sqliteDb, ILogService errorLog)
        {
            _sqliteDb = sqliteDb;
            _errorLog = errorLog;
        }
        #endregion

        /// <summary>
        /// Table names must match the type names in RENVIREL.DataModels and, apart from
        /// ApplePassRoot itself, the property names on ApplePassRoot, because they are resolved by
        /// reflection.
        /// </summary>
        public List<string> RequiredTables
        {
            get
            {
                return new List<string>
                {
                    "ApplePassRoot"
                };
            }
        }
        public async Task<bool> DatabaseValidation(ApplePassRoot applePassRootData)
        {
            try
            {
                string dbPath = _sqliteDb.GetDatabasePath();
                // In sqlite-net the second argument stores DateTime values as ticks. The
                // connection is disposed when this block exits, after the awaited insert has
                // finished.
                using (var conn = new SQLiteConnection(dbPath, true))
                {
                    // No pass data at all is a fetch that brought nothing, as an empty pass is, so
                    // every call takes the branch below and the count comparison is not reached.
                    applePassRootData ??= new ApplePassRoot();
                    if (applePassRootData != null)
                    {
                        // The table is created if needed and the data is inserted; a failed insert
                        // throws to the catch below, which returns false.
                        await InitializeDatabaseAsync(conn, applePassRootData);
                        return true;
                    }
                    else
                    {
                        Dictionary<string, int> databaseRecordCounts = GetDatabaseRecordCounts(conn);
                        Dictionary<string, int> apiRecordCounts = GetApiRecordCounts(applePassRootData);
                        List<string> mismatchedTables = GetMismatchedTables(databaseRecordCounts, apiRecordCounts);
                        if (mismatchedTables.Count > 0)
                        {
                            await UpdateMismatchedTablesAsync(conn, applePassRootData, mismatchedTables);
                            return false;
                        }
                        else
                        {
                            return mismatchedTables.Count == 0;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "DatabaseValidation");
                return false;
            }
        }
        /// <summary>
        /// Every listed table is cleared first and then refilled, all inside one transaction. On
        /// any error the transaction is rolled back, so the tables keep their previous rows, and
        /// the error is logged but not rethrown.
        /// </summary>
        private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, ApplePassRoot applePassRootData, List<string> mismatchedTables)
        {
            try
            {
                conn.BeginTransaction();
                foreach (var table in mismatchedTables)
                {
                    ClearTable(conn, table);
                }
                var jsonDataType = typeof(ApplePassRoot);
                foreach (var table in mismatchedTables)
                {
                    // The table named after ApplePassRoot takes the pass itself. Another table is
                    // refilled only when ApplePassRoot has a property with the same name whose
                    // value is a sequence, and is otherwise only cleared.
                    var property = jsonDataType.GetProperty(table);
                    if (table == jsonDataType.Name)
                    {
                        conn.Insert(applePassRootData);
                    }
                    else if (property != null)
                    {
                        if (property.GetValue(applePassRootData) is IEnumerable<object> items)
                        {
                            // ToList materializes the property's sequence before sqlite-net
                            // inserts its items.
                            conn.InsertAll(items.ToList(), true);
                        }
                    }
                }
                conn.Commit();
            }
            catch (Exception ex)
            {
                conn.Rollback();
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "UpdateMismatchedTablesAsync");
            }
        }
        /// <summary>
        /// The table name is double-quoted with any embedded quote doubled, so a name a"b becomes
        /// the identifier "a""b".
        /// </summary>
        private void ClearTable(SQLiteConnection conn, string tableName)
        {
            var deleteQuery = $"DELETE FROM \"{tableName.Replace("\"", "\"\"")}\"";
            conn.Execute(deleteQuery);
        }
        /// <summary>
        /// Creates each required table when absent. A name that resolves to no type in
        /// RENVIREL.DataModels is skipped without error.
        /// </summary>
        private async Task InitializeDatabaseAsync(SQLiteConnection conn, ApplePassRoot applePassRootData)
        {
            foreach (var tableName in RequiredTables)
            {
                var type = Type.GetType("RENVIREL.DataModels." + tableName);
                if (type != null)
                {
                    conn.CreateTable(type);
                }
            }
            // The insert runs on the thread pool and is awaited, so an exception it rethrows
            // reaches DatabaseValidation's catch.
            await Task.Run(() => InsertDataIntoDatabase(conn, applePassRootData));
        }
        /// <summary>
        /// Clearing and inserting in one transaction leaves the table holding at most one pass row.
        /// VACUUM then compacts the file, and it runs after Commit because SQLite does not allow
        /// VACUUM inside a transaction. Errors are logged and then rethrown to the caller.
        /// </summary>
        private async Task InsertDataIntoDatabase(SQLiteConnection conn, ApplePassRoot applePassRootData)
        {
            try
            {
                // A failed fetch (no pass) keeps the stored pass; a fetched pass replaces it.
                if (GetApiRecordCounts(applePassRootData)["ApplePassRoot"] == 0) return;
                conn.BeginTransaction();
                ClearTable(conn, "ApplePassRoot");
                conn.Insert(applePassRootData);
                conn.Commit();
                conn.Execute("VACUUM");
            }
            catch (Exception ex)
            {
                await _errorLog.InsertErrorLogAsync(ex, GetType().Name, "InsertDataIntoDatabase");
                throw;
            }
        }
        private bool AllTablesExist(SQLiteConnection conn)
        {
            return RequiredTables.All(table => TableExists(conn, table));
        }
        /// <summary>
        /// Looks the table up in sqlite_master. The name is passed as a parameter, not spliced into
        /// the SQL.
        /// </summary>
        private bool TableExists(SQLiteConnection conn, string tableName)
        {
            var query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";

            return conn.ExecuteScalar<string>(query, tableName) != null;
        }
        private Dictionary<string, int> GetDatabaseRecordCounts(SQLiteConnection conn)
        {
            // Keys the result by RequiredTables, so it has exactly the keys that
            // GetApiRecordCounts must also provide.
            return RequiredTables.ToDictionary(table => table, table => GetTableCount(conn, table));
        }
        private int GetTableCount(SQLiteConnection conn, string tableName)
        {
            var query = $"SELECT COUNT(*) FROM \"{tableName.Replace("\"", "\"\"")}\"";

            return conn.ExecuteScalar<int>(query);
        }
        /// <summary>
        /// A pass counts as one row only when FileContents is non-empty; null or an empty string
        /// counts as 0. jsonData itself must not be null.
        /// </summary>
        private Dictionary<string, int> GetApiRecordCounts(ApplePassRoot jsonData)
        {
            return new Dictionary<string, int>
            {
                { "ApplePassRoot", !string.IsNullOrEmpty(jsonData.FileContents) ? 1 : 0 }
            };
        }
        /// <summary>
        /// Lists the tables whose stored count differs from the pass's count, for example 0 stored
        /// against 1 fetched. The lookup in apiCounts throws if it lacks a key that dbCounts has.
        /// </summary>
        private List<string> GetMismatchedTables(Dictionary<string, int> dbCounts, Dictionary<string, int> apiCounts)
        {
            return dbCounts
                .Where(pair => pair.Value != apiCounts[pair.Key])
                .Select(pair => pair.Key)
                .ToList();
        }
    }
}
