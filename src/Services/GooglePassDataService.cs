using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RENVIREL.Services;

/// <summary>
/// Keeps the local GooglePassRoot table in step with the pass data received from the server.
/// </summary>
public class GooglePassDataService : IGooglePassDataService
{
    private readonly ISQLiteDb _sqliteDb;
    private readonly ILogService _errorLog;
    public GooglePassDataService(ISQLiteDb sqliteDb, ILogService errorLog)
    {
        _sqliteDb = sqliteDb;
        _errorLog = errorLog;
    }

    /// <summary>
    /// Runs all of the database validation logic.
    /// </summary>
    /// <returns>true if all of the validation
    /// succeeded.
    /// </returns>
    public async Task<bool> DatabaseValidation(GooglePassRoot googlePassRootData)
    {
        try
        {
            var dbPath = _sqliteDb.GetDatabasePath();

            using (var conn = new SQLiteConnection(dbPath, true))
            {
                
                // No payload at all is a fetch that brought nothing, as an empty pass is, so every
                // call takes the create-and-insert path without comparing counts. It returns true,
                // or false when the insert fails.
                googlePassRootData ??= new GooglePassRoot();
                if (googlePassRootData != null)
                {
                    await InitializeDatabaseAsync(conn, googlePassRootData);
                    return true;
                }

                // Both count dictionaries are keyed by the names in RequiredTables.
                // GetMismatchedTables looks each database key up in the API counts, so a key
                // missing there throws, lands in the catch and returns false.
                var dbRecordCounts = GetDatabaseRecordCounts(conn);
                var apiRecordCounts = GetApiRecordCounts(googlePassRootData);
                var mismatchedTables = GetMismatchedTables(dbRecordCounts, apiRecordCounts);

                // Write the tables that failed validation, table by table
                if (mismatchedTables.Count > 0)
                {
                    // A false result here means the local copy differed and a rewrite was
                    // attempted.
                    await UpdateMismatchedTablesAsync(conn, googlePassRootData, mismatchedTables);
                    return false;
                }

                return mismatchedTables.Count == 0;
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name);
            return false;
        }
    }

    private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, GooglePassRoot googlePassRootData, List<string> mismatchedTables)
    {
        try
        {
            // One transaction covers both the clearing and the refilling, so a failure in either
            // rolls back to the old rows.
            conn.BeginTransaction();

            // Every mismatched table is cleared before any insert begins.
            foreach (var table in mismatchedTables)
            {
                ClearTable(conn, table);
            }

            var googlePassRootType = typeof(GooglePassRoot);
            foreach (var table in mismatchedTables)
            {
                // The table named after GooglePassRoot takes the pass itself. Other table names
                // double as GooglePassRoot property names. A name with no matching property is
                // cleared but never refilled, and only properties that hold a sequence of
                // reference-type items are inserted.
                var property = googlePassRootType.GetProperty(table);
                if (table == googlePassRootType.Name)
                {
                    conn.Insert(googlePassRootData);
                }
                else if (property != null)
                {
                    var data = property.GetValue(googlePassRootData) as IEnumerable<object>;
                    if (data != null)
                    {
                        conn.InsertAll(data.ToList());
                    }
                }
            }

            conn.Commit();
        }
        catch (Exception ex)
        {
            conn.Rollback();
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name);
        }
    }

    private void ClearTable(SQLiteConnection conn, string tableName)
    {
        // The table name is spliced into the SQL text because SQLite cannot bind identifiers as
        // parameters. Here it only ever comes from RequiredTables.
        var deleteQuery = $"DELETE FROM {tableName}";
        conn.Execute(deleteQuery);
    }

    private async Task InitializeDatabaseAsync(SQLiteConnection conn, GooglePassRoot googlePassRootData)
    {
        foreach (var tableName in RequiredTables)
        {
            // The model class must live in RENVIREL.DataModels under the same name as the table.
            // Otherwise the lookup yields null and no table is created.
            var tableType = Type.GetType($"RENVIREL.DataModels.{tableName}");
            if (tableType != null)
            {
                // sqlite-net creates the table if it is missing and adds new columns. Existing
                // rows are kept.
                conn.CreateTable(tableType);
            }
        }

        await Task.Run(() => InsertDataIntoDatabase(conn, googlePassRootData));
    }

    private async Task InsertDataIntoDatabase(SQLiteConnection conn, GooglePassRoot googlePassRootData)
    {
        try
        {
            // A failed fetch (no pass) keeps the stored pass; a fetched pass replaces it.
            if (GetApiRecordCounts(googlePassRootData)["GooglePassRoot"] == 0) return;
            conn.BeginTransaction();
            ClearTable(conn, "GooglePassRoot");
            conn.Insert(googlePassRootData);
            conn.Commit();
            // SQLite refuses VACUUM inside a transaction, so it must follow the commit.
            conn.Execute("VACUUM");
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name);
            throw;
        }
    }
    private bool AllTablesExist(SQLiteConnection conn)
    {
        return RequiredTables.All(table => TableExists(conn, table));
    }
    private bool TableExists(SQLiteConnection conn, string tableName)
    {
        var query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
        // ExecuteScalar yields null when no row matches, so null means the table is absent.
        var result = conn.ExecuteScalar<string>(query, tableName);
        return result != null;
    }
    private Dictionary<string, int> GetDatabaseRecordCounts(SQLiteConnection conn)
    {
        return RequiredTables.ToDictionary(
            table => table,
            table => GetTableCount(conn, table)
        );
    }

    private int GetTableCount(SQLiteConnection conn, string tableName)
    {
        var countQuery = $"SELECT COUNT(*) FROM {tableName}";
        return conn.ExecuteScalar<int>(countQuery);
    }

    private Dictionary<string, int> GetApiRecordCounts(GooglePassRoot jsonData)
    {
        return new Dictionary<string, int>
            {
                { "GooglePassRoot", !string.IsNullOrEmpty(jsonData.Content) ? 1 : 0 }
            };
    }

    private List<string> GetMismatchedTables(Dictionary<string, int> dbCounts, Dictionary<string, int> apiCounts)
    {
        return dbCounts
            .Where(pair => pair.Value != apiCounts[pair.Key])
            .Select(pair => pair.Key)
            .ToList();
    }

    /// <summary>
    /// Gerekli biriktirilecek tablolar
    /// </summary>
    public List<string> RequiredTables => new()
    {
        "GooglePassRoot",
    };
}
