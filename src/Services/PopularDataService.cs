/*
 * Keeps the Popular table in step with a fetched PopularRoot. DatabaseValidation counts the stored
 * rows of each required table and compares them with the number of items in Populars. When they
 * differ, it clears the table and reinserts every sequence-valued property of the root in one
 * transaction. Errors are written through the log service, not rethrown.
 */
using RENVIREL.DataModels;
using RENVIREL.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace RENVIREL.Services;

public class PopularDataService : IPopularDataService
{
    private readonly ISQLiteDb _sqliteDb;
    private readonly ILogService _errorLog;
    private readonly ICommonRepo _commonRepo;
    public PopularDataService(ISQLiteDb sqliteDb, ILogService errorLog, ICommonRepo commonRepo)
    {
        _sqliteDb = sqliteDb;
        _errorLog = errorLog;
        _commonRepo = commonRepo;
    }

    /// <summary>
    /// Runs all of the database validation logic.
    /// </summary>
    /// <returns>true if all of the validation
    /// succeeded.
    /// </returns>
    public async Task<bool> DatabaseValidation(PopularRoot popularRootData)
    {
        try
        {
            var dbPath = _sqliteDb.GetDatabasePath();

            using (var conn = new SQLiteConnection(dbPath, true))
            {
                // If the Popular table does not exist yet, the COUNT query fails and the catch
                // below logs it and returns false.
                var dbRecordCounts = GetDatabaseRecordCounts(conn);
                var apiRecordCounts = GetApiRecordCounts(popularRootData);
                var mismatchedTables = GetMismatchedTables(dbRecordCounts, apiRecordCounts);

                // Write the tables that failed validation, table by table
                if (mismatchedTables.Count > 0)
                {
                    await UpdateMismatchedTablesAsync(conn, popularRootData, mismatchedTables);
                    // False is returned after a rewrite whether or not it succeeded, because
                    // UpdateMismatchedTablesAsync logs its own errors and does not rethrow.
                    return false;
                }

                // Only reached with no mismatched tables, so this is true.
                return mismatchedTables.Count == 0;
            }
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name);
            return false;
        }
    }

    /// <summary>
    /// All mismatched tables are emptied before anything is inserted. Then every property of
    /// PopularRoot that holds a list of reference-type items is inserted, not only those whose
    /// table mismatched. A failure rolls back, so the cleared rows come back.
    /// </summary>
    private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, PopularRoot popularRootData, List<string> mismatchedTables)
    {
        try
        {
            conn.BeginTransaction();

            foreach (var table in mismatchedTables)
            {
                ClearTable(conn, table);
            }

            var rootDataProperties = typeof(PopularRoot).GetProperties();
            foreach (var property in rootDataProperties)
            {
                var data = property.GetValue(popularRootData) as IEnumerable<object>;
                if (data != null)
                {
                    conn.InsertAll(data.ToList());
                }
            }

            conn.Commit();
            // SQLite cannot VACUUM inside an open transaction, so this runs after the commit.
            conn.Execute("VACUUM");
        }
        catch (Exception ex)
        {
            conn.Rollback();
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name);
        }
    }

    private void ClearTable(SQLiteConnection conn, string tableName)
    {
        // A table name cannot be a bound parameter, so it goes straight into the SQL text; the
        // names passed here come from RequiredTables or the mismatch list.
        var deleteQuery = $"DELETE FROM {tableName}";
        conn.Execute(deleteQuery);
    }

    private async Task InitializeDatabaseAsync(SQLiteConnection conn, PopularRoot popularRootData)
    {
        foreach (var tableName in RequiredTables)
        {
            // The model class must be named like the table in RENVIREL.DataModels, or no table is
            // created.
            var tableType = Type.GetType($"RENVIREL.DataModels.{tableName}");
            if (tableType != null)
            {
                conn.CreateTable(tableType);
            }
        }

        await Task.Run(() => InsertDataIntoDatabase(conn, popularRootData));
    }

    private async void InsertDataIntoDatabase(SQLiteConnection conn, PopularRoot popularRootData)
    {
        try
        {
            foreach (var property in typeof(PopularRoot).GetProperties())
            {
                var data = property.GetValue(popularRootData) as IEnumerable<object>;
                if (data != null)
                {
                    conn.InsertAll(data.ToList());
                }
            }

            conn.Commit();
            conn.Execute("VACUUM");
        }
        catch (Exception ex)
        {
            await _errorLog.InsertErrorLogAsync(ex, GetType().Name);
        }
    }
    private bool AllTablesExist(SQLiteConnection conn)
    {
        return RequiredTables.All(table => TableExists(conn, table));
    }
    private bool TableExists(SQLiteConnection conn, string tableName)
    {
        // The name is bound as a parameter; ExecuteScalar gives null when sqlite_master has no
        // such table.
        var query = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
        var result = conn.ExecuteScalar<string>(query, tableName);
        return result != null;
    }
    /// <summary>
    /// Each required table name maps to its stored row count; a missing table makes this throw.
    /// </summary>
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

    /// <summary>
    /// The expected count is the size of Populars. For example, 12 fetched items against 10 stored
    /// rows marks Popular as mismatched. A null Populars throws, and DatabaseValidation logs it and
    /// returns false.
    /// </summary>
    private Dictionary<string, int> GetApiRecordCounts(PopularRoot jsonData)
    {
        return new Dictionary<string, int>
            {
                { "Popular", jsonData.Populars.Count }
            };
    }

    private List<string> GetMismatchedTables(Dictionary<string, int> dbCounts, Dictionary<string, int> apiCounts)
    {
        // Popular records whose count is zero are passed over without a check
        var filteredApiCounts = apiCounts.Where(pair => pair.Value > 0).ToDictionary(pair => pair.Key, pair => pair.Value);

        // For example, with api counts {Popular: 0}, the entry is filtered out, nothing is
        // mismatched, the stored rows stay and validation returns true. With {Popular: 5} against
        // 5 stored rows the list is empty. With 3 stored rows it is ["Popular"].
        return dbCounts
            .Where(pair => filteredApiCounts.ContainsKey(pair.Key) && pair.Value != filteredApiCounts[pair.Key])
            .Select(pair => pair.Key)
            .ToList();
    }
    /// <summary>
    /// Gerekli biriktirilecek tablolar
    /// </summary>
    public List<string> RequiredTables => new()
    {
        "Popular",
    };
}
