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

/// <summary>
/// Keeps the local MembershipCardInfo table in step with the membership data received from the
/// server.
/// </summary>
public class MembershipDataService : IMembershipDataService
{
    private readonly ISQLiteDb _sqliteDb;
    private readonly ILogService _errorLog;

    public MembershipDataService(ISQLiteDb sqliteDb, ILogService errorLog)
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
    public async Task<bool> DatabaseValidation(MembershipRoot membershipRootData)
    {
        try
        {
            var dbPath = _sqliteDb.GetDatabasePath();

            using (var conn = new SQLiteConnection(dbPath, true))
            {
                // No payload at all is a fetch that brought nothing, as a card without a name is,
                // so every call takes the create-and-insert path without comparing counts. It
                // returns true, or false when the insert fails.
                membershipRootData ??= new MembershipRoot();
                if (membershipRootData != null)
                {
                    await InitializeDatabaseAsync(conn, membershipRootData);
                    return true;
                }

                // Database and API counts share the keys from RequiredTables. A key missing from
                // the API counts throws inside GetMismatchedTables and ends in the catch with
                // false.
                var dbRecordCounts = GetDatabaseRecordCounts(conn);
                var apiRecordCounts = GetApiRecordCounts(membershipRootData);
                var mismatchedTables = GetMismatchedTables(dbRecordCounts, apiRecordCounts);

                // Write the tables that failed validation, table by table
                if (mismatchedTables.Count > 0)
                {
                    await UpdateMismatchedTablesAsync(conn, membershipRootData, mismatchedTables);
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

    private async Task UpdateMismatchedTablesAsync(SQLiteConnection conn, MembershipRoot membershipRootData, List<string> mismatchedTables)
    {
        try
        {
            // Clearing and refilling share one transaction, so a failure anywhere restores the
            // previous rows.
            conn.BeginTransaction();

            foreach (var table in mismatchedTables)
            {
                ClearTable(conn, table);
            }

            var membershipRootType = typeof(MembershipRoot);
            foreach (var table in mismatchedTables)
            {
                var property = membershipRootType.GetProperty(table);
                // Only a property whose type is exactly MembershipCardInfo is written back, as a
                // single row. A mismatched table name without such a property is left empty after
                // clearing.
                if (property != null && property.PropertyType == typeof(MembershipCardInfo))
                {
                    var data = property.GetValue(membershipRootData) as MembershipCardInfo;
                    if (data != null)
                    {
                        conn.Insert(data);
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
        // The table name is spliced into the SQL because identifiers cannot be bound as
        // parameters. It comes from RequiredTables.
        var deleteQuery = $"DELETE FROM {tableName}";
        conn.Execute(deleteQuery);
    }

    private async Task InitializeDatabaseAsync(SQLiteConnection conn, MembershipRoot membershipRootData)
    {
        foreach (var tableName in RequiredTables)
        {
            // The model class must be named like the table and sit in RENVIREL.DataModels, or no
            // table is created.
            var tableType = Type.GetType($"RENVIREL.DataModels.{tableName}");
            if (tableType != null)
            {
                conn.CreateTable(tableType);
            }
        }

        await Task.Run(() => InsertDataIntoDatabase(conn, membershipRootData));
    }

    private async Task InsertDataIntoDatabase(SQLiteConnection conn, MembershipRoot membershipRootData)
    {
        try
        {
            // A failed fetch (a card without a name) keeps the stored card; a fetched card
            // replaces it.
            if (GetApiRecordCounts(membershipRootData)["MembershipCardInfo"] == 0) return;
            conn.BeginTransaction();
            ClearTable(conn, "MembershipCardInfo");

            // Each non-string, class-valued property of the root becomes one row in the table of
            // its own type. Null values, strings and value types are skipped.
            foreach (var property in typeof(MembershipRoot).GetProperties())
            {
                var value = property.GetValue(membershipRootData);

                if (value != null && value.GetType().IsClass && value.GetType() != typeof(string))
                {
                    conn.Insert(value);
                }
                else
                {
                    Console.WriteLine($"Skipping property {property.Name} of type {property.PropertyType.Name}");
                }
            }

            // VACUUM cannot run inside a transaction, so it comes after the commit.
            conn.Commit();
            conn.Execute("VACUUM");
        }
        catch (Exception ex)
        {
            conn.Rollback();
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

    private Dictionary<string, int> GetApiRecordCounts(MembershipRoot jsonData)
    {
        return new Dictionary<string, int>
            {
                { "MembershipCardInfo", !string.IsNullOrEmpty(jsonData.MembershipCardInfo.Firstname) ? 1 : 0 }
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
        "MembershipCardInfo",
    };
}
